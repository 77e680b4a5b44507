/*
 * Converts an implementer to a TModel and updates the implementer from a TModel.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IModelMapper<TModel>
{
    TModel ToModel();
    void UpdateWith(TModel model);
}

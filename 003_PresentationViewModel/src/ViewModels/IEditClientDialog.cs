/*
 * Shows a dialog for editing an existing client.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IEditClientDialog
{
    void Show(Client anClient);
}

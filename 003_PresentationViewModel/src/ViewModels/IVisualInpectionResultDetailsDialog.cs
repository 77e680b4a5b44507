/*
 * Shows details of one visual inspection result from its view model.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IVisualInpectionResultDetailsDialog
{
    void Show(VisualInpectionResultViewModel measureResult);
}

/*
 * Shows details of one automatic script result from its view model.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IAutomaticScriptResultDetailsDialog
{
    void Show(AutomaticScriptResultViewModel viewModel);
}

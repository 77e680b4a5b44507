/*
 * Shows the software information dialog; it takes no arguments.
 */
namespace Presentation.ViewModel.ViewModels;

public interface ISoftwareInformationDialog
{
    void Show();
}

/*
 * Shows the software settings dialog; it takes no arguments.
 */
namespace Presentation.ViewModel.ViewModels;

public interface ISoftwareSettingsDialog
{
    void Show();
}

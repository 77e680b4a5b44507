/*
 * Shows a dialog for creating a new device; it takes no arguments.
 */
namespace Presentation.ViewModel.ViewModels;
public interface INewDeviceDialog
{
    void Show();
}

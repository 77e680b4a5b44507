/*
 * Shows a dialog for creating a new client; it takes no arguments.
 */
namespace Presentation.ViewModel.ViewModels;
public interface INewClientDialog
{
    void Show();
}

/*
 * Shows a dialog for creating a new operator; it takes no arguments.
 */
namespace Presentation.ViewModel.ViewModels;

public interface INewOperatorDialog
{
    void Show();
}

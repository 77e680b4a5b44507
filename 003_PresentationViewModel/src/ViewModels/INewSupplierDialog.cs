/*
 * Shows a dialog for creating a new supplier; it takes no arguments.
 */
namespace Presentation.ViewModel.ViewModels;

public interface INewSupplierDialog
{
    void Show();
}

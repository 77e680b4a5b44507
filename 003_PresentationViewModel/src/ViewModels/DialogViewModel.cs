/*
 * Lets a dialog view model ask to be closed: CloseDialog raises OnCloseDialog, and does nothing
 * when no handler is attached.
 */
namespace Presentation.ViewModel.ViewModels
{
    public abstract class DialogViewModel : ViewModel
    {
        public delegate void CloseDialogEvent();

        public event CloseDialogEvent OnCloseDialog;
        public void CloseDialog() => OnCloseDialog?.Invoke();
    }
}

/*
 * Gathers the dialogs a view model can raise: waiting, message, error, popup, confirmation and
 * directive dialogs, plus dispatcher access. Confirm reports the user's choice through a bool
 * callback rather than a return value, and the error dialog's okAction may be left out.
 */
namespace Presentation.ViewModel.ViewModels.Common;

public interface IUserInteraction
{
    void CloseWaitingDialogIfOpened();
    void ShowWaitingDialog();
    void ShowMessageDialog(string title, string message);
    void ShowErrorMessageDialog(Exception exception);
    void ShowErrorMessageDialog(string title, string message, Action? okAction = null);
    void ShowPopup(DialogViewModel dialogViewModel);
    void DispatcherInvoke(Action action);
    void DispatcherRefreshUI();
    void Confirm(string title, string message, Action<bool> onConfirm);
    void ShowDirectiveDialog(string title, string message, Action action);
}

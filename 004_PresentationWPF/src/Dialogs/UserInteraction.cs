/*
 * Shows modal popups for view models and marshals every dialog call except ShowPopup onto the UI
 * thread through IDispatcherAccess. Each request wraps a new dialog view model in a PopupWindow
 * owned by the main window. Because ShowDialog blocks, the calling thread waits until the user
 * closes the popup. The waiting dialog is the one stateful case: ShowWaitingDialog stores its
 * window in currentWaitingWindow and CloseWaitingDialogIfOpened closes and clears it.
 */
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.Common;
using System;

namespace Presentation.WPF.Dialogs
{
    /// <summary>
    /// User interaction gateway.
    /// Should only get used to allow MVVM implementation to relies on dialogs
    /// Should be as agnostic as possible of actual UI implementation
    /// </summary>
    public class UserInteraction : IUserInteraction
    {
        private readonly IDispatcherAccess dispatcherAccess;
        private WaitingDialogViewModel WaitingDialogViewModel;
        /// <summary>
        /// Set while a waiting dialog exists and null otherwise; shared by ShowWaitingDialog and
        /// CloseWaitingDialogIfOpened.
        /// </summary>
        private PopupWindow? currentWaitingWindow;
        readonly MainWindow mainWindow;

        public UserInteraction(IDispatcherAccess dispatcherAccess, MainWindow mainWindow)
        {
            this.dispatcherAccess = dispatcherAccess ?? throw new ArgumentNullException(nameof(dispatcherAccess));
            this.mainWindow = mainWindow;
        }

        public void CloseWaitingDialogIfOpened() 
        {
            // Close runs on the UI thread; since ShowDialog pumps a nested message loop, this can
            // run while the waiting dialog is still open.
            dispatcherAccess.Invoke(delegate
            {
                currentWaitingWindow?.Close();
            });
            currentWaitingWindow = null;
        }

        public void ShowErrorMessageDialog(Exception exception)
        {
            dispatcherAccess.Invoke(delegate
            {
                var viewModel = new OKDialogViewModel(exception);
                GetPopup(viewModel).ShowDialog();
            });
        }

        public void ShowErrorMessageDialog(string title, string message, Action? okAction = null)
        {
            dispatcherAccess.Invoke(delegate
            {
                var viewModel = new OKDialogViewModel(title, message, true, okAction);
                GetPopup(viewModel).ShowDialog();
            });
        }

        public void ShowMessageDialog(string title, string message)
        {
            dispatcherAccess.Invoke(delegate
            {
                var viewModel = new OKDialogViewModel(title, message, false, null);
                GetPopup(viewModel).ShowDialog();
            });
        }

        public void Confirm(string title, string message, Action<bool> onConfirm)
        {
            dispatcherAccess.Invoke(delegate
            {
                var viewModel = new YesNoDialogViewModel(title, message, onConfirm);
                GetPopup(viewModel).ShowDialog();
            });
        }

        public void ShowWaitingDialog()
        {
            dispatcherAccess.Invoke(delegate
            {
                WaitingDialogViewModel = new WaitingDialogViewModel();
                // An existing waiting window is reused rather than opened a second time, and a
                // visible one is left as it is.
                currentWaitingWindow ??= GetPopup(WaitingDialogViewModel);
                if (currentWaitingWindow.IsVisible == false)
                {
                    var window = currentWaitingWindow;
                    window.ShowDialog();
                    // Clear the field only if it still refers to this window, so a newer waiting
                    // window stored during the modal loop is not lost.
                    if (currentWaitingWindow == window)
                        currentWaitingWindow = null;
                }
            });
        }

        public void ShowPopup(DialogViewModel dialogViewModel)
        {
            // This call is not dispatched, so the caller must already be on the UI thread.
            GetPopup(dialogViewModel).ShowDialog();
        }

        public void DispatcherInvoke(Action action)
        {
            dispatcherAccess.Invoke(action);
        }

        public void DispatcherRefreshUI()
        {
            dispatcherAccess.RefreshUI();
        }

        private PopupWindow GetPopup(DialogViewModel dialogViewModel)
        {
            return PopupWindow.CreatePopup(dialogViewModel, mainWindow);
        }

        public void ShowDirectiveDialog(string title, string message, Action action)
        {
            dispatcherAccess.Invoke(delegate
            {
                var viewModel = new DirectiveDialogViewModel(title, message, action);
                GetPopup(viewModel).ShowDialog();
            });
        }
    }
}

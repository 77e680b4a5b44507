/*
 * View model for a one-button message dialog, marked as an error or not. Close runs an optional
 * action and then raises the close request.
 */
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Languages;
using System;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class OKDialogViewModel : DialogViewModel
    {
        public bool IsError { get; private set; }
        public string MessageTitle { get; private set; }
        public string MessageText { get; protected set; }
        public string OKText { get; private set; }
        private Action okAction;

        public OKDialogViewModel(string title, string text, bool isError = false, Action okAction = null)
        {
            IsError = isError;
            MessageTitle = title;
            MessageText = text;
            // Error dialogs get the Understood label, others the Perfect label.
            OKText = isError ? Resources.Understood : Resources.Perfect;
            this.okAction = okAction ?? new Action(() => { });
        }

        /// <summary>
        /// Error form built from an exception, whose Message becomes the text. okAction stays null
        /// here, and CloseMethod's null-conditional call then just closes.
        /// </summary>
        public OKDialogViewModel(Exception exception)
        {
            IsError = true;
            MessageTitle = Resources.Oops;
            MessageText = exception.Message;
            OKText = Resources.Understood;
        }

        private ICommand close;

        public ICommand Close
        {
            get
            {
                if (close == null)
                    close = new RelayCommand(CloseMethod);

                return close;
            }
        }

        private void CloseMethod()
        {
            okAction?.Invoke();
            CloseDialog();
        }
    }
}

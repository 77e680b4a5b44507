/*
 * View model for a one-button informational dialog: the OK command runs the supplied action, then
 * raises the close request inherited from DialogViewModel.
 */
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Languages;
using System;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class DirectiveDialogViewModel : DialogViewModel
    {
        public static string Icon => GetIcon("information_EFB034.svg");
        public string MessageTitle { get; private set; }
        public string MessageText { get; protected set; }
        public string OKText { get; private set; }

        private Action okAction;

        public DirectiveDialogViewModel(string title, string text, Action okAction = null)
        {
            MessageTitle = title;
            MessageText = text;
            OKText = Resources.Understood;
            // A missing action becomes a no-op, so OKMethod can run it before closing without
            // checking for one.
            this.okAction = okAction ?? new Action(() => { });
        }

        private ICommand ok;

        public ICommand OK
        {
            get
            {
                if (ok == null)
                    ok = new RelayCommand(OKMethod);
                return ok;
            }
        }

        private void OKMethod()
        {
            // The action runs first; if it throws, CloseDialog is not reached.
            okAction?.Invoke();
            CloseDialog();
        }
    }
}

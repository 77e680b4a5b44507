/*
 * View model for a two-choice dialog: Yes and No close the dialog and pass true or false to the
 * supplied callback, while Close only closes without calling it.
 */
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Languages;
using System;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class YesNoDialogViewModel : DialogViewModel
    {
        private Action<bool> action;
        public string MessageTitle { get; private set; }
        public string MessageText { get; private set; }
        public string YesText { get; private set; }
        public string NoText { get; private set; }

        public YesNoDialogViewModel(string title, string message, Action<bool> action)
        {
            MessageTitle = title;
            MessageText = message;
            YesText = Resources.Yes;
            NoText = Resources.No;
            // Must not be null, because DoAction calls it directly after closing.
            this.action = action;
        }

        private ICommand yes;
        public ICommand Yes
        {
            get
            {
                if (yes == null)
                    yes = new RelayCommand(() => DoAction(true));
                return yes;
            }
        }

        private IRelayCommand no;
        public IRelayCommand No
        {
            get
            {
                if (no == null)
                    no = new RelayCommand(() => DoAction(false));
                return no;
            }
        }

        private ICommand _close;

        public ICommand Close
        {
            get
            {
                if (_close == null)
                    _close = new RelayCommand(CloseDialog);

                return _close;
            }
        }

        /// <summary>
        /// Closes first, then reports the answer, so the callback runs after the close request has
        /// been raised. For example, Yes raises OnCloseDialog and then calls action(true).
        /// </summary>
        private void DoAction(bool value)
        {
            CloseDialog();
            action.Invoke(value);
        }
    }
}

/*
 * Error dialog for an unhandled exception, replacing the base message with a fixed localized
 * application-close text.
 */
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System;

namespace Presentation.ViewModel.ViewModels.UnhandledException
{
    public class UnhandledExceptionViewModel : OKDialogViewModel
    {
        public UnhandledExceptionViewModel(Exception exception) : base(exception)
        {
            MessageText = Resources.UnhandledExceptionAppClose;
        }
    }
}

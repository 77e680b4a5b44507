/*
 * Dialog view model exposing only the localized waiting message.
 */
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public class WaitingDialogViewModel : DialogViewModel
    {
        public string WaitingMessage { get => Resources.WaitingMessage; }
    }
}

/*
 * Lets the user pick a single folder through the Win32 folder dialog, starting at the given
 * location, and returns its path as a Maybe.
 */
using Common;
using Presentation.ViewModel.ViewModels;
using Microsoft.Win32;

namespace Presentation.WPF.Dialogs
{
    public class FolderSelectorDialog : IFolderSelectorDialog
    {
        public Maybe<string> SelectFolder(string title, string initialLocation)
        {
            var dialog = new OpenFolderDialog()
            {
                Title = title,
                InitialDirectory = initialLocation,
                Multiselect = false
            };

            // Only an explicit true result counts; false or null gives Nothing.
            if (dialog.ShowDialog() == true)
                return Maybe<string>.From(dialog.FolderName);
            else
                return Maybe<string>.Nothing;
        }
    }
}

/*
 * Shows a standard save-file dialog built from SaveFileSettings and returns the chosen path
 * wrapped in a Maybe, or Nothing when the user cancels. GetFilePath builds and shows the dialog
 * and signals cancellation with null, which SaveFileDialog turns into Maybe.Nothing.
 */
using System.Linq;
using Common.Logging;
using Microsoft.Win32;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Common;

namespace Presentation.WPF.Dialogs
{
    public class FileSaverDialog : ISaveFileDialog
    {
        public Maybe<string> SaveFileDialog(SaveFileSettings saveFileSettings)
        {
            Log.Trace("Starting to get save file path", "");
            string? filePath = GetFilePath(saveFileSettings);
            if (filePath == null)
            {
                Log.Trace("user cancelled save file path selection", "");
                return Maybe<string>.Nothing;
            }

            return Maybe<string>.From(filePath);
        }

        private static string? GetFilePath(SaveFileSettings saveFileSettings)
        {
            Log.Trace("Open save file dialog allowing user to select a file path", "");

            // Each extension gets a leading asterisk, so extensions are expected to include their
            // dot: [".csv", ".txt"] with description "Data" gives the filter "Data
            // (*.csv;*.txt)|*.csv;*.txt".
            var filterExtensions = string.Join(";", saveFileSettings.FilterExtensions.Select(ext => $"*{ext}"));

            var saveFileDialog = new SaveFileDialog
            {
                Title = saveFileSettings.Title,
                Filter = $"{saveFileSettings.FilterDescription} ({filterExtensions})|{filterExtensions}",
                FileName = saveFileSettings.FileName,
                InitialDirectory = saveFileSettings.InitialDirectory
            };

            if (saveFileDialog.ShowDialog() == false)
                return null;

            string filePath = saveFileDialog.FileName;
            return filePath;
        }
   }
}

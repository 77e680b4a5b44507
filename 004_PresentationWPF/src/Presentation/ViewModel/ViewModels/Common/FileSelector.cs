/*
 * Implements IOpenFileDialog with the Win32 OpenFileDialog. It builds a filter from the allowed
 * extensions and shows a single-file dialog. It returns the chosen path as a Maybe, or Nothing
 * when the user cancels or picks a file whose extension is not allowed.
 */
using Common;
using Common.Logging;
using Presentation.ViewModel.ViewModels;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Presentation.ViewModel.ViewModels.Common
{
    public class FileSelector : IOpenFileDialog
    {
        public Maybe<string> OpenFileDialog(string title, string fileDescription, string defaultFileLocation, IEnumerable<string> allowedExtensions)
        {
            Log.Trace("Starting to get file path");
            string filepath = GetFilePath(title, fileDescription, defaultFileLocation, allowedExtensions);
            if (filepath == null)
            {
                Log.Trace("user cancelled file path selection");
                return Maybe<string>.Nothing;
            }

            return Maybe<string>.From(filepath);
        }

        private string GetFilePath(string title,
            string fileDescription,
            string defaultFileLocation,
            IEnumerable<string> allowedExtensions)
        {
            Log.Trace("Open file dialog allowing user to select a file");
            // Extensions are expected with their dot. For example, .txt and .csv give *.txt;*.csv,
            // so a description of Text yields the filter Text (*.txt;*.csv)|*.txt;*.csv.
            var extensionFilter = string.Join(";", allowedExtensions.Select(ext => $"*{ext}"));
            var openFileDialog = new OpenFileDialog
            {
                Title = title,
                Multiselect = false,
                InitialDirectory = defaultFileLocation,
                Filter = $"{fileDescription} ({extensionFilter})|{extensionFilter}"
            };

            // ShowDialog returns bool?, and any result other than true, including null, counts as
            // a cancel.
            if (openFileDialog.ShowDialog() != true || !IsValidFile(openFileDialog.FileName, allowedExtensions))
            {
                return null;
            }

            return openFileDialog.FileName;
        }

        private bool IsValidFile(string filePath, IEnumerable<string> allowedExtensions)
        {
            // The extension is lower-cased before the comparison, so A.TXT matches only a
            // lower-case .txt in the list. A file with no extension is rejected.
            string selectedFileExtension = Path.GetExtension(filePath)?.ToLower();
            return !string.IsNullOrEmpty(selectedFileExtension) && allowedExtensions.Contains(selectedFileExtension);
        }
    }
}

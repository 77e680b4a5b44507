/*
 * Asks the user to pick a file, filtered by allowed extensions, and returns its path as a Maybe.
 */
using Common;

namespace Presentation.ViewModel.ViewModels;

public interface IOpenFileDialog
{
    Maybe<string> OpenFileDialog(string title, string fileDescription, string defaultFileLocation, IEnumerable<string> allowedExtensions);
}

/*
 * Asks the user for a folder and returns it as a Maybe, so callers must handle the case with no
 * value.
 */
using Common;

namespace Presentation.ViewModel.ViewModels;

public interface IFolderSelectorDialog
{
    Maybe<string> SelectFolder(string title, string initialLocation);
}

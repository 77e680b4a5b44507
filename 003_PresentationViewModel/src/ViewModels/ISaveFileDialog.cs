/*
 * Asks for a save path described by SaveFileSettings and returns the chosen path as a Maybe.
 */
using Common;

namespace Presentation.ViewModel.ViewModels;

public interface ISaveFileDialog
{
    Maybe<string> SaveFileDialog(SaveFileSettings saveFileSettings);
}

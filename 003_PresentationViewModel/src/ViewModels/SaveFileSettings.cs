/*
 * Immutable values for a save-file prompt: title, start folder, default name, filter.
 */
namespace Presentation.ViewModel.ViewModels;

public record SaveFileSettings(
    string Title,
    string InitialDirectory,
    string FileName,
    string FilterDescription,
    IEnumerable<string> FilterExtensions);

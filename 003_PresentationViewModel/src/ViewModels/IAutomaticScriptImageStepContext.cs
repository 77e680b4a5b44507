/*
 * Provides the starting folder and permitted file extensions for an image step's file.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IAutomaticScriptImageStepContext
{
    string DefaultFileLocation { get; }
    IEnumerable<string> AllowedFileExtensions { get; }
}

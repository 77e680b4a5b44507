/*
 * Saves a screenshot of a UI element, passed as a plain object, to a named file.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IScreenshotSaver
{
    void SaveScreenshotFrom(object elementUI, string fileName);
}

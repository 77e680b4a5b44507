/*
 * Supplies the update file folder, the allowed extensions and a check interval in seconds.
 */
namespace Presentation.ViewModel.ViewModels.Update;

public interface IDeviceUpdateContext
{
    string DefaultFileLocation { get; }

    IEnumerable<string> AllowedFileExtensions { get; }

    double CheckIntervalInSeconds { get; }
}

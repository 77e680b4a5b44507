/*
 * Starts device update checking through a single parameterless Start call.
 */
namespace Presentation.ViewModel.ViewModels.Update;

public interface IDeviceUpdateChecker
{
    void Start();
}

/*
 * Shows the settings dialog for a given device.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IDeviceSettingsDialog
{
    void Show(Device device);
}

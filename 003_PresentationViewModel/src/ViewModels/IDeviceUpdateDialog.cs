/*
 * Shows a device update dialog; forceUpdate defaults to false when omitted.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IDeviceUpdateDialog
{
    void Show(Device device, bool forceUpdate = false);
}

/*
 * Shows a dialog for editing an existing device.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public interface IEditDeviceDialog
{
    void Show(Device device);
}

/*
 * Event carrying a device and whether it is now selected, which defaults to true.
 */
using Domain.Models;

namespace Presentation.ViewModel.Events;

public class DeviceSelectionEvent(Device device, bool isSelected = true)
{
    public bool IsSelected { get; } = isSelected;

    public Device Device { get; } = device;
}

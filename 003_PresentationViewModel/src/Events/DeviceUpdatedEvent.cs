/*
 * Event carrying a device whose update has just finished.
 */
using Domain.Models;

namespace Presentation.ViewModel.Events;

public class DeviceUpdatedEvent(Device device)
{
    public Device Device { get; } = device;
}

/*
 * Event carrying a device whose update is about to start.
 */
using Domain.Models;

namespace Presentation.ViewModel.Events;

public class DeviceUpdateStartingEvent(Device device)
{
    public Device Device { get; } = device;
}

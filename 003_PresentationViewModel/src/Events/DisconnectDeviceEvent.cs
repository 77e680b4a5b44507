/*
 * Event carrying a device that is to be disconnected.
 */
using Domain.Models;

namespace Presentation.ViewModel.Events;

public class DisconnectDeviceEvent(Device device)
{
    public Device Device { get; } = device;
}

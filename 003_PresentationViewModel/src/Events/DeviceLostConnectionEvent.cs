/*
 * Event carrying a device whose connection has been lost.
 */
using Domain.Models;

namespace Presentation.ViewModel.Events;

public class DeviceLostConnectionEvent(Device device)
{
    public Device Device { get; } = device;
}

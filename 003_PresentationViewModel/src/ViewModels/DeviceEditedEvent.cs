/*
 * Immutable message object that carries one Device, fixed at construction.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public class DeviceEditedEvent
{
    public DeviceEditedEvent(Device device)
    {
        Device = device;
    }

    public Device Device { get; }
}

/*
 * Immutable message object that carries one Device, fixed at construction.
 */
using Domain.Models;

namespace Presentation.ViewModel.ViewModels;

public class DeviceDeletedEvent
{
    public DeviceDeletedEvent(Device device)
    {
        Device = device;
    }

    public Device Device { get; }
}

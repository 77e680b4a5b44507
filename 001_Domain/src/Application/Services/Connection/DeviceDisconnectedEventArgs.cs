/*
 * Event data carrying the Device that disconnected, fixed at construction.
 */
using Domain.Models;

namespace Domain.Application.Services.Connection;

public class DeviceDisconnectedEventArgs(Device device) : EventArgs
{
    public Device Device { get; } = device;
}

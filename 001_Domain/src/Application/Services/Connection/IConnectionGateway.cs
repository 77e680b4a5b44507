/*
 * Contract to connect and disconnect a device, exposing a DeviceDisconnected event.
 */
using Domain.Models;

namespace Domain.Application.Services.Connection;

public interface IConnectionGateway
{
    void Connect(Device device);
    void Disconnect(Device device);
    event EventHandler<DeviceDisconnectedEventArgs> DeviceDisconnected;
}

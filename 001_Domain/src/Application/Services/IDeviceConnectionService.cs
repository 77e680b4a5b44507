/*
 * Contract to connect and disconnect a device, with a ConnectionStatusChanged event for listeners.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IDeviceConnectionService
{
    void Connect(Device device);
    void Disconnect(Device device);

    event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;
}

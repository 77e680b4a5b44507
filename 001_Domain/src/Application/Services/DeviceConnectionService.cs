/*
 * Connects and disconnects devices through a connection gateway and keeps each Device's
 * IsConnected flag in step with it. After every change it tells listeners through
 * ConnectionStatusChanged. Connect also stamps the connection time and saves the device through
 * the device mapper, while Disconnect changes only the in-memory flag and saves nothing. The
 * constructor subscribes to the gateway's own DeviceDisconnected event, so disconnects the gateway
 * reports are handled like explicit ones. Gateway and mapper failures of type
 * InfrastructureException become DomainException.
 */
using Domain.Application.Mappers;
using Domain.Application.Services.Connection;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;

public class ConnectionStatusChangedEventArgs : EventArgs
{
    public ConnectionStatusChangedEventArgs(Device device)
    {
        Device = device;
    }

    public Device Device { get; }
}

public class DeviceConnectionService : IDeviceConnectionService
{
    private readonly IConnectionGateway connectionGateway;
    private readonly IDeviceMapper deviceMapper;

    public DeviceConnectionService(IConnectionGateway connectionGateway, IDeviceMapper deviceMapper)
    {
        this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
        this.deviceMapper = deviceMapper ?? throw new ArgumentNullException(nameof(deviceMapper));

        // The handler is attached once for each service instance, as soon as the fields are set.
        SubscribeToDeviceDisconnectedEvent();
    }

    public event EventHandler<ConnectionStatusChangedEventArgs>? ConnectionStatusChanged;

    public void Connect(Device device)
    {
        try
        {
            connectionGateway.Connect(device);

            device.IsConnected = true;
            device.LastConnectionDate = DateTime.Now;
            // If this save throws InfrastructureException, the device object already has
            // IsConnected true and a new date, and no event is raised.
            Update(device);

            RaiseConnectionStatusChanged(device);
        }
        catch (InfrastructureException ex)
        {
            throw new DomainException(Resources.ErrorFailedToConnect, ex);
        }
    }

    private void Update(Device device)
    {
        deviceMapper.Save(device);
    }

    public void Disconnect(Device device)
    {
        try
        {
            connectionGateway.Disconnect(device);
            device.IsConnected = false;
            RaiseConnectionStatusChanged(device);

        }
        catch (InfrastructureException ex)
        {
            throw new DomainException(Resources.ErrorFailedToDisconnect, ex);
        }
    }

    private void SubscribeToDeviceDisconnectedEvent()
    {
        connectionGateway.DeviceDisconnected += delegate (object? sender, DeviceDisconnectedEventArgs args)
        {
            args.Device.IsConnected = false;
            RaiseConnectionStatusChanged(args.Device);
        };
    }

    private void RaiseConnectionStatusChanged(Device device)
    {
        ConnectionStatusChanged?.Invoke(this, new ConnectionStatusChangedEventArgs(device));
    }
}

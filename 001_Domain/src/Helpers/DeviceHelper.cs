/*
 * Creates Device objects with placeholder values. Every device starts disconnected and shares the
 * serial number "123456789".
 */
using Domain.Models;

namespace Domain.Helpers;

public static class DeviceHelper
{
    public static Device New(string name = "D 123", string alias = "Device", string ipAddress = "192.168.1.1",
        DateTime? lastConnectionDate = null, ConnectionMode connectionMode = ConnectionMode.Usb)
    {
        return new Device
        {
            ModelName = name,
            Alias = alias,
            IpAddress = ipAddress,
            LastConnectionDate = lastConnectionDate,
            ConnectionMode = connectionMode,
            IsConnected = false,
            SerialNumber = "123456789"
        };
    }

    public static IEnumerable<Device> NewOnes(string namePrefixe = "D", int count = 3)
    {
        var devices = new Device[count];
        for (int i = 0; i < count; i++)
        {
            devices[i] = New(namePrefixe + i.ToString(), $"Device{i}", $"192.168.1.{i + 10}");
        }

        return devices;
    }
}

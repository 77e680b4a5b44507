using Domain.Models;

namespace Presentation.ViewModel.Events;

/// <summary>
/// Message that a newer firmware version is available for a device.
/// </summary>
public class NewDeviceUpdateAvailableEvent(Device device, string newFirmwareVersion)
{
    public Device Device { get; } = device;
    public string NewFirmwareVersion { get; } = newFirmwareVersion;
}

/*
 * Rejects a device whose alias or serial number clashes with a stored device. It loads every
 * stored device once and runs both checks against that list. A clash throws DomainException;
 * success returns nothing.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;
public class DeviceValidator : IDeviceValidator
{
    private readonly IDeviceMapper deviceMapper;

    public DeviceValidator(IDeviceMapper deviceMapper)
    {
        this.deviceMapper = deviceMapper ?? throw new ArgumentNullException(nameof(deviceMapper));
    }

    public void Validate(Device device)
    {
        var existingDevices = deviceMapper.GetAll();
        // The alias is checked first, so a device that clashes on both gets the alias error.
        ValidateAlias(existingDevices, device);
        ValidateSerialNumber(existingDevices, device);
    }

    private void ValidateAlias(IEnumerable<Device> devices, Device device)
    {
        if (devices.Any(d => d.Alias == device.Alias))
        {
            Log.Critical("The chosen alias '" + device.Alias + "' is already associated with another device.");
            throw new DomainException(Resources.DuplicatedDeviceAlias);
        }
    }

    private void ValidateSerialNumber(IEnumerable<Device> devices, Device device)
    {
        // A serial number counts as duplicated only together with the same connection mode: serial
        // S over mode A and S over mode B may coexist, but two devices with S over A may not.
        if (devices.Any(d => d.SerialNumber == device.SerialNumber && device.ConnectionMode == d.ConnectionMode))
        {
            Log.Critical($"A device with this serial number '{device.SerialNumber}' already exists for this connection mode {device.ConnectionMode}.");
            throw new DomainException(Resources.DuplicatedDeviceSerialNumber);
        }
    }
}

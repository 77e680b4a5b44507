/*
 * Wraps the device mapper so that listing, saving and deleting devices are logged, with devices
 * named by model name. Each operation makes one mapper call, and any InfrastructureException
 * becomes a DomainException with a localized message and the mapper exception as its inner cause.
 * Other exception types pass through unchanged.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;

public class DeviceService : IDeviceService
{
    private readonly IDeviceMapper deviceMapper;

    public DeviceService(IDeviceMapper deviceMapper)
    {
        this.deviceMapper = deviceMapper ?? throw new ArgumentNullException(nameof(deviceMapper));
    }

    public IEnumerable<Device> GetAll()
    {
        try
        {
            Log.Debug("Getting all devices.");
            var devices = deviceMapper.GetAll();
            Log.Debug($"{devices.Count()} device(s) were loaded");

            return devices;
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot get devices from device mapper. Exception: {ex}");
            throw NewDomainException(Resources.ErrorGet, ex);
        }
    }

    public void Save(Device device)
    {
        try
        {
            Log.Debug("Trying to save device '" + device.ModelName + "' using device mapper...");
            deviceMapper.Save(device);
            Log.Information("Device saved successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot save device '{device.ModelName}'. Exception: {ex}");
            // The model name appears only in the log. The caller gets the generic localized save
            // error, with the mapper failure inside.
            throw NewDomainException(Resources.ErrorSave, ex);
        }
    }

    public void Delete(Device device)
    {
        try
        {
            Log.Trace("Deleting device '" + device.ModelName + "'");
            deviceMapper.Delete(device);
            Log.Information("Device '" + device.ModelName + "' deleted successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot delete device. Exception: {ex}");
            throw NewDomainException(Resources.ErrorDelete, ex);
        }
    }

    /// <summary>
    /// Used by all three operations so each translated error keeps its original cause attached.
    /// </summary>
    private static DomainException NewDomainException(string message, InfrastructureException innerException)
    {
        return new DomainException(message, innerException);
    }
}

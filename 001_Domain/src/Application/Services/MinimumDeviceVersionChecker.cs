/*
 * Decides whether a device's firmware is older than a minimum version taken from a context object,
 * and logs the outcome. ShouldUpdate rejects a null device, then keeps only the digits and dots of
 * the firmware string and compares the result as a System.Version with the minimum.
 */
using Common.Logging;
using Domain.Models;

namespace Domain.Application.Services;
public class MinimumDeviceVersionChecker : IDeviceVersionChecker
{
    private readonly IDeviceVersionCheckerContext context;

    public MinimumDeviceVersionChecker(IDeviceVersionCheckerContext context)
    {
        this.context = context ?? throw new ArgumentNullException(nameof(context));
    }
    public bool ShouldUpdate(Device device)
    {
        ArgumentNullException.ThrowIfNull(device, nameof(device));

        Log.Information($"Evaluating if the device with FirmwareVersion '{device.FirmwareVersion}' requires an update.");

        if (IsUpdateRequired(device))
        {
            Log.Warning($"Device firmware version does not meet the minimum requirement. Update is required.");
            return true;
        }

        Log.Information($"Device firmware version meets the minimum requirement. Update is not necessary.");
        return false;
    }

    private bool IsUpdateRequired(Device device)
    {
        Log.Debug($"Comparing device firmware version '{device.FirmwareVersion}' with the minimum required version '{context.MinimumRequiredFrimwareVersion}'.");
        var deviceVersion = new Version(GetDeviceVersion(device));
        var minimumVersion = new Version(context.MinimumRequiredFrimwareVersion);
        // Version compares part by part, so 1.10 is newer than 1.9. A missing part counts lower,
        // which makes 1.2 older than 1.2.0.
        return deviceVersion < minimumVersion;
    }

    private static string GetDeviceVersion(Device device)
    {
        // Other characters are dropped without leaving a separator, so v1.2.3-b4 becomes 1.2.34. A
        // string with no digits becomes empty, and the Version constructor throws on that.
        return new string(device.FirmwareVersion.Where(c => char.IsDigit(c) || c == '.').ToArray());
    }
}

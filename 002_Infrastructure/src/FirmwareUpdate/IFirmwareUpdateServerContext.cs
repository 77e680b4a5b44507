namespace Infrastructure.FirmwareUpdate;

/// <summary>
/// Supplies the base address of the firmware update server, the folder that holds
/// firmware-version and firmware.zip.
/// </summary>
public interface IFirmwareUpdateServerContext
{
    string FirmwareUpdateServerAddress { get; }
}

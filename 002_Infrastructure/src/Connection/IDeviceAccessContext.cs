namespace Infrastructure.Connection
{
    /// <summary>
    /// Supplies the device's FTP and TCP ports and its two FTP accounts: the standard one and the one
    /// used for firmware updates. The host is the device's own IP address.
    /// </summary>
    public interface IDeviceAccessContext
    {
        int DeviceFtpPort { get; }
        int DeviceTcpPort { get; }
        string DeviceStandardFtpUser { get; }
        string DeviceStandardFtpPassword { get; }
        string DeviceFirmwareUpdateFtpUser { get; }
        string DeviceFirmwareUpdateFtpPassword { get; }
    }
}

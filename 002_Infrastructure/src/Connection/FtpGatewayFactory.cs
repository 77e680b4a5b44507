using Common.Logging;
using Domain.Models;

namespace Infrastructure.Connection
{
    /// <summary>
    /// Opens FTP gateways to a device's IP address with the port and accounts from the settings.
    /// </summary>
    public class FtpGatewayFactory
    {
        private readonly IDeviceAccessContext deviceAccessContext;

        public FtpGatewayFactory(IDeviceAccessContext deviceAccessContext)
        {
            this.deviceAccessContext = deviceAccessContext ?? throw new ArgumentNullException(nameof(deviceAccessContext));
        }

        public FtpGateway CreateWithStandardAccessFor(Device device)
            => CreateFor(device, deviceAccessContext.DeviceStandardFtpUser, deviceAccessContext.DeviceStandardFtpPassword);

        /// <summary>
        /// The firmware update account lands in the folder where the device looks for the update
        /// image, so relative upload paths point there.
        /// </summary>
        public FtpGateway CreateWithFirmwareUpdateAccessFor(Device device)
            => CreateFor(device, deviceAccessContext.DeviceFirmwareUpdateFtpUser, deviceAccessContext.DeviceFirmwareUpdateFtpPassword);

        private FtpGateway CreateFor(Device device, string user, string password)
        {
            Log.Debug($"Opening FTP connection to {device.IpAddress}:{deviceAccessContext.DeviceFtpPort} as '{user}'");
            return new FtpGateway(device.IpAddress, deviceAccessContext.DeviceFtpPort, user, password);
        }
    }
}

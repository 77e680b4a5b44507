using Common.Logging;
using Domain.Models;

namespace Infrastructure.Connection
{
    /// <summary>
    /// Opens the TCP command connection to a device's IP address on the port from the settings.
    /// </summary>
    public class TcpGatewayFactory
    {
        private readonly IDeviceAccessContext deviceAccessContext;

        public TcpGatewayFactory(IDeviceAccessContext deviceAccessContext)
        {
            this.deviceAccessContext = deviceAccessContext ?? throw new ArgumentNullException(nameof(deviceAccessContext));
        }

        public TcpGateway CreateFor(Device device)
        {
            Log.Debug($"Opening TCP connection to {device.IpAddress}:{deviceAccessContext.DeviceTcpPort}");
            return new TcpGateway(device.IpAddress, deviceAccessContext.DeviceTcpPort);
        }
    }
}

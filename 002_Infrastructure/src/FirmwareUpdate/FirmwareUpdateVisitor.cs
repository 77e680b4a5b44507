/*
 * Sends a local firmware file to the device over FTP, then asks the device over TCP to apply it.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;
using Common.Logging;

namespace Infrastructure.FirmwareUpdate;

internal class FirmwareUpdateVisitor(string filePath) : ConnectionGatewayVisitorBase
{
    private readonly string filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));

    protected override void Visit()
    {
        var remoteFileName = "mt-swu-image-ro-dhcom3bimx6smtproto1.swu";

        Log.Debug("Uploading firmware update file to " + remoteFileName);
        // The file is uploaded under a fixed remote name, and the request comes after the upload
        // so the file is already on the device.
        Ftp.UploadFile(filePath, remoteFileName);

        Log.Debug("Requesting firmware update with file " + remoteFileName);
        Tcp.RequestFirmwareUpdate();
    }
}

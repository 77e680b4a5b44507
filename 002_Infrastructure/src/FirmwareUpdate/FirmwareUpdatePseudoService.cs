using Common.Helpers;
using Common.Logging;
using Domain.Application.Services.Update;
using Domain.Exceptions;
using Domain.Models;
using Infrastructure.Connection;
using System.IO.Compression;

namespace Infrastructure.FirmwareUpdate;

/// <summary>
/// Provides functionality to check for and install firmware updates on devices.
/// </summary>
/// <param name="connectionGateway">The connection gateway used to communicate with devices during the update process.</param>
/// <param name="firmwareUpdateServerContext">Supplies the base address of the update server.</param>
public class FirmwareUpdatePseudoService(ConnectionGateway connectionGateway, IFirmwareUpdateServerContext firmwareUpdateServerContext) : IFirmwareUpdateService
{
    private readonly string UpdateInfoUrl = firmwareUpdateServerContext.FirmwareUpdateServerAddress.TrimEnd('/') + "/firmware-version";
    private readonly string UpdateZipUrl = firmwareUpdateServerContext.FirmwareUpdateServerAddress.TrimEnd('/') + "/firmware.zip";

    private readonly ConnectionGateway connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));

    /// <summary>
    /// Retrieves information about the latest firmware update for the specified device.
    /// </summary>
    /// <remarks>The returned information can be used to determine if the device is up to date and to obtain
    /// the latest firmware version.</remarks>
    /// <param name="device">The device for which to check for firmware updates. Must not be null.</param>
    /// <returns>A FirmwareUpdateInfo object containing details about the latest available firmware update for the specified device.</returns>
    public FirmwareUpdateInfo GetLatestUpdate(Device device)
    {
        var latestVersion = GetLatestVersionNumber();

        return new FirmwareUpdateInfo
        {
            IsUpToDate = device.FirmwareVersion == latestVersion,
            Version = latestVersion
        };
    }

    private string GetLatestVersionNumber()
    {
        Log.Debug("Getting latest firmware version number");
        using var httpClient = new HttpClient();
        var response = httpClient.GetStringAsync(UpdateInfoUrl).Result;
        var latestVersion = response
                                .Split('\n')
                                .First()
                                .Trim();

        Log.Debug("Latest version number '" + latestVersion + "'");
        return latestVersion;
    }

    /// <summary>
    /// Updates the firmware of the specified device using a local update file.
    /// </summary>
    /// <param name="device">The device to update. Cannot be null.</param>
    /// <param name="filePath">The path to the firmware file on the local file system. Must point to a valid firmware update file.</param>
    public void UpdateFromLocal(Device device, string filePath)
    {
        Log.Debug($"Updating firmware for device '{device.Alias}' with update file '{filePath}'");
        var updateVisitor = new FirmwareUpdateVisitor(filePath);

        // Cannot auto connect due to device firmware update process
        connectionGateway.ConnectForFirmwareUpdate(device);
        Log.Debug("Connected to device for firmware update");

        connectionGateway.Accept(updateVisitor, device);
        Log.Debug("Firmware update process completed");

        connectionGateway.Disconnect(device);
        Log.Debug("Disconnected from device after firmware update");
    }

    /// <summary>
    /// Updates the firmware of the specified device using an update zip file downloaded from a network.
    /// </summary>
    /// <param name="device">The device to update. The device must be reachable over the network and support firmware updates using the provided
    /// file.</param>
    public void UpdateFromNetwork(Device device)
    {
        Log.Debug("Starting network firmware update for device '" + device.Alias + "'");
        try
        {
            TryUpdateFromNetwork(device);
            Log.Debug("Network firmware update completed successfully");
        }
        catch (Exception e)
        {
            Log.Critical("Network firmware update failed for device '" + device.Alias + "': " + e.Message);
            throw;
        }
    }

    private void TryUpdateFromNetwork(Device device)
    {
        Log.Debug("Attempting to download and apply firmware update from network");
        var file = DownloadUpdateZipFile();

        var unzippedDirectoryPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Log.Debug("Extracting firmware update zip file to '" + unzippedDirectoryPath + "'");
        ZipFile.ExtractToDirectory(file, unzippedDirectoryPath);

        var updateFile = Directory.GetFiles(unzippedDirectoryPath)
                                  .Single(f => f.ToLower().EndsWith(".swu"));
        Log.Debug("Firmware update file located at '" + updateFile + "'");

        UpdateFromLocal(device, updateFile);

        Log.Debug($"Cleaning up temporary files: '{file}' and '{unzippedDirectoryPath}'");
        File.Delete(file);
        Directory.Delete(unzippedDirectoryPath, true);
    }

    private string DownloadUpdateZipFile()
    {
        Log.Debug("Downloading firmware update zip file");
        var zipPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        using var httpClient = new HttpClient();
        using var response = httpClient.GetAsync(UpdateZipUrl, HttpCompletionOption.ResponseHeadersRead).Result;

        if (!response.IsSuccessStatusCode)
        {
            Log.Critical("Failed to download firmware update zip file");
            throw new InfrastructureException("Failed to download firmware update.");
        }

        Log.Debug("Firmware update zip file downloaded successfully");
        using var fs = new FileStream(zipPath, FileMode.Create, FileAccess.Write, FileShare.None);
        response.Content.ReadAsStreamAsync().Result.CopyTo(fs);

        Log.Debug("Firmware update zip file saved to '" + zipPath + "'");
        return zipPath;
    }
}

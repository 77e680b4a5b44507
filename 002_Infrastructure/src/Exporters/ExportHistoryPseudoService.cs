using Common.Archivers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.History;
using Infrastructure.Connection;
using Common.Logging;

namespace Infrastructure.Exporters;

public class ExportHistoryPseudoService(
    IArchiver archiver,
    IDeviceSerializer deviceSerializer,
    ConnectionGateway connectionGateway) :
        IExportService<HistoryDeviceMarker>
{
    private readonly IDeviceSerializer deviceSerializer = deviceSerializer ?? throw new ArgumentNullException(nameof(deviceSerializer));
    private readonly IArchiver archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
    private readonly ConnectionGateway connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
    private string? tempSourceDirectory;

    /// <summary>
    /// Exports the history data for the specified device to a compressed archive file.
    /// </summary>
    /// <remarks>Any critical errors encountered during export are logged before being rethrown as infrastructure exceptions.</remarks>
    /// <param name="device">The device for which to export history data. Cannot be null.</param>
    /// <param name="archiveFilePath">The file path where the history archive will be created. The path must be valid and accessible for writing.</param>
    /// <param name="_ignored">An object used to mark the history content being exported.</param>
    public void Export(HistoryDeviceMarker _ignored, Device device, string archiveFilePath)
    {
        try
        {
            Log.Information("Export started");

            tempSourceDirectory = GetSourcePath(device);
            Log.Debug("Source path: " + tempSourceDirectory);

            SerializeDevice(device, tempSourceDirectory);

            archiver.CreateFormDirectory(tempSourceDirectory, archiveFilePath);

            Log.Information("Export completed successfully");
        }
        catch (Exception e)
        {
            Log.Critical("An error occurred during export");
            Log.Critical(e);
            throw new InfrastructureException("An error occurred during export", e);
        }
    }

    private static void DeleteSourceDirectory(string directoryPath)
    {
        if (Directory.Exists(directoryPath))
        {
            Directory.Delete(directoryPath, true);
        }
    }

    private string GetSourcePath(Device device)
    {
        var visitor = new ExportHistoryVisitor();
        connectionGateway.Accept(visitor, device);

        var dirPath = visitor.ExportedDirectoryPath!;

        Log.Debug("History directory path: " + dirPath);
        return dirPath;
    }

    private void SerializeDevice(Device device, string directoryPath)
    {
        var fileName = $"{device.Id}.json";
        var filePath = Path.Combine(directoryPath, fileName);
        deviceSerializer.SerializeToFile(device, filePath);
    }
}

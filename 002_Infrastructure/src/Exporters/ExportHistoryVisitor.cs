/*
 * Downloads the device's "/tests/" directory over FTP into a temp "HistoryBackup" folder and turns
 * any failure into InfrastructureException. ExportHistoryPseudoService passes this visitor to
 * ConnectionGateway.Accept and reads ExportedDirectoryPath. It then writes the device JSON into
 * that folder and archives the whole folder.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;
using Domain.Exceptions;
using Common.Logging;
using Common.Helpers;

namespace Infrastructure.Exporters;

internal class ExportHistoryVisitor : ConnectionGatewayVisitorBase
{
    private const string HistoryDirectoryName = "HistoryBackup";
    public string? ExportedDirectoryPath { get; private set; }
    protected override void Visit()
    {
        try
        {
            Log.Trace("Trying to export history...");
            TryVisit();
            Log.Trace("History exported successfully.");
        }
        catch (Exception e)
        {
            Log.Critical("Failed to export history");
            Log.Critical(e);
            throw new InfrastructureException("Failed to export history to " + ExportedDirectoryPath, e);
        }
    }

    private void TryVisit()
    {
        // History will be exported to a temp directory

        var dirPath = Path.Combine(Path.GetTempPath(), HistoryDirectoryName);

        // Removing the old backup first keeps files from an earlier export out of the new archive.
        ClearDirectory(dirPath);

        var destinationPath = Path.Combine(dirPath, "tests");
        ExportHistory("/tests/", destinationPath);
        // The parent folder is exposed, not its "tests" subfolder, so the archive keeps "tests" as
        // a top-level entry next to the device file.
        ExportedDirectoryPath = dirPath;
    }

    private static void ClearDirectory(string historyDirectoryPath)
    {
        if (Directory.Exists(historyDirectoryPath))
        {
            Directory.Delete(historyDirectoryPath, true);
        }
    }

    private void ExportHistory(string sourceFilePath, string destinationFilePath)
    {
        Log.Debug($"Exporting History from '{sourceFilePath}' to '{destinationFilePath}'");
        Ftp.DownloadDirectory(sourceFilePath, destinationFilePath);
        Log.Debug("History exported to '" + destinationFilePath + "'");
    }
}

/*
 * Downloads one visual inspection definition over FTP into a freshly emptied temp folder and
 * records the local file path. Visit logs any failure and wraps it in InfrastructureException.
 * TryVisit resolves the remote and local paths, downloads, and only then sets ExportedFilePath.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;
using Domain.Exceptions;
using Domain.Models.VisualInspections;
using Common.Logging;
using Common.Helpers;

namespace Infrastructure.Exporters;

internal class ExportVisualInspectionVisitor(VisualInspection visualInspection) : ConnectionGatewayVisitorBase
{
    private readonly VisualInspection visualInspection = visualInspection ?? throw new ArgumentNullException(nameof(visualInspection));
    /// <summary>
    /// Stays null until a download finishes. The failure message reads this property, so a failed
    /// first run reports no path.
    /// </summary>
    public string? ExportedFilePath { get; private set; }
    private const string ExportDirectory = "MTT2ExportVisualInspection";

    protected override void Visit()
    {
        try
        {
            Log.Trace("Exporting visual inspection " + visualInspection.Name + "...");
            TryVisit();
            Log.Trace("Export successful.");
        }
        catch (Exception e)
        {
            Log.Critical("Failed to export visual inspection '" + visualInspection.Name + "'");
            Log.Critical(e);
            throw new InfrastructureException("Failed to export visual inspection to " + ExportedFilePath, e);
        }
    }

    private void TryVisit()
    {
        var sourcePath = GetSourceFilePath();
        var destinationPath = GetDestinationFilePath();
        ExportVisualInspection(sourcePath, destinationPath);
        ExportedFilePath = destinationPath;
    }

    private string GetSourceFilePath()
    {
        // The path is relative to "/definitions/visual_inspections/", so "sub/vi.json" is fetched
        // from "/definitions/visual_inspections/sub/vi.json".
        return Path.Combine("/definitions/visual_inspections/", visualInspection.LowLevelFileName);
    }

    private string GetDestinationFilePath()
    {
        // Only the last segment is kept locally: "sub/vi.json" becomes
        // "<temp>/MTT2ExportVisualInspection/vi.json", so subfolders are flattened.
        return Path.Combine(GetDestinationFolderPath(), Path.GetFileName(visualInspection.LowLevelFileName));
    }

    private static string GetDestinationFolderPath()
    {
        var path = Path.Combine(Path.GetTempPath(), ExportDirectory);

        // The delete and recreate leave the folder empty before each download, which drops the
        // files of any earlier export.
        if (DirectoryHelper.Exists(path))
        {
            Directory.Delete(path, true);
        }

        DirectoryHelper.CreateDirectoryIfNotExisting(path);

        return path;
    }

    private void ExportVisualInspection(string sourcePath, string destinationPath)
    {
        Log.Debug($"Exporting visual inspection '{visualInspection.Name}' from '{sourcePath}' to '{destinationPath}'");
        Ftp.DownloadFile(sourcePath, destinationPath);
        Log.Debug($"Visual inspection '{visualInspection.Name}' exported to '{destinationPath}'");
    }
}

/*
 * Copies an automatic script's whole folder from the device over FTP into a fresh temp folder and
 * exposes where it landed. Visit logs any failure and rethrows it as InfrastructureException.
 * TryVisit works out the remote source folder and the local destination, downloads, and only then
 * sets ExportedAutomaticScriptFolderPath.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;
using Domain.Exceptions;
using Domain.Models.AutomaticScripts;
using Common.Helpers;
using Common.Logging;

namespace Infrastructure.Exporters;

internal class ExportAutomaticScriptVisitor(AutomaticScript automaticScript) : ConnectionGatewayVisitorBase
{
    /// <summary>
    /// Stays null until a download finishes, so when a fresh instance fails, the exception message
    /// ends with an empty path.
    /// </summary>
    public string? ExportedAutomaticScriptFolderPath { get; private set; }
    private readonly AutomaticScript automaticScript = automaticScript ?? throw new ArgumentNullException(nameof(automaticScript));
    private const string AutomaticScriptExportDirectoryName = "MTT2ExportAutomaticScript";

    protected override void Visit()
    {
        try
        {
            Log.Trace("Trying to export automatic script...");
            TryVisit();
            Log.Trace("Automatic script exported successfully.");
        }
        catch (Exception e)
        {
            Log.Critical("Failed to Download automatic script '" + automaticScript.Name + "'");
            Log.Critical(e);
            throw new InfrastructureException("Failed to export automatic script to " + ExportedAutomaticScriptFolderPath, e);
        }
    }

    private void TryVisit()
    {
        var sourcePath = GetSourceFilePath();
        var destinationFolderPath = GetDestinationFilePath();
        ExportProfile(sourcePath, destinationFolderPath);
        ExportedAutomaticScriptFolderPath = destinationFolderPath;
    }

    private string GetSourceFilePath()
    {
        // The source is the folder that holds the script file: a LowLevelFilePath of
        // "/scripts/abc/SQD_1.json" gives "/scripts/abc".
        return Path.GetDirectoryName(automaticScript.LowLevelFilePath)!;
    }

    private string GetDestinationFilePath()
    {
        var folderPath = GetDestinationFolderPath();

        // Still keep the folder name of the downloaded script.
        var localFolderPath = Path.GetDirectoryName(automaticScript.LowLevelFilePath)!;

        // In the same example, the destination becomes "<temp>/MTT2ExportAutomaticScript/abc".
        return Path.Combine(folderPath, Path.GetFileName(localFolderPath));
    }

    private string GetDestinationFolderPath()
    {
        var path = Path.Combine(Path.GetTempPath(), AutomaticScriptExportDirectoryName);

        // The export folder is deleted recursively first, so each export replaces whatever an
        // earlier export left there.
        if (DirectoryHelper.Exists(path))
        {
            Directory.Delete(path, true);
        }

        DirectoryHelper.CreateDirectoryIfNotExisting(path);

        return path;
    }

    private void ExportProfile(string sourceFilePath, string destinationFilePath)
    {
        Log.Debug($"Exporting automatic script '{automaticScript.Name}' from '{sourceFilePath}' to '{destinationFilePath}'");
        Ftp.DownloadDirectory(sourceFilePath, destinationFilePath);
        Log.Debug($"Automatic script '{automaticScript.Name}' exported to '{destinationFilePath}'");
    }
}

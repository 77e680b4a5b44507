/*
 * Downloads one profile file from the device's profile store over FTP into a freshly emptied temp
 * folder and records the local file path. Visit logs any failure and rethrows it as
 * InfrastructureException. TryVisit builds both paths, downloads, then sets
 * ExportedProfileFilePath, which stays null if the download fails.
 */
using Infrastructure.Connection;
using Infrastructure.Mappers;
using Domain.Exceptions;
using Domain.Models;
using Common.Helpers;
using Common.Logging;

namespace Infrastructure.Exporters;

internal class ExportProfileVisitor(Profile profile) : ConnectionGatewayVisitorBase
{
    private const string ProfileExportDirectoryName = "MTT2ExportProfile";
    private readonly Profile profile = profile ?? throw new ArgumentNullException(nameof(profile));
    public string? ExportedProfileFilePath { get; private set; }

    protected override void Visit()
    {
        try
        {
            Log.Trace("Trying to export profile...");
            TryVisit();
            Log.Trace("Profile exported successfully.");
        }
        catch (Exception e)
        {
            Log.Critical("Failed to Download profile '" + profile.Name + "'");
            Log.Critical(e);
            throw new InfrastructureException("Failed to export profile to " + ExportedProfileFilePath, e);
        }
    }

    private void TryVisit()
    {
        var sourcePath = GetSourceFilePath();
        var destinationPath = GetDestinationFilePath();
        ExportProfile(sourcePath, destinationPath);
        ExportedProfileFilePath = destinationPath;
    }

    private string GetSourceFilePath()
    {
        // The remote folder already ends with "/", so a LowLevelFileName of "p1.json" gives
        // "/profilemanagement/profiles/p1.json".
        return Path.Combine("/profilemanagement/profiles/", profile.LowLevelFileName);
    }

    private string GetDestinationFilePath()
    {
        // The local copy keeps the same file name: "<temp>/MTT2ExportProfile/p1.json".
        return Path.Combine(GetDestinationFolderPath(), profile.LowLevelFileName);
    }

    private string GetDestinationFolderPath()
    {
        var path = Path.Combine(Path.GetTempPath(), ProfileExportDirectoryName);

        // The recursive delete clears files left by any earlier profile export before the folder
        // is recreated.
        if (DirectoryHelper.Exists(path))
        {
            Directory.Delete(path, true);
        }

        DirectoryHelper.CreateDirectoryIfNotExisting(path);

        return path;
    }

    private void ExportProfile(string sourceFilePath, string destinationFilePath)
    {
        Log.Debug($"Exporting profile '{profile.Name}' from '{sourceFilePath}' to '{destinationFilePath}'");
        // Only a single file is fetched here, whereas the automatic script export downloads a
        // whole directory.
        Ftp.DownloadFile(sourceFilePath, destinationFilePath);
        Log.Debug($"Profile '{profile.Name}' exported to '{destinationFilePath}'");
    }
}

/*
 * Replaces the local history folder with the contents of an archive. The archive is first
 * extracted into a uniquely named staging folder. Only then is the local history emptied and the
 * extracted top-level entries moved in. The staging folder is removed whether or not this
 * succeeds, and every error is logged and rethrown as InfrastructureException.
 */
using Domain.Application.Services;
using Domain.Exceptions;
using Common.Archivers;
using Domain.Application.Mappers;
using Common.Helpers;
using Common.Logging;

namespace Infrastructure.Exporters;

public class HistoryImportPseudoService(
    IArchiver archiver,
    ILocalHistoryContext context) : IImportService
{
    private readonly IArchiver archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
    private readonly ILocalHistoryContext context = context ?? throw new ArgumentNullException(nameof(context));

    /// <summary>
    /// Imports an archive file into the local history context, replacing any existing history data.
    /// </summary>
    /// <param name="archiveFilePath">The file system path to the archive file to import. Must reference a valid archive containing history data.</param>
    public void Import(string archiveFilePath)
    {
        try
        {
            Log.Information("Import started");

            // Trimming the separator makes the staging folder a sibling, not a child:
            // "C:\data\history\" yields "C:\data\history.import-" plus 32 hex digits. Sitting
            // beside the target keeps it on the same volume, which Directory.Move needs.
            var stagingDirectory = Path.TrimEndingDirectorySeparator(context.LocalHistoryDirectory) + ".import-" + Guid.NewGuid().ToString("N");
            try
            {
                // The local history is cleared only once the archive has been extracted.
                DirectoryHelper.CreateDirectoryIfNotExisting(stagingDirectory);
                archiver.ExtractArchive(archiveFilePath, stagingDirectory);
                CleanLocalHistory(context.LocalHistoryDirectory);
                MoveDirectoryContents(stagingDirectory, context.LocalHistoryDirectory);
            }
            finally
            {
                if (Directory.Exists(stagingDirectory))
                    Directory.Delete(stagingDirectory, true);
            }

            Log.Information("Import completed successfully");
        }
        catch (Exception e)
        {
            Log.Critical("An error occurred during import");
            Log.Critical(e);
            throw new InfrastructureException("An error occurred during import", e);
        }
    }

    private static void MoveDirectoryContents(string sourceDirectory, string targetDirectory)
    {
        // Only top-level entries are moved, and each subfolder goes with all its contents.
        // Directory.Move and File.Move throw if the destination name already exists, so the target
        // has to be cleared first.
        foreach (var directory in Directory.GetDirectories(sourceDirectory))
            Directory.Move(directory, Path.Combine(targetDirectory, Path.GetFileName(directory)));
        foreach (var file in Directory.GetFiles(sourceDirectory))
            File.Move(file, Path.Combine(targetDirectory, Path.GetFileName(file)));
    }

    private static void CleanLocalHistory(string measuresDirectory)
    {
        // Creating the folder first lets the clear and the later moves work on a first import,
        // when no history folder exists yet.
        DirectoryHelper.CreateDirectoryIfNotExisting(measuresDirectory);
        DirectoryHelper.ClearDirectory(measuresDirectory);
    }
}

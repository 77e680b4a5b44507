/*
 * Packs a folder into a zip file and unpacks a zip file into a folder, using
 * System.IO.Compression.ZipFile.
 */
using System.IO.Compression;

namespace Common.Archivers;

/// <summary>
/// Zip archives, overwriting an existing archive or existing extracted files.
/// </summary>
public class Archiver : IArchiver
{
    public void CreateFormDirectory(string sourceDirectoryPath, string destinationArchiveFilePath)
    {
        // ZipFile.CreateFromDirectory throws when the destination file already exists, so an
        // earlier archive is deleted first.
        if (File.Exists(destinationArchiveFilePath))
            File.Delete(destinationArchiveFilePath);
        ZipFile.CreateFromDirectory(sourceDirectoryPath, destinationArchiveFilePath);
    }

    public void ExtractArchive(string sourceArchiveFilePath, string destinationDirectoryPath)
        => ZipFile.ExtractToDirectory(sourceArchiveFilePath, destinationDirectoryPath, overwriteFiles: true);
}

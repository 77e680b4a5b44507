/*
 * Contract for packing a directory into an archive file and unpacking an archive back into a
 * directory.
 */
namespace Common.Archivers;

public interface IArchiver
{
    void CreateFormDirectory(string sourceDirectoryPath, string destinationArchiveFilePath);

    void ExtractArchive(string sourceArchiveFilePath, string destinationDirectoryPath);
}

namespace Common.Helpers;

public static class DirectoryHelper
{
    public static void CreateDirectoryIfNotExisting(string path)
    {
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);
    }

    public static bool Exists(string path) => Directory.Exists(path);

    /// <summary>
    /// Deletes every file and sub-folder, keeping the folder itself.
    /// </summary>
    public static void ClearDirectory(string path)
    {
        var directory = new DirectoryInfo(path);
        if (!directory.Exists)
            return;
        foreach (var file in directory.GetFiles())
            file.Delete();
        foreach (var subDirectory in directory.GetDirectories())
            subDirectory.Delete(true);
    }

    /// <summary>
    /// The files of the folder (not its sub-folders) whose extension is <paramref name="extension"/>, e.g. ".json".
    /// </summary>
    public static IEnumerable<string> GetFilesByExtension(string directory, string extension)
        => Directory.GetFiles(directory).Where(path => string.Equals(Path.GetExtension(path), extension, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The one file of that extension in the folder; throws when there is none or more than one.
    /// </summary>
    public static string GetSingleFileByExtension(string directory, string extension)
        => GetFilesByExtension(directory, extension).Single();
}

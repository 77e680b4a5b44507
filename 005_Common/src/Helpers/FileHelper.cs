using System.Text;

namespace Common.Helpers;

public static class FileHelper
{
    public static void DeleteIfExisting(string path)
    {
        if (File.Exists(path))
            File.Delete(path);
    }

    public static string ReadFile(string path) => File.ReadAllText(path, Encoding.UTF8);

    /// <summary>
    /// Writes the content, creating the folder when missing and replacing an existing file.
    /// </summary>
    public static void WriteFile(string path, string content)
    {
        var directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
        File.WriteAllText(path, content, Encoding.UTF8);
    }
}

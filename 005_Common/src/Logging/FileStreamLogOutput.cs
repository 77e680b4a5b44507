namespace Common.Logging;

/// <summary>
/// Appends log lines to a file, each prefixed with the date and/or time when asked and with the level.
/// </summary>
public sealed class FileStreamLogOutput : ILogOutput
{
    private readonly StreamWriter writer;

    public FileStreamLogOutput(string path)
    {
        var directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(directory))
            Directory.CreateDirectory(directory);
        writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
    }

    public LogLevels MinimumLevel { get; set; } = LogLevels.Information;

    public bool ShowDate { get; set; }

    public bool ShowTime { get; set; }

    public void Print(string text, LogLevels logLevel)
    {
        var now = DateTime.Now;
        var prefix = (ShowDate ? now.ToString("yyyy-MM-dd ") : "") + (ShowTime ? now.ToString("HH:mm:ss.fff ") : "");
        writer.WriteLine($"{prefix}[{logLevel}] {text}");
    }

    public void Dispose() => writer.Dispose();
}

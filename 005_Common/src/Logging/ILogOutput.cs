/*
 * Log destination with its own minimum level and date and time display settings.
 */
namespace Common.Logging;

public interface ILogOutput : IDisposable
{
    LogLevels MinimumLevel { get; }

    bool ShowDate { get; }

    bool ShowTime { get; }

    void Print(string text, LogLevels logLevel);
}

/*
 * Keeps a process-wide list of log outputs and sends each message to them under one lock, so
 * adding, disposing and writing never overlap. Before filtering, a message is joined to its
 * optional inner message.
 */
namespace Common.Logging;

/// <summary>
/// Process-wide logger: each message goes to every registered output whose minimum level it reaches.
/// </summary>
public static class Log
{
    /// <summary>
    /// Guards the output list; Print runs while this is held, so each output gets one message at a
    /// time.
    /// </summary>
    private static readonly object sync = new();

    private static readonly List<ILogOutput> outputs = new();

    public static void AddOutput(ILogOutput output)
    {
        lock (sync)
            outputs.Add(output);
    }

    /// <summary>
    /// Disposes and forgets every output; later messages go nowhere until AddOutput registers new
    /// ones.
    /// </summary>
    public static void DisposeOutputs()
    {
        lock (sync)
        {
            foreach (var output in outputs)
                output.Dispose();
            outputs.Clear();
        }
    }

    public static void Trace(string message, string innerMessage = "") => Write(LogLevels.Trace, message, innerMessage);

    public static void Debug(string message, string innerMessage = "") => Write(LogLevels.Debug, message, innerMessage);

    public static void Information(string message, string innerMessage = "") => Write(LogLevels.Information, message, innerMessage);

    public static void Warning(string message, string innerMessage = "") => Write(LogLevels.Warning, message, innerMessage);

    public static void Critical(string message, string innerMessage = "") => Write(LogLevels.Critical, message, innerMessage);

    /// <summary>
    /// Logs an exception with its stack trace; isUserNotified tells whether the user was shown the error.
    /// </summary>
    public static void Critical(Exception exception, bool isUserNotified = false)
        => Write(LogLevels.Critical, exception.ToString(), isUserNotified ? "The user was notified." : "");

    private static void Write(LogLevels level, string message, string innerMessage)
    {
        // E.g. Critical(exception, true) gives the exception text followed by " The user was
        // notified.".
        var text = string.IsNullOrEmpty(innerMessage) ? message : $"{message} {innerMessage}";
        lock (sync)
        {
            foreach (var output in outputs)
            {
                // An output set to LogLevels.None gets nothing; otherwise a message passes when
                // its level is at or above the output's minimum in the enum's numeric order.
                if (output.MinimumLevel != LogLevels.None && level >= output.MinimumLevel)
                    output.Print(text, level);
            }
        }
    }
}

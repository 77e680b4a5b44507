/*
 * Log severities ordered by numeric value, from None (0) up to Critical (5).
 */
namespace Common.Logging;

public enum LogLevels
{
    None,
    Trace,
    Debug,
    Information,
    Warning,
    Critical
}

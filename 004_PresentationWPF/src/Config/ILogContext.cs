/*
 * Gives read-only access to the configured log level.
 */
using Common.Logging;

namespace Presentation.WPF.Config
{
    internal interface ILogContext
    {
        LogLevels LogLevel { get; }
    }
}

/*
 * Runs a parser, and if it throws anything, logs a warning with the exception message and returns
 * the supplied default instead.
 */
#region Usings

using System.Text.Json.Nodes;
using Common.Logging;

#endregion

namespace Infrastructure.Mappers.SettingsMapping;

public static class SettingsExtensions
{
    public static T ParseOrDefault<T>(Func<T> parser, Func<T> defaultSettingsSelector)
    {
        try
        {
            return parser();
        }
        catch (Exception ex)
        {
            // typeof(T).Name labels both log entries, for example 'RCDPulse' when pulse settings
            // fail.
            var name = typeof(T).Name;
            Log.Warning($"Failed to parse settings '{name}'", ex.Message);
            Log.Information($"Settings of '{name}' will be replaced by default values.", "");

            return defaultSettingsSelector();
        }
    }
}

using System.Globalization;

namespace Common.Helpers;

/// <summary>
/// Dates and times written in the patterns of a given culture.
/// </summary>
public static class DateTimeExtensionsCultureSpecific
{
    public static string ToLocalizedShortDate(this DateTime dateTime, CultureInfo culture) => dateTime.ToString("d", culture);

    public static string ToLocalizedShortTime(this DateTime dateTime, CultureInfo culture) => dateTime.ToString("t", culture);

    public static string ToLocalizedShortDateTime(this DateTime dateTime, CultureInfo culture) => dateTime.ToString("g", culture);

    /// <summary>
    /// The short date and the time with seconds, with separators a file name can hold.
    /// </summary>
    public static string ToLocalizedTimeStamp(this DateTime dateTime, CultureInfo culture)
        => $"{dateTime.ToString("d", culture)} {dateTime.ToString("HH-mm-ss", culture)}".Replace('/', '-').Replace(':', '-');
}

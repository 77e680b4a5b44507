using Domain.Models.Profiles.SharedTypes;

namespace Presentation.ViewModel.Helpers;

/// <summary>
/// Maps DateFormat values to localized labels and back; the reverse lookup compares against the
/// current resource text, so a label saved under another culture will throw.
/// </summary>
public static class DateFormatProvider
{
    public static IEnumerable<string> GetDateFormats()
    {
        return
        [
            Languages.Resources.DDMMYYYY,
            Languages.Resources.MMDDYYYY,
            Languages.Resources.YYYYMMDD
        ];
    }

    public static string ToResourceString(this DateFormat dateFormat)
    {
        return dateFormat switch
        {
            DateFormat.DDMMYYYY => Languages.Resources.DDMMYYYY,
            DateFormat.MMDDYYYY => Languages.Resources.MMDDYYYY,
            DateFormat.YYYYMMDD => Languages.Resources.YYYYMMDD,
            _ => throw new ArgumentOutOfRangeException(nameof(dateFormat), dateFormat, null)
        };
    }
    
    /// <summary>
    /// Unknown or null text throws ArgumentException rather than falling back to a default format.
    /// </summary>
    public static DateFormat GetDateFormatFrom(string dateFormat)
    {
        if (dateFormat == Languages.Resources.DDMMYYYY)
        {
            return DateFormat.DDMMYYYY;
        }

        if (dateFormat == Languages.Resources.MMDDYYYY)
        {
            return DateFormat.MMDDYYYY;
        }

        if (dateFormat == Languages.Resources.YYYYMMDD)
        {
            return DateFormat.YYYYMMDD;
        }

        throw new ArgumentException($"Invalid date format resource: {dateFormat}", nameof(dateFormat));
    }
}

/*
 * Maps the DateFormat enum to and from its localized label, and lists the three labels for a
 * picker. A label taken from GetDateFormats or ToResourceString converts back with
 * GetDateFormatFrom.
 */
using Domain.Models.Profiles.SharedTypes;

namespace Presentation.ViewModel.Helpers;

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
        // Values outside the three named members throw ArgumentOutOfRangeException instead of
        // producing a label.
        return dateFormat switch
        {
            DateFormat.DayMonthYear => Languages.Resources.DDMMYYYY,
            DateFormat.MonthDayYear => Languages.Resources.MMDDYYYY,
            DateFormat.YearMonthDay => Languages.Resources.YYYYMMDD,
            _ => throw new ArgumentOutOfRangeException(nameof(dateFormat), dateFormat, null)
        };
    }
    
    /// <summary>
    /// Any text that is not exactly one of the three labels, including null, throws
    /// ArgumentException.
    /// </summary>
    public static DateFormat GetDateFormatFrom(string dateFormat)
    {
        if (dateFormat == Languages.Resources.DDMMYYYY)
        {
            return DateFormat.DayMonthYear;
        }

        if (dateFormat == Languages.Resources.MMDDYYYY)
        {
            return DateFormat.MonthDayYear;
        }

        if (dateFormat == Languages.Resources.YYYYMMDD)
        {
            return DateFormat.YearMonthDay;
        }

        throw new ArgumentException($"Invalid date format resource: {dateFormat}", nameof(dateFormat));
    }
}

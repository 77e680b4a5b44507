/*
 * Formats durations and time-format choices as localized strings and parses them back. A TimeSpan
 * becomes either whole minutes or seconds, and GetTimeSpanFromIntAndUnit turns a value plus one of
 * the strings from GetTimeUnits back into a TimeSpan. GetTimeThresholdsMessageFrom builds a
 * readable "between min and max" message from two spans. The TimeFormat enum and its resource
 * strings map both ways through ToResourceString and GetTimeFormatFrom.
 */
using Domain.Models.Profiles.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class TimeFormatProvider
{
    public static IEnumerable<string> GetTimeUnits()
    {
        return [Resources.SecondsAbbreviation, Resources.MinutesAbbreviation];
    }

    /// <summary>
    /// Minutes are chosen only when the total is an exact multiple of 60 s, so 120 s gives (2,
    /// min), 90 s gives (90, s) and zero gives (0, min); the int cast drops fractions, so 60.5 s
    /// gives (60, s).
    /// </summary>
    public static (int convertedTime, string unit) GetIntAndUnitFromTimeSpan(TimeSpan timeSpan)
    {
        if (timeSpan.Seconds == 0 && timeSpan.TotalSeconds % 60 == 0)
        {
            return ((int)timeSpan.TotalMinutes, Resources.MinutesAbbreviation);
        }
        
        return ((int)timeSpan.TotalSeconds, Resources.SecondsAbbreviation);
    }
    
    /// <summary>
    /// Uses the same minutes rule as the int version but keeps fractions, so 90.5 s gives (90.5,
    /// s).
    /// </summary>
    public static (double convertedTime, string unit) GetDoubleAndUnitFromTimeSpan(TimeSpan timeSpan)
    {
        if (timeSpan.Seconds == 0 && timeSpan.TotalSeconds % 60 == 0)
        {
            return (timeSpan.TotalMinutes, Resources.MinutesAbbreviation);
        }

        return (timeSpan.TotalSeconds, Resources.SecondsAbbreviation);
    }

    /// <summary>
    /// Takes a double even though its name says int, so 1.5 with the minutes string gives 90
    /// seconds; any unit other than the two localized strings throws.
    /// </summary>
    public static TimeSpan GetTimeSpanFromIntAndUnit(double value, string unit)
    {
        if (unit == Resources.MinutesAbbreviation)
        {
            return TimeSpan.FromMinutes(value);
        }

        if (unit == Resources.SecondsAbbreviation)
        {
            return TimeSpan.FromSeconds(value);
        }
        
        throw new ArgumentException("Invalid unit: " + unit, nameof(unit));
    }
    
    /// <summary>
    /// Each bound is rendered on its own and then placed into the localized BetweenXandY format
    /// string.
    /// </summary>
    public static string GetTimeThresholdsMessageFrom(TimeSpan min, TimeSpan max)
    {
        string minSectionMessage = GetTimeThresholdPartFrom(min);
        string maxSectionMessage = GetTimeThresholdPartFrom(max);
        
        return string.Format(Resources.BetweenXandY, minSectionMessage, maxSectionMessage);
    }

    /// <summary>
    /// Builds text such as "1 minute 30 seconds" from the span's Minutes component and its seconds
    /// within the minute, lower-casing the localized unit words.
    /// </summary>
    private static string GetTimeThresholdPartFrom(TimeSpan timeSpan)
    {
        string minutesPluralMessageFormat = Resources.Minutes.ToLower();
        string minutesSingularMessageFormat = Resources.Minute.ToLower();
        string secondsPluralMessageFormat = Resources.Seconds.ToLower();
        string secondsSingularMessageFormat = Resources.Second.ToLower();

        string thresholdPart = string.Empty;

        if (timeSpan.Minutes > 0)
        {
            if (timeSpan.Minutes > 1)
            {
                thresholdPart = $"{timeSpan.Minutes} {minutesPluralMessageFormat}";
            }
            else
            {
                thresholdPart = $"{timeSpan.Minutes} {minutesSingularMessageFormat}";
            }
        }
                    
        // The separating space is added only when a minutes part exists and there are whole
        // seconds to follow.
        if (thresholdPart != string.Empty && timeSpan.Seconds > 0)
        {
            thresholdPart += " ";
        }

        // The cast to decimal keeps the fractional seconds for display, so 1.5 s renders as "1.5
        // seconds".
        decimal seconds = (decimal)timeSpan.TotalSeconds % 60;

        if (seconds > 1)
        {
            thresholdPart += $"{seconds} {secondsPluralMessageFormat}";
        }
        else if (seconds == 1)
        {
            thresholdPart += $"{seconds} {secondsSingularMessageFormat}";
        }
        else if (thresholdPart == string.Empty)
        {
            thresholdPart = $"{seconds} {secondsSingularMessageFormat}";
        }
                    
        return thresholdPart;
    }
    
    /// <summary>
    /// Returns the same two strings that GetTimeFormatFrom accepts.
    /// </summary>
    public static IEnumerable<string> GetTimeFormats()
    {
        return
        [
            Resources.AM_PM,
            Resources._24h
        ];
    }

    /// <summary>
    /// Throws for any enum value outside the two known formats.
    /// </summary>
    public static string ToResourceString(this TimeFormat timeFormat)
    {
        return timeFormat switch
        {
            TimeFormat.AM_PM => Resources.AM_PM,
            TimeFormat._24h => Resources._24h,
            _ => throw new ArgumentOutOfRangeException(nameof(timeFormat), timeFormat, null)
        };
    }

    /// <summary>
    /// This is the inverse of ToResourceString and needs an exact match with one of the localized
    /// strings.
    /// </summary>
    public static TimeFormat GetTimeFormatFrom(string timeFormat)
    {
        if (timeFormat == Resources.AM_PM)
        {
            return TimeFormat.AM_PM;
        }

        if (timeFormat == Resources._24h)
        {
            return TimeFormat._24h;
        }
        
        throw new ArgumentException("Invalid time format resource: " + timeFormat, nameof(timeFormat));
    }
}

/*
 * Turns RCDNoTripDuration values into display labels: a count followed by the localized word for
 * seconds.
 */
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class RCDNoTripDurationProvider
{
    /// <summary>
    /// Built once, before first use. 1 takes the singular resource word and 2 takes the plural one.
    /// </summary>
    private static readonly string OneSecond = $"1 {Resources.Second}";
    private static readonly string TwoSeconds = $"2 {Resources.Seconds}";
    
    public static string ToResourceString(this RCDNoTripDuration duration)
    {
        // Values other than the two named members throw ArgumentOutOfRangeException.
        return duration switch
        {
            RCDNoTripDuration.OneSecond => OneSecond,
            RCDNoTripDuration.TwoSeconds => TwoSeconds,
            _ => throw new ArgumentOutOfRangeException(nameof(duration), duration, null)
        };
    }
}

/*
 * Scales a number by powers of 1000 until it lies in [1, 1000) or the prefix table runs out, then
 * prints it with up to three decimals in the given or current culture.
 */
using System.Globalization;

namespace Common.Helpers;

/// <summary>
/// Writes a number scaled to a metric prefix, e.g. 1500000 with "Ω" gives "1.5 MΩ".
/// </summary>
public static class MetricSuffixFormatter
{
    private static readonly string[] Prefixes = { "p", "n", "µ", "m", "", "k", "M", "G", "T" };

    /// <summary>
    /// Position of the empty prefix, so scaling starts from the plain unit.
    /// </summary>
    private const int UnitIndex = 4;

    public static string ToStringWithMetricSuffix(this double value, string unit = "", CultureInfo? culture = null)
    {
        culture ??= CultureInfo.CurrentCulture;
        int index = UnitIndex;
        double scaled = value;
        // E.g. 1500000 becomes 1500, then 1.5, moving the index from 4 to 6 ("M"); zero skips both
        // loops and prints "0".
        while (scaled != 0 && Math.Abs(scaled) >= 1000 && index < Prefixes.Length - 1)
        {
            scaled /= 1000;
            index++;
        }
        while (scaled != 0 && Math.Abs(scaled) < 1 && index > 0)
        {
            scaled *= 1000;
            index--;
        }
        return $"{Math.Round(scaled, 3).ToString("0.###", culture)} {Prefixes[index]}{unit}".TrimEnd();
    }

    public static string ToStringWithMetricSuffix(this int value, string unit = "", CultureInfo? culture = null)
        => ((double)value).ToStringWithMetricSuffix(unit, culture);
}

using System.Globalization;

namespace Common.Helpers;

public static class StringExtensions
{
    /// <summary>
    /// Parses text typed in the user's culture, as the views' validation rules do.
    /// </summary>
    public static double ToDouble(this string text) => double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture);

    public static int ToInt(this string text) => int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);

    /// <summary>
    /// Removes every occurrence of <paramref name="value"/>.
    /// </summary>
    public static string Remove(this string text, string value) => text.Replace(value, string.Empty);

    public static bool DoesNotStartsWith(this string text, string value) => !text.StartsWith(value);

    /// <summary>
    /// Cuts the text to at most <paramref name="maxLength"/> characters, ending with an ellipsis when cut.
    /// </summary>
    public static string Shorten(this string text, int maxLength)
        => text.Length <= maxLength ? text : text[..(maxLength - 1)] + "…";
}

/*
 * Formats a double in fixed notation, with up to 339 fraction digits and no trailing zeros.
 */
namespace Presentation.ViewModel.Helpers;

public static class DoubleExtensions
{
    public static string ToNonScientificString(this double value)
    {
        return value.ToString($"0.{new string('#', 339)}");
    }
}

/*
 * Parses text-field input as an int or a double and tests its sign or its range. int.TryParse and
 * double.TryParse are called without a culture argument, so they use the current culture. The Not
 * variants simply negate their counterparts.
 */
namespace Presentation.ViewModel.Helpers;

public static class FieldValidator
{
    /// <summary>
    /// Zero is accepted: "0" returns true. "-3", "abc" and null return false.
    /// </summary>
    public static bool InputIsPositiveInteger(string input)
    {
        if (!int.TryParse(input, out int result))
        {
            return false;
        }
        
        return result >= 0;
    }

    public static bool InputIsNotAPositiveInteger(string input)
    {
        return !InputIsPositiveInteger(input);
    }

    /// <summary>
    /// Null, empty and whitespace-only text count as valid, so an optional field passes when left
    /// blank.
    /// </summary>
    public static bool InputIsNullOrPositiveInteger(string input)
    {
        return string.IsNullOrWhiteSpace(input) || InputIsPositiveInteger(input);
    }

    public static bool InputIsNotNullAndNotPositiveInteger(string input)
    {
        return !InputIsNullOrPositiveInteger(input);
    }
    
    /// <summary>
    /// Throws when the text is not an integer, so callers must check parsing first. Both bounds are
    /// inclusive: 5 with min 1 and max 5 is in range.
    /// </summary>
    public static bool InputIsIntegerAndOutOfRange(string input, int min, int max)
    {
        if (!int.TryParse(input, out int value))
        {
            throw new ArgumentException("Input is not a valid integer.");
        }
        
        return value < min || value > max;
    }
    
    public static bool InputIsPositiveDouble(string input)
    {
        if (!double.TryParse(input, out double result))
        {
            return false;
        }
        
        return result >= 0;
    }

    public static bool InputIsNotAPositiveDouble(string input)
    {
        return !InputIsPositiveDouble(input);
    }

    /// <summary>
    /// Throws on text that does not parse. Otherwise it applies the same inclusive bounds check as
    /// IsOutOfRange.
    /// </summary>
    public static bool InputIsDoubleAndOutOfRange(string input, double min, double max)
    {
        if (!double.TryParse(input, out double value))
        {
            throw new ArgumentException("Input is not a valid double.");
        }
        
        return IsOutOfRange(value, min, max);
    }
    
    public static bool IsOutOfRange(double value, double min, double max)
    {
        return value < min || value > max;
    }
    
    public static bool TimeSpanIsOutOfRange(TimeSpan value, TimeSpan min, TimeSpan max)
    {
        return value < min || value > max;
    }
}

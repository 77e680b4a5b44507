using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule for time span values within a specified range.
/// </summary>
internal class TimeSpanDoubleRangeRule : ValidationRule
{
    /// <summary>
    /// Both TimeSpanRange and TimeUnit must be set before validation, because Validate dereferences
    /// them without checks.
    /// </summary>
    private TimeSpanRange _timeSpanRange;
    private TimeUnit _timeUnit;

    /// <summary>
    /// Gets or sets the acceptable range for the time span value.
    /// </summary>
    public TimeSpanRange TimeSpanRange
    {
        get => _timeSpanRange;
        set => _timeSpanRange = value;
    }

    /// <summary>
    /// Gets or sets the unit of the time span value.
    /// </summary>
    public TimeUnit TimeUnit
    {
        get => _timeUnit;
        set => _timeUnit = value;
    }

    /// <summary>
    /// Validates the input time span value based on the specified range rule.
    /// </summary>
    /// <param name="value">The input value to validate.</param>
    /// <param name="cultureInfo">The culture information.</param>
    /// <returns>A <see cref="ValidationResult"/> indicating whether the input value is valid.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A BindingExpression is replaced by the current value of the bound source property.
        var actualValue = GetValueFromBinding(value);

        // Null passes, but an empty string fails parsing and is reported as non-numeric.
        if (actualValue != null)
        {
            // Unlike the other time span rules, fractional amounts are accepted here; the parsed
            // double is passed on despite the int-style name.
            if (double.TryParse(actualValue?.ToString(), out var intValue))
            {
                // A value too large to become a TimeSpan maps to TimeSpan.MaxValue, which then
                // fails the upper bound instead of throwing.
                var timeSpanValue = TryGetTimeSpanFromIntAndUnit(intValue);

                // Both bounds are inclusive and compared as durations, so the same range applies
                // whatever unit is selected.
                if (timeSpanValue < TimeSpanRange.Minimum || timeSpanValue > TimeSpanRange.Maximum)
                {
                    return new ValidationResult(false, Resources.EnterDurationInRange);
                }
            }
            else
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Extracts the value from a binding expression.
    /// </summary>
    /// <param name="value">The binding expression.</param>
    /// <returns>The extracted value.</returns>
    private static object GetValueFromBinding(object value)
    {
        if (value is BindingExpression bindingExpression)
        {
            var dataItem = bindingExpression.DataItem;
            var path = bindingExpression.ParentBinding.Path.Path;

            if (dataItem != null && path != null)
            {
                var propertyInfo = dataItem.GetType().GetProperty(path);

                return propertyInfo.GetValue(dataItem);

            }
        }

        return value;
    }

    /// <summary>
    /// Tries to get a TimeSpan from an integer and unit.
    /// </summary>
    /// <param name="intValue">The integer value.</param>
    /// <returns>The TimeSpan value.</returns>
    private TimeSpan TryGetTimeSpanFromIntAndUnit(double intValue)
    {
        // Conversion of a very large amount, for example 1e300 in any unit, overflows TimeSpan and
        // throws OverflowException.
        try
        {
            return TimeFormatProvider.GetTimeSpanFromIntAndUnit(intValue, TimeUnit.Unit);
        }
        catch (OverflowException)
        {
            // MaxValue is always above any configured Maximum below it, so overflow reports "out
            // of range" rather than crashing validation.
            return TimeSpan.MaxValue;
        }
    }
}

using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule for time span values or empty strings within a specified range.
/// </summary>
internal class TimeSpanOrEmptyRangeRule : ValidationRule
{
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

        // Null and blank input are valid, so the duration may be left unset.
        if (actualValue != null && !string.IsNullOrWhiteSpace(actualValue.ToString()))
        {
            // Only whole numbers are accepted; a value beyond the Int32 range fails here and is
            // reported as "enter an integer".
            if (int.TryParse(actualValue.ToString(), out var intValue))
            {
                // The integer is converted in the selected unit and compared as a duration, so the
                // same range applies whatever unit is chosen.
                var timeSpanValue = TimeFormatProvider.GetTimeSpanFromIntAndUnit(intValue, TimeUnit.Unit);

                // Both bounds are inclusive.
                if (timeSpanValue < TimeSpanRange.Minimum || timeSpanValue > TimeSpanRange.Maximum)
                {
                    return new ValidationResult(false, Resources.EnterDurationInRange);
                }
            }
            else
            {
                // Fractional input such as "1.5" gets the integer message; anything else gets the
                // numeric message.
                if (double.TryParse(actualValue.ToString(), out _))
                {
                    return new ValidationResult(false, Resources.EnterIntegerValue);
                }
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
}

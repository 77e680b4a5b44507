using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule for resistance values within a specified range.
/// </summary>
internal class ResistanceRangeRule : ValidationRule
{
    /// <summary>
    /// Both DoubleRange and Unit must be set before validation, because Validate dereferences them
    /// without checks.
    /// </summary>
    private DoubleRange _DoubleRange;
    private Unit _unit;

    /// <summary>
    /// Gets or sets the acceptable range for the resistance value.
    /// </summary>
    public DoubleRange DoubleRange
    {
        get => _DoubleRange;
        set => _DoubleRange = value;
    }

    /// <summary>
    /// Gets or sets the unit of the resistance value.
    /// </summary>
    public Unit Unit
    {
        get => _unit;
        set => _unit = value;
    }

    /// <summary>
    /// Validates the input resistance value based on the specified range rule.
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
            if (double.TryParse(actualValue?.ToString(), out var resistanceValue))
            {
                // The input is converted to ohms, so DoubleRange bounds are expected in ohms
                // whatever unit the user picked.
                var currentValue = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(resistanceValue, Unit.Value);

                // Both bounds are inclusive; values exactly at Minimum or Maximum pass.
                if (currentValue < DoubleRange.Minimum || currentValue > DoubleRange.Maximum)
                {
                    return new ValidationResult(false, Resources.EnterValueInRange);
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
}

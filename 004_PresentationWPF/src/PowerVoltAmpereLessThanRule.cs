using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule for power values measured in volt-amperes.
/// </summary>
internal class PowerVoltAmpereLessThanRule : ValidationRule
{
    /// <summary>
    /// Threshold, ThresholdUnit and CurrentUnit are read on every Validate call and must all be set
    /// before validation runs.
    /// </summary>
    private Threshold _threshold;
    private Unit _thresholdUnit;
    private Unit _currentUnit;

    /// <summary>
    /// Gets or sets the threshold value.
    /// </summary>
    public Threshold Threshold
    {
        get => _threshold;
        set => _threshold = value;
    }

    /// <summary>
    /// Gets or sets the unit of the threshold value.
    /// </summary>
    public Unit ThresholdUnit
    {
        get => _thresholdUnit;
        set => _thresholdUnit = value;
    }

    /// <summary>
    /// Gets or sets the current unit used for validation.
    /// </summary>
    public Unit CurrentUnit
    {
        get => _currentUnit;
        set => _currentUnit = value;
    }

    /// <summary>
    /// Validates the input value based on volt-ampere power.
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
            if (double.TryParse(actualValue.ToString(), out var voltAmpereValue))
            {
                // If the threshold text does not parse, the limit check is skipped and any numeric
                // input is accepted.
                if (double.TryParse(Threshold.Value, out var thresholdValue))
                {
                    // Both sides are converted to volt-amperes before comparing, so input and
                    // threshold may use different units; for example, entering 1500 against a
                    // threshold of 1 in a unit worth 1000 VA fails.
                    var currentVoltampere = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(voltAmpereValue, CurrentUnit.Value);

                    var currentThreshold = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(thresholdValue, ThresholdUnit.Value);

                    // The bound is exclusive: a value equal to the threshold is rejected.
                    if (currentVoltampere >= currentThreshold)
                    {
                        // The message shows the threshold in its own unit as entered, not the
                        // converted volt-ampere figure.
                        var thresholdConvert = $"{thresholdValue} {ThresholdUnit.Value}";

                        return new ValidationResult(false, string.Format(Resources.EnterNumericValueLessThan, thresholdConvert));
                    }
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

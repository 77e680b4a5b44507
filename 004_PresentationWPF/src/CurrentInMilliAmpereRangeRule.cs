/*
 * Checks that a typed current, converted with the configured unit, lies inside an inclusive
 * numeric range. The input is first resolved from a BindingExpression to the bound property value
 * when needed. It is then parsed as a double, converted and compared against the range bounds.
 * DoubleRange and Unit must be set before validation runs.
 */
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class CurrentInMilliAmpereRangeRule
    : ValidationRule
{
    #region Fields

    private DoubleRange _DoubleRange;
    private Unit _unit;

    #endregion

    #region Properties

    public DoubleRange DoubleRange
    {
        get => _DoubleRange;
        set => _DoubleRange = value;
    }

    public Unit Unit
    {
        get => _unit;
        set => _unit = value;
    }

    #endregion

    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // A null value passes. The range is only tested once a value exists and parses.
        if (valueToValidate != null)
        {
            // The parse uses the thread's current culture, not the cultureInfo argument.
            if (!(double.TryParse(valueToValidate.ToString(), out double typedValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }

            // Valida o valor dentro do range
            var currentValue = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(typedValue, this.Unit.Value);
            // The bounds are inclusive and are compared after conversion. With a range of 0 to
            // 100, a converted figure of exactly 100 passes and 100.01 fails.
            if (currentValue < DoubleRange.Minimum || currentValue > DoubleRange.Maximum)
            {
                // The message carries no bounds, unlike the plain double range rules, which format
                // Minimum and Maximum into theirs.
                return new ValidationResult(false, Resources.EnterValueInRange);
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Reads the bound property by reflection on the data item when WPF hands over a
    /// BindingExpression, using the path as one property name. Otherwise the input is returned
    /// unchanged.
    /// </summary>
    private static object GetValueFromBinding(object value)
    {
        if (value is BindingExpression bindingExpression)
        {
            var dataItem = bindingExpression.DataItem;
            var path = bindingExpression.ParentBinding.Path.Path;
            if (dataItem is not null && path is not null)
            {
                object extractedValue = dataItem.GetType().GetProperty(path).GetValue(dataItem);
                return extractedValue;
            }
        }

        return value;
    }

    #endregion
}

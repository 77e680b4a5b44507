/*
 * Checks that a typed current, converted with the configured unit through the ampere conversion,
 * lies inside an inclusive range. Validate resolves a BindingExpression to the bound value, parses
 * it as a double, converts it and compares it to DoubleRange. It has the same shape as the
 * milliampere range rule; only the conversion call differs, so the range must be given on the
 * ampere scale.
 */
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class CurrentRangeRule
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

        // A null value passes without parsing or range checks.
        if (valueToValidate != null)
        {
            // The parse uses the thread's current culture; text that does not parse gets the
            // generic numeric message.
            if (!(double.TryParse(valueToValidate.ToString(), out double typedValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }

            // Valida o valor dentro do range
            var currentInAmpere = CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(typedValue, this.Unit.Value);
            // Both ends are inclusive. With a range of 0.5 to 2, a converted 2 passes and 2.1
            // fails.
            if (currentInAmpere < DoubleRange.Minimum || currentInAmpere > DoubleRange.Maximum)
            {
                return new ValidationResult(false, Resources.EnterValueInRange);
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// When WPF passes the BindingExpression, this fetches the property named by the binding path
    /// from the data item by reflection. Other input is returned as is.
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

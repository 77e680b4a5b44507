/*
 * Checks that a typed current is strictly below a threshold after converting each number with its
 * own unit. Validate first resolves the raw input to the bound property value, since WPF may pass
 * a BindingExpression. It then parses that value as a double and converts it and the threshold to
 * one scale before comparing them. The three properties must be set, usually from XAML, before
 * validation runs. The rule keeps no other state between calls.
 */
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class CurrentInMilliAmpereLessThanRule
    : ValidationRule
{
    #region Fields

    /// <summary>
    /// Holds the limit as text in its Value. It is parsed again on every call, and if it fails to
    /// parse, the limit check is skipped.
    /// </summary>
    private Threshold _threshold;
    private Unit _thresholdUnit;
    private Unit _currentUnit;

    #endregion

    #region Properties

    public Threshold Threshold
    {
        get => _threshold;
        set => _threshold = value;
    }

    public Unit ThresholdUnit
    {
        get => _thresholdUnit;
        set => _thresholdUnit = value;
    }

    public Unit CurrentUnit
    {
        get => _currentUnit;
        set => _currentUnit = value;
    }


    #endregion

    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // A null value passes without any check, and so does a bound property that is null.
        if (valueToValidate != null)
        {
            // The parse uses the thread's current culture, not the cultureInfo argument.
            if (!(double.TryParse(valueToValidate.ToString(), out double currentValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }

            // Valida valor com ao valor passado por parametro
            if (double.TryParse(this.Threshold.Value, out double thresholdValue))
            {
                // Transfoma o valor em questão e o valor threshold em corrente (mA)
                var currentInMilliAmpere = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(currentValue, this.CurrentUnit.Value);
                // Both numbers go through the same conversion, each with its own unit. Equal
                // converted figures are rejected, because only a strictly smaller current passes.
                var thresholdInMilliAmpere = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(thresholdValue, this.ThresholdUnit.Value);

                // Checa se o valor em questão menor que o valor passado por parametro
                if (currentInMilliAmpere >= thresholdInMilliAmpere)
                {
                    // The message shows the threshold as entered with its unit, not the converted
                    // figure: a threshold of 2.5 reads as "2.5" followed by the unit value's text.
                    var thresholdString = $"{thresholdValue} {this.ThresholdUnit.Value}";
                    return new ValidationResult(false, string.Format(Resources.EnterNumericValueLessThan, thresholdString));
                }
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// At validation steps where WPF passes the BindingExpression, this reads the bound property
    /// from the data item by reflection, taking the whole path as one property name. Any other
    /// input, or a binding without a data item or path, is returned unchanged.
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

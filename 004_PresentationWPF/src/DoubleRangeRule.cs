/*
 * Requires a double inside an inclusive range. Validate resolves a BindingExpression to the bound
 * value, parses it, and compares it with DoubleRange without any unit conversion. DoubleRange must
 * be set before validation runs.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class DoubleRangeRule
    : ValidationRule
{
    #region Fields

    private DoubleRange _DoubleRange;

    #endregion

    #region Properties

    public DoubleRange DoubleRange
    {
        get => _DoubleRange;
        set => _DoubleRange = value;
    }

    #endregion

    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // A null value passes. An empty string does not, because "" fails the parse and gets the
        // numeric message.
        if (valueToValidate != null)
        {
            // The parse uses the thread's current culture, not the cultureInfo argument.
            if (!(double.TryParse(valueToValidate.ToString(), out double typedValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }
            else
            {
                // Valida o valor dentro do range
                if (typedValue < DoubleRange.Minimum || typedValue > DoubleRange.Maximum)
                {
                    // Both bounds are included: with a range of 0 to 1, the inputs 0 and 1 pass
                    // and 1.01 fails. The message lists Minimum and Maximum.
                    return new ValidationResult(false, string.Format(Resources.EnterNumericValueInRange, DoubleRange.Minimum, DoubleRange.Maximum));
                }
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// When WPF passes a BindingExpression, this reads the bound property from the data item by
    /// reflection. Otherwise the input is returned unchanged.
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

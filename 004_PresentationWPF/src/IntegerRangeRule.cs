/*
 * Requires an integer inside an inclusive range. It gives a separate message when the text is a
 * number but not an integer. Validate resolves a BindingExpression to the bound value, tries an
 * int parse, falls back to a double parse only to choose the error message, and then compares the
 * result with IntegerRange.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class IntegerRangeRule
    : ValidationRule
{
    #region Fields

    private IntegerRange _IntegerRange;

    #endregion

    #region Properties

    public IntegerRange IntegerRange
    {
        get => _IntegerRange;
        set => _IntegerRange = value;
    }

    #endregion

    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // A null value passes without any check.
        if (valueToValidate != null)
        {
            if (!(int.TryParse(valueToValidate.ToString(), out int typedValue)))
            {
                // This parse only picks the message. "2.5", or "3000000000", which overflows int,
                // gets the integer message. "abc" gets the numeric message.
                if (double.TryParse(valueToValidate.ToString(), out double _))
                {
                    return new ValidationResult(false, Resources.EnterIntegerValue);
                }

                return new ValidationResult(false, Resources.EnterNumericValue);
            }
            else
            {
                // Valida o valor dentro do range
                if (typedValue < IntegerRange.Minimum || typedValue > IntegerRange.Maximum)
                {
                    return new ValidationResult(false, string.Format(Resources.EnterNumericValueInRange, IntegerRange.Minimum, IntegerRange.Maximum));
                }
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Reads the bound property from the data item by reflection when given a BindingExpression.
    /// Otherwise the input is returned unchanged.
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

/*
 * Accepts an empty or blank entry, and otherwise requires a double inside an inclusive range.
 * Validate resolves a BindingExpression to the bound value, skips all checks for null or
 * whitespace text, and then parses the text and tests it against DoubleRange. DoubleRange must be
 * set before validation runs.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class DoubleOrEmptyRangeRule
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

        // Null, "", and whitespace-only text such as "  " all pass here. This is the one
        // difference from the plain double range rule, which rejects empty text as non-numeric.
        if (valueToValidate != null && !string.IsNullOrWhiteSpace(valueToValidate.ToString()))
        {
            // The parse uses the thread's current culture.
            if (!(double.TryParse(valueToValidate.ToString(), out double typedValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }
            else
            {
                // Valida o valor dentro do range
                if (typedValue < DoubleRange.Minimum || typedValue > DoubleRange.Maximum)
                {
                    // The bounds are inclusive and are formatted into the message. With Minimum 1
                    // and Maximum 10, the inputs 1 and 10 pass, 10.5 fails, and the message lists
                    // 1 and 10.
                    return new ValidationResult(false, string.Format(Resources.EnterNumericValueInRange, DoubleRange.Minimum, DoubleRange.Maximum));
                }
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Resolves a BindingExpression to the bound property value by reflection on its data item,
    /// taking the path as one property name. Otherwise the input is returned unchanged.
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

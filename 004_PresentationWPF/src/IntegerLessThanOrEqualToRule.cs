/*
 * Checks that a typed integer is at most a threshold held as text. Validate resolves a
 * BindingExpression to the bound value, parses both sides as int and allows equality. The rule is
 * public. Threshold must be set before validation runs.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

public class IntegerLessThanOrEqualToRule
    : ValidationRule
{
    #region Fields

    private Threshold _Threshold;

    #endregion

    #region Properties

    public Threshold Threshold
    {
        get => _Threshold;
        set => _Threshold = value;
    }

    #endregion

    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // A null value passes without any check.
        if (valueToValidate != null)
        {
            // Decimal text such as "3.5", and numbers beyond the int range, fail this parse and
            // get the generic numeric message.
            if (!(int.TryParse(valueToValidate.ToString(), out int currentValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }

            // Valida valor com ao valor passado por parametro
            if (int.TryParse(this.Threshold.Value, out int thresholdValue))
            {
                // Checa se o valor em questão menor ou igual ao valor passado por parametro
                if (currentValue > thresholdValue)
                {
                    // Reached only when the input is above the threshold: with a threshold of
                    // "10", the input 10 passes and 11 fails.
                    return new ValidationResult(false, string.Format(Resources.EnterNumericValueLessThanOrEqualTo, this.Threshold.Value));
                }
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Resolves a BindingExpression to the bound property value by reflection on its data item.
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

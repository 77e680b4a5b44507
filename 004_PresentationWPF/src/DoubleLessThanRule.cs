/*
 * Checks that a typed number is strictly below a threshold held as text. Validate resolves a
 * BindingExpression to the bound value, parses both numbers as doubles and compares them without
 * any unit conversion. The rule is public, unlike most of its siblings. Threshold must be set
 * before validation runs.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

public class DoubleLessThanRule
    : ValidationRule
{
    #region Fields

    /// <summary>
    /// Its Value is parsed on every call. If it fails to parse, only the numeric check on the input
    /// remains.
    /// </summary>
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
            // The parse uses the thread's current culture, not the cultureInfo argument.
            if (!(double.TryParse(valueToValidate.ToString(), out double currentValue)))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }

            // Valida valor com ao valor passado por parametro
            if (double.TryParse(this.Threshold.Value, out double thresholdValue)) 
            {
                // Checa se o valor em questão menor que o valor passado por parametro
                if (currentValue >= thresholdValue)
                {
                    // Reached when the input is equal to or above the threshold: with a threshold
                    // of "5", an input of 5 fails and 4.99 passes. The message shows the threshold
                    // text exactly as stored.
                    return new ValidationResult(false, string.Format(Resources.EnterNumericValueLessThan, this.Threshold.Value));
                }
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Resolves a BindingExpression to the bound property value, reading the path as one property
    /// name on the data item's type. Otherwise the input is returned unchanged.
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

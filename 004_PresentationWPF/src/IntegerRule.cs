/*
 * Accepts any value whose text parses as an int, and accepts null. Validate resolves a
 * BindingExpression to the bound value and then asks IsNotInteger, which attempts an int parse on
 * the value's text.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class IntegerRule
    : ValidationRule
{
    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // A null value passes, including a bound property that is null.
        if (valueToValidate != null)
        {
            if (IsNotInteger(valueToValidate))
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Reads the bound property by reflection when WPF passes a BindingExpression. Otherwise the
    /// input is returned unchanged.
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

    /// <summary>
    /// The parse uses the current culture. "2.5" and numbers beyond the int range count as not
    /// integer and get the numeric message.
    /// </summary>
    private static bool IsNotInteger(object value)
    {
        return !int.TryParse(value.ToString(), out int _);
    }

    #endregion
}

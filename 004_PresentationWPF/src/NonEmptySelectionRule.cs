/*
 * Requires a selection whose text is neither null nor blank. Validate resolves a BindingExpression
 * to the bound value first, and only a value with non-whitespace text passes.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class NonEmptySelectionRule
    : ValidationRule
{
    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        var valueToValidate = GetValueFromBinding(value);

        // Null, "", and whitespace-only text all fall through to the failure result.
        if (valueToValidate is not null && !string.IsNullOrWhiteSpace(valueToValidate.ToString()))
        {
            return ValidationResult.ValidResult;
        }
        
        return new ValidationResult(false, Resources.SelectValue);       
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

/*
 * Rejects an alias only when the resolved text is null or empty. When WPF passes a
 * BindingExpression, the rule first reads the bound property value before testing the text.
 */
using Domain.Application.Validators;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class EmptyAliasRule
    : ValidationRule
{
    #region Methods

    /// <summary>
    /// Rejects only a null value or the empty string; whitespace-only text passes.
    /// </summary>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A null bound property gives a null string through the null-conditional call, so it is
        // rejected the same way as "".
        if (string.IsNullOrEmpty(GetValueFromBinding(value)?.ToString()))
        {
            return new ValidationResult(false, Resources.AliasShouldNotBeEmpty);
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Reads the property named by the binding path from the data item by reflection when given a
    /// BindingExpression. Otherwise the input is returned unchanged.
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

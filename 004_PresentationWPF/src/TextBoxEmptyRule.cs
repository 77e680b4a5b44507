using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule that ensures a text box is not empty.
/// </summary>
internal class TextBoxEmptyRule : ValidationRule
{
    /// <summary>
    /// Validates the input value to ensure it is not empty.
    /// </summary>
    /// <param name="value">The input value to validate.</param>
    /// <param name="cultureInfo">The culture information.</param>
    /// <returns>A <see cref="ValidationResult"/> indicating whether the input value is valid.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A BindingExpression is replaced by the current value of the bound source property, so
        // the check sees the stored value rather than the raw text.
        var actualValue = GetValueFromBinding(value);

        // Null and the empty string fail, but whitespace-only text such as "  " passes this rule.
        if (string.IsNullOrEmpty(actualValue?.ToString()))
        {
            return new ValidationResult(false, Resources.ThisFieldShouldNotBeEmpty);
        }

        return ValidationResult.ValidResult;
    }

    /// <summary>
    /// Extracts the value from a binding expression.
    /// </summary>
    /// <param name="value">The binding expression.</param>
    /// <returns>The extracted value.</returns>
    private static object GetValueFromBinding(object value)
    {
        // Resolves the bound property by reflection on the data item's runtime type, using the
        // binding path as a single property name.
        if (value is BindingExpression bindingExpression)
        {
            var dataItem = bindingExpression.DataItem;
            var path = bindingExpression.ParentBinding.Path.Path;

            if (dataItem != null && path != null)
            {
                var propertyInfo = dataItem.GetType().GetProperty(path);

                return propertyInfo.GetValue(dataItem);

            }
        }

        return value;
    }
}

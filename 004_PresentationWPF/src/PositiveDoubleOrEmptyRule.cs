using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule that ensures the input value is a positive double or an empty string.
/// </summary>
internal class PositiveDoubleOrEmptyRule : ValidationRule
{
    /// <summary>
    /// Validates the input value to ensure it is a positive double or an empty string.
    /// </summary>
    /// <param name="value">The input value to validate.</param>
    /// <param name="cultureInfo">The culture information.</param>
    /// <returns>A <see cref="ValidationResult"/> indicating whether the input value is valid.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // When the rule runs after the binding updates the source, WPF passes a BindingExpression
        // rather than the typed text, so the source property value is read instead.
        var actualValue = GetValueFromBinding(value);

        // Null, empty and whitespace-only input are all accepted, so the field may be left blank.
        if (actualValue != null && !string.IsNullOrWhiteSpace(actualValue.ToString()))
        {
            // Parsing uses the current thread culture, not the cultureInfo argument, so the
            // decimal separator follows the user's regional settings.
            if (double.TryParse(actualValue.ToString(), out var doubleValue))
            {
                // Zero passes; only values below zero are rejected.
                if (doubleValue < 0)
                {
                    return new ValidationResult(false, Resources.EnterPositiveValue);
                }
            }
            else
            {
                return new ValidationResult(false, Resources.EnterNumericValue);
            }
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

        // Raw input values, and expressions without a data item or path, are returned unchanged.
        return value;
    }
}

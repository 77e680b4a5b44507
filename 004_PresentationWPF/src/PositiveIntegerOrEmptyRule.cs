using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

/// <summary>
/// Represents a validation rule that ensures the input value is a positive integer or an empty string.
/// </summary>
internal class PositiveIntegerOrEmptyRule : ValidationRule
{
    /// <summary>
    /// Validates the input value to ensure it is a positive integer or an empty string.
    /// </summary>
    /// <param name="value">The input value to validate.</param>
    /// <param name="cultureInfo">The culture information.</param>
    /// <returns>A <see cref="ValidationResult"/> indicating whether the input value is valid.</returns>
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A BindingExpression is replaced by the current value of the bound source property.
        var actualValue = GetValueFromBinding(value);

        // Null and blank input are valid, so the field is optional.
        if (actualValue != null && !string.IsNullOrWhiteSpace(actualValue.ToString()))
        {
            // Values outside the Int32 range fail here and fall through to the double check below,
            // so "3000000000" reports "enter an integer" rather than a range error.
            if (int.TryParse(actualValue.ToString(), out var intValue))
            {
                // Zero is accepted; only negative integers fail.
                if (intValue < 0)
                {
                    return new ValidationResult(false, Resources.EnterPositiveValue);
                }
            }
            else
            {
                // Separates input such as "2.5", which is numeric but fractional, from text that
                // is not a number at all, so each gets its own message.
                if (double.TryParse(actualValue.ToString(), out _))
                {
                    return new ValidationResult(false, Resources.EnterIntegerValue);
                }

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

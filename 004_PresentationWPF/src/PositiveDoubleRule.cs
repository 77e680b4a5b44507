/*
 * Checks that bound input parses as a double no lower than zero. Validate resolves the value
 * through GetValueFromBinding, then returns a localized message when the text is not numeric or is
 * negative.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF
{
    internal class PositiveDoubleRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var actualValue = GetValueFromBinding(value);

            // Null is accepted, but an empty string fails to parse and gets the numeric-value
            // message.
            if (actualValue != null)
            {
                // Parsing uses the current culture, not the cultureInfo argument.
                if (double.TryParse(actualValue?.ToString(), out var doubleValue))
                {
                    // Zero passes; "-2.5" gets the positive-value message and "abc" the numeric
                    // one.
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
}

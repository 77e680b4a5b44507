/*
 * Checks that bound input is a whole number no lower than zero. After resolving the value through
 * GetValueFromBinding, Validate tries int parsing, then double parsing only to choose the error
 * message.
 */
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF
{
    internal class PositiveIntegerRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var actualValue = GetValueFromBinding(value);

            if (actualValue != null)
            {
                if (int.TryParse(actualValue?.ToString(), out var doubleValue))
                {
                    if (doubleValue < 0)
                    {
                        return new ValidationResult(false, Resources.EnterPositiveValue);
                    }
                }
                else
                {
                    // Numeric text that is not an Int32, such as "2.5" or "3000000000", gets the
                    // integer message; "abc" or an empty string gets the numeric one.
                    if (double.TryParse(actualValue?.ToString(), out _))
                    {
                        return new ValidationResult(false, Resources.EnterIntegerValue);
                    }

                    return new ValidationResult(false, Resources.EnterNumericValue);
                }
            }

            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// For a BindingExpression, reads the data item's property named by the binding path via
        /// reflection, so the path must be a single property name.
        /// </summary>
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

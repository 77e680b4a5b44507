/*
 * Checks that bound input is a whole number whose duration, in the configured TimeUnit, lies
 * within TimeSpanRange. Validate resolves the value through GetValueFromBinding, parses it as an
 * int, converts it with TimeFormatProvider and compares the result to both bounds; non-integer
 * input gets one of two localized messages.
 */
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF
{
    /// <summary>
    /// Validation rule for checking an integer time span against a range.
    /// </summary>
    internal class TimeSpanRangeRule : ValidationRule
    {
        /// <summary>
        /// Both settings are read only when the text parses as an integer, so they matter only for
        /// such input.
        /// </summary>
        private TimeSpanRange _timeSpanRange;
        private TimeUnit _timeUnit;

        public TimeSpanRange TimeSpanRange
        {
            get => _timeSpanRange;

            set => _timeSpanRange = value;
        }

        public TimeUnit TimeUnit
        {
            get => _timeUnit;

            set => _timeUnit = value;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var actualValue = GetValueFromBinding(value);

            // Null is accepted; an empty string fails both parses and gets the numeric-value
            // message.
            if (actualValue != null)
            {
                if (int.TryParse(actualValue.ToString(), out var intValue))
                {
                    var timeSpanValue = TimeFormatProvider.GetTimeSpanFromIntAndUnit(intValue, TimeUnit.Unit);

                    // Both bounds are inclusive: a duration equal to Minimum or Maximum passes.
                    if (timeSpanValue < TimeSpanRange.Minimum || timeSpanValue > TimeSpanRange.Maximum)
                    {
                        return new ValidationResult(false, Resources.EnterDurationInRange);
                    }
                }
                else
                {
                    // Numeric text that is not an Int32, such as "1.5", gets the integer message.
                    if (double.TryParse(actualValue.ToString(), out var intValue2))
                    {
                        return new ValidationResult(false, Resources.EnterIntegerValue);
                    }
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

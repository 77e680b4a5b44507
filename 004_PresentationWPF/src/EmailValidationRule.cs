/*
 * Allows an empty email and otherwise hands the text to EmailValidator. Validate resolves a
 * BindingExpression to the bound property value, treats null or blank text as valid, and delegates
 * everything else to IsValid. That method turns the validator's yes or no into a ValidationResult.
 */
using Presentation.ViewModel.Helpers;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class EmailValidationRule : ValidationRule
{
    #region Methods

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A null input passes before any binding lookup.
        if (value == null)
        {
            return ValidationResult.ValidResult;
        }

        // A BindingExpression whose property value is null yields a null email here, which passes
        // as blank below.
        var email = GetValueFromBinding(value)?.ToString();

        if (string.IsNullOrWhiteSpace(email))
        {
            return ValidationResult.ValidResult;
        }

        return IsValid(email);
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

    private static ValidationResult IsValid(string email)
    {
        if (!EmailValidator.IsValid(email))
        {
            // The message is a fixed literal, not a localized resource as in the other rules.
            return new ValidationResult(false, "Invalid email format.");
        }

        return ValidationResult.ValidResult;
    }

    #endregion
}

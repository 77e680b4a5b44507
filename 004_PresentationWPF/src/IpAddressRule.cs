/*
 * Checks bound text as an IPv4 address by delegating to Ipv4AddressValidator. Validate resolves a
 * BindingExpression to the bound value, turns null into an empty string, and lets the validator
 * decide. Whether an empty address passes therefore rests entirely on that validator.
 */
using Domain.Application.Validators;
using Presentation.ViewModel.Languages;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Presentation.WPF;

internal class IpAddressRule 
    : ValidationRule
{
    #region Fields

    /// <summary>
    /// Typed by interface but always filled with the IPv4 validator. Each rule instance creates its
    /// own in the constructor.
    /// </summary>
    readonly IIpAddressValiditor ipv4AddressValidator;
    
    #endregion

    #region Methods

    /// <summary>
    /// XAML creates rules through this parameterless constructor, so the validator is ready before
    /// the first Validate call.
    /// </summary>
    public IpAddressRule() : base()
    {
        ipv4AddressValidator = new Ipv4AddressValidator();
    }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A missing value, or a bound property that is null, becomes an empty string rather than
        // skipping validation.
        var ipAddress = GetValueFromBinding(value)?.ToString() ?? string.Empty;

        if (ipv4AddressValidator.IsValid(ipAddress))
        {
            return ValidationResult.ValidResult;
        }
        
        return new ValidationResult(false, Resources.EnterValidIpAddressValue);        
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

/*
 * Translates FaultVoltageLimit values to display labels and back, and lists the three labels for a
 * picker. Each label is the limit number, a space and the localized volt symbol. Every method uses
 * the same cached strings, so a listed label always converts back.
 */
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class FaultVoltageLimitProvider
{
    public static IEnumerable<string> GetFaultVoltageLimits()
    {
        return new List<string> 
        { 
            FaultVoltageLimit_25V, 
            FaultVoltageLimit_50V, 
            FaultVoltageLimit_65V
        };
    }
    
    /// <summary>
    /// Enum values outside the three listed throw ArgumentException instead of producing a label.
    /// </summary>
    public static string ToResourceString(this FaultVoltageLimit faultVoltageLimit)
    {
        return faultVoltageLimit switch
        {
            FaultVoltageLimit._25V => FaultVoltageLimit_25V,
            FaultVoltageLimit._50V => FaultVoltageLimit_50V,
            FaultVoltageLimit._65V => FaultVoltageLimit_65V,
            _ => throw new ArgumentException($"Invalid fault voltage limit: {faultVoltageLimit}",
                nameof(faultVoltageLimit))
        };
    }
    
    /// <summary>
    /// Only an exact match with a cached label succeeds; null, different spacing or any other text
    /// throws.
    /// </summary>
    public static FaultVoltageLimit GetFaultVoltageLimitFrom(string faultVoltageLimit)
    {
        if (faultVoltageLimit == FaultVoltageLimit_25V)
        {
            return FaultVoltageLimit._25V;
        }

        if (faultVoltageLimit == FaultVoltageLimit_50V)
        {
            return FaultVoltageLimit._50V;
        }

        if (faultVoltageLimit == FaultVoltageLimit_65V)
        {
            return FaultVoltageLimit._65V;
        }

        throw new ArgumentException($"Invalid fault voltage limit: {faultVoltageLimit}", nameof(faultVoltageLimit));
    }

    /// <summary>
    /// Built once, before first use. A later change of resource culture leaves these labels
    /// unchanged.
    /// </summary>
    private static readonly string FaultVoltageLimit_25V = $"{25} {Resources.VoltSymbolUpperCase}";                          
    private static readonly string FaultVoltageLimit_50V = $"{50} {Resources.VoltSymbolUpperCase}";                          
    private static readonly string FaultVoltageLimit_65V = $"{65} {Resources.VoltSymbolUpperCase}";
}

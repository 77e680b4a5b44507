/*
 * Translates DischargeVoltage values to display labels and back, and lists the three labels for a
 * picker. Each label is a number, a space and the localized volt symbol. All three methods compare
 * against the same cached strings, so a label from GetDischargeVoltages or ToResourceString always
 * converts back.
 */
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class DischargeVoltageProvider
{                                                                                        
    /// <summary>
    /// Builds a new list on each call, so a caller that changes it does not affect later calls.
    /// </summary>
    public static IEnumerable<string> GetDischargeVoltages()
    {                                                                                    
        return new List<string> 
        { 
            DischargeVoltage_34V, 
            DischargeVoltage_60V, 
            DischargeVoltage_120V
        };
    }
    
    /// <summary>
    /// Enum values other than the three listed throw ArgumentException.
    /// </summary>
    public static string ToResourceString(this DischargeVoltage dischargeVoltage)
    {
        return dischargeVoltage switch
        {
            DischargeVoltage._34V => DischargeVoltage_34V,
            DischargeVoltage._60V => DischargeVoltage_60V,
            DischargeVoltage._120V => DischargeVoltage_120V,
            _ => throw new ArgumentException($"Invalid discharge voltage: {dischargeVoltage}",
                nameof(dischargeVoltage))
        };
    }
    
    /// <summary>
    /// Comparison is exact and case-sensitive; null or any other text throws.
    /// </summary>
    public static DischargeVoltage GetDischargeVoltageFrom(string dischargeVoltage)
    {
        if (dischargeVoltage == DischargeVoltage_34V)
        {
            return DischargeVoltage._34V;
        }

        if (dischargeVoltage == DischargeVoltage_60V)
        {
            return DischargeVoltage._60V;
        }

        if (dischargeVoltage == DischargeVoltage_120V)
        {
            return DischargeVoltage._120V;
        }

        throw new ArgumentException($"Invalid discharge voltage: {dischargeVoltage}", nameof(dischargeVoltage));
    }

    /// <summary>
    /// These static readonly labels are built once, before first use. They keep the volt symbol
    /// text as resolved at that moment.
    /// </summary>
    private static readonly string DischargeVoltage_34V = $"{34} {Resources.VoltSymbolUpperCase}";                          
    private static readonly string DischargeVoltage_60V = $"{60} {Resources.VoltSymbolUpperCase}";                          
    private static readonly string DischargeVoltage_120V = $"{120} {Resources.VoltSymbolUpperCase}";
}

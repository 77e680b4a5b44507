/*
 * Converts power between a number and a localized unit label, on two separate scales: watt to
 * kilowatt and volt-ampere to kilovolt-ampere. Each scale has a label list for a picker, a method
 * that picks the display unit for a base value, and a method that turns a value and label back
 * into the base unit. Labels from one scale are rejected by the other scale's reverse method.
 */
namespace Presentation.ViewModel.Helpers;

public static class PowerUnitProvider
{
    public static IEnumerable<string> GetWattUnits()
    {
        return
        [
            Languages.Resources.PowerSymbolUpperCase,
            Languages.Resources.KiloWattAbbreviation
        ];
    }
    
    /// <summary>
    /// From 1000 W upward the value switches to kilowatt: 2500 gives (2.5, kW label) and 800 stays
    /// (800, W label). Negative values stay in watt.
    /// </summary>
    public static (double value, string unit) GetDoubleAndUnitInWattToKiloW(double valueInW)
    {
        if (valueInW >= 1000)
        {
            return (valueInW / 1000, Languages.Resources.KiloWattAbbreviation);
        }
        
        return (valueInW, Languages.Resources.PowerSymbolUpperCase);
    }
    
    /// <summary>
    /// Only the two watt labels are accepted, compared exactly. Any other text throws
    /// ArgumentException.
    /// </summary>
    public static double GetWattFromDoubleAndUnit(double value, string unit)
    {
        if (unit == Languages.Resources.KiloWattAbbreviation)
        {
            return value * 1000;
        }

        if (unit == Languages.Resources.PowerSymbolUpperCase)
        {
            return value;
        }
        
        throw new ArgumentException($"Invalid unit: {unit}", nameof(unit));
    }
    
    public static IEnumerable<string> GetVoltAmpereUnits()
    {
        return
        [
            Languages.Resources.VoltAmpereSymbolUpperCase,
            Languages.Resources.KiloVoltAmpereAbbreviation
        ];
    }
    
    /// <summary>
    /// Same 1000 threshold as the watt scale: 1200 gives (1.2, kVA label).
    /// </summary>
    public static (double value, string unit) GetDoubleAndUnitInVoltAmpereToKiloVA(double valueInVA)
    {
        if (valueInVA >= 1000)
        {
            return (valueInVA / 1000, Languages.Resources.KiloVoltAmpereAbbreviation);
        }
        
        return (valueInVA, Languages.Resources.VoltAmpereSymbolUpperCase);
    }
    
    /// <summary>
    /// Only the two volt-ampere labels are accepted. A watt label or unknown text throws.
    /// </summary>
    public static double GetVoltAmpereFromDoubleAndUnit(double value, string unit)
    {
        if (unit == Languages.Resources.KiloVoltAmpereAbbreviation)
        {
            return value * 1000;
        }

        if (unit == Languages.Resources.VoltAmpereSymbolUpperCase)
        {
            return value;
        }
        
        throw new ArgumentException($"Invalid unit: {unit}", nameof(unit));
    }
}

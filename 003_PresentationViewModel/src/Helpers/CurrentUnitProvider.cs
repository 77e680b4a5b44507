/*
 * Converts electric current between a number and a localized unit label, on two scales:
 * milliampere to ampere and ampere to kiloampere. The unit-list methods feed a unit picker, the
 * GetDoubleAndUnit methods choose the display unit for a stored value, and the GetCurrentIn
 * methods turn a value and a chosen label back into one unit. Labels are matched by exact string
 * equality, so a label passed back must be one of the resource strings these methods return.
 */
namespace Presentation.ViewModel.Helpers;

public class CurrentUnitProvider
{
    public static IEnumerable<string> GetUnitsFromMilliToBase()
    {
        return
        [
            Languages.Resources.MilliAmpereAbbreviation,
            Languages.Resources.AmpereSymbolUpperCase
        ];
    }
    
    public static IEnumerable<string> GetUnitsFromBaseToKilo()
    {
        return
        [
            Languages.Resources.AmpereSymbolUpperCase,
            Languages.Resources.KiloAmpereAbbreviation
        ];
    }
    
    /// <summary>
    /// From 1000 upward the value is shown in kiloampere: 1500 gives (1.5, kA label) and 999.9
    /// stays (999.9, A label). Negative values always stay in ampere.
    /// </summary>
    public static (double valueInAmpere, string unit) GetDoubleAndUnitInBaseToKiloFromAmpere(double valueInBase)
    {
        // Handle from base to kilo
        if (valueInBase >= 1000)
        {
            return (valueInBase / 1000, Languages.Resources.KiloAmpereAbbreviation);
        }
        
        return (valueInBase, Languages.Resources.AmpereSymbolUpperCase);
    }
    
    /// <summary>
    /// Same 1000 threshold, one scale lower: 2500 mA gives (2.5, A label).
    /// </summary>
    public static (double valueInAmpere, string unit) GetDoubleAndUnitInMilliToBaseFromMilliAmpere(double valueInMilli)
    {
        // Handle from milli to base
        if (valueInMilli >= 1000)
        {
            return (valueInMilli / 1000, Languages.Resources.AmpereSymbolUpperCase);
        }
        
        return (valueInMilli, Languages.Resources.MilliAmpereAbbreviation);
    }
    
    /// <summary>
    /// The threshold is 1 ampere: 0.25 gives (250, mA label), while 1 stays (1, A label). The first
    /// tuple element is in whichever unit the second element names.
    /// </summary>
    public static (double valueInMilliAmpere, string unit) GetDoubleAndUnitInMilliToBaseFromAmpere(double valueInBase)
    {
        // Handle from milli to base
        if (valueInBase >= 1)
        {
            return (valueInBase, Languages.Resources.AmpereSymbolUpperCase);
        }
        
        return (valueInBase * 1000, Languages.Resources.MilliAmpereAbbreviation);
    }

    /// <summary>
    /// Accepts only the ampere and milliampere labels. The kiloampere label throws here, unlike in
    /// GetCurrentInAmpereFromDoubleAndUnit.
    /// </summary>
    public static double GetCurrentInMilliAmpereFromDoubleAndUnit(double value, string unit)
    {
        if (unit == Languages.Resources.AmpereSymbolUpperCase)
        {
            return value * 1000;
        }

        if (unit == Languages.Resources.MilliAmpereAbbreviation)
        {
            return value;
        }
        
        throw new ArgumentException($"Invalid unit: {unit}", nameof(unit));
    }
    
    public static double GetCurrentInAmpereFromDoubleAndUnit(double value, string unit)
    {
        if (unit == Languages.Resources.KiloAmpereAbbreviation)
        {
            return value * 1000;
        }

        if (unit == Languages.Resources.AmpereSymbolUpperCase)
        {
            return value;
        }

        if (unit == Languages.Resources.MilliAmpereAbbreviation)
        {
            return value / 1000;
        }

        throw new ArgumentException($"Invalid unit: {unit}", nameof(unit));
    }
}

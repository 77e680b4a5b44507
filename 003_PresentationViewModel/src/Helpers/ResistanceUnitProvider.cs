/*
 * Converts resistances between a value in ohms and a value-plus-unit pair, using localized unit
 * strings as the unit labels. Each of the three ranges (milli to base, milli to kilo, kilo to
 * giga) has a list of unit strings and a matching method that picks the largest unit in that list
 * that keeps the number at or above 1. GetResistanceInOhmFromDoubleAndUnit reverses any of them,
 * so the pair it is given must use the exact strings these lists return.
 */
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class ResistanceUnitProvider
{
    public static IEnumerable<string> GetUnitsFromMilliToBase()
    {
        return [Resources.MilliOhmAbbreviation, Resources.OhmSymbol];
    }

    public static IEnumerable<string> GetUnitsFromMilliToKilo()
    {
        return [Resources.MilliOhmAbbreviation, Resources.OhmSymbol, Resources.KiloOhmAbbreviation];
    }

    public static IEnumerable<string> GetUnitsFromKiloToGiga()
    {
        return [Resources.KiloOhmAbbreviation, Resources.MegaOhmAbbreviation, Resources.GigaOhmAbbreviation];
    }

    /// <summary>
    /// Any value of 1 Ω or more stays in ohms, even large ones, so 2500 gives (2500, Ω) and 0.5
    /// gives (500, mΩ).
    /// </summary>
    public static (double convertedResistance, string unit) GetDoubleAndUnitInMilliToBase(double valueInOhm)
    {
        if (valueInOhm >= 1)
        {
            return (valueInOhm, Resources.OhmSymbol);
        }
        
        return (valueInOhm * 1000, Resources.MilliOhmAbbreviation);
    }
    
    /// <summary>
    /// The thresholds are checked from largest to smallest, so 2500 gives (2.5, kΩ), 12 gives (12,
    /// Ω) and 0.004 gives (4, mΩ).
    /// </summary>
    public static (double convertedResistance, string unit) GetDoubleAndUnitInMilliToKilo(double valueInOhm)
    {
        if (valueInOhm >= 1000)
        {
            return (valueInOhm / 1000, Resources.KiloOhmAbbreviation);
        }
        
        if (valueInOhm >= 1)
        {
            return (valueInOhm, Resources.OhmSymbol);
        }
        
        return (valueInOhm * 1000, Resources.MilliOhmAbbreviation);
    }
    
    /// <summary>
    /// Kilo is the floor, so values under 1000 Ω still come back in kΩ, as 500 gives (0.5, kΩ),
    /// while 2_000_000 gives (2, MΩ).
    /// </summary>
    public static (double convertedResistance, string unit) GetDoubleAndUnitInKiloToGiga(double valueInOhm)
    {
        if (valueInOhm >= 1_000_000_000)
        {
            return (valueInOhm / 1_000_000_000, Resources.GigaOhmAbbreviation);
        }
        
        if (valueInOhm >= 1_000_000)
        {
            return (valueInOhm / 1_000_000, Resources.MegaOhmAbbreviation);
        }
        
        return (valueInOhm / 1000, Resources.KiloOhmAbbreviation);
    }
        
    /// <summary>
    /// The unit must equal one of the localized resource strings exactly, so 2.5 with the kΩ string
    /// gives 2500, and any other string throws ArgumentException.
    /// </summary>
    public static double GetResistanceInOhmFromDoubleAndUnit(double value, string unit)
    {
        if (unit == Resources.GigaOhmAbbreviation)
        {
            return value * 1_000_000_000;
        }
        
        if (unit == Resources.MegaOhmAbbreviation)
        {
            return value * 1_000_000;
        }
        
        if (unit == Resources.KiloOhmAbbreviation)
        {
            return value * 1000;
        }
        
        if (unit == Resources.OhmSymbol)
        {
            return value;
        }
        
        if (unit == Resources.MilliOhmAbbreviation)
        {
            return value / 1000;
        }
        
        throw new ArgumentException("Invalid unit: " + unit, nameof(unit));
    }
}

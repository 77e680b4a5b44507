/*
 * Maps each WiresSection enum value to its display string. The numeric labels are formatted once,
 * when the static fields are first set up, and the last section uses a localized resource.
 */
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class WiresSectionProvider
{
    /// <summary>
    /// The interpolation uses the culture current at type initialization, so the decimal separator
    /// follows that culture and later culture changes are not reflected.
    /// </summary>
    private static readonly string _0_5mm = $"{0.5}";
    private static readonly string _0_75mm = $"{0.75}";
    private static readonly string _1mm = $"{1}";
    private static readonly string _1_5mm = $"{1.5}";
    private static readonly string _2_5mm = $"{2.5}";
    private static readonly string _4mm = $"{4}";
    private static readonly string _6mmAndUp = $"{Resources._6AndUp}";

    /// <summary>
    /// Throws ArgumentOutOfRangeException for any value that is not one of the seven defined
    /// sections.
    /// </summary>
    public static string ToResourceString(this WiresSection wireSection)
    {
        return wireSection switch
        {
            WiresSection._0_5mm => _0_5mm,
            WiresSection._0_75mm => _0_75mm,
            WiresSection._1mm => _1mm,
            WiresSection._1_5mm => _1_5mm,
            WiresSection._2_5mm => _2_5mm,
            WiresSection._4mm => _4mm,
            WiresSection._6mmAndUp => _6mmAndUp,
            _ => throw new ArgumentOutOfRangeException(nameof(wireSection), wireSection, null)
        };
    }
}

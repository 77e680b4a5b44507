// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using System.Globalization;
using Xceed.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// Run formatting; only what is set is written.
/// </summary>
public class Formatting
{
    /// <summary>
    /// Font size in points.
    /// </summary>
    public double? Size { get; set; }

    public bool? Bold { get; set; }

    public Color FontColor { get; set; }

    public Font FontFamily { get; set; }

    public UnderlineStyle? UnderlineStyle { get; set; }

    public Script? Script { get; set; }

    public CapsStyle? CapsStyle { get; set; }

    public ShadingPattern ShadingPattern { get; set; }

    internal W.RunProperties ToRunProperties()
    {
        var properties = new W.RunProperties();
        if (FontFamily is not null)
        {
            properties.RunFonts = new W.RunFonts { Ascii = FontFamily.Name, HighAnsi = FontFamily.Name, ComplexScript = FontFamily.Name };
        }
        if (Bold.HasValue)
        {
            properties.Bold = Bold.Value ? new W.Bold() : new W.Bold { Val = false };
        }
        if (CapsStyle.HasValue)
        {
            properties.Caps = new W.Caps();
        }
        if (FontColor is not null)
        {
            properties.Color = new W.Color { Val = FontColor.ToHex() };
        }
        if (Size.HasValue)
        {
            string halfPoints = ((int)Math.Round(Size.Value * 2)).ToString(CultureInfo.InvariantCulture);
            properties.FontSize = new W.FontSize { Val = halfPoints };
            properties.FontSizeComplexScript = new W.FontSizeComplexScript { Val = halfPoints };
        }
        if (UnderlineStyle.HasValue)
        {
            properties.Underline = new W.Underline { Val = W.UnderlineValues.None };
        }
        if (ShadingPattern is not null)
        {
            properties.Shading = ShadingPattern.ToShading();
        }
        if (Script.HasValue)
        {
            properties.VerticalTextAlignment = new W.VerticalTextAlignment { Val = W.VerticalPositionValues.Subscript };
        }
        return properties;
    }
}

// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using Xceed.Drawing;
using Xceed.Words.NET;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// Fill is the background; Color is the pattern colour, drawn only with a Solid pattern of a
/// visible colour.
/// </summary>
public class ShadingPattern
{
    public Color Fill { get; set; }

    public Color Color { get; set; }

    public ShadingPatternValues? Value { get; set; }

    internal W.Shading ToShading()
    {
        bool patternShows = Value == ShadingPatternValues.Solid && Color is not null && !Color.IsTransparent;
        return new W.Shading
        {
            Val = patternShows ? W.ShadingPatternValues.Solid : W.ShadingPatternValues.Clear,
            Color = patternShows ? Color.ToHex() : "auto",
            Fill = Fill?.ToHex() ?? "auto"
        };
    }
}

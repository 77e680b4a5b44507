// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using Xceed.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// A live view of one w:tc.
/// </summary>
public class Cell
{
    internal Cell(W.TableCell element)
    {
        Element = element;
    }

    internal W.TableCell Element { get; }

    public IList<Paragraph> Paragraphs => Element.Elements<W.Paragraph>().Select(p => new Paragraph(p)).ToList();

    public VerticalAlignment VerticalAlignment
    {
        set => Properties().TableCellVerticalAlignment = new W.TableCellVerticalAlignment { Val = W.TableVerticalAlignmentValues.Center };
    }

    public Color FillColor
    {
        set => Properties().Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Color = "auto", Fill = value?.ToHex() ?? "auto" };
    }

    /// <summary>
    /// Preferred width in pixels.
    /// </summary>
    public double Width
    {
        set => Properties().TableCellWidth = new W.TableCellWidth { Type = W.TableWidthUnitValues.Dxa, Width = Units.PixelsToTwips(value).ToString() };
    }

    /// <summary>
    /// Adds an empty paragraph at the end of the cell.
    /// </summary>
    public Paragraph InsertParagraph() => new(Element.AppendChild(new W.Paragraph()));

    internal int GridSpan => Element.TableCellProperties?.GridSpan?.Val?.Value ?? 1;

    internal W.TableCellProperties Properties() => Element.TableCellProperties ??= new W.TableCellProperties();
}

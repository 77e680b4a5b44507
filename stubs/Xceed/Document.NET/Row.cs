// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// A live view of one w:tr.
/// </summary>
public class Row
{
    internal Row(W.TableRow element)
    {
        Element = element;
    }

    internal W.TableRow Element { get; }

    public IList<Cell> Cells => Element.Elements<W.TableCell>().Select(c => new Cell(c)).ToList();

    /// <summary>
    /// Minimum height in pixels.
    /// </summary>
    public double Height
    {
        set
        {
            var properties = Element.TableRowProperties ??= new W.TableRowProperties();
            properties.RemoveAllChildren<W.TableRowHeight>();
            properties.AppendChild(new W.TableRowHeight { Val = (uint)Units.PixelsToTwips(value), HeightType = W.HeightRuleValues.AtLeast });
        }
    }

    /// <summary>
    /// Merges the cells from startIndex to endIndex (inclusive) into the first of them, which then
    /// spans their grid columns and receives their non-empty paragraphs.
    /// </summary>
    public void MergeCells(int startIndex, int endIndex)
    {
        var cells = Cells;
        if (startIndex < 0 || endIndex >= cells.Count || endIndex <= startIndex)
        {
            throw new ArgumentOutOfRangeException(nameof(endIndex));
        }
        var first = cells[startIndex];
        var merged = cells.Skip(startIndex).Take(endIndex - startIndex + 1).ToList();
        int span = merged.Sum(c => c.GridSpan);
        var widths = merged.Select(c => c.Element.TableCellProperties?.TableCellWidth).ToList();
        foreach (var cell in merged.Skip(1))
        {
            foreach (var paragraph in cell.Element.Elements<W.Paragraph>().Where(p => TextRuns.GetText(p).Length > 0).ToList())
            {
                paragraph.Remove();
                first.Element.AppendChild(paragraph);
            }
            cell.Element.Remove();
        }
        first.Properties().GridSpan = new W.GridSpan { Val = span };
        if (widths.All(w => w?.Type?.Value == W.TableWidthUnitValues.Dxa))
        {
            first.Properties().TableCellWidth = new W.TableCellWidth
            {
                Type = W.TableWidthUnitValues.Dxa,
                Width = widths.Sum(w => int.Parse(w!.Width!.Value!)).ToString()
            };
        }
    }
}

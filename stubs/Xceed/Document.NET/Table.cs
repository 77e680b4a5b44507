// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// A live view of one w:tbl. New tables span the text width, with single black grid borders.
/// </summary>
public class Table
{
    internal Table(W.Table element)
    {
        Element = element;
    }

    internal W.Table Element { get; }

    public IList<Row> Rows => Element.Elements<W.TableRow>().Select(r => new Row(r)).ToList();

    /// <summary>
    /// The table's background (w:tblPr/w:shd); cell fills drawn over it.
    /// </summary>
    public ShadingPattern ShadingPattern
    {
        set => Properties().Shading = value?.ToShading();
    }

    public AutoFit AutoFit
    {
        set
        {
            Properties().TableLayout = new W.TableLayout { Type = W.TableLayoutValues.Autofit };
            Properties().TableWidth = new W.TableWidth { Type = W.TableWidthUnitValues.Auto, Width = "0" };
        }
    }

    /// <summary>
    /// Sets the column widths in pixels, on the grid and on the cells of every row (of the first
    /// row only when useFirstRowOnly); a merged cell gets the sum of the columns it spans. The
    /// layout is fixed unless autoFit.
    /// </summary>
    public void SetWidths(float[] widths, bool autoFit = false, bool useFirstRowOnly = false)
    {
        ArgumentNullException.ThrowIfNull(widths);
        var grid = Element.GetFirstChild<W.TableGrid>()!;
        grid.RemoveAllChildren<W.GridColumn>();
        foreach (var width in widths)
        {
            grid.AppendChild(new W.GridColumn { Width = Units.PixelsToTwips(width).ToString() });
        }

        var rows = useFirstRowOnly ? Rows.Take(1) : Rows;
        foreach (var row in rows)
        {
            int column = 0;
            foreach (var cell in row.Cells)
            {
                float width = widths.Skip(column).Take(cell.GridSpan).Sum();
                cell.Properties().TableCellWidth = new W.TableCellWidth { Type = W.TableWidthUnitValues.Dxa, Width = Units.PixelsToTwips(width).ToString() };
                column += cell.GridSpan;
            }
        }

        Properties().TableWidth = new W.TableWidth { Type = W.TableWidthUnitValues.Dxa, Width = Units.PixelsToTwips(widths.Sum()).ToString() };
        Properties().TableLayout = new W.TableLayout { Type = autoFit ? W.TableLayoutValues.Autofit : W.TableLayoutValues.Fixed };
    }

    public void SetBorder(TableBorderType borderType, Border border)
    {
        ArgumentNullException.ThrowIfNull(border);
        var borders = Properties().TableBorders ??= new W.TableBorders();
        switch (borderType)
        {
            case TableBorderType.Top:
                borders.TopBorder = border.ToElement<W.TopBorder>();
                break;
            case TableBorderType.Left:
                borders.LeftBorder = border.ToElement<W.LeftBorder>();
                break;
            case TableBorderType.Bottom:
                borders.BottomBorder = border.ToElement<W.BottomBorder>();
                break;
            case TableBorderType.Right:
                borders.RightBorder = border.ToElement<W.RightBorder>();
                break;
            case TableBorderType.InsideH:
                borders.InsideHorizontalBorder = border.ToElement<W.InsideHorizontalBorder>();
                break;
            case TableBorderType.InsideV:
                borders.InsideVerticalBorder = border.ToElement<W.InsideVerticalBorder>();
                break;
        }
    }

    /// <summary>
    /// A rowCount x columnCount table whose cells each hold one empty paragraph.
    /// </summary>
    internal static Table Create(int rowCount, int columnCount)
    {
        if (rowCount < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(rowCount), rowCount, "A table needs at least one row.");
        }
        if (columnCount < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(columnCount), columnCount, "A table needs at least one column.");
        }

        var grid = new Border(BorderStyle.Tcbs_single, BorderSize.two, 0, Xceed.Drawing.Color.Black);
        var properties = new W.TableProperties
        {
            TableWidth = new W.TableWidth { Type = W.TableWidthUnitValues.Pct, Width = "5000" },
            TableBorders = new W.TableBorders
            {
                TopBorder = grid.ToElement<W.TopBorder>(),
                LeftBorder = grid.ToElement<W.LeftBorder>(),
                BottomBorder = grid.ToElement<W.BottomBorder>(),
                RightBorder = grid.ToElement<W.RightBorder>(),
                InsideHorizontalBorder = grid.ToElement<W.InsideHorizontalBorder>(),
                InsideVerticalBorder = grid.ToElement<W.InsideVerticalBorder>()
            }
        };
        var table = new W.Table(properties, new W.TableGrid(Enumerable.Range(0, columnCount)
            .Select(_ => new W.GridColumn { Width = (9600 / columnCount).ToString() })));
        for (int row = 0; row < rowCount; row++)
        {
            table.AppendChild(new W.TableRow(Enumerable.Range(0, columnCount)
                .Select(_ => new W.TableCell(new W.Paragraph()))));
        }
        return new Table(table);
    }

    private W.TableProperties Properties() => Element.GetFirstChild<W.TableProperties>()!;
}

using Xceed.Document.NET;

namespace Infrastructure.Report;

/// <summary>
/// Row heights for table headers, stepped up from a single cell height: 16, then 24 (1.5 cells),
/// then 32 (2 cells).
/// </summary>
public static class ReportConstants
{
    /// <summary>
    /// Treshold (about 2 cells height) from which the
    /// Header's height is larger.
    /// </summary>
    public const int LargeRowHeaderHeight = 32;

    /// <summary>
    /// Treshold (about 1.5 cell height) from which the
    /// row will display a bit smaller.
    /// </summary>
    public const int MediumRowHeaderHeight = 24;

    /// <summary>
    /// Cell's height.
    /// </summary>
    public const int RowHeaderHeight = 16;

    /// <summary>
    /// Vertical alignment.
    /// </summary>
    public const VerticalAlignment CellVerticalAlignment = VerticalAlignment.Center;

    /// <summary>
    /// Contains the width of the 5 columns of the tables.
    /// </summary>
    public static readonly float[] ColumnWidths = [100, 250, 170, 125, 105];
}

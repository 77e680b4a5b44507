using Xceed.Document.NET;
using Xceed.Drawing;

namespace Infrastructure.Report;

/// <summary>
/// Report palette; each property builds a new Color on every read, so callers never share or mutate
/// one instance.
/// </summary>
public static class ReportColors
{
    /// <summary>
    /// Color of the tested object's header cell (the one that contains the default YYYY-MM-DD name).
    /// </summary>
    public static Color TestedObjectHeaderBackground => new(SkiaSharp.SKColor.Parse("#FFD966"));

    /// <summary>
    /// Color of the tested object's row cells.
    /// </summary>
    public static Color TestedObjectRowBackground => new(SkiaSharp.SKColor.Parse("#FFF2CC"));

    /// <summary>
    /// Color of the ResultReport's header.
    /// </summary>
    public static Color WhiteBackground => new(SkiaSharp.SKColor.Parse("#F2F2F2"));

    /// <summary>
    /// Color of the SingleTest's header.
    /// </summary>
    public static Color SingleTestHeaderBackground => new(SkiaSharp.SKColor.Parse("#2D5191"));

    /// <summary>
    /// Color of the SingleTest's TestType header.
    /// </summary>
    public static Color SingleTestTypeHeaderBackground => new(SkiaSharp.SKColor.Parse("#548DD4"));

    /// <summary>
    /// Color of the Result header's cells.
    /// </summary>
    public static Color ResultHeaderBackground => new(SkiaSharp.SKColor.Parse("#EAEAEA"));

    /// <summary>
    /// Color of the table's borders.
    /// </summary>
    public static Color BorderColor => Color.Black;

    /// <summary>
    /// Comment rows start with this color; it is also the font color of the automatic-script prefix
    /// and script name.
    /// </summary>
    public static Color CommentRowFirstColor => new(SkiaSharp.SKColor.Parse("#9CC2E5"));

    /// <summary>
    /// Second comment-row color, also reused by ReportStyles as a bold font color rather than a
    /// background.
    /// </summary>
    public static Color CommentRowSecondColor => new(SkiaSharp.SKColor.Parse("#D9D9D9"));

    /// <summary>
    /// Data rows start with this color; the second data color is not referenced here.
    /// </summary>
    public static Color DataRowFirstColor => new(SkiaSharp.SKColor.Parse("#C1E4F5"));

    /// <summary>
    /// Unused color for the moment.
    /// </summary>
    public static Color DataRowSecondColor => new(SkiaSharp.SKColor.Parse("#F2F2F2"));

    /// <summary>
    /// Color of the AutoScript's header.
    /// </summary>
    public static Color AutoScriptHeaderColor => new(SkiaSharp.SKColor.Parse("#595959"));

    /// <summary>
    /// Unused color for the moment.
    /// 
    /// Color of the AutoScript MeasureTypeHeader.
    /// </summary>
    public static Color AutoScriptMeasureTypeHeaderColor => new(SkiaSharp.SKColor.Parse("#BFBFBF"));

    /// <summary>
    /// Wraps a color as a cell shading fill, so cells are tinted with the palette above.
    /// </summary>
    public static ShadingPattern GetShadingPattern(Color color)
    {
        return new ShadingPattern()
        {
            Fill = color
        };
    }
}

using Xceed.Document.NET;
using Xceed.Drawing;

namespace Infrastructure.Report;

/// <summary>
/// Shared palette for the report tables so every section uses the same fills.
/// </summary>
public static class ReportColors
{
    public static readonly Color StandardTestHeaderColor = Color.LightGreen;
    public static readonly Color PeriodicTestHeaderColor = Color.LightYellow;

    public static readonly Color DataRowPrimaryColor = Color.White;

    public static readonly Color DataRowAlternateColor = Color.LightGray;

    /// <summary>
    /// Color of the tested object's header cell (the one that contains the default YYYY-MM-DD name).
    /// </summary>
    public static Color TestedObjectHeaderBackground => Color.FromHex("#FFD966");

    /// <summary>
    /// Color of the tested object's row cells.
    /// </summary>
    public static Color TestedObjectRowBackground => Color.FromHex("#FFF2CC");

    /// <summary>
    /// Color of the ResultReport's header.
    /// </summary>
    public static Color WhiteBackground => Color.FromHex("#F2F2F2");

    /// <summary>
    /// Color of the SingleTest's header.
    /// </summary>
    public static Color SingleTestHeaderBackground => Color.FromHex("#2D5191");

    /// <summary>
    /// Color of the SingleTest's TestType header.
    /// </summary>
    public static Color SingleTestTypeHeaderBackground => Color.FromHex("#548DD4");

    /// <summary>
    /// Color of the Result header's cells.
    /// </summary>
    public static Color ResultHeaderBackground => Color.FromHex("#EAEAEA");

    /// <summary>
    /// Color of the table's borders.
    /// </summary>
    public static Color BorderColor => Color.Black;

    /// <summary>
    /// Comment rows start with this color; it is also the font color of the automatic-script prefix
    /// and script name.
    /// </summary>
    public static Color CommentRowFirstColor => Color.FromHex("#9CC2E5");

    /// <summary>
    /// Second comment-row color, also reused by ReportStyles as a bold font color rather than a
    /// background.
    /// </summary>
    public static Color CommentRowSecondColor => Color.FromHex("#D9D9D9");

    /// <summary>
    /// Data rows start with this color; the second data color is not referenced here.
    /// </summary>
    public static Color DataRowFirstColor => Color.FromHex("#C1E4F5");

    /// <summary>
    /// Unused color for the moment.
    /// </summary>
    public static Color DataRowSecondColor => Color.FromHex("#F2F2F2");

    /// <summary>
    /// Color of the AutoScript's header.
    /// </summary>
    public static Color AutoScriptHeaderColor => Color.FromHex("#595959");

    /// <summary>
    /// Unused color for the moment.
    /// 
    /// Color of the AutoScript MeasureTypeHeader.
    /// </summary>
    public static Color AutoScriptMeasureTypeHeaderColor => Color.FromHex("#BFBFBF");

    /// <summary>
    /// Solid pattern with a transparent pattern colour, so only Fill shows; callers that set cell
    /// fills read Fill back from this.
    /// </summary>
    public static ShadingPattern GetShadingPattern(Color color) =>
    new()
    {
        Fill = color,
        Color = Color.Transparent,
        Value = global::Xceed.Words.NET.ShadingPatternValues.Solid
    };
}

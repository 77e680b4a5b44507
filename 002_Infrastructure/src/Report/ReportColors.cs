using Xceed.Document.NET;
using Xceed.Drawing;

namespace Infrastructure.Report;

/// <summary>
/// Shared palette for the report tables so every section uses the same fills.
/// </summary>
internal static class ReportColors
{
    public static readonly Color StandardTestHeaderColor = Color.LightGreen;
    public static readonly Color PeriodicTestHeaderColor = Color.LightYellow;

    public static readonly Color SingleTestTypeHeaderBackground = Color.MintCream;

    public static readonly Color ResultHeaderBackground = Color.Gainsboro;

    public static readonly Color DataRowPrimaryColor = Color.White;

    public static readonly Color DataRowAlternateColor = Color.LightGray;

    public static readonly Color DataRowFirstColor = Color.AntiqueWhite;
    public static readonly Color DataRowSecondColor = Color.AliceBlue;

    public static readonly Color CommentRowFirstColor = Color.NavajoWhite;
    public static readonly Color CommentRowSecondColor = Color.LightBlue;

    /// <summary>
    /// Solid pattern with a transparent pattern colour, so only Fill shows; callers that set cell
    /// fills read Fill back from this.
    /// </summary>
    public static ShadingPattern GetShadingPattern(Color color) =>
    new()
    {
        Fill = color,
        Color = Color.Transparent,
        Value = Xceed.Words.NET.ShadingPatternValues.Solid
    };
}

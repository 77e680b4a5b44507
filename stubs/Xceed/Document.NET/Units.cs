// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
namespace Xceed.Document.NET;

/// <summary>
/// Widths and heights are given in pixels at 96 dpi (15 twips each), spacing and indentation in
/// points (20 twips each).
/// </summary>
internal static class Units
{
    internal static int PixelsToTwips(double pixels) => (int)Math.Round(pixels * 15);

    internal static int PointsToTwips(double points) => (int)Math.Round(points * 20);
}

// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
namespace Xceed.Words.NET;

/// <summary>
/// Holds the key the application sets at start-up; nothing reads or checks it.
/// </summary>
public static class Licenser
{
    public static string LicenseKey { get; set; }
}

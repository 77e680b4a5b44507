// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
namespace Xceed.Document.NET;

public class StringReplaceTextOptions
{
    public string SearchValue { get; set; }

    public string NewValue { get; set; }
}

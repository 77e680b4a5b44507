// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// Page setup of the document's last section, the one that closes the body.
/// </summary>
public class PageLayout
{
    private readonly W.Body body;

    internal PageLayout(W.Body body)
    {
        this.body = body;
    }

    /// <summary>
    /// Turning the page swaps its width and height, as Word does.
    /// </summary>
    public Orientation Orientation
    {
        get => PageSize.Orient?.Value == W.PageOrientationValues.Landscape ? Orientation.Landscape : Orientation.Portrait;
        set
        {
            var pageSize = PageSize;
            if (Orientation != value)
            {
                (pageSize.Width, pageSize.Height) = (pageSize.Height, pageSize.Width);
            }
            pageSize.Orient = value == Orientation.Landscape ? W.PageOrientationValues.Landscape : W.PageOrientationValues.Portrait;
        }
    }

    private W.PageSize PageSize
    {
        get
        {
            var section = body.Elements<W.SectionProperties>().LastOrDefault() ?? body.AppendChild(new W.SectionProperties());
            return section.GetFirstChild<W.PageSize>() ?? section.PrependChild(new W.PageSize { Width = 11906U, Height = 16838U });
        }
    }
}

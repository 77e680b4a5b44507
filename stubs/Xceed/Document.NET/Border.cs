// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using Xceed.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

public class Border
{
    private readonly BorderStyle style;
    private readonly BorderSize size;
    private readonly int space;
    private readonly Color color;

    public Border(BorderStyle style, BorderSize size, int space, Color color)
    {
        this.style = style;
        this.size = size;
        this.space = space;
        this.color = color;
    }

    internal T ToElement<T>() where T : W.BorderType, new() =>
        new()
        {
            Val = style == BorderStyle.Tcbs_none ? W.BorderValues.None : W.BorderValues.Single,
            Size = size == BorderSize.one ? 2u : 4u,
            Space = (uint)space,
            Color = color?.ToHex() ?? "auto"
        };
}

// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using DocumentFormat.OpenXml.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// A live view of one w:p; every change goes straight into the document.
/// </summary>
public class Paragraph
{
    internal Paragraph(W.Paragraph element)
    {
        Element = element;
    }

    internal W.Paragraph Element { get; }

    public string Text => TextRuns.GetText(Element);

    public Alignment Alignment
    {
        get
        {
            var value = Element.ParagraphProperties?.Justification?.Val?.Value;
            return value == JustificationValues.Center ? Alignment.center
                 : value == JustificationValues.Right ? Alignment.right
                 : Alignment.left;
        }
        set
        {
            Properties().Justification = new Justification
            {
                Val = value switch
                {
                    Alignment.center => JustificationValues.Center,
                    Alignment.right  => JustificationValues.Right,
                    _                => JustificationValues.Left
                }
            };
        }
    }

    /// <summary>
    /// Left indentation in points.
    /// </summary>
    public float IndentationBefore
    {
        get => int.TryParse(Element.ParagraphProperties?.Indentation?.Left?.Value, out int twips) ? twips / 20f : 0f;
        set => Properties().Indentation = new Indentation { Left = Units.PointsToTwips(value).ToString() };
    }

    /// <summary>
    /// Adds a run holding text with the given formatting; returns this paragraph for chaining.
    /// </summary>
    public Paragraph Append(string text, Formatting formatting)
    {
        var run = new Run();
        if (formatting is not null)
        {
            run.RunProperties = formatting.ToRunProperties();
        }
        run.AppendChild(new Text(text ?? string.Empty) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve });
        Element.AppendChild(run);
        return this;
    }

    public Paragraph SpacingBefore(float spacingBefore)
    {
        Spacing().Before = Units.PointsToTwips(spacingBefore).ToString();
        return this;
    }

    public Paragraph SpacingAfter(float spacingAfter)
    {
        Spacing().After = Units.PointsToTwips(spacingAfter).ToString();
        return this;
    }

    /// <summary>
    /// Removes the text from index to the end of the paragraph.
    /// </summary>
    public void RemoveText(int index)
    {
        int length = Text.Length;
        if (index < 0 || index > length)
        {
            throw new ArgumentOutOfRangeException(nameof(index));
        }
        TextRuns.Replace(Element, index, length - index, string.Empty);
    }

    private ParagraphProperties Properties() => Element.ParagraphProperties ??= new ParagraphProperties();

    private SpacingBetweenLines Spacing() => Properties().SpacingBetweenLines ??= new SpacingBetweenLines();
}

// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Xceed.Document.NET;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Words.NET;

/// <summary>
/// A Word document held in memory; nothing is written to disk before SaveAs.
/// </summary>
public class DocX
{
    private readonly WordprocessingDocument package;

    private DocX(WordprocessingDocument package)
    {
        this.package = package;
    }

    private W.Body Body => package.MainDocumentPart!.Document.Body!;

    /// <summary>
    /// Every paragraph of the body, those in tables included, in document order.
    /// </summary>
    public IReadOnlyList<Paragraph> Paragraphs =>
        Body.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList();

    public PageLayout PageLayout => new(Body);

    /// <summary>
    /// A new empty A4 portrait document; filename is where a later save would go, nothing is
    /// written now.
    /// </summary>
    public static DocX Create(string filename)
    {
        var package = WordprocessingDocument.Create(new MemoryStream(), WordprocessingDocumentType.Document);
        package.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.SectionProperties(
            new W.PageSize { Width = 11906U, Height = 16838U },
            new W.PageMargin { Top = 1134, Right = 567U, Bottom = 1134, Left = 567U, Header = 567U, Footer = 567U, Gutter = 0U })));
        return new DocX(package);
    }

    /// <summary>
    /// Reads the file into memory; the file itself is never changed.
    /// </summary>
    public static DocX Load(string filename)
    {
        var stream = new MemoryStream();
        using (var file = File.OpenRead(filename))
        {
            file.CopyTo(stream);
        }
        stream.Position = 0;
        return new DocX(WordprocessingDocument.Open(stream, true));
    }

    /// <summary>
    /// Appends a table at the end of the body; throws ArgumentOutOfRangeException for fewer than
    /// one row or column.
    /// </summary>
    public Table InsertTable(int rowCount, int columnCount)
    {
        var table = Table.Create(rowCount, columnCount);
        InsertAtEnd(table.Element);
        return table;
    }

    /// <summary>
    /// Appends an empty paragraph at the end of the body.
    /// </summary>
    public Paragraph InsertParagraph()
    {
        var paragraph = new W.Paragraph();
        InsertAtEnd(paragraph);
        return new Paragraph(paragraph);
    }

    /// <summary>
    /// Replaces every occurrence in the body, headers and footers, also where Word split the
    /// text over several runs.
    /// </summary>
    public void ReplaceText(StringReplaceTextOptions options)
    {
        ArgumentNullException.ThrowIfNull(options);
        var main = package.MainDocumentPart!;
        var roots = new List<OpenXmlElement> { Body };
        roots.AddRange(main.HeaderParts.Select(h => (OpenXmlElement)h.Header));
        roots.AddRange(main.FooterParts.Select(f => (OpenXmlElement)f.Footer));
        foreach (var root in roots.Where(r => r is not null))
        {
            TextRuns.ReplaceAll(root, options.SearchValue, options.NewValue ?? string.Empty);
        }
    }

    /// <summary>
    /// Copies the body of remoteDocument at the end (append) or the start of this one, behind a
    /// section break that repeats this document's page setup when useSectionBreak. The copied
    /// content keeps its direct formatting (MergingMode.Remote); it carries no styles, numbering
    /// or relationships of its own, since the callers write direct formatting only.
    /// </summary>
    public void InsertDocument(DocX remoteDocument, bool append, bool useSectionBreak, MergingMode mergingMode)
    {
        ArgumentNullException.ThrowIfNull(remoteDocument);
        var elements = remoteDocument.Body.ChildElements
            .Where(e => e is not W.SectionProperties)
            .Select(e => e.CloneNode(true))
            .ToList();
        if (useSectionBreak)
        {
            var section = Body.Elements<W.SectionProperties>().LastOrDefault();
            var sectionBreak = new W.Paragraph(new W.ParagraphProperties
            {
                SectionProperties = (W.SectionProperties?)section?.CloneNode(true) ?? new W.SectionProperties()
            });
            elements.Insert(append ? 0 : elements.Count, sectionBreak);
        }
        if (append)
        {
            elements.ForEach(InsertAtEnd);
        }
        else
        {
            elements.AsEnumerable().Reverse().ToList().ForEach(e => Body.PrependChild(e));
        }
    }

    /// <summary>
    /// Writes the document to filename, replacing any file there.
    /// </summary>
    public void SaveAs(string filename)
    {
        package.Save();
        using var copy = package.Clone(filename);
    }

    /// <summary>
    /// The body ends with its section properties, so content goes in front of them.
    /// </summary>
    private void InsertAtEnd(OpenXmlElement element)
    {
        var section = Body.Elements<W.SectionProperties>().LastOrDefault();
        if (section is null)
        {
            Body.AppendChild(element);
        }
        else
        {
            Body.InsertBefore(element, section);
        }
    }
}

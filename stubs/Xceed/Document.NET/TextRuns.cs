// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Xceed.Document.NET;

/// <summary>
/// Reads and edits a paragraph's text across its runs: Word often splits a word over several runs.
/// </summary>
internal static class TextRuns
{
    internal static string GetText(W.Paragraph paragraph) =>
        string.Concat(paragraph.Descendants<W.Text>().Select(t => t.Text));

    internal static void ReplaceAll(OpenXmlElement root, string searchValue, string newValue)
    {
        if (string.IsNullOrEmpty(searchValue))
        {
            return;
        }
        foreach (var paragraph in root.Descendants<W.Paragraph>().ToList())
        {
            int index = GetText(paragraph).IndexOf(searchValue, StringComparison.Ordinal);
            while (index >= 0)
            {
                Replace(paragraph, index, searchValue.Length, newValue);
                // The search goes on after the inserted text, so a value holding the search text
                // is not replaced again.
                index = GetText(paragraph).IndexOf(searchValue, index + newValue.Length, StringComparison.Ordinal);
            }
        }
    }

    /// <summary>
    /// Replaces length characters from start: the run holding the first of them receives the new
    /// text (and keeps its formatting), the following runs lose the rest.
    /// </summary>
    internal static void Replace(W.Paragraph paragraph, int start, int length, string newValue)
    {
        int end = start + length;
        int offset = 0;
        bool inserted = false;
        foreach (var text in paragraph.Descendants<W.Text>().ToList())
        {
            string value = text.Text;
            int textStart = offset;
            int textEnd = offset + value.Length;
            offset = textEnd;
            if (textEnd <= start)
            {
                continue;
            }
            if (textStart >= end && inserted)
            {
                break;
            }
            int cutFrom = Math.Max(start, textStart) - textStart;
            int cutTo = Math.Min(end, textEnd) - textStart;
            string replacement = inserted ? string.Empty : newValue;
            inserted = true;
            text.Text = value[..cutFrom] + replacement + value[cutTo..];
            text.Space = SpaceProcessingModeValues.Preserve;
        }
    }
}

/*
 * Appends automatic script results to a Word document built with the Xceed DocX library, as tables
 * inserted one after another. Append checks its arguments and hands the sequence to BuildReport.
 * For each result, BuildReport first inserts a one-cell shaded banner holding the result name. It
 * then inserts a five-column table whose single row is merged into one cell carrying the
 * description and the execution date and time. All results share one shading pattern, so their
 * rows are not alternated.
 */
using System.Globalization;
using Domain.Models.History;
using Xceed.Document.NET;
using Xceed.Words.NET;
using Common.Helpers;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Language = Infrastructure.Languages.Resources;

namespace Infrastructure.Report;

public static class DocXAutomaticScriptResultExtensions
{
    /// <summary>
    /// Cached once from ReportStyles so every text appended by this class uses the same paragraph
    /// formatting.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    
    /// <summary>
    /// Throws ArgumentNullException on a null document or sequence before anything is inserted; an
    /// empty sequence adds nothing.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<AutomaticScriptResult> automaticScriptResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(automaticScriptResults);
        BuildReport(document, automaticScriptResults);
    }
    
    private static void BuildReport(DocX document, IEnumerable<AutomaticScriptResult> results)
    {
        // Built once and reused for every result; only its Fill color is read later, to paint the
        // row's cells.
        var shadingPattern = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);

        foreach (var result in results)
        {
            BuildSingleTestTypeHeader(document, result.Name);
            BuildAutomaticScriptResult(document, result, shadingPattern);
        }
    }

    private static void BuildSingleTestTypeHeader(
        DocX document, string name)
    {
        // A one-row, one-column table acts as a full-width banner; the table shading and the cell
        // fill both use the header background color.
        var table = document.InsertTable(1, 1);

        var row = table.Rows[0];
        var cell = row.Cells[0];

        var headerColor = ReportColors.SingleTestTypeHeaderBackground;

        table.ShadingPattern = ReportColors.GetShadingPattern(headerColor);
        row.Height = 16;
        cell.FillColor = headerColor;
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0]
            .Alignment = Alignment.left;
        
        cell.Paragraphs[0]
            .Append(name, ReportStyles.SingleTestTypeHeader);
    }

    private static void BuildAutomaticScriptResult(
        DocX document,
        AutomaticScriptResult result,
        ShadingPattern shadingPattern)
    {
        // Five columns let SetWidths apply the shared ReportConstants.ColumnWidths, the same
        // widths the continuity report tables use, before the row is merged.
        var table = document.InsertTable(1, 5);
        
        table.SetWidths(ReportConstants.ColumnWidths);

        var row = table.Rows[0];

        foreach (var cell in row.Cells) 
            cell.FillColor = shadingPattern.Fill;
        
        CreateCommentAndDateTimeSection(result.Description, result.ExecutedAt, row);
        CreateMeasures(document, result);
    }


    private static void CreateCommentAndDateTimeSection(string description,
        DateTime executedAt, Row row)
    {
        // Merges cells 0 through 4 into one so the text spans the full row; after this, Cells[0]
        // is the merged cell.
        row.MergeCells(0, 4);
        var commentCell = row.Cells[0];
        commentCell.VerticalAlignment = VerticalAlignment.Center;

        var paragraph1 = commentCell.Paragraphs[0];
        paragraph1.SpacingBefore(5);
        paragraph1
            .Append(Language.Description + ": " + description, DefaultFormatting)
            .SpacingAfter(5);

        // A second paragraph in the same cell puts the date and time on its own line, formatted
        // with the current culture.
        var paragraph2 = commentCell
            .InsertParagraph();
        paragraph2.SpacingBefore(5);
        paragraph2.Append(Language.DateTime + ": " + executedAt.ToLocalizedShortDateTime(CultureInfo.CurrentCulture),
                DefaultFormatting)
            .SpacingAfter(5);
    }

    private static void CreateMeasures(DocX document, AutomaticScriptResult result)
    {
        foreach (var measureResult in result.MeasureResults)
        {
            document.InsertParagraph();
        }
    }
}

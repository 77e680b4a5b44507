/*
 * Writes phase rotation test results into a DocX document as a stack of tables, following the same
 * layout as the other result writers. Append checks its arguments, then BuildReport inserts a
 * five-column header table and one two-row table per result, with a merged description row above a
 * data row. No title table is inserted before the headers. Shading switches between two colour
 * pairs from one result to the next. The settings and thresholds cells carry no text, the results
 * cell shows the measured phase rotation or an undefined marker, and the status is shown in bold.
 */
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Domain.StringProviders.DataFormatter;
using static Domain.StringProviders.MeasureStatusStringProvider;
using Infrastructure.Languages;
using System.Globalization;
namespace Infrastructure.Report;

public static class DocXPhaseRotationResultExtensions
{
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// The length of this array sets the column count of the header table and of each result table,
    /// and the span of the merged comment row. The order must match the cell indexes 0 to 4 in
    /// CreateDataSection.
    /// </summary>
    private static readonly string[] ResultHeaders =
    [
        $"{Resources.Date}/{Resources.Hour}",
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status
    ];

    /// <summary>
    /// Throws ArgumentNullException for a null document or sequence. An empty sequence produces
    /// only the header table.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<PhaseRotationResult> phaseRotationResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(phaseRotationResults);
        BuildReport(document, phaseRotationResults);
    }

    private static void BuildReport(DocX document, IEnumerable<PhaseRotationResult> results)
    {
        BuildResultHeaders(document);

        var firstShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var secondShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var firstCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var secondCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // The flag flips after every result, so odd-numbered results use the first colour pair and
        // even-numbered ones the second.
        var useFirstShading = true;

        foreach (var result in results)
        {
            var dataShading = useFirstShading ? firstShading : secondShading;
            var commentShading = useFirstShading ? firstCommentShading : secondCommentShading;

            BuildPhaseRotationResult(document, result, commentShading, dataShading);
            useFirstShading = !useFirstShading;
        }
    }

    private static void BuildResultHeaders(DocX document)
    {
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ReportConstants.ColumnWidths, useFirstRowOnly: true);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var headerRow = table.Rows[0];
        headerRow.Height = 16;

        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = headerRow.Cells[i];
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildPhaseRotationResult(DocX document,
                                                 PhaseRotationResult result,
                                                 ShadingPattern commentShading,
                                                 ShadingPattern dataShading)
    {
        // The column count follows ResultHeaders, so adding a header widens every result table.
        // CreateDataSection would then need to fill the new cell.
        var table = document.InsertTable(2, ResultHeaders.Length);
        table.SetWidths(ReportConstants.ColumnWidths, useFirstRowOnly: true);

        var commentRow = table.Rows[0];

        // Backgrounds are filled on every cell before CreateCommentSection merges the row.
        foreach (var cell in commentRow.Cells)
        {
            cell.FillColor = commentShading.Fill;
        }

        CreateCommentSection(result.Description, commentRow);

        var dataRow = table.Rows[1];
        foreach (var cell in dataRow.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }

        CreateDataSection(result, dataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // With five headers, this merges columns 0 through 4 into one cell, which then becomes
        // Cells[0].
        row.MergeCells(0, ResultHeaders.Length - 1);
        row.Height = 16;

        var commentCell = row.Cells[0];
        commentCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(PhaseRotationResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1]);
        AppendTresholds(row.Cells[2]);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// Writes the date and the time as two centred lines in the current culture. The inserted
    /// paragraph supplies the index 1 used below.
    /// </summary>
    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    /// <summary>
    /// No settings are shown. The extra empty paragraph only adds a blank line beneath the cell's
    /// initial paragraph.
    /// </summary>
    private static void AppendSettings(Cell cell)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.InsertParagraph();
    }

    /// <summary>
    /// Like the settings cell, this holds no text, only an added empty paragraph.
    /// </summary>
    private static void AppendTresholds(Cell cell)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.InsertParagraph();
    }

    private static void AppendResults(Cell cell, PhaseRotationResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // When the result carries no phase rotation, Resources.UndefinedResult is printed in its
        // place.
        var PhaseRotation = result.PhaseRotation.HasValue
            ? result.PhaseRotation.Value
            : Resources.UndefinedResult;

        cell.Paragraphs[0]
            .Append(Resources.PhaseRotation, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(PhaseRotation, DefaultFormatting);
    }

    /// <summary>
    /// The status is turned into its resource text and shown bold and centred, as in the data row's
    /// last column.
    /// </summary>
    private static void AppendStatus(Cell cell, MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }
}

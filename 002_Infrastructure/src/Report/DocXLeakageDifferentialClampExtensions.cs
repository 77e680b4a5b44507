/*
 * Writes leakage differential clamp results into a DOCX document as a run of tables. Append checks
 * its arguments, then BuildReport inserts a one-cell title table, a five-column header table, and
 * one two-row table per result, in that order. Each result table has a merged description row
 * above a data row with five cells: date/time, stop criterion, current thresholds, measured
 * current and status. The two colour pairs alternate from one result to the next.
 */
using System.Globalization;
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Drawing;
using Xceed.Words.NET;

namespace Infrastructure.Report;

/// <summary>
/// Extension methods for building leakage differential clamp result reports in DOCX format.
/// </summary>
public static class DocXLeakageDifferentialClampExtensions
{
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// The column titles are in the same order as the cell indexes used in CreateDataSection. There
    /// are five of them, which matches the five columns hard-coded in
    /// BuildLeakageDifferentialClampResult.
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
    /// Appends the leakage differential clamp results to the current position in the document.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<LeakageDifferentialClampResult> leakageDifferentialClampResults)
    {
        // A null argument throws before anything is inserted, so the document is left untouched.
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(leakageDifferentialClampResults);

        BuildReport(document, leakageDifferentialClampResults);
    }

    private static void BuildReport(
            DocX document,
            IEnumerable<LeakageDifferentialClampResult> results)
    {
        BuildSingleTestTypeHeader(document, Resources.LeakageDifferentialClamp);
        BuildResultHeaders(document);

        // The patterns are built once and shared by all results. The loop only chooses between
        // them.
        ShadingPattern dataRowFirstShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        ShadingPattern dataRowSecondShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        ShadingPattern commentRowFirstShading =
            ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        ShadingPattern commentRowSecondShading =
            ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Alternates for each result: results 1, 3, 5 and so on get the first pair, and 2, 4 and
        // so on get the second. With no results, only the title and header tables are written.
        bool useFirstColor = true;
        foreach (var result in results)
        {
            ShadingPattern dataShading = useFirstColor ? dataRowFirstShading : dataRowSecondShading;
            ShadingPattern commentShading = useFirstColor ? commentRowFirstShading : commentRowSecondShading;

            BuildLeakageDifferentialClampResult(document, result, commentShading, dataShading);

            useFirstColor = !useFirstColor;
        }
    }

    private static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // The title goes in a single-cell table. Its colour is applied both to the table shading
        // and to the cell fill.
        Table table = document.InsertTable(1, 1);

        Row dataRow = table.Rows[0];
        Cell dataCell = dataRow.Cells[0];

        Color dataRowBackground = ReportColors.SingleTestTypeHeaderBackground;
        table.ShadingPattern = ReportColors.GetShadingPattern(dataRowBackground);
        dataRow.Height = 16;
        dataCell.FillColor = (dataRowBackground);
        dataCell.VerticalAlignment = VerticalAlignment.Center;
        dataCell.Paragraphs[0].Alignment = Alignment.left;
        dataCell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    private static void BuildResultHeaders(DocX document)
    {
        Table createdTable = document.InsertTable(1, ResultHeaders.Length);
        // Uses the same widths as each result table, so the header columns sit above the matching
        // data columns.
        createdTable.SetWidths(ReportConstants.ColumnWidths);

        Color dataRowBackground = ReportColors.ResultHeaderBackground;
        createdTable.ShadingPattern = ReportColors.GetShadingPattern(dataRowBackground);

        Row dataRow = createdTable.Rows[0];
        dataRow.Height = 16;

        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            Cell dataCell = dataRow.Cells[i];
            dataCell.VerticalAlignment = VerticalAlignment.Center;
            dataCell.Paragraphs[0].Alignment = Alignment.center;
            dataCell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildLeakageDifferentialClampResult(DocX document, 
        LeakageDifferentialClampResult result, 
        ShadingPattern commentShading, 
        ShadingPattern dataShading)
    {
        // A separate table per result, with row 0 for the description and row 1 for the data.
        Table measureTable = document.InsertTable(2, 5);
        measureTable.SetWidths(ReportConstants.ColumnWidths);

        // first row with comment
        Row commentRow = measureTable.Rows[0];
        // The fill is set on all five cells before the merge in CreateCommentSection, so the
        // merged cell keeps the colour.
        foreach (Cell cell in commentRow.Cells)
        {
            cell.FillColor = commentShading.Fill;
        }

        CreateCommentSection(result.Description, commentRow);

        // second row with actual data
        Row dataRow = measureTable.Rows[1];
        foreach (Cell cell in dataRow.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }

        CreateDataSection(result, dataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // After merging cells 0 to 4, Cells[0] is the only visible cell and spans the row. A null
        // description prints just the label and the colon.
        row.MergeCells(0, 4);
        row.Height = 16;

        Cell commentCell = row.Cells[0];
        commentCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(LeakageDifferentialClampResult result, Row row)
    {
        // The cell order matches ResultHeaders. Both settings-based cells read result.Settings.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // The date and time sit in two centred paragraphs. The second paragraph exists only once
        // InsertParagraph has run.
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.LeakageDifferentialClamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // This settings cell has only the stop criterion line. The duration is the Minutes and
        // Seconds parts of the TimeSpan, each padded to two digits, so 2 minutes 5 seconds gives "
        // (02:05)".
        string stopCriterionTypeValue = settings.StopCriterionType.Humanize();
        string formattedDuration = settings.StopCriterionDuration != null ? 
                        $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})" : string.Empty;

        cell.Paragraphs[0]
            .Append(Resources.StopCriterion, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(stopCriterionTypeValue, DefaultFormatting);

        // The duration is added only for the Timer stop criterion and only when a duration is set.
        // Otherwise the line ends with the humanized stop criterion type.
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer && settings.StopCriterionDuration != null)
        {
            cell.Paragraphs[0].Append(formattedDuration, DefaultFormatting);
        }
    }

    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.LeakageDifferentialClamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Both thresholds are humanized with the ampere symbol. The high threshold takes paragraph
        // 0 and the low threshold paragraph 1, each with a subscript qualifier after the current
        // symbol.
        string highThresholdCurrentValue = settings.HighThresholdCurrent.Humanize(Resources.AmpereSymbolUpperCase);
        string lowThresholdCurrentValue = settings.LowThresholdCurrent.Humanize(Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(highThresholdCurrentValue, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Low, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(lowThresholdCurrentValue, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, LeakageDifferentialClampResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // Only one measured value is shown, the current in amperes, so this cell has a single
        // paragraph.
        string currentValue = result.CurrentInAmpere.Humanize(Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(currentValue, DefaultFormatting);
    }

    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The status is written centred and bold, using its resource string.
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }
}

/*
 * Appends touch-leakage tripod results to a Word document as a series of tables built with Xceed
 * DocX. One five-column header table is written first. Each result then gets its own two-row
 * table: a merged description row on top and a data row below, holding date and time, settings,
 * thresholds, measured maximum current and status. Results alternate between two pairs of shadings
 * so that neighbouring results stand apart. Every table uses ReportConstants.ColumnWidths, so the
 * header columns line up with each result's columns.
 */
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Infrastructure.Languages;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Common.Helpers.DateTimeExtensionsCultureSpecific;

namespace Infrastructure.Report;

public static class DocXTouchLeakageTripodExtensions
{
    /// <summary>
    /// These formatting values are read once from ReportStyles and reused by every append call in
    /// this class.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;
    /// <summary>
    /// BuildResultHeaders indexes row.Cells by this array's positions. Its length must therefore
    /// not exceed the five columns of the header table, and each position matches the data cell
    /// with the same index in CreateDataSection.
    /// </summary>
    private static readonly string[] ResultHeaders =
    {
        $"{Resources.Date}/{Resources.Hour}",
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status
    };

    /// <summary>
    /// Both arguments are checked before anything is inserted, so a null argument leaves the
    /// document unchanged. An empty sequence still writes the header table, just with no result
    /// tables after it.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<TouchLeakageTripodResult> results)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(results);

        BuildReport(document, results);
    }

    private static void BuildReport(DocX document, IEnumerable<TouchLeakageTripodResult> results)
    {
        BuildResultHeaders(document);

        // The four shading patterns are created once per report and then shared by all results.
        var dataShadingFirst = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataShadingSecond = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentShadingFirst = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentShadingSecond = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // isFirst flips after each result. Results 1, 3 and 5 get the first colours, and results 2
        // and 4 get the second.
        var isFirst = true;
        foreach (var result in results)
        {
            var dataShading = isFirst ? dataShadingFirst : dataShadingSecond;
            var commentShading = isFirst ? commentShadingFirst : commentShadingSecond;
            BuildTouchLeakageTripodResult(document, result, commentShading, dataShading);
            isFirst = !isFirst;
        }
    }

    private static void BuildResultHeaders(DocX document)
    {
        // This is a single row of five columns, one for each entry in ResultHeaders.
        var table = document.InsertTable(1, 5);
        table.SetWidths(ReportConstants.ColumnWidths);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var row = table.Rows[0];
        row.Height = 16;

        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            row.Cells[i].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[i].Paragraphs[0].Alignment = Alignment.center;
            row.Cells[i].Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildTouchLeakageTripodResult(DocX document, TouchLeakageTripodResult result, ShadingPattern commentShading, ShadingPattern dataShading)
    {
        // Row 0 holds the description and row 1 holds the measurement data. Colour is set per cell
        // from the pattern's Fill, not through table.ShadingPattern as in the header table.
        var table = document.InsertTable(2, 5);
        table.SetWidths(ReportConstants.ColumnWidths);

        var commentRow = table.Rows[0];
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
        // Merging columns 0 to 4 leaves a single cell, so the description is written only to
        // Cells[0].
        row.MergeCells(0, 4);
        row.Height = 16;

        var _cell = row.Cells[0];
        _cell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        _cell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(TouchLeakageTripodResult result, Row row)
    {
        // Each cell index here matches the header at the same position in ResultHeaders.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // Date and time go into two separate centred paragraphs, both formatted with the current
        // culture of the calling thread.
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, TouchLeakageTripod settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var standard = DataFormatter.Humanize(settings.Standard);
        var stopCriterion = DataFormatter.Humanize(settings.StopCriterionType);
        // Only the Minutes and Seconds components are printed, each as two digits. For example, 1
        // h 2 min 5 s shows as " (02:05)", and the hour is not shown.
        var duration = settings.StopCriterionDuration.HasValue
            ? $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})"
            : string.Empty;

        cell.Paragraphs[0].Append($"{Resources.Standard}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(standard, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1].Append($"{Resources.StopCriterion}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(stopCriterion, DefaultFormatting);

        // The duration suffix is added only for the Timer criterion and only when a duration
        // exists. In every other case the value computed above is left unused.
        if (settings.StopCriterionType == StopCriterionType.Timer && settings.StopCriterionDuration.HasValue)
        {
            cell.Paragraphs[1].Append(duration, DefaultFormatting);
        }
    }

    private static void AppendThresholds(Cell cell, TouchLeakageTripod settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Each threshold is formatted with the ampere symbol. Each one then becomes its own line:
        // the current symbol, a subscripted label, an equals sign and the value.
        var maxThreshold = DataFormatter.Humanize(settings.MaxThresholdCurrent, Resources.AmpereSymbolUpperCase);
        var acThreshold = DataFormatter.Humanize(settings.ACThresholdCurrent, Resources.AmpereSymbolUpperCase);
        var dcThreshold = DataFormatter.Humanize(settings.DCThresholdCurrent, Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0].Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.PEAK_High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(maxThreshold, DefaultFormatting);

        // Writing to Paragraphs[1] and Paragraphs[2] relies on InsertParagraph adding the new
        // paragraph after the existing ones in the cell.
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.AC_High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(acThreshold, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[2].Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.DC_High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(dcThreshold, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, TouchLeakageTripodResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Only the maximum current is reported, shown as the current symbol with a subscript Max.
        var maximumCurrent = DataFormatter.Humanize(result.MaximumCurrentInAmpere, Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0].Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Max, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(maximumCurrent, DefaultFormatting);
    }

    private static void AppendStatus(Cell cell, MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The status is the only bold text in the data row.
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }
}

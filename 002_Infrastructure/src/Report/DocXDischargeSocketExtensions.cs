/*
 * Renders discharge-socket test results into a DocX document as Word tables, using the same layout
 * as the single-voltage report. Append validates both arguments and calls BuildReport. BuildReport
 * inserts a one-cell title table and a five-column header table, then one two-row table per
 * result: a merged description row over a data row. The data row's five cells hold the execution
 * date and time, the measure type and duration settings, the voltage and maximum-time thresholds,
 * the measured discharge duration, and the status. Comment and data colours alternate from one
 * result to the next.
 */
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Infrastructure.Languages.Resources;
using static Infrastructure.Report.ReportConstants;
using static Infrastructure.Report.ReportStyles;

namespace Infrastructure.Report;

public static class DocXDischargeSocketExtensions
{
    private static readonly Formatting DefaultFormatting = DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = SubscriptParagraph;
    private static readonly Formatting BoldFormatting = BoldParagraph;

    /// <summary>
    /// Evaluated once when the class initializes. The five entries set the header column count and
    /// must stay in the order in which CreateDataSection fills cells.
    /// </summary>
    private static readonly string[] ResultHeaders =
    [
        Date + "/" + Hour,
        Settings,
        Thresholds,
        Results,
        Status
    ];
    
    public static void Append(
        this DocX document,
        IEnumerable<DischargeSocketResult> dischargeSocketResults)
    {
        // Validation happens before any table is inserted, so a failure leaves the document
        // unchanged.
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(dischargeSocketResults);
        BuildReport(document, dischargeSocketResults);
    }

    private static void BuildReport(
        DocX document,
        IEnumerable<DischargeSocketResult> results)
    {
        // Both header tables are written even when the sequence is empty.
        BuildSingleTestTypeHeader(document, Socket);
        BuildResultHeaders(document);

        var primaryShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var alternateShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var primaryCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var alternateCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Starts on the First colour pair and flips after each result, so results alternate
        // between the First and Second colours.
        var isPrimaryRow = true;

        foreach (var result in results)
        {
            var shading = isPrimaryRow ? primaryShading : alternateShading;
            var commentShading = isPrimaryRow ? primaryCommentShading : alternateCommentShading;
            // Comment shading is passed before data shading, matching the parameter order of
            // BuildDischargeSocketResult.
            BuildDischargeSocketResult(document, result, commentShading,shading);
            isPrimaryRow = !isPrimaryRow;
        }
    }

    private static void BuildSingleTestTypeHeader(
        DocX document,
        string name)
    {
        var row = document.InsertTable(1, 1);
        var headerRow = row.Rows[0];
        var cell = headerRow.Cells[0];
        var backgroundColor = ReportColors.SingleTestTypeHeaderBackground;
        row.ShadingPattern = ReportColors.GetShadingPattern(backgroundColor);
        headerRow.Height = 16;
        cell.FillColor = backgroundColor;
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.left;
        cell.Paragraphs[0].Append(name, SingleTestTypeHeader);
    }

    private static void BuildResultHeaders(
        DocX document)
    {
        // The column count is taken from ResultHeaders while the widths come from ColumnWidths, so
        // the header lines up with the five-column result tables below.
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ColumnWidths);

        var headerBackground = ReportColors.ResultHeaderBackground;
        table.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);

        var headerRow = table.Rows[0];
        headerRow.Height = 16;

        for (var index = 0; index < ResultHeaders.Length; index++)
        {
            var cell = headerRow.Cells[index];
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[index], ResultHeader);
        }
    }

    private static void BuildDischargeSocketResult(
        DocX document,
        DischargeSocketResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading)
    { 
        // Two rows of five columns, using the same ColumnWidths as the header table so the columns
        // align vertically across tables.
        var table = document.InsertTable(2, 5);
        table.SetWidths(ColumnWidths);

        var commentSection = table.Rows[0];
        // Every comment-row cell is filled before CreateCommentSection merges them.
        foreach (var cell in commentSection.Cells)
        {
            cell.FillColor = commentShading.Fill;
        }

        CreateCommentSection(result.Description, commentSection);

        var dataSection = table.Rows[1];

        foreach (var cell in dataSection.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }

        CreateDataSection(result, dataSection);
    }

    private static void CreateCommentSection(
        string description,
        global::Xceed.Document.NET.Row row)
    {
        // Merging columns 0 through 4 leaves a single full-width cell at index 0, which receives
        // the description.
        row.MergeCells(0, 4);
        row.Height = 16;

        var cell = row.Cells[0];
        // C# string concatenation treats a null description as empty, so in that case only the
        // label and ": " are written.
        cell.Paragraphs[0].Append(Description + ": " + description, DefaultFormatting);
        cell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(
        DischargeSocketResult result,
        global::Xceed.Document.NET.Row row)
    {
        // Cells are filled left to right in the order of ResultHeaders.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // Calls the same date and time helpers that the single-voltage report uses as extension
        // methods, invoked here as static methods; both use the current thread culture.
        cell.Paragraphs[0].Append(Common.Helpers.DateTimeExtensionsCultureSpecific.ToLocalizedShortDate(executedAt, System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;
        // InsertParagraph adds the second paragraph so the time appears on its own line beneath
        // the date.
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(Common.Helpers.DateTimeExtensionsCultureSpecific.ToLocalizedShortTime(executedAt, System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(
        Cell cell,
        Domain.Models.SingleTests.DischargeSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Both values go through DataFormatter.Humanize with no unit argument, unlike the voltage
        // and current values in the single-voltage report.
        var formattedDischargeMeasureType = DataFormatter.Humanize(
               settings.DischargeMeasureType);

        var formattedTimeSpan = DataFormatter.Humanize(
            settings.Duration);

        cell.Paragraphs[0]
            .Append(Measure, DefaultFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedDischargeMeasureType, DefaultFormatting);


        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(Duration, DefaultFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedTimeSpan, DefaultFormatting);
    }

    private static void AppendThresholds(
        Cell cell,
        Domain.Models.SingleTests.DischargeSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        var formattedDischargeVoltage = DataFormatter.Humanize(
            settings.DischargeVoltage);

        var formattedMaximumDischargeTime = DataFormatter.Humanize(
            settings.MaximumDischargeTime);

        // The discharge voltage and the maximum discharge time both carry a High subscript,
        // written with the voltage and duration symbols respectively.
        cell.Paragraphs[0]
            .Append(VoltageSymbolUpperCase, DefaultFormatting)
            .Append(High, SubscriptFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedDischargeVoltage, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(DurationSymbolUpperCase, DefaultFormatting)
            .Append(High, SubscriptFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedMaximumDischargeTime, DefaultFormatting);
    }

    private static void AppendResults(
        Cell cell,
        DischargeSocketResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var formattedDischargeDuration = DataFormatter.Humanize(
             result.DischargeDuration);

        // Only one paragraph is written here, so this column has a single line, unlike the date,
        // settings and threshold cells.
        cell.Paragraphs[0]
            .Append(DurationSymbolUpperCase, DefaultFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedDischargeDuration, DefaultFormatting);
    }

    private static void AppendStatus(
        Cell cell,
        Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The status resource text is written bold and centered, as in the single-voltage report.
        cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
    }
}

/*
 * Writes dielectric ramp test results into a Word document as DocX tables. Append checks its
 * arguments and calls BuildReport. BuildReport emits a one-cell title, a five-column header table,
 * and then one two-row table per result, in the order the results are enumerated. Each result's
 * comment row is merged into a single cell holding the description. The data row carries
 * date/time, the voltage and duration settings, the current thresholds, the measured and maximum
 * current, and the status. Colours alternate between results through a boolean flag, and all text
 * shares the static Formatting fields.
 */
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Common.Helpers.DateTimeExtensionsCultureSpecific;

namespace Infrastructure.Report;

public static class DocXDielectricRampResultExtensions
{
    /// <summary>
    /// Null checks run before BuildReport, so a failing argument leaves the document untouched.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<DielectricRampResult> dielectricRampResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(dielectricRampResults);

        BuildReport(document, dielectricRampResults);
    }

    /// <summary>
    /// The tables are written one after another, so an empty result sequence still produces the
    /// title and the column header table.
    /// </summary>
    public static void BuildReport(DocX document, IEnumerable<DielectricRampResult> results)
    {
        BuildSingleTestTypeHeader(document, Resources.Ramp);

        BuildResultHeaders(document);

        // The patterns are created once per call; only their Fill colour is used, to colour
        // individual cells.
        var dataRowFirstShadingPattern = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataRowSecondShadingPattern = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentRowFirstShadingPattern = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentRowSecondShadingPattern = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // True first, so results 1, 3, 5 use the First colours and results 2, 4, 6 use the Second
        // colours.
        bool alternate = true;
        foreach (var result in results)
        {
            var dataCurrentShadingPattern = alternate ? dataRowFirstShadingPattern : dataRowSecondShadingPattern;
            var commentCurrentShadingPattern = alternate ? commentRowFirstShadingPattern : commentRowSecondShadingPattern;

            BuildDielectricRampResultMeasure(document, result, commentCurrentShadingPattern, dataCurrentShadingPattern);

            alternate = !alternate;
        }
    }

    static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // A single-cell table acts as the section title; the name passed in becomes its only text.
        var headerTable = document.InsertTable(rowCount: 1, columnCount: 1);
        var primaryHeaderRow = headerTable.Rows[0];

        var headerCell = primaryHeaderRow.Cells[0];

        var headerBackground = ReportColors.SingleTestTypeHeaderBackground;
        // The background is set both as the table shading and as the cell fill.
        headerTable.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);

        primaryHeaderRow.Height = 16;
        headerCell.FillColor = headerBackground;

        headerCell.VerticalAlignment = VerticalAlignment.Center;
        headerCell.Paragraphs[0].Alignment = Alignment.left;

        headerCell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    static void BuildResultHeaders(DocX document)
    {
        // Sharing ReportConstants.ColumnWidths with every measure table keeps the header columns
        // aligned with the data columns.
        var headerTable = document.InsertTable(rowCount: 1, columnCount: ResultHeaders.Length);
        headerTable.SetWidths(ReportConstants.ColumnWidths);

        var background = ReportColors.ResultHeaderBackground;
        headerTable.ShadingPattern = ReportColors.GetShadingPattern(background);

        var style = ReportStyles.ResultHeader;

        var headerRow = headerTable.Rows[0];

        headerRow.Height = 16;

        // Header i goes into cell i, so ResultHeaders dictates the column meaning that
        // CreateDataSection relies on.
        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = headerRow.Cells[i];

            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], style);
        }
    }

    static void BuildDielectricRampResultMeasure(DocX document, DielectricRampResult result, ShadingPattern commentShading, ShadingPattern dataShading)
    {
        // One table per result: row 0 is the comment, row 1 the data.
        var measureTable = document.InsertTable(rowCount: 2, columnCount: ResultHeaders.Length);
        measureTable.SetWidths(ReportConstants.ColumnWidths);

        var commentRow = measureTable.Rows[0];
        // Every cell is coloured before CreateCommentSection merges the row.
        foreach (var cell in commentRow.Cells)
            cell.FillColor = commentShading.Fill;

        CreateCommentSection(result.Description, commentRow);

        var dataRow = measureTable.Rows[1];
        foreach (var cell in dataRow.Cells)
            cell.FillColor = dataShading.Fill;

        CreateDataSection(result, dataRow);
    }

    static void CreateCommentSection(string description, Row row)
    {
        // Indices 0 through 4 cover all five columns from ResultHeaders; the range is fixed and
        // must track the header count.
        row.MergeCells(0, 4);
        row.Height = 16;
        var cell = row.Cells[0];
        cell.VerticalAlignment = VerticalAlignment.Center;
        // The label is written even when the description is null or empty, since interpolation
        // renders null as nothing.
        cell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
    }

    /// <summary>
    /// Cells follow the ResultHeaders order. Settings and thresholds both come from
    /// result.Settings, and results and status come from the result itself.
    /// </summary>
    static void CreateDataSection(DielectricRampResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);

        AppendSettings(row.Cells[1], result.Settings);

        AppendThresholds(row.Cells[2], result.Settings);

        AppendResults(row.Cells[3], result);

        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// Created once at type initialization and reused for every paragraph the class writes.
    /// </summary>
    static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// The date and time are written as two centred lines, each formatted with the culture current
    /// when the report is built.
    /// </summary>
    static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        // A second paragraph is added so that Paragraphs[1] exists for the time.
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    static void AppendSettings(Cell cell, Domain.Models.SingleTests.DielectricRamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The voltage is humanized with the volt symbol as its unit.
        var voltage = settings.NominalVoltage.Humanize(Resources.VoltSymbolUpperCase);

        var rampUp = settings.RampUpDuration;
        var rampDown = settings.RampDownDuration;
        var testDuration = settings.TestDuration;

        // Each string shows only the TimeSpan Minutes and Seconds components, zero-padded, with a
        // leading space; 2 minutes 5 seconds gives " 02:05", and hours are not shown.
        string rampUpDurationStr = $" {rampUp.Minutes:D2}:{rampUp.Seconds:D2}";
        string rampDownDurationStr = $" {rampDown.Minutes:D2}:{rampDown.Seconds:D2}";
        string testDurationStr = $" {testDuration.Minutes:D2}:{testDuration.Seconds:D2}";

        // Four lines are written, in the order nominal voltage, ramp-up, test duration, ramp-down.
        // That order differs from the order the strings were built in.
        cell.Paragraphs[0]
            .Append(Resources.VoltageSymbolUpperCase, DefaultFormatting)
            .Append(Resources.NominalAbbrevation, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(voltage, DefaultFormatting);

        // Each InsertParagraph must come before indexing the next paragraph, because the cell
        // starts with only Paragraphs[0].
        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.DurationSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Ramp_up, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(rampUpDurationStr, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[2]
            .Append(Resources.DurationSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Test, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(testDurationStr, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[3]
            .Append(Resources.DurationSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Ramp_down, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(rampDownDurationStr, DefaultFormatting);
    }

    static void AppendThresholds(Cell cell, Domain.Models.SingleTests.DielectricRamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Both limits are humanized with the ampere symbol as their unit and written as the
        // current symbol with high or low as subscript.
        var intensityHigh = settings.HighIntensity.Humanize(Resources.AmpereSymbolUpperCase);
        var intensityLow = settings.LowIntensity.Humanize(Resources.AmpereSymbolUpperCase);
        
        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(intensityHigh, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Low, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(intensityLow, DefaultFormatting);
    }

    /// <summary>
    /// Shows two lines: the measured current without a subscript, then the maximum current with the
    /// max subscript.
    /// </summary>
    static void AppendResults(Cell cell, DielectricRampResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string current = result.CurrentInAmpere.Humanize(Resources.AmpereSymbolUpperCase);
        string maxCurrent = result.MaxCurrentInAmpere.Humanize(Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0]
            .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(current, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Max, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(maxCurrent, DefaultFormatting);
    }

    /// <summary>
    /// The status text from ToResourceString is centred and is the only bold value in the row.
    /// </summary>
    static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }

    /// <summary>
    /// This array sets the column count of every table the class inserts and the meaning of each
    /// cell index. Its strings are captured from Resources once, at type initialization, and the
    /// first header joins the date and hour resources with a slash.
    /// </summary>
    static readonly string[] ResultHeaders =
        [
            $"{Resources.Date}/{Resources.Hour}",
            Resources.Settings,
            Resources.Thresholds,
            Resources.Results,
            Resources.Status
        ];
}

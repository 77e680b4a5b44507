/*
 * Writes continuity socket test results into a Word document as a series of DocX tables. The
 * public Append extension checks its arguments and hands off to BuildReport. BuildReport inserts a
 * one-cell section title, then a five-column header table, then one two-row table per result, in
 * enumeration order. Each result table has a merged comment row holding the description and a data
 * row whose five cells hold date/time, settings, thresholds, measured resistance and status, in
 * the order of ResultHeaders. A boolean toggled once per result alternates the row colours, and
 * every cell reuses the static Formatting fields.
 */
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Common.Helpers.DateTimeExtensionsCultureSpecific;

namespace Infrastructure.Report;

public static class DocXContinuitySocketResultExtensions
{
    /// <summary>
    /// Both arguments are checked before anything is inserted, so a null argument throws
    /// ArgumentNullException and leaves the document unchanged.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<ContinuitySocketResult> continuitySocketResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(continuitySocketResults);

        BuildReport(document, continuitySocketResults);
    }

    /// <summary>
    /// The tables are inserted one after another in the order below, so calling this twice writes
    /// two full sections. With an empty sequence, only the title and column header tables are
    /// written.
    /// </summary>
    public static void BuildReport(DocX document, IEnumerable<ContinuitySocketResult> results)
    {
        BuildSingleTestTypeHeader(document, Resources.Socket);

        BuildResultHeaders(document);

        // The four patterns are built once and reused for every result; later only their Fill
        // colour is read, by BuildContinuitySocketResultMeasure.
        var dataRowFirstShadingPattern = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataRowSecondShadingPattern = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentRowFirstShadingPattern = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentRowSecondShadingPattern = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Starts true, so the first result gets the First colours, the second gets the Second
        // colours, the third gets the First colours again, and so on.
        bool alternate = true;
        foreach (var result in results)
        {
            var dataCurrentShadingPattern = alternate ? dataRowFirstShadingPattern : dataRowSecondShadingPattern;
            var commentCurrentShadingPattern = alternate ? commentRowFirstShadingPattern : commentRowSecondShadingPattern;

            BuildContinuitySocketResultMeasure(document, result, commentCurrentShadingPattern, dataCurrentShadingPattern);

            alternate = !alternate;
        }
    }

    static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // A separate single-cell table serves as the section title above the column headers; its
        // text is the name argument.
        var headerTable = document.InsertTable(rowCount: 1, columnCount: 1);
        var primaryHeaderRow = headerTable.Rows[0];

        var headerCell = primaryHeaderRow.Cells[0];

        var headerBackground = ReportColors.SingleTestTypeHeaderBackground;
        // The same background is applied twice: as the table's shading pattern and as the cell's
        // fill colour.
        headerTable.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);

        primaryHeaderRow.Height = 16;
        headerCell.FillColor = headerBackground;

        headerCell.VerticalAlignment = VerticalAlignment.Center;
        headerCell.Paragraphs[0].Alignment = Alignment.left;

        headerCell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    static void BuildResultHeaders(DocX document)
    {
        // The column count comes from ResultHeaders, and the widths are the same
        // ReportConstants.ColumnWidths used by every result table, which keeps the headers lined
        // up with the data below.
        var headerTable = document.InsertTable(rowCount: 1, columnCount: ResultHeaders.Length);
        headerTable.SetWidths(ReportConstants.ColumnWidths);

        var background = ReportColors.ResultHeaderBackground;
        headerTable.ShadingPattern = ReportColors.GetShadingPattern(background);

        var style = ReportStyles.ResultHeader;

        var headerRow = headerTable.Rows[0];

        headerRow.Height = 16;

        // Cell i receives header i, so the order of ResultHeaders fixes the column order that
        // CreateDataSection has to follow.
        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = headerRow.Cells[i];

            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], style);
        }
    }

    static void BuildContinuitySocketResultMeasure(DocX document, ContinuitySocketResult result, ShadingPattern commentShading, ShadingPattern dataShading)
    {
        // Each result gets its own table: row 0 holds the comment and row 1 holds the data.
        var measureTable = document.InsertTable(rowCount: 2, columnCount: ResultHeaders.Length);
        measureTable.SetWidths(ReportConstants.ColumnWidths);

        var commentRow = measureTable.Rows[0];
        // The comment colour is set on all five cells before CreateCommentSection merges them.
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
        // Merges cell indices 0 through 4, the five columns defined by ResultHeaders, so the
        // description spans the full width; this fixed range has to match the header count.
        row.MergeCells(0, 4);
        row.Height = 16;
        var cell = row.Cells[0];

        cell.VerticalAlignment = VerticalAlignment.Center;
        // A null description still writes the label, a colon and a space, because string
        // interpolation turns null into an empty string.
        cell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
    }

    /// <summary>
    /// Cell indices follow ResultHeaders: 0 is date/time, 1 settings, 2 thresholds, 3 results and 4
    /// status. Settings and thresholds both read from result.Settings.
    /// </summary>
    static void CreateDataSection(ContinuitySocketResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);

        AppendSettings(row.Cells[1], result.Settings);

        AppendThresholds(row.Cells[2], result.Settings);

        AppendResults(row.Cells[3], result);

        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// These are built once, when the class is first used, and shared by every cell it writes.
    /// </summary>
    static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;
    static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;

    /// <summary>
    /// The date and time go in two centred paragraphs of one cell, both formatted with the thread's
    /// current culture at the time the report is built.
    /// </summary>
    static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        // Paragraphs[1] exists only after this insert; the cell starts with a single paragraph.
        cell.InsertParagraph();

        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    static void AppendSettings(Cell cell, Domain.Models.SingleTests.ContinuitySocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Line one is the current symbol with the out resource as subscript, then the equal-sign
        // resource and the humanized nominal current.
        var currentOut = settings.SelectedNominalCurrent.Humanize();
        //current output
        cell.Paragraphs[0]
            .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
            .Append($"{Resources.Out}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(currentOut, DefaultFormatting);

        cell.InsertParagraph();

        var stopCriterionTypeStr = settings.StopCriterionType.Humanize();
        var stopCriterion = cell.Paragraphs[1]
            .Append(Resources.StopCriterion, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(stopCriterionTypeStr, DefaultFormatting);

        // Only the Timer stop criterion adds a duration suffix to the same paragraph. A null
        // StopCriterionDuration would throw at .Value.
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            var duration = settings.StopCriterionDuration!.Value;
            // Minutes and Seconds are TimeSpan components, each padded to two digits, so a
            // 90-second duration gives " (01:30)"; any hours or days are not shown.
            string stopCriterionValue = $" ({duration.Minutes:D2}:{duration.Seconds:D2})";
            stopCriterion.Append(stopCriterionValue, DefaultFormatting);
        }
    }

    static void AppendThresholds(Cell cell, Domain.Models.SingleTests.ContinuitySocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // There are three paragraphs, each the resistance symbol with a subscript: high, low and
        // then compensation. Each value is humanized with the ohm symbol as its unit.
        var resistanceHigh = settings.HighResistance.Humanize(Resources.OhmSymbol);
        cell.Paragraphs[0]
            .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
            .Append($"{Resources.High}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(resistanceHigh, DefaultFormatting);

        cell.InsertParagraph();

        var resistanceLower = settings.LowResistance.Humanize(Resources.OhmSymbol);
        cell.Paragraphs[1]
            .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
            .Append($"{Resources.Low}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(resistanceLower, DefaultFormatting);

        cell.InsertParagraph();

        var resistanceCompensation = settings.CompensationResistance.Humanize(Resources.OhmSymbol);
        cell.Paragraphs[2]
            .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
            .Append($"{Resources.CompensationResistanceAbbreviation}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(resistanceCompensation, DefaultFormatting);
    }

    /// <summary>
    /// Only the measured resistance is shown, without a subscript.
    /// </summary>
    static void AppendResults(Cell cell, ContinuitySocketResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string resistance = result.ResistanceInOhm.Humanize(Resources.OhmSymbol);
        cell.Paragraphs[0]
            .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(resistance, DefaultFormatting);
    }

    /// <summary>
    /// The status text comes from ToResourceString and is the only bold value in the data row.
    /// </summary>
    static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }

    /// <summary>
    /// The length and order of this array set the column count of the header and result tables and
    /// the cell indices used by CreateDataSection. The strings are read from Resources once, when
    /// the type is initialized, so a later change of culture does not change them.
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

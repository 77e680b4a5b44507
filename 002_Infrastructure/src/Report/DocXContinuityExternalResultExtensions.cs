/*
 * Appends continuity external test results to an Xceed DocX document as a block of tables: a
 * banner with the External label, a five-column header row, then one two-row table per result.
 * Append checks its arguments and passes the sequence to BuildReport, which alternates two shading
 * pairs between consecutive results. Each result table puts the description in a merged first row.
 * It fills the second row's five cells in the same order as ResultHeaders: execution date and
 * time, settings, resistance thresholds, measured resistance and status. Text comes from localized
 * resources, with values formatted by DataFormatter.Humanize.
 */
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Language = Infrastructure.Languages.Resources;

namespace Infrastructure.Report;

public static class DocXContinuityExternalResultExtensions
{
    /// <summary>
    /// Shared formats: plain text for values, bold for the status cell, and subscript for the
    /// labels that follow a symbol.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;

    /// <summary>
    /// Column titles of the header row; their count of five sets the header table's column count
    /// and matches the five cells filled by CreateDataSection.
    /// </summary>
    private static readonly string[] ResultHeaders =
    [
        $"{Language.Date}/{Language.Hour}", Language.Settings, Language.Thresholds,
        Language.Results,
        Language.Status
    ];

    /// <summary>
    /// Throws ArgumentNullException for a null document or sequence; with an empty sequence the
    /// banner and header row are still added, but no result tables.
    /// </summary>
    public static void Append(this DocX document,
        IEnumerable<ContinuityExternalResult> insulationExternalResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(insulationExternalResults);
        BuildReport(document, insulationExternalResults);
    }

    /// <summary>
    /// Also rejects a null scriptName, then builds the same report as the two-argument overload.
    /// </summary>
    public static void Append(this DocX document,
        IEnumerable<ContinuityExternalResult> insulationExternalResults,
        string scriptName)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(insulationExternalResults);
        ArgumentNullException.ThrowIfNull(scriptName);
        BuildReport(document, insulationExternalResults);
    }

    private static void BuildReport(DocX document,
        IEnumerable<ContinuityExternalResult> results)
    {
        // Banner first, then the column titles, so every result table below sits under the same
        // headers.
        BuildSingleTestTypeHeader(document, Language.External);
        BuildResultHeaders(document);

        // Four patterns are created once per report; only their Fill colors are applied to cells.
        var firstRowDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var secondRowDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);

        var firstRowCommentShading =
            ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var secondRowCommentShading =
            ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Starts true, so the first result uses the first colors; for example, results 1, 2 and 3
        // get first, second and first shading.
        var toggle = true;
        
        foreach (var result in results)
        {
            var dataShading = toggle ? firstRowDataShading : secondRowDataShading;

            var commentShading = toggle ? firstRowCommentShading : secondRowCommentShading;
            
            BuildContinuityExternalResultMeasure(document, result, commentShading, dataShading);
            toggle = !toggle;
        }
    }

    private static void BuildSingleTestTypeHeader(
        DocX document, string measureName)
    {
        // A single-cell table forms a banner of height 16 whose table shading and cell fill both
        // use the header background.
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
            .Append(measureName, ReportStyles.SingleTestTypeHeader);
    }

    private static void BuildSingleTestTypeHeader(
        DocX document, string measureName, string scriptName)
    {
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
            .Append(measureName, ReportStyles.SingleTestTypeHeader);
    }
    
    private static void BuildResultHeaders(DocX document)
    {
        // The header table gets the same ColumnWidths as each result table, so its columns line up
        // with the data below; its row height is fixed at 16.
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ReportConstants.ColumnWidths);

        var headerColor = ReportColors.ResultHeaderBackground;
        
        table.ShadingPattern = ReportColors.GetShadingPattern(headerColor);
        
        var formatting = ReportStyles.ResultHeader;
        
        var row = table.Rows[0];
        row.Height = 16;

        // Each title is centered horizontally and vertically in its own cell, using the
        // ResultHeader style.
        for (var i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = row.Cells[i];
            
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0]
                .Alignment = Alignment.center;
            
            cell.Paragraphs[0]
                .Append(ResultHeaders[i], formatting);
        }
    }
    
    private static void BuildContinuityExternalResultMeasure(
        DocX document,
        ContinuityExternalResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading)
    {
        // Row 0 carries the description with comment shading, and row 1 the five data cells with
        // data shading; both rows use the shared widths.
        var table = document.InsertTable(2,5);
        table.SetWidths(ReportConstants.ColumnWidths);

        var commentDataRow = table.Rows[0];

        foreach (var cell in commentDataRow.Cells) cell.FillColor = commentShading.Fill;

        CreateCommentSection(result.Description, commentDataRow);

        var dateTimeDataRow = table.Rows[1];

        foreach (var cell in dateTimeDataRow.Cells) cell.FillColor = dataShading.Fill;

        CreateDataSection(result, dateTimeDataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // Merges columns 0 to 4 so the description spans the full width; afterwards Cells[0] is
        // that merged cell.
        row.MergeCells(0, 4);
        row.Height = 16;
        var commentCell = row.Cells[0];
        commentCell.VerticalAlignment = VerticalAlignment.Center;

        commentCell.Paragraphs[0].Append(Language.Description + ": " + description,
            DefaultFormatting);
    }

    private static void CreateDataSection(
        ContinuityExternalResult result, Row row)
    {
        // Cell order mirrors ResultHeaders; the same Settings object feeds both the settings
        // column and the thresholds column.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The date goes into the cell's existing first paragraph; InsertParagraph must run before
        // Paragraphs[1] is used, which then holds the time. Both use the current culture.
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture),
            DefaultFormatting);

        cell.Paragraphs[0]
            .Alignment = Alignment.center;

        cell.InsertParagraph();

        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture),
            DefaultFormatting);

        cell.Paragraphs[1]
            .Alignment = Alignment.center;
    }

    private static void AppendSettings(
        Cell cell, ContinuityExternal settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Enum and numeric settings are turned into display text by DataFormatter.Humanize before
        // being placed.
        var wireType = DataFormatter.Humanize(settings.WireType);
        var nominalCurrent = DataFormatter.Humanize(settings.SelectedNominalCurrent);

        // First line: current symbol with a subscript label, an equals sign and the nominal
        // current; a null resource string is written as empty text.
        cell.Paragraphs[0]
            .Append(Language.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Language.Out ?? "", SubscriptFormatting)
            .Append($" {Language.EqualSymbol} ", DefaultFormatting)
            .Append(nominalCurrent, DefaultFormatting);

        // Each InsertParagraph adds the next line, so Paragraphs[1] holds the wire type and
        // Paragraphs[2] the stop criterion.
        cell.InsertParagraph();

        cell.Paragraphs[1].Append(wireType, DefaultFormatting);

        cell.InsertParagraph();

        var stopCriterion = DataFormatter.Humanize(settings.StopCriterionType);

        var stopCriterionComposition = cell.Paragraphs[2]
            .Append(Language.StopCriterion, DefaultFormatting)
            .Append($" {Language.EqualSymbol} ", DefaultFormatting)
            .Append(stopCriterion, DefaultFormatting);

        // Only the timer criterion appends a duration, and that duration must then be present: a
        // null StopCriterionDuration throws InvalidOperationException from Value.
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            var duration = settings.StopCriterionDuration!.Value;
            // The minutes and seconds components are padded to two digits; for example, a
            // 90-second duration gives " (01:30)".
            var minuteSeconds = $" ({duration.Minutes:D2}:{duration.Seconds:D2})";
            stopCriterionComposition.Append(minuteSeconds, DefaultFormatting);
        }
    }

    private static void AppendThresholds(
        Cell cell, ContinuityExternal settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // High and low thresholds are formatted with the ohm symbol and written as two lines, each
        // a resistance symbol followed by a subscript label.
        var highResistance =
            DataFormatter.Humanize(settings.HighResistance, Language.OhmSymbol);

        cell.Paragraphs[0]
            .Append(Language.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Language.High ?? "", SubscriptFormatting)
            .Append($" {Language.EqualSymbol} ", DefaultFormatting)
            .Append(highResistance, DefaultFormatting);


        cell.InsertParagraph();

        var lowResistance =
            DataFormatter.Humanize(settings.LowResistance, Language.OhmSymbol);

        cell.Paragraphs[1]
            .Append(Language.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Language.Low ?? "", SubscriptFormatting)
            .Append($" {Language.EqualSymbol} ", DefaultFormatting)
            .Append(lowResistance, DefaultFormatting);

        // The compensation resistance line is added only for the two-wire setup, as a third
        // paragraph.
        if (settings.WireType == WireType.TwoWires)
        {
            cell.InsertParagraph();

            var compensationResistance =
                DataFormatter.Humanize(settings.CompensationResistance, Language.OhmSymbol);

            cell.Paragraphs[2]
                .Append(Language.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
                .Append(Language.CompensationResistanceAbbreviation ?? "", SubscriptFormatting)
                .Append($" {Language.EqualSymbol} ", DefaultFormatting)
                .Append(compensationResistance, DefaultFormatting);
        }
    }

    private static void AppendResults(Cell cell, ContinuityExternalResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The measured resistance is shown as one line: the resistance symbol, an equals sign and
        // the humanized value with the ohm unit.
        var infinityResistance =
            DataFormatter.Humanize(result.ResistanceInOhm, Language.OhmSymbol);

        cell.Paragraphs[0]
            .Append(Language.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
            .Append($" {Language.EqualSymbol} ", DefaultFormatting)
            .Append(infinityResistance, DefaultFormatting);
    }

    private static void AppendStatus(Cell cell, MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0]
            .Alignment = Alignment.center;

        // Status text comes from MeasureStatusStringProvider and is centered in bold.
        cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status),
            BoldFormatting);
    }
}

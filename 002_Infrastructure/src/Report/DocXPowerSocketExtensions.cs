/*
 * Appends power socket test results to a Word document with the same table layout as the power
 * clamp report: a five-column header table, followed by one two-row table per result. Append
 * checks its arguments and hands them to BuildReport. BuildReport writes the header and alternates
 * shading from one result to the next. BuildPowerSocketResult fills a merged comment row and a
 * five-cell data row. The date/time, settings, thresholds, results and status helpers each write
 * the paragraphs of one data cell, left to right.
 */
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report;

public static class DocXPowerSocketExtensions
{
    /// <summary>
    /// These formatting values are captured from ReportStyles at type initialization. Subscript
    /// marks the High/Low qualifiers, and bold marks the status.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// Captions in the order CreateDataSection fills cells 0 to 4. They are evaluated once, when
    /// the type is first initialized.
    /// </summary>
    private static readonly string[] ResultHeaders = [
        $"{Resources.Date}/{Resources.Hour}",
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status ];

    /// <summary>
    /// A null document or a null sequence throws before any table is inserted. An empty sequence
    /// yields only the header table.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<PowerSocketResult> powerSocketResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(powerSocketResults);

        BuildReport(document, powerSocketResults);
    }

    /// <summary>
    /// The four shading patterns are built once before the loop and reused. The flag flips after
    /// every result: the first result gets the first data and comment colors, the second result the
    /// second ones, the third result the first ones again.
    /// </summary>
    private static void BuildReport(DocX document, IEnumerable<PowerSocketResult> results)
    {
        BuildResultHeaders(document);

        var dataFirstColorShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataSecondColorShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentFirstColorShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentSecondColorShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        bool isFirstResult = true;
        foreach (var result in results)
        {
            var dataShading = isFirstResult ? dataFirstColorShading : dataSecondColorShading;
            var commentShading = isFirstResult ? commentFirstColorShading : commentSecondColorShading;
            BuildPowerSocketResult(document, result, commentShading, dataShading);
            isFirstResult = !isFirstResult;
        }
    }

    /// <summary>
    /// Builds a one-row caption table with the same column widths as each result table, so the
    /// separate tables appear as aligned columns. Only the header table gets a table-level shading
    /// pattern.
    /// </summary>
    private static void BuildResultHeaders(DocX document)
    {
        var headerTable = document.InsertTable(1, 5);
        headerTable.SetWidths(ReportConstants.ColumnWidths, autoFit: true);
        headerTable.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var headerRow = headerTable.Rows[0];
        headerRow.Height = 16;

        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            headerRow.Cells[i].VerticalAlignment = VerticalAlignment.Center;
            headerRow.Cells[i].Paragraphs[0].Alignment = Alignment.center;
            headerRow.Cells[i].Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    /// <summary>
    /// Row 0 is the comment row and row 1 the data row. Each cell receives only the Fill color of
    /// the chosen shading.
    /// </summary>
    private static void BuildPowerSocketResult(DocX document, PowerSocketResult result,
        ShadingPattern commentShading, ShadingPattern dataShading)
    {
        var resultTable = document.InsertTable(2, 5);
        resultTable.SetWidths(ReportConstants.ColumnWidths, autoFit: true);

        var commentRow = resultTable.Rows[0];
        // Every cell is colored before CreateCommentSection merges the row.
        foreach (var cell in commentRow.Cells)
        {
            cell.FillColor = commentShading.Fill;
        }
        CreateCommentSection(result.Description, commentRow);

        var dataRow = resultTable.Rows[1];
        foreach (var cell in dataRow.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }
        CreateDataSection(result, dataRow);
    }

    /// <summary>
    /// Merging cells 0 to 4 leaves one cell, reached as Cells[0], which carries the Description
    /// label and the description text.
    /// </summary>
    private static void CreateCommentSection(string description, Row row)
    {
        row.MergeCells(0, 4); // Merge all cells in the row
        row.Height = 16;
        var cell = row.Cells[0];
        cell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        cell.VerticalAlignment = VerticalAlignment.Center;
    }

    /// <summary>
    /// The order of cells here must match ResultHeaders.
    /// </summary>
    private static void CreateDataSection(PowerSocketResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// Date and time are written on two centered paragraphs using the current culture.
    /// Paragraphs[1] relies on the InsertParagraph call just before it.
    /// </summary>
    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0]
            .Append(DateTimeExtensionsCultureSpecific.ToLocalizedShortDate(
                executedAt, culture: System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting)
            .Alignment = Alignment.center;
        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(DateTimeExtensionsCultureSpecific.ToLocalizedShortTime(
                executedAt, culture: System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting)
            .Alignment = Alignment.center;
    }

    /// <summary>
    /// Unlike the clamp report, there is no network line. The cell holds only the stop criterion
    /// line, extended with the duration for the Timer criterion. A missing duration becomes zero
    /// through GetValueOrDefault. The Minutes and Seconds components are padded to two digits, so
    /// 75 seconds gives " (01:15)".
    /// </summary>
    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.PowerSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string stopCriterionType = DataFormatter.Humanize(settings.StopCriterionType);
        var duration = settings.StopCriterionDuration.GetValueOrDefault();
        string stopCriterionDuration = $" ({duration.Minutes:D2}:{duration.Seconds:D2})";

        cell.Paragraphs[0]
            .Append($"{Resources.StopCriterion}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(stopCriterionType, DefaultFormatting);

        // The duration is appended to paragraph 0, the only paragraph in this cell, and only when
        // the criterion is Timer.
        if (settings.StopCriterionType ==
        Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer &&
        settings.StopCriterionType ==
        Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            cell.Paragraphs[0].Append(stopCriterionDuration, DefaultFormatting);
        }
    }

    /// <summary>
    /// Writes six threshold lines: active power, apparent power and current, each as a high line
    /// followed by a low line. Each value is humanized with its unit symbol, and the High/Low
    /// qualifier is set in subscript.
    /// </summary>
    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.PowerSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string activePowerThresholdHighInWatt = DataFormatter.Humanize(
            settings.ActivePowerThresholdHighInW, Resources.PowerSymbolUpperCase);
        string activePowerThresholdLowInWatt = DataFormatter.Humanize(
            settings.ActivePowerThresholdLowInW, Resources.PowerSymbolUpperCase);
        string apparentPowerThresholdHighInVoltAmpere = DataFormatter.Humanize(
            settings.ApparentPowerThresholdHighInVA, Resources.VoltAmpereSymbolUpperCase);
        string apparentPowerThresholdLowInVoltAmpere = DataFormatter.Humanize(
            settings.ApparentPowerThresholdLowInVA, Resources.VoltAmpereSymbolUpperCase);
        string currentLimitHighInAmpere = DataFormatter.Humanize(
            settings.CurrentLimitHigh, Resources.AmpereSymbolUpperCase);
        string currentLimitLowInAmpere = DataFormatter.Humanize(
            settings.CurrentLimitLow, Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0]
            .Append($"{Resources.ActivePowerAbbreviation}", DefaultFormatting)
            .Append($"{Resources.High}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(activePowerThresholdHighInWatt, DefaultFormatting);

        // Indexes 1 to 5 depend on each InsertParagraph adding the next paragraph in sequence, so
        // the blocks must keep this order.
        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append($"{Resources.ActivePowerAbbreviation}", DefaultFormatting)
            .Append($"{Resources.Low}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(activePowerThresholdLowInWatt, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[2]
            .Append($"{Resources.ApparentPowerAbbreviation}", DefaultFormatting)
            .Append($"{Resources.High}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(apparentPowerThresholdHighInVoltAmpere, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[3]
            .Append($"{Resources.ApparentPowerAbbreviation}", DefaultFormatting)
            .Append($"{Resources.Low}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(apparentPowerThresholdLowInVoltAmpere, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[4]
            .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
            .Append($"{Resources.High}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(currentLimitHighInAmpere, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[5]
            .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
            .Append($"{Resources.Low}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(currentLimitLowInAmpere, DefaultFormatting);
    }

    /// <summary>
    /// Writes five result lines: apparent power, active power, cosine of phase shift, and harmonic
    /// distortion for current and for voltage, the last two with the percentage symbol.
    /// </summary>
    private static void AppendResults(Cell cell, PowerSocketResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string apparentPower = DataFormatter.Humanize(result.ApparentPowerInVoltAmpere,
            Resources.VoltAmpereSymbolUpperCase);
        string activePower = DataFormatter.Humanize(result.ActivePowerInWatt,
            Resources.PowerSymbolUpperCase);
        // A missing cosine shows the UndefinedResult text. A present one uses its default
        // culture-dependent ToString, with no unit.
        string cosineOfPhaseShift = result.CosineOfPhaseShift.HasValue
            ? result.CosineOfPhaseShift.Value.ToString() : Resources.UndefinedResult;
        string tHD_Current = DataFormatter.Humanize(result.TotalHarmonicDistortionCurrent,
            Resources.PercentageSymbol);
        string tHD_Voltage = DataFormatter.Humanize(result.TotalHarmonicDistortionVoltage,
            Resources.PercentageSymbol);

        cell.Paragraphs[0]
            .Append($"{Resources.ApparentPowerAbbreviation}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(apparentPower, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append($"{Resources.ActivePowerAbbreviation}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(activePower, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[2]
            .Append($"{Resources.CosineOfPhaseShift}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(cosineOfPhaseShift, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[3]
            .Append($"{Resources.TotalHarmonicDistortionCurrentAbbreviation}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(tHD_Current, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[4]
            .Append($"{Resources.TotalHarmonicDistortionVoltageAbbreviation}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(tHD_Voltage, DefaultFormatting);
    }

    /// <summary>
    /// The status text from MeasureStatusStringProvider is written bold into the centered first
    /// paragraph.
    /// </summary>
    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0]
            .Alignment = Alignment.center;
        cell.Paragraphs[0]
            .Append($"{MeasureStatusStringProvider.ToResourceString(status)}", BoldFormatting);
    }
}

/*
 * Appends power clamp test results to a Word document as tables: one five-column header table,
 * then one two-row table for each result. Append checks its arguments and passes them to
 * BuildReport. BuildReport writes the header and then, for each result, picks alternating shading
 * and calls BuildPowerClampResult. That method fills a merged comment row with the description and
 * a data row. The five data cells are filled left to right by the date/time, settings, thresholds,
 * results and status helpers. Each table is inserted after the previous one, so results appear in
 * the order the sequence yields them.
 */
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report;

public static class DocXPowerClampExtensions
{
    /// <summary>
    /// These formatting values are read from ReportStyles once, when the type is initialized.
    /// Subscript is used for the High/Low qualifiers written after a symbol, and bold only for the
    /// status text.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// Column captions, in the same order CreateDataSection fills the data cells. The five entries
    /// match the five columns of every table built here. The strings are evaluated once at type
    /// initialization, so they keep the resource text in effect at that moment.
    /// </summary>
    private static readonly string[] ResultHeaders = [
        $"{Resources.Date}/{Resources.Hour}",
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status ];

    /// <summary>
    /// Throws ArgumentNullException for a null document or a null sequence before anything is
    /// written. An empty sequence still produces the header table, with no result tables under it.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<PowerClampResult> powerClampResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(powerClampResults);

        BuildReport(document, powerClampResults);
    }

    /// <summary>
    /// The header table is written once, and each result then follows as its own table.
    /// isFirstResult flips after every result, so results 1, 3 and 5 get the first data and comment
    /// colors and results 2 and 4 get the second, giving banded rows. The sequence is enumerated
    /// once.
    /// </summary>
    private static void BuildReport(DocX document, IEnumerable<PowerClampResult> results)
    {
        BuildResultHeaders(document);

        bool isFirstResult = true;
        foreach (var result in results)
        {
            // A fresh shading pattern is requested from ReportColors on every iteration; only its
            // Fill is used later.
            var dataShading = isFirstResult
                ? ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor)
                : ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);

            var commentShading = isFirstResult
                ? ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor)
                : ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

            BuildPowerClampResult(document, result, commentShading, dataShading);
            isFirstResult = !isFirstResult;
        }
    }

    /// <summary>
    /// Builds a separate one-row table that holds only the captions. It uses the same
    /// ReportConstants.ColumnWidths as the result tables so the columns line up. The loop is
    /// bounded by ResultHeaders.Length, which must not exceed the five cells inserted here.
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
    /// Each result becomes a 2x5 table: row 0 is the comment row and row 1 the data row. Only the
    /// Fill color of each shading pattern is applied, cell by cell.
    /// </summary>
    private static void BuildPowerClampResult(
        DocX document,
        PowerClampResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading)
    {
        var resultTable = document.InsertTable(2, 5);
        resultTable.SetWidths(ReportConstants.ColumnWidths, autoFit: true);

        var commentRow = resultTable.Rows[0];
        // The fill is applied to all five cells before CreateCommentSection merges them into one.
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
    /// After cells 0 through 4 are merged, the whole row is addressed as Cells[0]. The text is the
    /// Description label, a colon and the raw description string.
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
    /// Cell indexes 0 to 4 must stay in step with the order of ResultHeaders, or values land under
    /// the wrong caption.
    /// </summary>
    private static void CreateDataSection(PowerClampResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// The short date goes in the cell's first paragraph and the short time in a second one, both
    /// centered and formatted for the current culture. Paragraphs[1] exists only because
    /// InsertParagraph adds it after the first paragraph the new cell already holds.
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
    /// Writes two lines: the humanized network, then the humanized stop criterion.
    /// GetValueOrDefault turns a missing StopCriterionDuration into a zero TimeSpan, which gives "
    /// (00:00)". The text uses the Minutes and Seconds components padded to two digits, so 90
    /// seconds renders as " (01:30)".
    /// </summary>
    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.PowerClamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string electricalNetwork = DataFormatter.Humanize(settings.ElectricalNetwork);
        string stopCriterionType = DataFormatter.Humanize(settings.StopCriterionType);
        var duration = settings.StopCriterionDuration.GetValueOrDefault();
        string stopCriterionDuration = $" ({duration.Minutes:D2}:{duration.Seconds:D2})";

        cell.Paragraphs[0]
        .Append($"{Resources.Network}", DefaultFormatting)
        .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
        .Append(electricalNetwork, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1]
        .Append($"{Resources.StopCriterion}", DefaultFormatting)
        .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
        .Append(stopCriterionType, DefaultFormatting);

        // The duration is appended to the stop criterion line only for the Timer criterion. For
        // any other type it is computed but not shown.
        if (settings.StopCriterionType ==
        Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer &&
        settings.StopCriterionType ==
        Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            cell.Paragraphs[1].Append(stopCriterionDuration, DefaultFormatting);
        }
    }

    /// <summary>
    /// Writes six lines in a fixed order: active power high and low, apparent power high and low,
    /// and current high and low. Each line is a symbol, a subscript High or Low qualifier, the
    /// equals symbol, and the value humanized with its unit symbol by DataFormatter.
    /// </summary>
    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.PowerClamp settings)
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

        // Each InsertParagraph must run before the indexed access that follows it. Indexes 1 to 5
        // assume paragraphs are added one at a time after the cell's first, so reordering these
        // blocks shifts which line each value lands on.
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
    /// Writes five lines: apparent power, active power, cosine of phase shift, and total harmonic
    /// distortion for current and then voltage. The last two carry the percentage symbol.
    /// </summary>
    private static void AppendResults(Cell cell, PowerClampResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string apparentPower = DataFormatter.Humanize(result.ApparentPowerInVoltAmpere,
            Resources.VoltAmpereSymbolUpperCase);
        string activePower = DataFormatter.Humanize(result.ActivePowerInWatt,
            Resources.PowerSymbolUpperCase);
        // The cosine does not go through DataFormatter. It uses the default ToString of its value,
        // which follows the current culture, and falls back to the UndefinedResult text when there
        // is no value.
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
    /// Centers the first paragraph and writes the text that MeasureStatusStringProvider gives for
    /// the status in bold.
    /// </summary>
    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0]
            .Alignment = Alignment.center;
        cell.Paragraphs[0]
            .Append($"{MeasureStatusStringProvider.ToResourceString(status)}", BoldFormatting);
    }

    /// <summary>
    /// Adds one new paragraph made of the label, the equals symbol and the value's text. It returns
    /// without adding anything when value is null. A non-empty suffix is prefixed with a space and
    /// set in subscript formatting; an empty suffix appends an empty run.
    /// </summary>
    private static void AppendFormattedParagraph(Cell cell, string label, object? value, string suffix = "")
    {
        if (value == null) return;

        cell.InsertParagraph()
            .Append(label, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(value.ToString(), DefaultFormatting)
            .Append(!string.IsNullOrEmpty(suffix) ? $" {suffix}" : "", SubscriptFormatting);
    }
}

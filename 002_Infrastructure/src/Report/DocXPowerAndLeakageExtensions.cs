/*
 * Writes power-and-leakage test results into a Word document as a series of tables. A one-row
 * header table comes first, and each result then gets its own two-row table: a merged description
 * row above a row of five cells (date and time, settings, thresholds, measured results and
 * status). Results alternate between two shading colours. Every table uses the same column widths
 * and header count, so the separate tables line up as one continuous grid. Each cell builder fills
 * paragraph 0 and calls InsertParagraph before writing to the next index, so the indices must
 * follow the insertion order.
 */
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report;

public static class DocXPowerAndLeakageExtensions
{
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;
    /// <summary>
    /// The length of this array sets the column count of every table built here. CreateDataSection
    /// writes Cells[0] through Cells[4] and CreateCommentSection merges columns 0 to 4, so both
    /// depend on there being exactly five headers.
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
    /// Throws ArgumentNullException when either argument is null. An empty sequence still inserts
    /// the header table, with no result tables under it.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<PowerAndLeakageResult> powerAndLeakageResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(powerAndLeakageResults);

        BuildReport(document, powerAndLeakageResults);
    }

    private static void BuildReport(DocX document, IEnumerable<PowerAndLeakageResult> results)
    {
        BuildResultHeaders(document);
        // Both patterns are built once and reused for every result table, instead of being rebuilt
        // for each row.
        ShadingPattern firstRowColor = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        ShadingPattern secondRowColor = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        // Flipped after each result, so the first, third and fifth results get the first colour
        // and the second and fourth get the second.
        bool isFirstRow = true;
        foreach (PowerAndLeakageResult result in results)
        {
            ShadingPattern currentColor = isFirstRow ? firstRowColor : secondRowColor;
            BuildPowerAndLeakageResult(document, result, currentColor);
            isFirstRow = !isFirstRow;
        }
    }

    private static void BuildResultHeaders(DocX document)
    {
        // A one-row table holding only the column titles. The result tables inserted after it
        // carry the data.
        Table table = document.InsertTable(1, ResultHeaders.Length);
        // The header and every result table share ReportConstants.ColumnWidths, which keeps their
        // columns vertically aligned in the document.
        table.SetWidths(ReportConstants.ColumnWidths);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        Row row = table.Rows[0];
        row.Height = 16;
        

        // Each title is centred both horizontally and vertically in its cell and uses the
        // ResultHeader style.
        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            Cell cell = row.Cells[i];
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }
    
    private static void BuildPowerAndLeakageResult(DocX document, PowerAndLeakageResult result, ShadingPattern shadingPattern)
    {
        //tabela WPT
        Table WPT = document.InsertTable(2, ResultHeaders.Length);
        // The widths must match the header table so this result's cells sit under the right
        // titles.
        WPT.SetWidths(ReportConstants.ColumnWidths);
    
        // Row 0 becomes the full-width description line and row 1 holds the five data cells.
        CreateCommentSection(result.Description, WPT.Rows[0]);
        CreateDataSection(result, WPT.Rows[1]);

        // The shading is set on the whole table, so the description row and the data row share one
        // colour.
        WPT.ShadingPattern = shadingPattern;
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // Joins the cells of columns 0 to 4 into one cell spanning the full width, so Cells[0]
        // afterwards refers to that merged cell.
        row.MergeCells(0, 4);
        row.Height = 16;

        // A null description is interpolated as an empty string, which leaves just the label and
        // the colon.
        row.Cells[0].Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(PowerAndLeakageResult result, Row row)
    {
        // The cell indices follow the order of ResultHeaders: date, settings, thresholds, results,
        // status.
        AppendDateTime(row.Cells[0],result.ExecutedAt);
        AppendSettings(row.Cells[1],result.Settings);
        AppendThresholds(row.Cells[2],result.Settings);
        AppendResults(row.Cells[3],result);
        AppendStatus(row.Cells[4],result.Status);
    }
    
    //Date
    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The date and the time are formatted with the current culture and placed on two separate
        // centred lines.
        cell.Paragraphs[0]
            .Append(executedAt.ToLocalizedShortDate(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        // Creates the second paragraph, without which Paragraphs[1] below would not exist.
        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(executedAt.ToLocalizedShortTime(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.PowerAndLeakage settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string stopCriterion = settings.StopCriterionType.Humanize();
        string lnInversion = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;
        string standard = settings.Standard.Humanize();
        string delay = settings.Delay.Humanize();

        // Built from the Minutes and Seconds components as two-digit values, so a duration of 90
        // seconds becomes " (01:30)". It is empty when no duration is set.
        string stopCriterionDuration = settings.StopCriterionDuration != null
            ? $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})"
            : "";

        // Add content with proper paragraph indices
        cell.Paragraphs[0]
            .Append(Resources.Standard ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(standard, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.StopCriterion ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(stopCriterion, DefaultFormatting);

        // The duration suffix is shown only for the Timer criterion, and only when a duration
        // exists.
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer &&
            settings.StopCriterionDuration != null)
            cell.Paragraphs[1]
                .Append(stopCriterionDuration, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[2]
            .Append(Resources.LN_Inversion ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(lnInversion, DefaultFormatting);

        // Because lnInversion comes from settings.LN_Inversion, this branch runs when that flag is
        // true, as long as Resources.Enabled and Resources.Disabled are different strings. The
        // cell then ends with four paragraphs instead of three.
        if (lnInversion == Resources.Enabled)
        {
            cell.InsertParagraph();
            cell.Paragraphs[3]
                .Append(Resources.Delay ?? "", DefaultFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(delay, DefaultFormatting);
        }
    }

    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.PowerAndLeakage settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Each threshold is rendered with its unit symbol through Humanize, before any paragraph
        // is written.
        string currentDiffHigh = settings.CurrentLimitDiffHigh.Humanize(Resources.AmpereSymbolUpperCase);
        string currentDiffLow = settings.CurrentLimitDiffLow.Humanize(Resources.AmpereSymbolUpperCase);
        string activePowerHigh = settings.ActivePowerThresholdHighInW.Humanize(Resources.PowerSymbolUpperCase);
        string activePowerLow = settings.ActivePowerThresholdLowInW.Humanize(Resources.PowerSymbolUpperCase);
        string apparentPowerHigh = settings.ApparentPowerThresholdHighInVA.Humanize(Resources.VoltAmpereSymbolUpperCase);
        string apparentPowerLow = settings.ApparentPowerThresholdLowInVA.Humanize(Resources.VoltAmpereSymbolUpperCase);
        string currentHigh = settings.CurrentLimitHigh.Humanize(Resources.AmpereSymbolUpperCase);
        string currentLow = settings.CurrentLimitLow.Humanize(Resources.AmpereSymbolUpperCase);

        // Every threshold line follows the same pattern: a symbol, a subscript High or Low, an
        // equals sign, then the value. There are eight lines, written in the order of the strings
        // above.
        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.High ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(currentDiffHigh, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.Low ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(currentDiffLow, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[2]
            .Append(Resources.ActivePowerAbbreviation ?? "", DefaultFormatting)
            .Append(Resources.High ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(activePowerHigh, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[3]
            .Append(Resources.ActivePowerAbbreviation ?? "", DefaultFormatting)
            .Append(Resources.Low ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(activePowerLow, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[4]
            .Append(Resources.ApparentPowerAbbreviation ?? "", DefaultFormatting)
            .Append(Resources.High ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(apparentPowerHigh, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[5]
            .Append(Resources.ApparentPowerAbbreviation ?? "", DefaultFormatting)
            .Append(Resources.Low ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(apparentPowerLow, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[6]
            .Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.High ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(currentHigh, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[7]
            .Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.Low ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(currentLow, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, PowerAndLeakageResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The five measured values each get their unit symbol, with both harmonic distortion
        // figures shown as percentages.
        string apparentPower = result.ApparentPowerInVoltAmpere.Humanize(Resources.VoltAmpereSymbolUpperCase);
        string activePower = result.ActivePowerInWatt.Humanize(Resources.PowerSymbolUpperCase);
        string currentDiff = result.DifferentialCurrentInAmpere.Humanize(Resources.AmpereSymbolUpperCase);
        string THDI = result.TotalHarmonicDistortionCurrent.Humanize(Resources.PercentageSymbol);
        string THDU = result.TotalHarmonicDistortionVoltage.Humanize(Resources.PercentageSymbol);

        // The differential marker is subscripted and padded with spaces on both sides, unlike the
        // High and Low subscripts in the thresholds cell.
        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(" " + Resources.DifferentialAbbreviation + " ", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(currentDiff, DefaultFormatting);

        // Each InsertParagraph comes just before the write to the next index, so the cell ends
        // with five paragraphs.
        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(Resources.ApparentPowerAbbreviation ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(apparentPower, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[2]
            .Append(Resources.ActivePowerAbbreviation ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(activePower, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[3]
            .Append(Resources.TotalHarmonicDistortionCurrentAbbreviation ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(THDI, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[4]
            .Append(Resources.TotalHarmonicDistortionVoltageAbbreviation ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(THDU, DefaultFormatting);
    }
    
    private static void AppendStatus(Cell cell, MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The status text comes from MeasureStatusStringProvider and is the only bold text in the
        // data row.
        cell.Paragraphs[0]
            .Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
    }
}

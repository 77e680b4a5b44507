/*
 * Renders RCD pulse test results into a Word document with the Xceed DocX API, following the same
 * layout as the no-trip report. Append rejects null arguments and calls BuildReport. BuildReport
 * writes one five-column header table and then, for each result, a two-row table with a merged
 * description row above a data row. Colours alternate between results. The data row holds date and
 * time, five settings lines, the fault voltage limit, the measured trip duration and a bold
 * status.
 */
using System;
using System.Collections.Generic;
using Common.Helpers;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report;

public static class DocXRCDPulseResultExtensions
{
    /// <summary>
    /// Formatting instances are taken from ReportStyles once, at type initialisation, and shared by
    /// every appended run.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// Five captions, one per header cell. BuildResultHeaders indexes Cells[i] for each entry, so
    /// adding a sixth would exceed the five-column table.
    /// </summary>
    private static readonly string[] ResultHeaders =
[
        string.Concat(Resources.Date, "/", Resources.Hour),
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status
    ];

    /// <summary>
    /// Null document or null sequence raises ArgumentNullException. An empty sequence yields only
    /// the header table.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<Domain.Models.History.SingleTestResults.RCDPulseResult> rcdPulseResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(rcdPulseResults);

        BuildReport(document, rcdPulseResults);
    }

    private static void BuildReport(DocX document, IEnumerable<Domain.Models.History.SingleTestResults.RCDPulseResult> results)
    {
        BuildResultHeaders(document);

        // Colour patterns are created once and picked per result, so the loop does no colour
        // lookups.
        var dataOdd = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataEven = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentOdd = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentEven = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Results at positions 0, 2, 4 use the First colours and positions 1, 3, 5 the Second. The
        // comment and data shades flip together.
        var isOdd = true;
        foreach (var x in results)
        {
            var dataShading = isOdd ? dataOdd : dataEven;
            var commentShading = isOdd ? commentOdd : commentEven;

            BuildRCDPulseResult(document, x, commentShading, dataShading);
            isOdd = !isOdd; // Alterna para a próxima linha
        }
    }

    private static void BuildResultHeaders(DocX document)
    {
        // Header table: one row, five columns, sized with the same widths as every result table
        // below it.
        var table = document.InsertTable(1, 5);
        table.SetWidths(ReportConstants.ColumnWidths, true);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var row = table.Rows[0];
        row.Height = 16;

        for (var i = 0; i < ResultHeaders.Length; i++)
        {
            row.Cells[i].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[i].Paragraphs[0].Alignment = Alignment.center;
            row.Cells[i].Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildRCDPulseResult(DocX document, Domain.Models.History.SingleTestResults.RCDPulseResult result, ShadingPattern commentShading, ShadingPattern dataShading)
    {
        // A fresh table per result, inserted after everything already in the document, so results
        // appear in enumeration order.
        var resultTable = document.InsertTable(2, 5);
        resultTable.SetWidths(ReportConstants.ColumnWidths, autoFit: true);

        var commentRow = resultTable.Rows[0];
        // All five cells are coloured first; the merge in CreateCommentSection happens afterwards.
        foreach (var cell in commentRow.Cells)
            cell.FillColor = commentShading.Fill;
        CreateCommentSection(result.Description, commentRow);

        var dataRow = resultTable.Rows[1];
        foreach (var cell in dataRow.Cells)
            cell.FillColor = dataShading.Fill;
        CreateDataSection(result, dataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // After merging columns 0 to 4, the whole row is a single cell reachable as Cells[0].
        row.MergeCells(0, 4);
        row.Height = 16;

        var cell = row.Cells[0];
        // Concatenating a null description yields empty text, so only the label and colon appear.
        cell.Paragraphs[0].Append(Resources.Description + ": " + description, DefaultFormatting);
        cell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(Domain.Models.History.SingleTestResults.RCDPulseResult result, Row row)
    {
        // The cell order here must match ResultHeaders: date/hour, settings, thresholds, results,
        // status.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        // The time needs a second paragraph, which must be inserted before Paragraphs[1] is
        // addressed.
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.RCDPulse settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The current is formatted with the ampere symbol as its unit. The other settings go
        // through DataFormatter.Humanize overloads.
        var current = DataFormatter.Humanize(settings.VariableCurrent, Resources.AmpereSymbolUpperCase);
        // The G value shows the general delay symbol; any other value shows the selective one.
        var delay = settings.RcdTimeDelay == Domain.Models.SingleTests.SharedTypes.RcdTimeDelay.G
            ? Resources.GeneralRcdTimeDelaySymbol
            : Resources.SelectiveRcdTimeDelaySymbol;
        var rcdType = DataFormatter.Humanize(settings.RcdType);
        var currentFactor = DataFormatter.Humanize(settings.CurrentFactor);
        var form = DataFormatter.Humanize(settings.SignalForm);

        // Each settings line is symbol, optional subscript, " = ", value, and a null resource
        // string is replaced by empty text.
        cell.Paragraphs[0].Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.VariationSymbol ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(current, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1].Append(Resources.Delay ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(delay, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[2].Append(Resources.RCDType ?? "", DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(rcdType, DefaultFormatting);

        // Unlike the no-trip report, the fourth line shows the current factor, and no test
        // duration line is written.
        cell.InsertParagraph();
        cell.Paragraphs[3].Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.FactorSymbol ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(currentFactor, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[4].Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.FormSymbol ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(form, DefaultFormatting);
    }

    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.RCDPulse settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var limit = DataFormatter.Humanize(settings.FaultVoltageLimit);

        cell.Paragraphs[0].Append(Resources.VoltageSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.LimitSymbol ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(limit, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, Domain.Models.History.SingleTestResults.RCDPulseResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The trip duration measured for this result is the only value in the results column,
        // labelled with a duration symbol and a trip subscript.
        var tripDuration = DataFormatter.Humanize(result.TripDuration);

        cell.Paragraphs[0].Append(Resources.DurationSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.TripSymbol ?? "", SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(tripDuration, DefaultFormatting);
    }

    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The resource text for the status is appended bold in a centred paragraph.
        cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
    }
}

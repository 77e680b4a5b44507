/*
 * Writes the leakage direct clamp results into a DocX report as a series of tables. Append
 * validates its inputs and calls BuildReport. BuildReport emits a title table and a five-column
 * header table, then a two-row table for each result with alternating colours. In each result
 * table, a merged description row sits above a data row that the Append* helpers fill per column.
 * The header count, the five result columns and the data-cell indices must agree.
 */
using System.Globalization;
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report;

public static class DocXLeakageDirectClampExtensions
{
    public static void Append(
        this DocX document,
        IEnumerable<LeakageDirectClampResult> leakageDirectClampResults
    )
    {
        // Null arguments throw before any table is inserted.
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(leakageDirectClampResults);

        // The results are enumerated once. With none, only the title and header tables are added.
        BuildReport(document, leakageDirectClampResults);
    }

    private static void BuildReport(
        DocX document,
        IEnumerable<LeakageDirectClampResult> results
    )
    {
        BuildSingleTestTypeHeader(document, Resources.LeakageDirectClamp);
        BuildResultHeaders(document);

        var dataRowFirstShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataRowSecondShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentRowFirstShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentRowSecondShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);
        // Toggles per result, so odd-numbered results use the first colour pair and even-numbered
        // ones the second. Description and data rows of one result share the pair.
        var isFirstRow = true;

        foreach (var result in results)
        {
            var shading = isFirstRow ? dataRowFirstShading : dataRowSecondShading;
            var styleShading = isFirstRow ? commentRowFirstShading : commentRowSecondShading;
            BuildLeakageDirectClampResult(document, result, styleShading, shading);
            isFirstRow = !isFirstRow;
        }
    }

    private static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // One-cell title table. Its table shading and cell fill use the same background colour.
        var table = document.InsertTable(1, 1);

        var row = table.Rows[0];
        var cell = row.Cells[0];

        var backgroundColor = ReportColors.SingleTestTypeHeaderBackground;
        table.ShadingPattern = ReportColors.GetShadingPattern(backgroundColor);
        row.Height = 16.0;
        cell.FillColor = backgroundColor;
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.left;

        cell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    private static void BuildResultHeaders(DocX document)
    {
        // The number of columns follows ResultHeaders, and it must equal the five columns of every
        // result table for the widths to match.
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ReportConstants.ColumnWidths);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var row = table.Rows[0];
        row.Height = 16.0;

        for (var i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = row.Cells[i];
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildLeakageDirectClampResult(
        DocX document,
        LeakageDirectClampResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading
    )
    {
        // Two rows: the description first, the values second, in five columns that match the
        // headers.
        var table = document.InsertTable(2, 5);

        table.SetWidths(ReportConstants.ColumnWidths);

        var commentRow = table.Rows[0];
        // Fills are set on each cell first, and the row is merged afterwards in
        // CreateCommentSection.
        foreach (var cell in commentRow.Cells)
            cell.FillColor = commentShading.Fill;
        CreateCommentSection(result.Description, commentRow);

        var dataRow = table.Rows[1];
        foreach (var cell in dataRow.Cells)
            cell.FillColor = dataShading.Fill;
        CreateDataSection(result, dataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // Merges columns 0 to 4, so Cells[0] then covers the full width.
        row.MergeCells(0, 4);
        row.Height = 16.0;

        var commentCell = row.Cells[0];
        // If the description is null, C# concatenation gives only the label and colon.
        commentCell.Paragraphs[0].Append(Resources.Description + ": " + description, DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(LeakageDirectClampResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        // Creates Paragraphs[1] so that the time sits on its own centred line under the date.
        cell.InsertParagraph();

        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, LeakageDirectClamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var stopCriterionType = DataFormatter.Humanize(settings.StopCriterionType);
        var stopCriterionDuration = settings.StopCriterionDuration;
        // Uses only the Minutes and Seconds parts of the TimeSpan, padded to two digits. For
        // example, 125 s gives " (02:05)", and hours are dropped.
        var stopCriterionDurationFormatted = stopCriterionDuration.HasValue ? $" ({stopCriterionDuration.GetValueOrDefault().Minutes:D2}:{stopCriterionDuration.GetValueOrDefault().Seconds:D2})" : string.Empty;

        cell.Paragraphs[0]
            .Append(Resources.StopCriterion, DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(stopCriterionType, DefaultFormatting);

        // The duration suffix is shown only for a Timer stop criterion with a value. The settings
        // cell has this single line.
        if (settings.StopCriterionType == StopCriterionType.Timer && settings.StopCriterionDuration.HasValue)
            cell.Paragraphs[0].Append(stopCriterionDurationFormatted, DefaultFormatting);
    }

    private static void AppendThresholds(Cell cell, LeakageDirectClamp settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var ampereSymbol = Resources.AmpereSymbolUpperCase;
        var high = DataFormatter.Humanize(settings.HighThresholdCurrent, ampereSymbol);
        var low = DataFormatter.Humanize(settings.LowThresholdCurrent, ampereSymbol);

        // "I" with a subscript "High" is followed by " = " and the formatted threshold. The low
        // threshold goes on the next paragraph.
        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.High, SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(high, DefaultFormatting);

        // Adds Paragraphs[1] for the low threshold. It must come before that index is used.
        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Low, SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(low, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, LeakageDirectClampResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The measured current is formatted with the ampere symbol and shown as "I = value".
        var leakageCurrent = DataFormatter.Humanize(result.CurrentInAmpere, Resources.AmpereSymbolUpperCase);

        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(leakageCurrent, DefaultFormatting);
    }

    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0].Alignment = Alignment.center;
        // The resource text of the status is written bold and centred.
        cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
    }

    /// <summary>
    /// These are resolved once on type initialisation and reused for every appended run.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// The entry order sets the column order used by CreateDataSection's indices 0 to 4. The
    /// strings are fixed when the class is first initialised.
    /// </summary>
    private static readonly string[] ResultHeaders =
    [
        $"{Resources.Date}/{Resources.Hour}",
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status
    ];
}

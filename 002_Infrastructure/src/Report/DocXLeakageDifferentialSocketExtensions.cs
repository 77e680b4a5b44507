/*
 * Writes the leakage differential socket results into a DocX report as a run of tables. Append
 * checks its arguments and passes them to BuildReport. BuildReport adds a one-cell title table and
 * a five-column header table, then one two-row table for each result. Each result table has a
 * merged description row above a data row, and the Append* helpers fill the data row cell by cell.
 * The five columns of the header table, the result tables and the data cells must stay in step.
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

public static class DocXLeakageDifferentialSocketExtensions
{
    public static void Append(
        this DocX document,
        IEnumerable<LeakageDifferentialSocketResult> leakageDifferentialSocketResults
    )
    {
        // Both nulls are rejected here, before anything is inserted, so a failed call leaves the
        // document unchanged.
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(leakageDifferentialSocketResults);

        // An empty sequence still gives the title and header tables, just with no result tables
        // under them.
        BuildReport(document, leakageDifferentialSocketResults);
    }

    private static void BuildReport(
        DocX document,
        IEnumerable<LeakageDifferentialSocketResult> results
    )
    {
        BuildSingleTestTypeHeader(document, Resources.LeakageDifferentialSocket);
        BuildResultHeaders(document);

        var dataRowFirstShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var dataRowSecondShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var commentRowFirstShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var commentRowSecondShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);
        // The flag flips after every result, so the 1st, 3rd and 5th results get the first colours
        // and the 2nd and 4th get the second. The comment row and the data row of one result
        // always use the same parity.
        var isFirstRow = true;

        foreach (var result in results)
        {
            var shading = isFirstRow ? dataRowFirstShading : dataRowSecondShading;
            var styleShading = isFirstRow ? commentRowFirstShading : commentRowSecondShading;
            BuildLeakageDifferentialSocketResult(document, result, styleShading, shading);
            isFirstRow = !isFirstRow;
        }
    }

    private static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // A single-cell table serves as the section title. Both the table shading and the cell
        // fill are set to the same colour.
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
        // The column count comes from ResultHeaders (five entries). It has to match the hard-coded
        // five columns in each result table so the widths line up.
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

    private static void BuildLeakageDifferentialSocketResult(
        DocX document,
        LeakageDifferentialSocketResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading
    )
    {
        // Row 0 holds the description and row 1 the values. There are five columns, one for each
        // header.
        var table = document.InsertTable(2, 5);

        table.SetWidths(ReportConstants.ColumnWidths);

        var commentRow = table.Rows[0];
        // Fills are set on every cell before CreateCommentSection merges them, so the fill is in
        // place before the row becomes one cell.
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
        // Columns 0 to 4 become one cell, so after the merge Cells[0] spans the whole row.
        row.MergeCells(0, 4);
        row.Height = 16.0;

        var commentCell = row.Cells[0];
        // C# string concatenation turns a null description into empty text, leaving just the label
        // and colon.
        commentCell.Paragraphs[0].Append(Resources.Description + ": " + description, DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(LeakageDifferentialSocketResult result, Row row)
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

        // A new cell has only Paragraphs[0]. This insert creates Paragraphs[1], so the time goes
        // on its own centred line under the date.
        cell.InsertParagraph();

        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, LeakageDifferentialSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var stopCriterionType = DataFormatter.Humanize(settings.StopCriterionType);
        var lnInversion = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;
        var delay = DataFormatter.Humanize(settings.Delay);
        var stopCriterionDuration = settings.StopCriterionDuration;
        // Only the Minutes and Seconds parts of the TimeSpan are shown, two digits each. For
        // example, 90 s gives " (01:30)". Hours and days are not included.
        var stopCriterionDurationFormatted = stopCriterionDuration.HasValue ? $" ({stopCriterionDuration.GetValueOrDefault().Minutes:D2}:{stopCriterionDuration.GetValueOrDefault().Seconds:D2})" : string.Empty;

        cell.Paragraphs[0]
            .Append(Resources.StopCriterion, DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(stopCriterionType, DefaultFormatting);

        // The duration is added only for a Timer stop criterion that has a value. Other criteria
        // show just their name.
        if (settings.StopCriterionType == StopCriterionType.Timer && settings.StopCriterionDuration.HasValue)
            cell.Paragraphs[0].Append(stopCriterionDurationFormatted, DefaultFormatting);

        // Each InsertParagraph adds the next index, so Paragraphs[1] and Paragraphs[2] exist only
        // after these calls, and in this order.
        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.LN_Inversion, DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(lnInversion, DefaultFormatting);

        // The Delay line appears only when LN inversion is enabled. Otherwise the cell ends after
        // two lines.
        if (lnInversion != Resources.Enabled) return;

        cell.InsertParagraph();

        cell.Paragraphs[2]
            .Append(Resources.Delay, DefaultFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(delay, DefaultFormatting);
    }

    private static void AppendThresholds(Cell cell, LeakageDifferentialSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var ampereSymbol = Resources.AmpereSymbolUpperCase;
        var high = DataFormatter.Humanize(settings.HighThresholdCurrent, ampereSymbol);
        var low = DataFormatter.Humanize(settings.LowThresholdCurrent, ampereSymbol);

        // Gives "I" with a subscript "High", then " = " and the threshold formatted with the
        // ampere symbol. The low threshold follows on a second line.
        cell.Paragraphs[0]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.High, SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(high, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Resources.Low, SubscriptFormatting)
            .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
            .Append(low, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, LeakageDifferentialSocketResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The measured current is shown on a single line in the same "I = value" form.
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
        // The status is turned into its resource text and written bold and centred in the last
        // column.
        cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
    }

    /// <summary>
    /// The formatting objects are read from ReportStyles once, when the class is first initialised,
    /// and shared by every cell.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// The order of these entries fixes the column order. The data-row indices 0 to 4 in
    /// CreateDataSection must follow it. The strings are read once at type initialisation, so they
    /// keep the resource text returned at that time.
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

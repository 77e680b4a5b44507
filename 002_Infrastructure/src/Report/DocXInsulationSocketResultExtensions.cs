/*
 * Writes insulation socket results into a DOCX document as a run of tables. Append checks its
 * arguments, then BuildReport inserts, in this order, a one-cell title table, a five-column header
 * table, and one two-row table per result. In each result table the top row is merged into one
 * cell that holds the description, and the bottom row holds five cells: date/time, settings,
 * thresholds, measured values and status. Result tables switch between two colour pairs, so
 * neighbouring results can be told apart. The order of the insert calls is the order in which the
 * tables appear.
 */
using System.Globalization;
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Drawing;
using Xceed.Words.NET;

namespace Infrastructure.Report;

/// <summary>
///     Extension methods for building insulation socket result reports in DOCX format.
/// </summary>
public static class DocXInsulationSocketResultExtensions
{
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// Five column titles. Their order matches the cell indexes that CreateDataSection fills. The
    /// array length sets the header table's column count, which equals the five columns hard-coded
    /// in BuildInsulationSocketMeasure.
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
    ///     Appends the insulation socket results to the current position in the document.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<InsulationSocketResult> insulationSocketResults)
    {
        // Both arguments are checked before any table is inserted, so a null argument leaves the
        // document unchanged.
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(insulationSocketResults);

        BuildReport(document, insulationSocketResults);
    }

    private static void BuildReport(DocX document, IEnumerable<InsulationSocketResult> results)
    {
        BuildSingleTestTypeHeader(document, Resources.Socket);
        BuildResultHeaders(document);

        // The four shading patterns are built once, before the loop, and each result reuses them
        // instead of making new ones.
        ShadingPattern dataRowFirstShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        ShadingPattern dataRowSecondShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        ShadingPattern commentRowFirstShading =
            ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        ShadingPattern commentRowSecondShading =
            ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Flips after each result: the first result uses the "first" colours, the second uses the
        // "second", and the third goes back to the first. With an empty sequence, only the title
        // and header tables are written.
        bool useFirstColor = true;
        foreach (InsulationSocketResult result in results)
        {
            ShadingPattern dataShading = useFirstColor ? dataRowFirstShading : dataRowSecondShading;
            ShadingPattern commentShading = useFirstColor ? commentRowFirstShading : commentRowSecondShading;

            BuildInsulationSocketMeasure(document, result, commentShading, dataShading);
            useFirstColor = !useFirstColor;
        }
    }

    private static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // The title colour is set twice, as the table shading pattern and as the single cell's
        // fill colour.
        Table table = document.InsertTable(1, 1);
        Row row = table.Rows[0];
        Cell cell = row.Cells[0];

        Color headerBackground = ReportColors.SingleTestTypeHeaderBackground;
        table.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);
        row.Height = 16;

        cell.FillColor = headerBackground;
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.left;
        cell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    private static void BuildResultHeaders(DocX document)
    {
        Table table = document.InsertTable(1, ResultHeaders.Length);
        // The header and result tables take the same shared widths, so their columns line up down
        // the page.
        table.SetWidths(ReportConstants.ColumnWidths);

        Color headerBackground = ReportColors.ResultHeaderBackground;
        table.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);

        Row dataRow = table.Rows[0];
        dataRow.Height = 16;

        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            Cell headerCell = dataRow.Cells[i];
            headerCell.VerticalAlignment = VerticalAlignment.Center;
            headerCell.Paragraphs[0].Alignment = Alignment.center;
            headerCell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildInsulationSocketMeasure(
        DocX document,
        InsulationSocketResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading)
    {
        // Each result gets its own table. The first row is for the description and the second for
        // the measured data.
        Table measureTable = document.InsertTable(2, 5);
        measureTable.SetWidths(ReportConstants.ColumnWidths);

        // first row with comment
        Row commentRow = measureTable.Rows[0];
        // Every cell of the comment row is filled before CreateCommentSection merges them, so the
        // merged cell keeps this colour. Only the pattern's Fill colour is used.
        foreach (Cell cell in commentRow.Cells)
        {
            cell.FillColor = commentShading.Fill;
        }

        CreateCommentSection(result.Description, commentRow);

        // second row with actual data
        Row dataRow = measureTable.Rows[1];
        foreach (Cell cell in dataRow.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }

        CreateDataSection(result, dataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // Merges cells 0 through 4 into one cell, so Cells[0] then spans the full table width. If
        // description is null, the interpolation prints the label with nothing after the colon.
        row.MergeCells(0, 4);
        row.Height = 16;

        Cell commentCell = row.Cells[0];
        commentCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(InsulationSocketResult result, Row row)
    {
        // The cell indexes follow the ResultHeaders order. Both Settings-based methods read the
        // same settings object.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // The date goes in the cell's first paragraph and the time in a second one. Paragraphs[1]
        // exists only after InsertParagraph adds it, so that call has to come before the time is
        // written.
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.InsulationSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        string voltageValue = NominalVoltageStringProvider.ToResourceString(settings.NominalVoltage);

        // Builds one line from four parts: the voltage symbol, the nominal abbreviation as a
        // subscript, an equals sign with a space on each side, and the nominal voltage text.
        cell.Paragraphs[0]
            .Append(Resources.VoltageSymbolUpperCase, DefaultFormatting)
            .Append(Resources.NominalAbbrevation, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(voltageValue, DefaultFormatting);

        cell.InsertParagraph();

        string stopCriterionTypeValue = settings.StopCriterionType.Humanize();
        // Uses the Minutes and Seconds parts of the TimeSpan, each padded to two digits. For
        // example, a duration of 90 seconds gives " (01:30)". A null duration gives an empty
        // string.
        string formattedDuration = settings.StopCriterionDuration != null
            ? $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})"
            : string.Empty;

        cell.Paragraphs[1]
            .Append(Resources.StopCriterion, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(stopCriterionTypeValue, DefaultFormatting);

        // Only the Timer stop criterion shows a duration. If the type is Timer but the duration is
        // null, formattedDuration is empty and the line ends after the type.
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            cell.Paragraphs[1].Append(formattedDuration, DefaultFormatting);
        }
    }

    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.InsulationSocket settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // The high threshold goes in paragraph 0 and the low threshold in paragraph 1. Each one is
        // the resistance symbol, a subscript qualifier, an equals sign and the humanized ohm
        // value. The `?? ""` gives Append an empty string when a resource is null.
        string highResistanceValue = settings.HighResistance.Humanize(Resources.OhmSymbol);
        string lowResistanceValue = settings.LowResistance.Humanize(Resources.OhmSymbol);

        cell.Paragraphs[0]
            .Append(Resources.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.High ?? "", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(highResistanceValue, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Resources.Low ?? "", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(lowResistanceValue, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, InsulationSocketResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Two measured values are shown, one per paragraph: the resistance in ohms, then the
        // applied voltage in volts.
        string resistanceValue = result.ResistanceInOhm.Humanize(Resources.OhmSymbol);
        string appliedVoltageValue = result.AppliedVoltageInVolt.Humanize(Resources.VoltSymbolUpperCase);

        cell.Paragraphs[0]
            .Append(Resources.ResistanceSymbolUpperCase ?? "", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(resistanceValue, DefaultFormatting);

        cell.InsertParagraph();

        cell.Paragraphs[1]
            .Append(Resources.VoltageSymbolUpperCase ?? "", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(appliedVoltageValue, DefaultFormatting);
    }

    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The status text is centred and bold so it stands out from the other cells in the row.
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }
}

/*
 * Renders a sequence of dielectric single-voltage test results into a DocX document as a run of
 * Word tables. Append checks its arguments and hands off to BuildReport. BuildReport first emits a
 * one-cell title table and a five-column header table, then one two-row table per result. Each
 * result table has a merged comment row holding the description, above a data row. The data row's
 * five cells follow the header order: date and time, settings, thresholds, measured currents and
 * status. Row colours alternate between two comment/data colour pairs as the results are
 * enumerated.
 */
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Infrastructure.Languages.Resources;
using static Infrastructure.Report.ReportConstants;
using static Infrastructure.Report.ReportStyles;
using Common.Helpers;


namespace Infrastructure.Report;

public static class DocXDielectricSingleVoltageResultExtensions
{
    /// <summary>
    /// The three formatting fields are read once from ReportStyles when the class initializes, and
    /// the same instances are passed to every Append call below.
    /// </summary>
    private static readonly Formatting DefaultFormatting = DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = SubscriptParagraph;
    private static readonly Formatting BoldFormatting = BoldParagraph;

    /// <summary>
    /// Built once at class initialization, so the header text is fixed from then on. Its order and
    /// length of five must match the five cells filled by CreateDataSection and the five columns of
    /// each result table.
    /// </summary>
    private static readonly string[] ResultHeaders =
    [
        Date + "/" + Hour,
        Settings,
        Thresholds,
        Results,
        Status
    ];

    public static void Append(
        this DocX document,
        IEnumerable<DielectricSingleVoltageResult> dielectricSingleVoltageResults)
    {
        // Both checks run before anything is inserted, so a null argument leaves the document
        // untouched.
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(dielectricSingleVoltageResults);
        BuildReport(document, dielectricSingleVoltageResults);
    }

    private static void BuildReport(
        DocX document,
        IEnumerable<DielectricSingleVoltageResult> results)
    {
        // The title and header tables are always inserted, so an empty result sequence still
        // yields both, with no data tables after them.
        BuildSingleTestTypeHeader(document, SingleVoltage);
        BuildResultHeaders(document);

        // The four patterns are built once per report and shared by all rows; only their Fill
        // colour is read later.
        var primaryShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var alternateShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var primaryCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var alternateCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Toggled after each result, so the first, third and fifth results get the First colours,
        // and the second, fourth and sixth get the Second colours.
        var isPrimaryRow = true;

        foreach (var result in results)
        {
            var shading = isPrimaryRow ? primaryShading : alternateShading;
            var commentShading = isPrimaryRow ? primaryCommentShading : alternateCommentShading;
            BuildDielectricSingleVoltageResultMeasure(document, result, commentShading, shading);
            isPrimaryRow = !isPrimaryRow;
        }
    }

    private static void BuildSingleTestTypeHeader(
        DocX document,
        string name)
    {
        var row = document.InsertTable(1, 1);
        var headerRow = row.Rows[0];
        var cell = headerRow.Cells[0];
        var backgroundColor = ReportColors.SingleTestTypeHeaderBackground;
        row.ShadingPattern = ReportColors.GetShadingPattern(backgroundColor);
        headerRow.Height = 16;
        cell.FillColor = backgroundColor;
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.left;
        cell.Paragraphs[0].Append(name, SingleTestTypeHeader);
    }

    private static void BuildResultHeaders(
        DocX document)
    {
        // The column count comes from ResultHeaders while the widths come from the shared
        // ColumnWidths, so both must describe the same five columns.
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ColumnWidths);

        var headerBackground = ReportColors.ResultHeaderBackground;
        table.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);

        var headerRow = table.Rows[0];
        headerRow.Height = 16;

        for (var index = 0; index < ResultHeaders.Length; index++)
        {
            var cell = headerRow.Cells[index];
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[index], ResultHeader);
        }
    }

    private static void BuildDielectricSingleVoltageResultMeasure(
        DocX document,
        DielectricSingleVoltageResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading)
    {
        // Hard-coded as two rows by five columns: row 0 becomes the comment row and row 1 the data
        // row. The columns line up with the header table because both use ColumnWidths.
        var table = document.InsertTable(2, 5);
        table.SetWidths(ColumnWidths);

        var commentSection = table.Rows[0];
        // Fill is applied to every cell of the comment row before CreateCommentSection merges them
        // into one.
        foreach (var cell in commentSection.Cells)
        {
            cell.FillColor = commentShading.Fill;
        }

        CreateCommentSection(result.Description, commentSection);

        var dataSection = table.Rows[1];

        foreach (var cell in dataSection.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }

        CreateDataSection(result, dataSection);
    }

    private static void CreateCommentSection(
        string description,
        global::Xceed.Document.NET.Row row)
    {
        // Merges columns 0 through 4, so the description spans the full table width and is written
        // into the remaining Cells[0].
        row.MergeCells(0, 4);
        row.Height = 16;

        var cell = row.Cells[0];
        // A null description concatenates as empty in C#, which gives just the label followed by
        // ": ".
        cell.Paragraphs[0].Append(Description + ": " + description, DefaultFormatting);
        cell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(
        DielectricSingleVoltageResult result,
        global::Xceed.Document.NET.Row row)
    {
        // Each call fills one cell, in the same left-to-right order as ResultHeaders.
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // Uses the current thread culture, so the date and time text depend on the culture active
        // when the report is built.
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;
        // InsertParagraph adds a second paragraph so that Paragraphs[1] exists and the time sits
        // on its own line under the date.
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    private static void AppendSettings(
        Cell cell,
        Domain.Models.SingleTests.DielectricSingleVoltage settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var formattedNominalVoltage = DataFormatter.Humanize(
               settings.NominalVoltage,
               VoltSymbolUpperCase);

        var formattedStopCriterionType = DataFormatter.Humanize(
            settings.StopCriterionType);

        // Produces a line made of the voltage symbol with a subscript nominal marker, an equals
        // sign, and the humanized voltage with its unit.
        cell.Paragraphs[0]
            .Append(VoltageSymbolUpperCase, DefaultFormatting)
            .Append(NominalAbbrevation, SubscriptFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedNominalVoltage, DefaultFormatting);


        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(StopCriterion, DefaultFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedStopCriterionType, DefaultFormatting);

        // Only timer-based stop criteria show a duration. For example, a 90-second duration
        // appends " (01:30)", built from the Minutes and Seconds components.
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            var duration = settings.StopCriterionDuration;
            string duractionFormatted = $" ({duration.Minutes:D2}:{duration.Seconds:D2})";

            cell.Paragraphs[1]
               .Append(duractionFormatted, DefaultFormatting);
        }
    }

    private static void AppendThresholds(
        Cell cell,
        Domain.Models.SingleTests.DielectricSingleVoltage settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        var formattedHighIntensity = DataFormatter.Humanize(
             settings.HighIntensity,
             AmpereSymbolUpperCase);

        var formattedLowIntensity = DataFormatter.Humanize(
            settings.LowIntensity,
            AmpereSymbolUpperCase);

        // Two lines, with the high current threshold above the low one, each written as the
        // current symbol with a subscript label.
        cell.Paragraphs[0]
            .Append(CurrentSymbolUpperCase, DefaultFormatting)
            .Append(High, SubscriptFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedHighIntensity, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(CurrentSymbolUpperCase, DefaultFormatting)
            .Append(Low, SubscriptFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedLowIntensity, DefaultFormatting);
    }

    private static void AppendResults(
        Cell cell,
        DielectricSingleVoltageResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var formattedCurrent = DataFormatter.Humanize(
             result.CurrentInAmpere,
             AmpereSymbolUpperCase);

        var formattedMaxCurrent = DataFormatter.Humanize(
            result.MaxCurrentInAmpere,
                 AmpereSymbolUpperCase);

        // The null-coalescing guards against a null resource string. The first line shows the
        // current with no subscript; the second shows the maximum current with a Max subscript.
        cell.Paragraphs[0]
            .Append(CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedCurrent, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append(CurrentSymbolUpperCase ?? "", DefaultFormatting)
            .Append(Max, SubscriptFormatting)
            .Append(" " + EqualSymbol + " ", DefaultFormatting)
            .Append(formattedMaxCurrent, DefaultFormatting);
    }

    private static void AppendStatus(
        Cell cell,
        Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        // The status is converted to its resource text and written bold and centered.
        cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
    }
}

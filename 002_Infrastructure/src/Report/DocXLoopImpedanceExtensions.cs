/*
 * Writes loop impedance test results into a Word document built with the DocX library, as a stack
 * of separate tables. Append checks its arguments and passes the results to BuildReport, which
 * inserts a one-cell title table, then a five-column header table, then one two-row table per
 * result. In each result table, a merged description row sits above a data row whose five cells
 * hold the date and time, the settings, the thresholds, the measured resistance and the status.
 * Shading switches between two colour pairs from one result to the next, so neighbouring results
 * stay visually apart.
 */
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests.SharedTypes;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Domain.StringProviders.DataFormatter;
using static Domain.StringProviders.MeasureStatusStringProvider;
using Infrastructure.Languages;
using System.Globalization;
namespace Infrastructure.Report;

public static class DocXLoopImpedanceExtensions
{
    /// <summary>
    /// The three formatting fields are read once from ReportStyles when the class is first used,
    /// and are then shared by every call.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// Column captions in display order. The header table takes its column count from this array,
    /// and the order must match the cell indexes used in CreateDataSection: 0 date/time, 1
    /// settings, 2 thresholds, 3 results, 4 status.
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
    /// Throws ArgumentNullException for a null document or result sequence. An empty sequence still
    /// adds the title and header tables, with no result tables below them.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<LoopImpedanceResult> loopImpedanceResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(loopImpedanceResults);
        BuildReport(document, loopImpedanceResults);
    }

    private static void BuildReport(DocX document, IEnumerable<LoopImpedanceResult> results)
    {
        // The title table and the header table are inserted before any result, so they appear
        // first in the document.
        BuildSingleTestTypeHeader(document, Resources.Loop);
        BuildResultHeaders(document);

        // The four shading patterns are built once per report and reused for every result.
        var firstShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var secondShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var firstCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var secondCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // The flag flips after each result, so the 1st, 3rd and 5th results get the first colour
        // pair and the 2nd and 4th get the second. Data and comment rows of one result always
        // switch together.
        var useFirstShading = true;
        foreach (var result in results)
        {
            var dataShading = useFirstShading ? firstShading : secondShading;
            var commentShading = useFirstShading ? firstCommentShading : secondCommentShading;

            BuildLoopImpedanceResult(document, result, commentShading, dataShading);
            useFirstShading = !useFirstShading;
        }
    }

    private static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        // The title is a separate 1×1 table, so its background can be set independently of the
        // result tables.
        var table = document.InsertTable(1, 1);
        var headerRow = table.Rows[0];
        var headerCell = headerRow.Cells[0];

        var headerBackground = ReportColors.SingleTestTypeHeaderBackground;
        // The same background is set both as the table shading and as the cell fill.
        table.ShadingPattern = ReportColors.GetShadingPattern(headerBackground);

        headerRow.Height = 16;
        headerCell.FillColor = headerBackground;
        headerCell.VerticalAlignment = VerticalAlignment.Center;
        headerCell.Paragraphs[0].Alignment = Alignment.left;
        headerCell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    private static void BuildResultHeaders(DocX document)
    {
        // Widths from ReportConstants.ColumnWidths are applied through the first row only. The
        // result tables use the same call, so their columns line up with these headers.
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ReportConstants.ColumnWidths, useFirstRowOnly: true);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var headerRow = table.Rows[0];
        headerRow.Height = 16;

        for (int i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = headerRow.Cells[i];
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildLoopImpedanceResult(DocX document,
                                                 LoopImpedanceResult result,
                                                 ShadingPattern commentShading,
                                                 ShadingPattern dataShading)
    {
        // The five columns are hard-coded here, matching the five entries in ResultHeaders and the
        // cell indexes 0 to 4 in CreateDataSection. If the header list changes, this count must
        // change with it.
        var table = document.InsertTable(2, 5);
        table.SetWidths(ReportConstants.ColumnWidths, useFirstRowOnly: true);

        // Rows are indexed from 0.
        var commentRow = table.Rows[0];

        // Assign background to all cells before merging the row.
        foreach (var cell in commentRow.Cells)
        {
            // Only the Fill colour of the shading pattern is used, and it is applied per cell
            // rather than to the whole table.
            cell.FillColor = commentShading.Fill;
        }

        CreateCommentSection(result.Description, commentRow);

        // Data section background.
        var dataRow = table.Rows[1];
        foreach (var cell in dataRow.Cells)
        {
            cell.FillColor = dataShading.Fill;
        }

        CreateDataSection(result, dataRow);
    }

    private static void CreateCommentSection(string description, Row row)
    {
        // First column spanning entire table.
        row.MergeCells(0, 4);
        row.Height = 16;

        // After the merge, Cells[0] is the single cell spanning all five columns.
        var commentCell = row.Cells[0];
        // A null description interpolates as empty text, leaving only the label and the colon.
        commentCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    private static void CreateDataSection(LoopImpedanceResult result, Row row)
    {
        // DateTime.
        AppendDateTime(row.Cells[0], result.ExecutedAt);

        // Settings.
        AppendSettings(row.Cells[1], result.Settings);

        // Thresholds.
        AppendThresholds(row.Cells[2], result.Settings);

        // Results.
        AppendResults(row.Cells[3], result);

        // Status
        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// Date and time go on two centred lines, both formatted with the current culture.
    /// InsertParagraph creates the second paragraph, so Paragraphs[1] exists when it is filled.
    /// </summary>
    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }
    
    /// <summary>
    /// The cell always gets three lines: limit, test current and lead compensation. Two
    /// lead-resistance lines follow only for user-defined compensation. The paragraph indexes 1 to
    /// 4 assume each InsertParagraph adds exactly one paragraph after the existing ones.
    /// </summary>
    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.LoopImpedance settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var limitSelection = Humanize(settings.LimitSelection);
        var testCurrent = Humanize(settings.TestCurrent);
        var leadCompensationUsage = settings.LeadCompensationUsage;
        var leadCompensation = Humanize(settings.LeadCompensationUsage);
        // Both lead resistances are formatted with the ohm symbol up front, even when the branch
        // below does not print them.
        var l_leadResistance = settings.L_LeadInOhm.Humanize(Resources.OhmSymbol);
        var n_leadResistance = settings.N_LeadInOhm.Humanize(Resources.OhmSymbol);

        // The `?? ""` guards keep a missing resource string from being appended as null.
        cell.Paragraphs[0]
            .Append($"{Resources.Limit ?? ""}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(limitSelection, DefaultFormatting);

        cell.InsertParagraph();
        // Renders the current symbol with a subscripted test label, followed by the chosen test
        // current.
        cell.Paragraphs[1]
            .Append($"{Resources.CurrentSymbolUpperCase ?? ""}", DefaultFormatting)
            .Append($"{Resources.Test ?? ""}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(testCurrent, DefaultFormatting);

        cell.InsertParagraph();
        cell.Paragraphs[2]
            .Append($"{Resources.LeadCompensation ?? ""}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(leadCompensation, DefaultFormatting);

        // For example, with UserDefined the cell shows five lines, and with any other usage it
        // shows three.
        if (leadCompensationUsage == LeadCompensationUsage.UserDefined)
        {
            cell.InsertParagraph();
            cell.Paragraphs[3]
                .Append($"{Resources.L_Lead ?? ""}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(l_leadResistance, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[4]
                .Append($"{Resources.N_Lead ?? ""}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(n_leadResistance, DefaultFormatting);
        }
    }


    /// <summary>
    /// The first line depends on which limit is selected. The second line, the fault voltage limit,
    /// is always written.
    /// </summary>
    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.LoopImpedance settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        
        var limitSelection = settings.LimitSelection.Value;
        var voltageLimit = settings.FaultVoltageLimit.Humanize();

        // Only the three listed selections write paragraph 0. Any other value leaves it empty, so
        // only the voltage line below carries text.
        switch (limitSelection)
        {
            case LoopImpedanceLimitSelection.Ik:
                // Ik mode prints the current threshold with the ampere symbol, under an Ik label
                // with a High subscript.
                var ik = settings.IkThresholdInA.Humanize(Resources.AmpereSymbolUpperCase);
                cell.Paragraphs[0]
                    .Append($"{Resources.Ik ?? ""}", DefaultFormatting)
                    .Append($"{Resources.High ?? ""}", SubscriptFormatting)
                    .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                    .Append(ik, DefaultFormatting);
                break;
            case LoopImpedanceLimitSelection.Zs:
                // Zs mode prints ZsThresholdInOhm with the ohm symbol, under the Zi resource label
                // with a High subscript.
                var zs = settings.ZsThresholdInOhm.Humanize(Resources.OhmSymbol);
                cell.Paragraphs[0]
                    .Append($"{Resources.Zi ?? ""}", DefaultFormatting)
                    .Append($"{Resources.High ?? ""}", SubscriptFormatting)
                    .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                    .Append(zs, DefaultFormatting);
                break;
            case LoopImpedanceLimitSelection.Isc:
                // In Isc mode the value comes from the selected fuse. The null-forgiving operator
                // assumes a fuse is always chosen in this mode, and the value is appended without
                // a unit.
                var isc = settings.FuseSelection!.Value.ShortCircutCurrent;
                cell.Paragraphs[0]
                    .Append($"{Resources.Isc ?? ""}", DefaultFormatting)
                    .Append($"{Resources.High ?? ""}", SubscriptFormatting)
                    .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                    .Append(isc, DefaultFormatting);
                break;
        }

        // This paragraph is inserted whichever case ran, so the voltage limit always ends up at
        // index 1.
        cell.InsertParagraph();
        cell.Paragraphs[1]
            .Append($"{Resources.VoltageSymbolUpperCase ?? ""}", DefaultFormatting)
            .Append($"{Resources.LimitSymbol ?? ""}", SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(voltageLimit, DefaultFormatting);
    }

    private static void AppendResults(Cell cell, LoopImpedanceResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        // Only the loop resistance is reported, formatted with the ohm symbol.
        var resistanceInOhm = result.ResistanceInOhm.Humanize(Resources.OhmSymbol);

        cell.Paragraphs[0]
            .Append($"{Resources.ResistanceSymbolUpperCase ?? ""}", DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(resistanceInOhm, DefaultFormatting);
    }

    /// <summary>
    /// The status is turned into its resource text and shown bold and centred.
    /// </summary>
    private static void AppendStatus(Cell cell, MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;
        cell.Paragraphs[0].Append(status.ToResourceString(), BoldFormatting);
    }
}

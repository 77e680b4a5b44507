/*
 * Writes line impedance test results into a Word document as a run of tables: a one-cell section
 * title, a header row, then one two-row table per result. Append checks its arguments and hands
 * off to BuildReport, which swaps between two colour schemes after each result so neighbouring
 * results get different shading. Each result table has a merged comment row for the description
 * and a data row whose cells are filled by one helper per column, in the order of ResultHeaders.
 * Every multi-column table takes its column count from ResultHeaders.Length and its widths from
 * ReportConstants.ColumnWidths, so headers and data line up.
 */
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using Resources = Infrastructure.Languages.Resources;

namespace Infrastructure.Report;

public static class DocXLineImpedanceExtensions
{
    /// <summary>
    /// Throws ArgumentNullException for a null document or sequence; an empty sequence still writes
    /// the section title and header tables but no result tables.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<LineImpedanceResult> lineImpedanceResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(lineImpedanceResults);

        BuildReport(document, lineImpedanceResults);
    }

    private static void BuildReport(DocX document, IEnumerable<LineImpedanceResult> results)
    {
        BuildSingleTestTypeHeader(document, Resources.Line);
        BuildResultHeaders(document);

        // The four shading patterns are built once and reused for every result rather than once
        // per row.
        var firstDataRowShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
        var secondDataRowShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
        var firstCommentRowShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
        var secondCommentRowShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

        // Flipped after each result, so results 1, 3, 5 use the first colours and results 2, 4 use
        // the second.
        var useFirstColorScheme = true;

        foreach (var result in results)
        {
            var dataShading = useFirstColorScheme ? firstDataRowShading : secondDataRowShading;
            var commentShading = useFirstColorScheme ? firstCommentRowShading : secondCommentRowShading;

            BuildLineImpedanceResult(document, result, commentShading, dataShading);

            useFirstColorScheme = !useFirstColorScheme;
        }
    }

    /// <summary>
    /// Writes a one-row, one-cell table whose table shading and cell fill use the same header
    /// background colour.
    /// </summary>
    private static void BuildSingleTestTypeHeader(DocX document, string name)
    {
        var table = document.InsertTable(1, 1);
        var row = table.Rows[0];
        var cell = row.Cells[0];

        var backgroundColor = ReportColors.SingleTestTypeHeaderBackground;

        table.ShadingPattern = ReportColors.GetShadingPattern(backgroundColor);
        row.Height = 16d;
        cell.FillColor = backgroundColor;
        cell.VerticalAlignment = VerticalAlignment.Center;

        cell.Paragraphs[0].Alignment = Alignment.left;
        cell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
    }

    /// <summary>
    /// Writes one cell per ResultHeaders entry, sized with the same width array the result tables
    /// use so the columns stay aligned.
    /// </summary>
    private static void BuildResultHeaders(DocX document)
    {
        var table = document.InsertTable(1, ResultHeaders.Length);
        table.SetWidths(ReportConstants.ColumnWidths, true);
        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

        var row = table.Rows[0];
        row.Height = 16d;

        for (var i = 0; i < ResultHeaders.Length; i++)
        {
            var cell = row.Cells[i];

            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
        }
    }

    private static void BuildLineImpedanceResult(
        DocX document,
        LineImpedanceResult result,
        ShadingPattern commentShading,
        ShadingPattern dataShading)
    {
        // Row 0 becomes the comment row and row 1 the data row; the column count must match
        // ResultHeaders so CreateDataSection can address cells 0 to 4.
        var table = document.InsertTable(2, ResultHeaders.Length);

        table.SetWidths(ReportConstants.ColumnWidths, true);

        var commentRow = table.Rows[0];

        // Only the Fill colour of the shading pattern is copied onto each cell; the fill is set
        // before CreateCommentSection merges the row.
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
        // Merges cells 0 through Length - 1 (0 to 4 with five headers) into one, after which
        // Cells[0] is the merged cell spanning the whole row.
        row.MergeCells(0, (ResultHeaders.Length - 1));
        row.Height = 16d;

        var commentCell = row.Cells[0];

        commentCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
        commentCell.VerticalAlignment = VerticalAlignment.Center;
    }

    /// <summary>
    /// Cell indices follow ResultHeaders: date/hour, settings, thresholds, results, status; adding
    /// a header entry needs a matching helper call here.
    /// </summary>
    private static void CreateDataSection(LineImpedanceResult result, Row row)
    {
        AppendDateTime(row.Cells[0], result.ExecutedAt);
        AppendSettings(row.Cells[1], result.Settings);
        AppendThresholds(row.Cells[2], result.Settings);
        AppendResults(row.Cells[3], result);
        AppendStatus(row.Cells[4], result.Status);
    }

    /// <summary>
    /// Puts the date in the cell's first paragraph and the time in a second one, both formatted
    /// with the current culture.
    /// </summary>
    private static void AppendDateTime(Cell cell, DateTime executedAt)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[0].Alignment = Alignment.center;

        // The new paragraph becomes Paragraphs[1], which the next line writes into; this
        // insert-then-index pattern is used throughout the file.
        cell.InsertParagraph();
        cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
        cell.Paragraphs[1].Alignment = Alignment.center;
    }

    /// <summary>
    /// Writes one "name = value" paragraph per setting, and the number of lines depends on the
    /// limit selection and lead compensation mode.
    /// </summary>
    private static void AppendSettings(Cell cell, Domain.Models.SingleTests.LineImpedance settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        // Nullable Value throws InvalidOperationException if LimitSelection has no value, so a
        // result must always carry a limit selection.
        var limitSelection = settings.LimitSelection!.Value;
        var limitSelectionString = DataFormatter.Humanize(settings.LimitSelection);
        var leadCompensationUsage = settings.LeadCompensationUsage;
        var leadCompensationUsageString = DataFormatter.Humanize(settings.LeadCompensationUsage);
        // Both lead strings are formatted up front but written only when lead compensation is user
        // defined.
        var leadInString = DataFormatter.Humanize(settings.L_LeadInOhm, Resources.OhmSymbol);
        var neutralInString = DataFormatter.Humanize(settings.N_LeadInOhm, Resources.OhmSymbol);

        // The Isc case writes five lines (limit, fuse delay, fuse type, nominal current, lead
        // compensation), or seven with user-defined leads; the other cases write two, or four.
        if (limitSelection == Domain.Models.SingleTests.SharedTypes.LineImpedanceLimitSelection.Isc)
        {
            // FuseSelection is read only in this branch, so it may be absent for the other limit
            // selections; here a missing value throws.
            var nominalCurrent = settings.FuseSelection!.Value.NominalCurrent;
            var delay = settings.FuseSelection.Value.Delay;
            var fuseType = settings.FuseSelection.Value.Type;

            cell.Paragraphs[0].Append($"{Resources.Limit}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(limitSelectionString, DefaultFormatting);
            cell.InsertParagraph();
            cell.Paragraphs[1].Append(Resources.FuseDelay, DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(delay, DefaultFormatting);
            cell.InsertParagraph();
            cell.Paragraphs[2].Append(Resources.FuseType, DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(fuseType, DefaultFormatting);
            cell.InsertParagraph();
            cell.Paragraphs[3].Append(Resources.CurrentSymbolUpperCase, DefaultFormatting).Append(Resources.NominalAbbrevation, SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(nominalCurrent, DefaultFormatting);
            cell.InsertParagraph();
            cell.Paragraphs[4].Append($"{Resources.LeadCompensation}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(leadCompensationUsageString, DefaultFormatting);

            // Lead lines continue the numbering at paragraph 5, after the five lines above.
            if (leadCompensationUsage == Domain.Models.SingleTests.SharedTypes.LeadCompensationUsage.UserDefined)
            {
                cell.InsertParagraph();
                cell.Paragraphs[5].Append($"{Resources.L_Lead}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(leadInString, DefaultFormatting);
                cell.InsertParagraph();
                cell.Paragraphs[6].Append($"{Resources.N_Lead}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(neutralInString, DefaultFormatting);
            }
        }
        else
        {
            // Without fuse details the lead compensation line moves up to paragraph 1 and the lead
            // lines to paragraphs 2 and 3.
            cell.Paragraphs[0].Append($"{Resources.Limit}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(limitSelectionString, DefaultFormatting);
            cell.InsertParagraph();
            cell.Paragraphs[1].Append($"{Resources.LeadCompensation}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(leadCompensationUsageString, DefaultFormatting);

            if (leadCompensationUsage == Domain.Models.SingleTests.SharedTypes.LeadCompensationUsage.UserDefined)
            {
                cell.InsertParagraph();
                cell.Paragraphs[2].Append($"{Resources.L_Lead}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(leadInString, DefaultFormatting);
                cell.InsertParagraph();
                cell.Paragraphs[3].Append($"{Resources.N_Lead}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(neutralInString, DefaultFormatting);
            }
        }
    }

    /// <summary>
    /// Writes two lines for every handled limit: the selected threshold with a "high" subscript,
    /// then the fault voltage limit as U with a limit subscript. A selection outside the three
    /// cases writes nothing into the cell.
    /// </summary>
    private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.LineImpedance settings)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;

        var limitSelection = settings.LimitSelection!.Value;
        var faultVoltageLimitString = DataFormatter.Humanize(settings.FaultVoltageLimit);

        switch (limitSelection)
        {
            case Domain.Models.SingleTests.SharedTypes.LineImpedanceLimitSelection.Ik:
                var ikThresholdInAString = DataFormatter.Humanize(settings.IkThresholdInA, Resources.AmpereSymbolUpperCase);

                cell.Paragraphs[0].Append($"{Resources.Ik}", DefaultFormatting).Append($"{Resources.High}", SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(ikThresholdInAString, DefaultFormatting);
                cell.InsertParagraph();
                cell.Paragraphs[1].Append($"{Resources.VoltageSymbolUpperCase}", DefaultFormatting).Append($"{Resources.LimitSymbol}", SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(faultVoltageLimitString, DefaultFormatting);
                break;
            case Domain.Models.SingleTests.SharedTypes.LineImpedanceLimitSelection.Zi:
                var ziThresholdInOhmString = DataFormatter.Humanize(settings.ZiThresholdInOhm, Resources.OhmSymbol);

                cell.Paragraphs[0].Append($"{Resources.Zi}", DefaultFormatting).Append($"{Resources.High}", SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(ziThresholdInOhmString, DefaultFormatting);
                cell.InsertParagraph();
                cell.Paragraphs[1].Append($"{Resources.VoltageSymbolUpperCase}", DefaultFormatting).Append($"{Resources.LimitSymbol}", SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(faultVoltageLimitString, DefaultFormatting);
                break;
            case Domain.Models.SingleTests.SharedTypes.LineImpedanceLimitSelection.Isc:
                // The short circuit current comes straight from the fuse selection and is appended
                // without going through DataFormatter.Humanize.
                var shortCircutCurrentString = settings.FuseSelection!.Value.ShortCircutCurrent;

                cell.Paragraphs[0].Append($"{Resources.Isc}", DefaultFormatting).Append($"{Resources.High}", SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(shortCircutCurrentString, DefaultFormatting);
                cell.InsertParagraph();
                cell.Paragraphs[1].Append($"{Resources.VoltageSymbolUpperCase}", DefaultFormatting).Append($"{Resources.LimitSymbol}", SubscriptFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(faultVoltageLimitString, DefaultFormatting);
                break;
        }
    }

    /// <summary>
    /// Writes a single "R = value" line with the measured resistance formatted in ohms.
    /// </summary>
    private static void AppendResults(Cell cell, LineImpedanceResult result)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        var resistanceString = DataFormatter.Humanize(result.ResistanceInOhm, Resources.OhmSymbol);

        cell.Paragraphs[0].Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting).Append($" {Resources.EqualSymbol} ", DefaultFormatting).Append(resistanceString, DefaultFormatting);
    }

    /// <summary>
    /// Centres the status and writes it in bold using the localized text from
    /// MeasureStatusStringProvider.
    /// </summary>
    private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
    {
        cell.VerticalAlignment = VerticalAlignment.Center;
        cell.Paragraphs[0].Alignment = Alignment.center;

        var statusResource = MeasureStatusStringProvider.ToResourceString(status);

        cell.Paragraphs[0].Append(statusResource, BoldFormatting);
    }

    /// <summary>
    /// Shared by every cell so all report text uses the same three styles taken from ReportStyles.
    /// </summary>
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// Its length sets the column count of the header and result tables and the comment-row merge
    /// range; the strings are read from Resources once, when the class is first used.
    /// </summary>
    private static readonly string[] ResultHeaders =
    [
        $"{Resources.Date}/{Resources.Hour}",
        Resources.Settings,
        Resources.Thresholds,
        Resources.Results,
        Resources.Status,
    ];
}

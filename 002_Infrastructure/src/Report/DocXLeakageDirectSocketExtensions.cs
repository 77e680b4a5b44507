/*
 * Renders a sequence of leakage-via-socket results into a DocX document as a run of small tables
 * that share one column layout. Append checks its arguments and hands off to BuildReport.
 * BuildReport inserts a one-cell title table, then a five-column header table, then one two-row
 * table per result. Each result table has a merged description row above a data row, and the
 * Append* helpers fill its five cells in header order. Shading alternates between two colour pairs
 * from one result to the next, so neighbouring results can be told apart.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;

using static Infrastructure.Report.ReportStyles;

using Xceed.Document.NET;
using Xceed.Words.NET;

using Resources = Infrastructure.Languages.Resources;

namespace Infrastructure.Report
{
    /// <summary>
    /// Extensions for creating leakage via socket measurement reports in DocX format
    /// </summary>
    public static class DocXLeakageDirectSocketExtensions
    {
        /// <summary>
        /// Local aliases for the shared ReportStyles formats, so every text run in this file uses
        /// one of three styles.
        /// </summary>
        private static readonly Formatting DefaultFormatting = DefaultParagraph;
        private static readonly Formatting SubscriptFormatting = SubscriptParagraph;
        private static readonly Formatting BoldFormatting = BoldParagraph;

        /// <summary>
        /// Column captions in the same order as the cells written by CreateDataSection. The length
        /// of five must match the hard-coded five columns in BuildLeakageDirectSocketResult and the
        /// 0..4 merge in CreateCommentSection.
        /// </summary>
        private static readonly string[] ResultHeaders =
        [
            $"{Resources.Date}/{Resources.Hour}",
            Resources.Settings,
            Resources.Thresholds,
            Resources.Results,
            Resources.Status,
        ];

        /// <summary>
        /// Appends a leakage via socket report to the DocX document
        /// </summary>
        /// <param name="document">The target DocX document</param>
        /// <param name="leakageDirectSocketResults">The leakage measurement data to report</param>
        public static void Append(this DocX document, IEnumerable<LeakageDirectSocketResult> leakageDirectSocketResults)
        {
            // Both arguments are checked before anything is inserted, so a null input leaves the
            // document unchanged.
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(leakageDirectSocketResults);

            BuildReport(document, leakageDirectSocketResults);
        }

        private static void BuildReport(DocX document, IEnumerable<LeakageDirectSocketResult> results)
        {
            // The title and column header are always emitted, so an empty result sequence still
            // yields a section with headers and no data tables.
            BuildSingleTestTypeHeader(document, Resources.LeakageDirectSocket);
            BuildResultHeaders(document);

            // The four shading patterns are built once and reused for every result rather than
            // created per row.
            var firstRowDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var secondRowDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var firstRowCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var secondRowCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

            // Flips after each result, so results 1, 3 and 5 get the first colour pair and results
            // 2 and 4 get the second.
            var isFirstRow = true;
            foreach (var result in results)
            {
                var dataShading = isFirstRow ? firstRowDataShading : secondRowDataShading;
                var commentShading = isFirstRow ? firstRowCommentShading : secondRowCommentShading;

                // Comment and data shading share the same parity, so both rows of one result use
                // the same half of the alternation.
                BuildLeakageDirectSocketResult(document, result, commentShading, dataShading);
                isFirstRow = !isFirstRow;
            }
        }

        private static void BuildSingleTestTypeHeader(DocX document, string name)
        {
            // The title is a 1x1 table whose table shading and cell fill both use the title
            // background colour.
            var table = document.InsertTable(1, 1);
            var row = table.Rows[0];
            var cell = row.Cells[0];

            var background = ReportColors.SingleTestTypeHeaderBackground;
            table.ShadingPattern = ReportColors.GetShadingPattern(background);
            row.Height = 16d;
            cell.FillColor = background;
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.left;
            cell.Paragraphs[0].Append(name, SingleTestTypeHeader);
        }

        private static void BuildResultHeaders(DocX document)
        {
            // The column count comes from ResultHeaders. The widths come from
            // ReportConstants.ColumnWidths, which every result table also uses, so columns line up
            // across the separate tables.
            var table = document.InsertTable(1, ResultHeaders.Length);
            table.SetWidths(ReportConstants.ColumnWidths);

            table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);
            var row = table.Rows[0];
            row.Height = 16d;

            for (var i = 0; i < ResultHeaders.Length; i++)
            {
                var cell = row.Cells[i];

                cell.VerticalAlignment = VerticalAlignment.Center;
                cell.Paragraphs[0].Alignment = Alignment.center;
                cell.Paragraphs[0].Append(ResultHeaders[i], ResultHeader);
            }
        }

        private static void BuildLeakageDirectSocketResult(
            DocX document,
            LeakageDirectSocketResult result,
            ShadingPattern commentShading,
            ShadingPattern dataShading)
        {
            // Row 0 holds the description and row 1 the five data cells. The column count must
            // stay equal to ResultHeaders.Length.
            var table = document.InsertTable(2, 5);
            table.SetWidths(ReportConstants.ColumnWidths);

            var commentRow = table.Rows[0];
            // Fill is set on all five comment cells before CreateCommentSection merges them into
            // one.
            foreach (var cell in commentRow.Cells)
            {
                cell.FillColor = commentShading.Fill;
            }

            CreateCommentSection(result.Description, commentRow);

            var dataRow = table.Rows[1];
            foreach (var cell in dataRow.Cells)
            {
                cell.FillColor = dataShading.Fill;
            }

            CreateDataSection(result, dataRow);
        }

        private static void CreateCommentSection(string description, Row row)
        {
            // Merges cells 0 through 4 into Cells[0], which then spans the full row. The indices
            // assume exactly five columns.
            row.MergeCells(0, 4);
            row.Height = 16d;

            var mergedCell = row.Cells[0];

            // The description follows the localized label and a colon. String interpolation
            // renders a null description as empty, leaving only the label.
            mergedCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
            mergedCell.VerticalAlignment = VerticalAlignment.Center;
        }

        private static void CreateDataSection(LeakageDirectSocketResult result, Row row)
        {
            // Each helper writes into one cell by fixed index, matching the ResultHeaders order:
            // date/time, settings, thresholds, results, status.
            AppendDateTime(row.Cells[0], result.ExecutedAt);
            AppendSettings(row.Cells[1], result.Settings);
            AppendThresholds(row.Cells[2], result.Settings);
            AppendResults(row.Cells[3], result);
            AppendStatus(row.Cells[4], result.Status);
        }

        private static void AppendDateTime(Cell cell, DateTime executedAt)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            // Date and time are formatted with the current culture and placed in two centred
            // paragraphs of the same cell.
            cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[0].Alignment = Alignment.center;

            // InsertParagraph adds a second paragraph after the cell's initial one, which is why
            // index 1 is valid on the next line.
            cell.InsertParagraph();
            cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[1].Alignment = Alignment.center;
        }

        private static void AppendSettings(Cell cell, Domain.Models.SingleTests.LeakageDirectSocket settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            var stopCriterionText = DataFormatter.Humanize(settings.StopCriterionType);
            var lnInversionText = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;
            var standardText = DataFormatter.Humanize(settings.Standard);
            var delayText = DataFormatter.Humanize(settings.Delay);

            // Built from the TimeSpan's Minutes and Seconds components, each padded to two digits,
            // so 90 seconds gives " (01:30)". Any hours part is not shown: 1 h 5 min gives "
            // (05:00)".
            var stopCriterionDuration = settings.StopCriterionDuration.HasValue
                ? $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})"
                : string.Empty;

            cell.Paragraphs[0]
                .Append($"{Resources.Standard}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(standardText, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[1]
                .Append($"{Resources.StopCriterion}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(stopCriterionText, DefaultFormatting);

            // The duration is appended to the stop-criterion line only for the Timer criterion.
            // Other criteria show the name alone, even when a duration is set.
            if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer && settings.StopCriterionDuration.HasValue)
            {
                cell.Paragraphs[1].Append(stopCriterionDuration, DefaultFormatting);
            }

            cell.InsertParagraph();
            cell.Paragraphs[2]
                .Append($"{Resources.LN_Inversion}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(lnInversionText, DefaultFormatting);

            // Tests the text just chosen from LN_Inversion, so the delay line appears when
            // LN_Inversion is true. It then becomes the fourth paragraph, at index 3.
            if (lnInversionText == Resources.Enabled)
            {
                cell.InsertParagraph();
                cell.Paragraphs[3]
                    .Append($"{Resources.Delay}", DefaultFormatting)
                    .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                    .Append(delayText, DefaultFormatting);
            }
        }

        private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.LeakageDirectSocket settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            // Both thresholds go through DataFormatter.Humanize with the ampere symbol as unit,
            // the same way AppendResults formats the measured current.
            var highThresholdText = DataFormatter.Humanize(settings.HighThresholdCurrent, Resources.AmpereSymbolUpperCase);
            var lowThresholdText = DataFormatter.Humanize(settings.LowThresholdCurrent, Resources.AmpereSymbolUpperCase);

            // Each line reads as the current symbol with a subscripted High or Low label, then the
            // equals sign and the formatted value.
            cell.Paragraphs[0]
                .Append(Resources.CurrentSymbolUpperCase, DefaultFormatting)
                .Append(Resources.High, SubscriptFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(highThresholdText, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[1]
                .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
                .Append(Resources.Low, SubscriptFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(lowThresholdText, DefaultFormatting);
        }

        private static void AppendResults(Cell cell, LeakageDirectSocketResult result)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            // Only the measured current is reported, on a single line.
            var currentText = DataFormatter.Humanize(result.CurrentInAmpere, Resources.AmpereSymbolUpperCase);

            cell.Paragraphs[0]
                .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(currentText, DefaultFormatting);
        }

        private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            // The status text comes from MeasureStatusStringProvider and is the only bold run in
            // the data row. The cell is centred like the date/time cell.
            cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
        }
    }
}

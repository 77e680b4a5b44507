/*
 * Renders a sequence of leakage-via-substitution results into a DocX document with the same table
 * layout as the socket report: a one-cell title, a five-column header table, then one two-row
 * table per result. Append validates its arguments and calls BuildReport, which walks the results
 * once and alternates two shading pairs between them. In each result table, the top row is merged
 * into a description line and the Append* helpers fill the bottom row column by column. The
 * settings column carries only the stop criterion, plus its duration for timer-based runs.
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
    /// Extensions for creating leakage via substitution measurement reports in DocX format
    /// </summary>
    public static class DocXLeakageSubstitutionExtensions
    {
        /// <summary>
        /// DefaultFormatting is used for plain text, SubscriptFormatting only for the High and Low
        /// threshold labels, and BoldFormatting only for the status.
        /// </summary>
        private static readonly Formatting DefaultFormatting = DefaultParagraph;
        private static readonly Formatting SubscriptFormatting = SubscriptParagraph;
        private static readonly Formatting BoldFormatting = BoldParagraph;

        /// <summary>
        /// The order and count of five of these captions must match the cell indices in
        /// CreateDataSection, the 2x5 result table and the 0..4 merge.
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
        /// Appends a leakage via substitution report to the DocX document
        /// </summary>
        /// <param name="document">The target DocX document</param>
        /// <param name="leakageSubstitutionResults">The leakage measurement data to report</param>
        public static void Append(this DocX document, IEnumerable<LeakageSubstitutionResult> leakageSubstitutionResults)
        {
            // The null checks run before any insertion, so a null argument leaves the document
            // unchanged.
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(leakageSubstitutionResults);

            BuildReport(document, leakageSubstitutionResults);
        }

        private static void BuildReport(DocX document, IEnumerable<LeakageSubstitutionResult> results)
        {
            // The title and header tables are inserted even when results is empty.
            BuildSingleTestTypeHeader(document, Resources.LeakageSubstitution);
            BuildResultHeaders(document);

            var firstRowDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var secondRowDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var firstRowCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var secondRowCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

            // True for the 1st, 3rd and 5th result and false for the others, which selects the
            // first or second colour pair.
            var isFirstRow = true;
            foreach (var result in results)
            {
                var dataShading = isFirstRow ? firstRowDataShading : secondRowDataShading;
                var commentShading = isFirstRow ? firstRowCommentShading : secondRowCommentShading;

                BuildLeakageSubstitutionResult(document, result, commentShading, dataShading);
                isFirstRow = !isFirstRow;
            }
        }

        private static void BuildSingleTestTypeHeader(DocX document, string name)
        {
            var table = document.InsertTable(1, 1);
            var row = table.Rows[0];
            var cell = row.Cells[0];

            var background = ReportColors.SingleTestTypeHeaderBackground;
            // The table shading and the cell fill both use the title background colour.
            table.ShadingPattern = ReportColors.GetShadingPattern(background);
            row.Height = 16d;
            cell.FillColor = background;
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.left;
            cell.Paragraphs[0].Append(name, SingleTestTypeHeader);
        }

        private static void BuildResultHeaders(DocX document)
        {
            var table = document.InsertTable(1, ResultHeaders.Length);
            // Shares ReportConstants.ColumnWidths with every result table, so the columns of the
            // separate tables line up.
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

        private static void BuildLeakageSubstitutionResult(
            DocX document,
            LeakageSubstitutionResult result,
            ShadingPattern commentShading,
            ShadingPattern dataShading)
        {
            // Two rows by five columns: the description row, then the data row.
            var table = document.InsertTable(2, 5);
            table.SetWidths(ReportConstants.ColumnWidths);

            var commentRow = table.Rows[0];
            // Fill is applied to each of the five cells before CreateCommentSection merges them.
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
            // After cells 0 to 4 are merged, Cells[0] is the single full-width cell that receives
            // the description.
            row.MergeCells(0, 4);
            row.Height = 16d;

            var mergedCell = row.Cells[0];

            mergedCell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
            mergedCell.VerticalAlignment = VerticalAlignment.Center;
        }

        private static void CreateDataSection(LeakageSubstitutionResult result, Row row)
        {
            // Cell indices follow ResultHeaders: date/time, settings, thresholds, results, status.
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

            // The time goes into a second paragraph added after the cell's initial one. Both lines
            // are centred and formatted with the current culture.
            cell.InsertParagraph();
            cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[1].Alignment = Alignment.center;
        }

        private static void AppendSettings(Cell cell, Domain.Models.SingleTests.LeakageSubstitution settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            var stopCriterionText = DataFormatter.Humanize(settings.StopCriterionType);

            // Two-digit minutes and seconds come from the TimeSpan components, so a duration of 2
            // min 5 s gives " (02:05)". Hours are not included.
            var stopCriterionDuration = settings.StopCriterionDuration.HasValue
                ? $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})"
                : string.Empty;

            cell.Paragraphs[0]
                .Append($"{Resources.StopCriterion}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(stopCriterionText, DefaultFormatting);

            // Unlike the socket report, the duration is appended to the first and only settings
            // paragraph. It appears only when the criterion is Timer and a duration exists.
            if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer && settings.StopCriterionDuration.HasValue)
            {
                cell.Paragraphs[0].Append(stopCriterionDuration, DefaultFormatting);
            }
        }

        private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.LeakageSubstitution settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            // Both thresholds are humanized with the ampere symbol as unit, the same way as the
            // measured current in AppendResults.
            var highThresholdText = DataFormatter.Humanize(settings.HighThresholdCurrent, Resources.AmpereSymbolUpperCase);
            var lowThresholdText = DataFormatter.Humanize(settings.LowThresholdCurrent, Resources.AmpereSymbolUpperCase);

            // The high threshold sits on the first line and the low threshold on a second
            // paragraph. Each is labelled by the current symbol with a subscripted suffix.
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

        private static void AppendResults(Cell cell, LeakageSubstitutionResult result)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            var currentText = DataFormatter.Humanize(result.CurrentInAmpere, Resources.AmpereSymbolUpperCase);

            // A single line shows the current symbol, the equals sign and the humanized measured
            // current.
            cell.Paragraphs[0]
                .Append($"{Resources.CurrentSymbolUpperCase}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(currentText, DefaultFormatting);
        }

        private static void AppendStatus(Cell cell, Domain.Models.History.MeasureStatus status)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            // The status is centred and bold, with its text taken from
            // MeasureStatusStringProvider.
            cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
        }
    }
}

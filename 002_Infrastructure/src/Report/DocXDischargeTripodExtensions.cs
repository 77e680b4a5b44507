/*
 * Adds a tripod discharge section to a Word document using the Xceed DocX library. The section has
 * a one-cell title table, then a five-column header table, then one two-row table for each result.
 * Append checks its arguments and hands the sequence to BuildReport. BuildReport walks the
 * sequence once and alternates two pairs of shadings so that neighbouring results stand apart. In
 * each result table, a merged description row sits above a data row whose five cells are filled in
 * the same order as ResultHeaders. Every table goes through document.InsertTable, so the layout
 * follows the order of the calls.
 */
using Common.Helpers;
using Domain.Models;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Infrastructure.Languages;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report
{
    public static class DocXDischargeTripodExtensions
    {
        /// <summary>
        /// These Formatting objects are read once from ReportStyles and reused for every paragraph
        /// this class writes.
        /// </summary>
        private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
        private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
        private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

        /// <summary>
        /// Built once when the class is first initialized. Its five entries line up by index with
        /// the five data cells that CreateDataSection fills, so adding or reordering a column means
        /// changing both.
        /// </summary>
        private static readonly string[] ResultHeaders =
        {
            $"{Resources.Date}/{Resources.Hour}",
            Resources.Settings,
            Resources.Thresholds,
            Resources.Results,
            Resources.Status
        };

        /// <summary>
        /// Throws ArgumentNullException if the document or the sequence is null; elements of the
        /// sequence are not checked. An empty sequence still writes the title and the header row,
        /// but no result tables.
        /// </summary>
        public static void Append(this DocX document, IEnumerable<DischargeTripodResult> dischargeTripodResults)
        {
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(dischargeTripodResults);
            BuildReport(document, dischargeTripodResults);
        }

        private static void BuildReport(DocX document, IEnumerable<DischargeTripodResult> results)
        {
            BuildSingleTestTypeHeader(document, Resources.Tripod);
            BuildResultHeaders(document);

            // The four shading patterns are created once per report rather than once per result,
            // and every result table picks from them.
            var firstRowShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var secondRowShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var firstCommentRowShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var secondCommentRowShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);
            // Starts as true, so the first result gets the first colour pair: results 1, 3 and 5
            // use the first pair, and results 2 and 4 use the second.
            var shadingAlternator = true;
            // The sequence is enumerated only here, once. If it is lazy and throws while being
            // enumerated, the title and header tables are already in the document.
            foreach (var result in results)
            {
                var rowShading = shadingAlternator ? firstRowShading : secondRowShading;
                var commentRowShading = shadingAlternator ? firstCommentRowShading : secondCommentRowShading;
                BuildDischargeTripodResult(document, result, commentRowShading, rowShading);
                shadingAlternator = !shadingAlternator;
            }
        }

        private static void BuildSingleTestTypeHeader(DocX document, string name)
        {
            const int rowHeight = 16;
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            const Alignment alignment = Alignment.left;
            var backgroundColor = ReportColors.SingleTestTypeHeaderBackground;

            // A single-cell table serves as a full-width title band; the table shading and the
            // cell fill are both set to the same background colour.
            var table = document.InsertTable(1, 1);
            var row = table.Rows[0];
            var cell = row.Cells[0];

            table.ShadingPattern = ReportColors.GetShadingPattern(backgroundColor);
            row.Height = rowHeight;
            cell.FillColor = backgroundColor;
            cell.VerticalAlignment = verticalAlignment;
            cell.Paragraphs[0].Alignment = alignment;
            cell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
        }

        private static void BuildResultHeaders(DocX document)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            const Alignment alignment = Alignment.center;
            const int rowHeight = 16;

            // The column count comes from ResultHeaders, so the header table follows that array,
            // while each result table fixes its column count at five.
            var table = document.InsertTable(1, ResultHeaders.Length);
            table.SetWidths(ReportConstants.ColumnWidths);

            var backgroundColor = ReportColors.ResultHeaderBackground;
            table.ShadingPattern = ReportColors.GetShadingPattern(backgroundColor);

            var rowWithHeader = table.Rows[0];
            rowWithHeader.Height = rowHeight;

            for (var i = 0; i < ResultHeaders.Length; i++)
            {
                var cell = rowWithHeader.Cells[i];
                cell.VerticalAlignment = verticalAlignment;
                cell.Paragraphs[0].Alignment = alignment;
                cell.Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
            }
        }

        /// <summary>
        /// Each result gets its own table: row 0 holds the description and row 1 holds the data.
        /// Fill colours are applied to every cell of both rows before CreateCommentSection merges
        /// the first row.
        /// </summary>
        private static void BuildDischargeTripodResult(DocX document, DischargeTripodResult result, ShadingPattern commentShading, ShadingPattern dataShading)
        {
            const int rowNumber = 2;
            const int columnNumber = 5;

            var table = document.InsertTable(rowNumber, columnNumber);
            table.SetWidths(ReportConstants.ColumnWidths);

            var commentCellsRow = table.Rows[0];
            foreach (var commentCell in commentCellsRow.Cells)
            {
                commentCell.FillColor = commentShading.Fill;
            }

            CreateCommentSection(result.Description, commentCellsRow);

            var dataCellsRow = table.Rows[1];
            foreach (var dataCell in dataCellsRow.Cells)
            {
                dataCell.FillColor = dataShading.Fill;
            }

            CreateDataSection(result, dataCellsRow);
        }

        /// <summary>
        /// Merges cells 0 through 4 so that the description spans the whole row, then writes into
        /// the remaining cell at index 0. A null description leaves only the label and the colon,
        /// because interpolating null adds nothing.
        /// </summary>
        private static void CreateCommentSection(string description, Row row)
        {
            const int rowHeight = 16;
            const int mergeFrom = 0;
            const int mergeAmount = 4;
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;

            row.MergeCells(mergeFrom, mergeAmount);
            row.Height = rowHeight;

            var cell = row.Cells[0];
            cell.Paragraphs[0].Append($"{Resources.Description}: {description}", DefaultFormatting);
            cell.VerticalAlignment = verticalAlignment;
        }

        /// <summary>
        /// The cell indexes here must match the order of ResultHeaders: date and time, settings,
        /// thresholds, results, status.
        /// </summary>
        private static void CreateDataSection(DischargeTripodResult result, Row row)
        {
            AppendDateTime(row.Cells[0], result.ExecutedAt);
            AppendSettings(row.Cells[1], result.Settings);
            AppendThresholds(row.Cells[2], result.Settings);
            AppendResults(row.Cells[3], result);
            AppendStatus(row.Cells[4], result.Status);
        }

        /// <summary>
        /// Writes the date and the time as two centred paragraphs in one cell, formatted with the
        /// current culture. InsertParagraph has to run first so that Paragraphs[1] exists when the
        /// time is appended.
        /// </summary>
        private static void AppendDateTime(Cell cell, DateTime executedAt)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            const Alignment alignment = Alignment.center;
            var culture = CultureInfo.CurrentCulture;

            cell.VerticalAlignment = verticalAlignment;

            cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(culture), DefaultFormatting);
            cell.Paragraphs[0].Alignment = alignment;

            cell.InsertParagraph();
            cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(culture), DefaultFormatting);
            cell.Paragraphs[1].Alignment = alignment;
        }

        private static void AppendSettings(Cell cell, DischargeTripod settings)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;

            cell.VerticalAlignment = verticalAlignment;

            cell.InsertParagraph();
        }

        /// <summary>
        /// Writes two lines, each made of a symbol, a subscript marker, an equals sign and a
        /// humanized value. The first line is the discharge voltage and the second is the maximum
        /// discharge time.
        /// </summary>
        private static void AppendThresholds(Cell cell, DischargeTripod settings)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            cell.VerticalAlignment = verticalAlignment;

            var dischargeVoltage = DataFormatter.Humanize(settings.DischargeVoltage);
            var maximumDischargeTime = DataFormatter.Humanize(settings.MaximumDischargeTime);
            cell.Paragraphs[0]
            .Append(Resources.VoltageSymbolUpperCase, DefaultFormatting)
            .Append(Resources.High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(dischargeVoltage, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[1]
            .Append(Resources.DurationSymbolUpperCase, DefaultFormatting)
            .Append(Resources.High, SubscriptFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(maximumDischargeTime, DefaultFormatting);
        }

        /// <summary>
        /// Shows only the measured discharge duration, as a symbol, an equals sign and a humanized
        /// value, with no subscript.
        /// </summary>
        private static void AppendResults(Cell cell, DischargeTripodResult result)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            cell.VerticalAlignment = verticalAlignment;

            var dischargeDuration = DataFormatter.Humanize(result.DischargeDuration);
            cell.Paragraphs[0]
            .Append(Resources.DurationSymbolUpperCase, DefaultFormatting)
            .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
            .Append(dischargeDuration, DefaultFormatting);
        }

        /// <summary>
        /// The status text comes from MeasureStatusStringProvider and is the only bold text in the
        /// data row.
        /// </summary>
        private static void AppendStatus(Cell cell, MeasureStatus status)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            const Alignment alignment = Alignment.center;
            cell.VerticalAlignment = verticalAlignment;

            cell.Paragraphs[0].Alignment = alignment;
            cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
        }
    }
}

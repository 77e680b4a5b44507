/*
 * Renders RCD no-trip test results into a Word document through the Xceed DocX API. The public
 * Append extension checks its arguments and hands off to BuildReport, which inserts one header
 * table and then one separate two-row, five-column table per result. Consecutive result tables
 * alternate between two colour pairs. In each result table the first row is merged into a single
 * description cell. The second row is filled cell by cell with date and time, settings,
 * thresholds, results and status. Every table uses the same ReportConstants.ColumnWidths, so the
 * header captions and the result cells share column sizes.
 */
using System;
using System.Collections.Generic;
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using Infrastructure.Languages;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Infrastructure.Report
{
    public static class DocXRCDNoTripResultExtensions
    {
        /// <summary>
        /// These Formatting objects are read from ReportStyles once, when the class is first used,
        /// and are then reused for every paragraph appended below.
        /// </summary>
        private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
        private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;
        private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;

        /// <summary>
        /// Header captions in column order. The count must not exceed the five columns of the
        /// header table, because BuildResultHeaders indexes row cells by position in this array.
        /// The first caption joins the date and hour labels with a slash.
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
        /// Throws ArgumentNullException for a null document or sequence. An empty sequence still
        /// produces the header table, with no result tables after it.
        /// </summary>
        public static void Append(this DocX document, IEnumerable<RCDNoTripResult> rcdNoTripResults)
        {
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(rcdNoTripResults);

            BuildReport(document, rcdNoTripResults);
        }

        private static void BuildReport(DocX document, IEnumerable<RCDNoTripResult> results)
        {
            BuildResultHeaders(document);

            // The four shading patterns are built once per report rather than once per result.
            // Result rows use only their Fill colour.
            var dataOdd = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var dataEven = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var commentOdd = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var commentEven = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

            // The first result gets the First colours, the second the Second colours, the third
            // the First again, and so on. Comment and data rows switch together, so each result
            // keeps a matching pair.
            var isOdd = true;
            foreach (var x in results)
            {
                var dataShading = isOdd ? dataOdd : dataEven;
                var commentShading = isOdd ? commentOdd : commentEven;

                BuildRCDNoTripResult(document, x, commentShading, dataShading);
                isOdd = !isOdd; // Alterna para a próxima linha
            }
        }

        private static void BuildResultHeaders(DocX document)
        {
            // A single row whose five columns line up with the five captions and with the widths
            // used by each result table.
            var table = document.InsertTable(1, 5);
            table.SetWidths(ReportConstants.ColumnWidths, true);
            // The header colour is set as a table-level shading pattern, while result rows colour
            // each cell individually through FillColor.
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

        private static void BuildRCDNoTripResult(
            DocX document,
            RCDNoTripResult result,
            ShadingPattern commentShading,
            ShadingPattern dataShading)
        {
            // Each result is its own table, appended after the previous one. Row 0 carries the
            // description and row 1 the measured data.
            var resultTable = document.InsertTable(2, 5);
            resultTable.SetWidths(ReportConstants.ColumnWidths, autoFit: true);

            var commentRow = resultTable.Rows[0];
            // The colour is applied to all five cells before CreateCommentSection merges them.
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
            // Merges columns 0 to 4 so the description spans the full width. The text is then
            // written into what has become Cells[0].
            row.MergeCells(0, 4);
            row.Height = 16;

            var cell = row.Cells[0];
            // A null description concatenates as empty text, leaving only the label and the colon.
            cell.Paragraphs[0].Append(Resources.Description + ": " + description, DefaultFormatting);
            cell.VerticalAlignment = VerticalAlignment.Center;
        }

        private static void CreateDataSection(RCDNoTripResult result, Row row)
        {
            // Cell index matches the header column: 0 is date/hour, 1 settings, 2 thresholds, 3
            // results and 4 status. Any reordering here must follow ResultHeaders.
            AppendDateTime(row.Cells[0], result.ExecutedAt);
            AppendSettings(row.Cells[1], result.Settings);
            AppendThresholds(row.Cells[2], result.Settings);
            AppendResults(row.Cells[3], result);
            AppendStatus(row.Cells[4], result.Status);
        }

        private static void AppendDateTime(Cell cell, DateTime executedAt)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            // The date goes into the cell's existing first paragraph and the time into a second
            // one inserted below. Both are formatted with the current culture.
            cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[0].Alignment = Alignment.center;

            // InsertParagraph must run before Paragraphs[1] is used, because only then does that
            // index exist.
            cell.InsertParagraph();
            cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(System.Globalization.CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[1].Alignment = Alignment.center;
        }

        private static void AppendSettings(Cell cell, Domain.Models.SingleTests.RCDNoTrip settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            // The variable current is formatted with the ampere symbol as its unit. The remaining
            // settings become display text through DataFormatter.Humanize overloads.
            var current = DataFormatter.Humanize(settings.VariableCurrent, Resources.AmpereSymbolUpperCase);
            // Only the G value selects the general delay symbol; every other value prints the
            // selective symbol.
            var delay = settings.RcdTimeDelay == Domain.Models.SingleTests.SharedTypes.RcdTimeDelay.G
                ? Resources.GeneralRcdTimeDelaySymbol
                : Resources.SelectiveRcdTimeDelaySymbol;
            var rcdType = DataFormatter.Humanize(settings.RcdType);
            var form = DataFormatter.Humanize(settings.SignalForm);
            var duration = DataFormatter.Humanize(settings.TestDuration);

            // Five lines are written, one paragraph each, in the form symbol, optional subscript,
            // " = ", value. The ?? "" turns a null resource string into empty text before it is
            // appended.
            cell.Paragraphs[0].Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
                .Append(Resources.VariationSymbol ?? "", SubscriptFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(current, DefaultFormatting);

            // Each InsertParagraph creates the paragraph that the next index refers to, so inserts
            // and indices must stay paired in this order.
            cell.InsertParagraph();
            cell.Paragraphs[1].Append(Resources.Delay ?? "", DefaultFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(delay, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[2].Append(Resources.RCDType ?? "", DefaultFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(rcdType, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[3].Append(Resources.CurrentSymbolUpperCase ?? "", DefaultFormatting)
                .Append(Resources.FormSymbol ?? "", SubscriptFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(form, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[4].Append(Resources.Duration ?? "", DefaultFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(duration, DefaultFormatting);
        }

        private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.RCDNoTrip settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;

            // The only threshold shown is the fault voltage limit, labelled with the voltage
            // symbol and a limit subscript.
            var limit = DataFormatter.Humanize(settings.FaultVoltageLimit);

            cell.Paragraphs[0].Append(Resources.VoltageSymbolUpperCase ?? "", DefaultFormatting)
                .Append(Resources.LimitSymbol ?? "", SubscriptFormatting)
                .Append(" " + Resources.EqualSymbol + " ", DefaultFormatting)
                .Append(limit, DefaultFormatting);
        }

        private static void AppendResults(Cell cell, RCDNoTripResult result)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
        }

        private static void AppendStatus(Cell cell, MeasureStatus status)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            // The status text comes from MeasureStatusStringProvider and is drawn bold and
            // centred, unlike the other data cells.
            cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
        }
    }
}

/*
 * Writes RCD ramp test results into a Word document through the Xceed DocX API as a series of
 * tables. Append checks its arguments and passes the results to BuildReport. BuildReport inserts
 * one five-column header table, then a separate two-row table for each result, with a merged
 * description row above a data row. All tables share ReportConstants.ColumnWidths so their columns
 * line up down the page. Fill colors alternate between two pairs from one result to the next, and
 * each of the data row's five cells is filled in header order by its own helper.
 */
using Xceed.Words.NET;
using Xceed.Document.NET;
using Infrastructure.Report;
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using System.Globalization;

namespace Infrastructure.Report
{
    public static class DocXRCDRampResultExtensions
    {
        /// <summary>
        /// Column captions in display order. Their count must match the five columns that
        /// BuildResultHeaders and BuildRCDRampResult insert, because the header loop indexes cells
        /// by this array's length.
        /// </summary>
        private static readonly string[] ResultHeaders = new[]
        {
            $"{Languages.Resources.Date}/{Languages.Resources.Hour}",
            Languages.Resources.Settings,
            Languages.Resources.Thresholds,
            Languages.Resources.Results,
            Languages.Resources.Status
        };

        /// <summary>
        /// These three Formatting objects are read once from ReportStyles when the type
        /// initializes. All cell text in this class uses one of them, except the header captions,
        /// which use ReportStyles.ResultHeader.
        /// </summary>
        private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
        private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
        private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

        /// <summary>
        /// Extension entry point. It throws ArgumentNullException when the document or the sequence
        /// is null. An empty sequence still produces the header table, with no result tables
        /// beneath it.
        /// </summary>
        public static void Append(this DocX document, IEnumerable<RCDRampResult> rcdRampResults)
        {
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(rcdRampResults);

            BuildReport(document, rcdRampResults);
        }

        private static void BuildReport(DocX document, IEnumerable<RCDRampResult> results)
        {
            BuildResultHeaders(document);

            // There are two fill colors for data rows and two for comment rows. The comment row
            // and the data row of one result always take the same side of these pairs.
            var firstDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var secondDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var firstCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var secondCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

            // Toggled after each result, so results 1, 3 and 5 get the first colors and results 2
            // and 4 get the second, giving a striped list.
            var useFirstShade = true;
            foreach (var result in results)
            {
                var currentDataShading = useFirstShade ? firstDataShading : secondDataShading;
                var currentCommentShading = useFirstShade ? firstCommentShading : secondCommentShading;

                BuildRCDRampResult(document, result, currentCommentShading, currentDataShading);
                useFirstShade = !useFirstShade;
            }
        }

        private static void BuildResultHeaders(DocX document)
        {
            // The header is a one-row table of its own. Result tables are inserted after it as
            // separate tables and line up with it only because they use the same widths.
            var table = document.InsertTable(1, 5);
            table.SetWidths(ReportConstants.ColumnWidths, true);
            table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.ResultHeaderBackground);

            var headerRow = table.Rows[0];
            headerRow.Height = 16;

            for (var i = 0; i < ResultHeaders.Length; i++)
            {
                headerRow.Cells[i].VerticalAlignment = VerticalAlignment.Center;
                headerRow.Cells[i].Paragraphs[0].Alignment = Alignment.center;
                headerRow.Cells[i].Paragraphs[0].Append(ResultHeaders[i], ReportStyles.ResultHeader);
            }
        }

        /// <summary>
        /// Builds one result as a 2×5 table, with the description in row 0 and the measured data in
        /// row 1. Each row's cells are given their fill color one by one before any content is
        /// written.
        /// </summary>
        private static void BuildRCDRampResult(DocX document, RCDRampResult result, ShadingPattern commentShading,
            ShadingPattern dataShading)
        {
            var table = document.InsertTable(2, 5);
            table.SetWidths(ReportConstants.ColumnWidths, true);

            // Comment row
            var commentRow = table.Rows[0];
            foreach (var cell in commentRow.Cells)
            {
                cell.FillColor = commentShading.Fill;
            }

            CreateCommentSection(result.Description, commentRow);

            // Data row
            var dataRow = table.Rows[1];
            foreach (var cell in dataRow.Cells)
            {
                cell.FillColor = dataShading.Fill;
            }

            CreateDataSection(result, dataRow);
        }

        private static void CreateCommentSection(string description, Row row)
        {
            // Merges cells 0 through 4, which is all five columns, so the description spans the
            // full width. The merged cell is then reached as Cells[0].
            row.MergeCells(0, 4);
            row.Height = 16;
            var cell = row.Cells[0];
            cell.Paragraphs[0].Append($"{Languages.Resources.Description}: {description}", DefaultFormatting);
            cell.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Cell index n matches ResultHeaders[n]. The thresholds column is read from the same
        /// Settings object as the settings column.
        /// </summary>
        private static void CreateDataSection(RCDRampResult result, Row row)
        {
            AppendDateTime(row.Cells[0], result.ExecutedAt);
            AppendSettings(row.Cells[1], result.Settings);
            AppendThresholds(row.Cells[2], result.Settings);
            AppendResults(row.Cells[3], result);
            AppendStatus(row.Cells[4], result.Status);
        }

        /// <summary>
        /// Puts the short date in the existing first paragraph and the short time in a second one.
        /// Both are centered and formatted with the current culture, so the column shows two lines.
        /// </summary>
        private static void AppendDateTime(Cell cell, DateTime executedAt)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Append(executedAt.ToLocalizedShortDate(CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[0].Alignment = Alignment.center;
            // InsertParagraph adds a paragraph after the existing one, which is why the next line
            // can address it as Paragraphs[1].
            cell.InsertParagraph();
            cell.Paragraphs[1].Append(executedAt.ToLocalizedShortTime(CultureInfo.CurrentCulture), DefaultFormatting);
            cell.Paragraphs[1].Alignment = Alignment.center;
        }

        /// <summary>
        /// Writes four settings lines, each in the form label = value: the varied current with its
        /// subscript, the time delay, the RCD type, and the signal form with its subscript.
        /// </summary>
        private static void AppendSettings(Cell cell, Domain.Models.SingleTests.RCDRamp settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            var currentValue = settings.VariableCurrent.Humanize(Languages.Resources.AmpereSymbolUpperCase);
            // Only the G delay type gets the general symbol; any other enum value is shown with
            // the selective symbol.
            string rcdTimeDelay = settings.RcdTimeDelay == Domain.Models.SingleTests.SharedTypes.RcdTimeDelay.G
                ? Languages.Resources.GeneralRcdTimeDelaySymbol
                : Languages.Resources.SelectiveRcdTimeDelaySymbol;
            var rcdType = settings.RcdType.Humanize();
            var signalForm = settings.SignalForm.Humanize();

            // The label and the subscript are separate runs, so the subscript formatting applies
            // only to the symbol suffix and not to the whole label.
            cell.Paragraphs[0].Append($"{Languages.Resources.CurrentSymbolUpperCase}", DefaultFormatting)
                .Append($"{Languages.Resources.VariationSymbol}", SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(currentValue, DefaultFormatting);

            // Each InsertParagraph must come before the indexed access below it. Indexes 1, 2 and
            // 3 assume exactly one new paragraph per step.
            cell.InsertParagraph();
            cell.Paragraphs[1].Append($"{Languages.Resources.Delay}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(rcdTimeDelay, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[2].Append($"{Languages.Resources.RCDType}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(rcdType, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[3].Append($"{Languages.Resources.CurrentSymbolUpperCase}", DefaultFormatting)
                .Append($"{Languages.Resources.FormSymbol}", SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(signalForm, DefaultFormatting);
        }

        /// <summary>
        /// Writes a single threshold line: the fault voltage limit with its subscripted symbol.
        /// </summary>
        private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.RCDRamp settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            var voltageLimit = settings.FaultVoltageLimit.Humanize();
            cell.Paragraphs[0].Append($"{Languages.Resources.VoltageSymbolUpperCase}", DefaultFormatting)
                .Append($"{Languages.Resources.LimitSymbol}", SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(voltageLimit, DefaultFormatting);
        }

        /// <summary>
        /// Writes the trip current in amperes, with the trip subscript, as the only results line.
        /// </summary>
        private static void AppendResults(Cell cell, RCDRampResult result)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            var tripCurrent = result.TripCurrentInAmpere.Humanize(Languages.Resources.AmpereSymbolUpperCase);
            var tripDuration = result.TripDuration.Humanize();
            cell.Paragraphs[0].Append($"{Languages.Resources.CurrentSymbolUpperCase}", DefaultFormatting)
                .Append($"{Languages.Resources.TripSymbol}", SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(tripCurrent, DefaultFormatting);
        }

        /// <summary>
        /// The status text comes from MeasureStatusStringProvider and is the only bold value in the
        /// data row.
        /// </summary>
        private static void AppendStatus(Cell cell, MeasureStatus status)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
        }

        private static void AppendFormattedParagraph(Cell cell, string label, object? value, string unit = "",
            string subscript = "")
        {
            if (value == null)
            {
                return;
            }

            cell.InsertParagraph()
                .Append(label, DefaultFormatting)
                .Append(subscript, SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(value.ToString(), DefaultFormatting)
                .Append(!string.IsNullOrEmpty(unit) ? $" {unit}" : "", DefaultFormatting);
        }

        /// <summary>
        /// Inserts a new centered paragraph. A null formatting falls back to DefaultFormatting.
        /// </summary>
        private static void AppendCenteredText(Cell cell, string text, Formatting? formatting = null)
        {
            formatting ??= DefaultFormatting;
            var para = cell.InsertParagraph().Append(text, formatting);
            para.Alignment = Alignment.center;
        }
    }
}

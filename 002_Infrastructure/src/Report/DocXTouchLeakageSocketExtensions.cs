/*
 * Writes touch leakage socket test results into a Word document with the Xceed DocX API: one
 * five-column header table, then a two-row table per result, with a merged description row over a
 * data row. Append checks its arguments and passes the sequence to BuildReport, which alternates
 * two pairs of fill colors from one result to the next. The data row is filled column by column in
 * header order. Its settings cell gains or loses lines depending on the options that were active,
 * so rows can differ in height. All tables use ReportConstants.ColumnWidths to keep their columns
 * aligned.
 */
using Xceed.Words.NET;
using Xceed.Document.NET;
using Infrastructure.Report;
using Common.Helpers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.StringProviders;
using System.Linq;
using System.Globalization;

namespace Infrastructure.Report
{
    public static class DocXTouchLeakageSocketExtensions
    {
        /// <summary>
        /// Captions for the five columns, in the order CreateDataSection fills them. The header
        /// loop walks this array, so its length must not exceed the table's five columns.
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
        /// Cached once from ReportStyles. All cell text except the header captions uses these
        /// three.
        /// </summary>
        private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
        private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
        private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

        /// <summary>
        /// Throws ArgumentNullException for a null document or sequence. With no results, only the
        /// header table is inserted.
        /// </summary>
        public static void Append(this DocX document, IEnumerable<TouchLeakageSocketResult> results)
        {
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(results);

            BuildReport(document, results);
        }

        private static void BuildReport(DocX document, IEnumerable<TouchLeakageSocketResult> results)
        {
            BuildResultHeaders(document);

            var firstDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var secondDataShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var firstCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var secondCommentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);

            // Flipped after each result: the first result takes the first colors, the second takes
            // the second, the third takes the first again, and so on.
            var useFirstShade = true;
            foreach (var result in results)
            {
                var currentDataShading = useFirstShade ? firstDataShading : secondDataShading;
                var currentCommentShading = useFirstShade ? firstCommentShading : secondCommentShading;

                BuildTouchLeakageSocketResult(document, result, currentCommentShading, currentDataShading);
                useFirstShade = !useFirstShade;
            }
        }

        private static void BuildResultHeaders(DocX document)
        {
            // The header is its own table. Each result table added later matches it only through
            // the shared column widths.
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
        /// Row 0 is the description row and row 1 the data row. Every cell in each row gets that
        /// row's fill color before any content is written.
        /// </summary>
        private static void BuildTouchLeakageSocketResult(DocX document, TouchLeakageSocketResult result, ShadingPattern commentShading,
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
            // Joins columns 0 to 4 into one cell so the description runs across the whole table.
            // That cell is reached afterwards as Cells[0].
            row.MergeCells(0, 4);
            row.Height = 16;

            var cell = row.Cells[0];
            cell.Paragraphs[0].Append($"{Languages.Resources.Description}: {description}", DefaultFormatting);
            cell.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Both the thresholds and the settings are read from result.Settings. Cell n lines up with
        /// ResultHeaders[n].
        /// </summary>
        private static void CreateDataSection(TouchLeakageSocketResult result, Row row)
        {
            AppendDateTime(row.Cells[0], result.ExecutedAt);
            AppendSettings(row.Cells[1], result.Settings);
            AppendThresholds(row.Cells[2], result.Settings);
            AppendResults(row.Cells[3], result);
            AppendStatus(row.Cells[4], result.Status);
        }

        /// <summary>
        /// Puts the date in the first paragraph and the time in a second one, both centered and
        /// rendered with the current culture.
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
        /// Builds five lines (standard, stop criterion, PE fault, neutral fault, LN inversion) and
        /// adds a sixth delay line when inversion is on. Each line is added with InsertParagraph
        /// and then addressed by index, so the indexes assume one inserted paragraph per line in
        /// this order.
        /// </summary>
        private static void AppendSettings(Cell cell, Domain.Models.SingleTests.TouchLeakageSocket settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            var standard = settings.Standard.Humanize();
            var stopCriterionType = settings.StopCriterionType.Humanize();
            // The three boolean options are shown as either the Enabled or the Disabled resource
            // text.
            var peFault = settings.PE_Fault ? Languages.Resources.Enabled : Languages.Resources.Disabled;
            var neutralFault = settings.NeutralFault ? Languages.Resources.Enabled : Languages.Resources.Disabled;
            var lnInversion = settings.LN_Inversion ? Languages.Resources.Enabled : Languages.Resources.Disabled;
            var delay = settings.Delay.Humanize();
            // Formats minutes and seconds with two digits each, in brackets with a leading space.
            // For example, a duration of 90 seconds gives " (01:30)".
            var stopCriterionDuration = settings.StopCriterionDuration.HasValue
                ? $" ({settings.StopCriterionDuration.Value.Minutes:D2}:{settings.StopCriterionDuration.Value.Seconds:D2})"
                : string.Empty;

            cell.Paragraphs[0].Append($"{Languages.Resources.Standard}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(standard, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[1].Append($"{Languages.Resources.StopCriterion}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(stopCriterionType, DefaultFormatting);

            // The duration is attached to the stop criterion line only for a Timer criterion that
            // has a duration. Otherwise the line shows the type alone.
            if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer &&
                settings.StopCriterionDuration.HasValue)
            {
                cell.Paragraphs[1].Append(stopCriterionDuration, DefaultFormatting);
            }

            cell.InsertParagraph();
            cell.Paragraphs[2].Append($"{Languages.Resources.PE_Fault}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(peFault, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[3].Append($"{Languages.Resources.NeutralFault}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(neutralFault, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[4].Append($"{Languages.Resources.LN_Inversion}", DefaultFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(lnInversion, DefaultFormatting);

            // The delay line is added only when the inversion text equals the Enabled resource, so
            // the cell holds either five or six paragraphs.
            if (lnInversion == Languages.Resources.Enabled)
            {
                cell.InsertParagraph();
                cell.Paragraphs[5].Append($"{Languages.Resources.Delay}", DefaultFormatting)
                    .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                    .Append(delay, DefaultFormatting);
            }
        }

        /// <summary>
        /// Writes three threshold lines, each a current symbol with a different subscript: the
        /// peak, AC and DC limits, each humanized with the ampere symbol.
        /// </summary>
        private static void AppendThresholds(Cell cell, Domain.Models.SingleTests.TouchLeakageSocket settings)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            var maxCurrent = settings.MaxThresholdCurrent.Humanize(Languages.Resources.AmpereSymbolUpperCase);
            var acCurrent = settings.ACThresholdCurrent.Humanize(Languages.Resources.AmpereSymbolUpperCase);
            var dcCurrent = settings.DCThresholdCurrent.Humanize(Languages.Resources.AmpereSymbolUpperCase);

            cell.Paragraphs[0].Append(Languages.Resources.CurrentSymbolUpperCase, DefaultFormatting)
                .Append(Languages.Resources.PEAK_High, SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(maxCurrent, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[1].Append(Languages.Resources.CurrentSymbolUpperCase, DefaultFormatting)
                .Append(Languages.Resources.AC_High, SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(acCurrent, DefaultFormatting);

            cell.InsertParagraph();
            cell.Paragraphs[2].Append(Languages.Resources.CurrentSymbolUpperCase, DefaultFormatting)
                .Append(Languages.Resources.DC_High, SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(dcCurrent, DefaultFormatting);
        }

        /// <summary>
        /// Writes one result line: the maximum measured current in amperes with the max subscript.
        /// </summary>
        private static void AppendResults(Cell cell, TouchLeakageSocketResult result)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            var maxCurrent = result.MaximumCurrentInAmpere.Humanize(Languages.Resources.AmpereSymbolUpperCase);
            cell.Paragraphs[0].Append(Languages.Resources.CurrentSymbolUpperCase, DefaultFormatting)
                .Append(Languages.Resources.Max, SubscriptFormatting)
                .Append($" {Languages.Resources.EqualSymbol} ", DefaultFormatting)
                .Append(maxCurrent, DefaultFormatting);
        }

        /// <summary>
        /// Writes the status as centered bold text taken from MeasureStatusStringProvider.
        /// </summary>
        private static void AppendStatus(Cell cell, MeasureStatus status)
        {
            cell.VerticalAlignment = VerticalAlignment.Center;
            cell.Paragraphs[0].Alignment = Alignment.center;
            cell.Paragraphs[0].Append(MeasureStatusStringProvider.ToResourceString(status), BoldFormatting);
        }
    }
}

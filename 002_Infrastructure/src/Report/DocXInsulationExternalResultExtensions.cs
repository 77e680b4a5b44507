/*
 * Writes the external insulation section of a Word report using Xceed DocX, in the same layout as
 * the discharge section: a title band, a five-column header row, and one two-row table for each
 * InsulationExternalResult. Append checks its arguments, and BuildReport walks the results once,
 * alternating two pairs of row and comment shadings. For each result, the description goes into a
 * merged first row. The second row gets the date and time, settings, thresholds, measured values
 * and status, in the same order as ResultHeaders. Settings show the nominal voltage and the stop
 * criterion, and a minutes:seconds duration is added for timer stops.
 */
using Common.Helpers;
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
    public static class DocXInsulationExternalResultExtensions
    {
        /// <summary>
        /// These Formatting objects are shared by every paragraph written here; subscript
        /// formatting marks the qualifiers after a symbol.
        /// </summary>
        private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
        private static readonly Formatting SubscriptFormatting = ReportStyles.SubscriptParagraph;
        private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

        /// <summary>
        /// Evaluated once during static initialization. Its index order has to stay in step with
        /// the cell indexes used in CreateDataSection.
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
        /// A null document or a null sequence throws ArgumentNullException before anything is
        /// written. An empty sequence still produces the title and the header row.
        /// </summary>
        public static void Append(this DocX document, IEnumerable<InsulationExternalResult> insulationExternalResults)
        {
            ArgumentNullException.ThrowIfNull(document);
            ArgumentNullException.ThrowIfNull(insulationExternalResults);
            BuildReport(document, insulationExternalResults);
        }

        private static void BuildReport(DocX document, IEnumerable<InsulationExternalResult> results)
        {
            BuildSingleTestTypeHeader(document, Resources.External);
            BuildResultHeaders(document);

            var firstRowShading = ReportColors.GetShadingPattern(ReportColors.DataRowFirstColor);
            var secondRowShading = ReportColors.GetShadingPattern(ReportColors.DataRowSecondColor);
            var firstCommentRowShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);
            var secondCommentRowShading = ReportColors.GetShadingPattern(ReportColors.CommentRowSecondColor);
            // The flag flips after every result, so results 1, 3 and 5 use the first row and
            // comment colours, and results 2 and 4 use the second.
            var shadingAlternator = true;
            foreach (var result in results)
            {
                var rowShading = shadingAlternator ? firstRowShading : secondRowShading;
                var commentRowShading = shadingAlternator ? firstCommentRowShading : secondCommentRowShading;
                BuildInsulationExternalMeasure(document, result, commentRowShading, rowShading);
                shadingAlternator = !shadingAlternator;
            }
        }

        private static void BuildSingleTestTypeHeader(DocX document, string name)
        {
            const int rowHeight = 16;
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            const Alignment alignment = Alignment.left;
            var backgroundColor = ReportColors.SingleTestTypeHeaderBackground;

            // The title is a 1×1 table that is 16 units high, with the same colour set as the
            // table shading and as the cell fill.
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

            // The header column count is taken from ResultHeaders.Length, and the same
            // ReportConstants.ColumnWidths is applied to the result tables so the columns line up.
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
        /// Inserts one 2×5 table per result. Both rows are coloured cell by cell before the first
        /// row is merged and the second row is filled.
        /// </summary>
        private static void BuildInsulationExternalMeasure(DocX document, InsulationExternalResult result, ShadingPattern commentShading, ShadingPattern dataShading)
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
        /// MergeCells(0, 4) joins the five cells of the row into one, which is then reached at
        /// index 0. A null description gives just the label and the colon.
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
        /// Five cells are filled left to right: date and time, settings, thresholds, measured
        /// values, status.
        /// </summary>
        private static void CreateDataSection(InsulationExternalResult result, Row row)
        {
            AppendDateTime(row.Cells[0], result.ExecutedAt);
            AppendSettings(row.Cells[1], result.Settings);
            AppendThresholds(row.Cells[2], result.Settings);
            AppendResults(row.Cells[3], result);
            AppendStatus(row.Cells[4], result.Status);
        }

        /// <summary>
        /// Writes the date and the time with CurrentCulture into two centred paragraphs. The time
        /// paragraph exists only after InsertParagraph, so that call must come before Paragraphs[1]
        /// is used.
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

        /// <summary>
        /// The first line shows the voltage symbol with a nominal subscript and the nominal voltage
        /// text from NominalVoltageStringProvider. The second line shows the humanized stop
        /// criterion type.
        /// </summary>
        private static void AppendSettings(Cell cell, InsulationExternal settings)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            cell.VerticalAlignment = verticalAlignment;

            var nominalVoltage = NominalVoltageStringProvider.ToResourceString(settings.NominalVoltage);
            cell.Paragraphs[0]
                .Append(Resources.VoltageSymbolUpperCase, DefaultFormatting)
                .Append(Resources.NominalAbbrevation, SubscriptFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(nominalVoltage, DefaultFormatting);

            cell.InsertParagraph();
            var stopCriterionType = DataFormatter.Humanize(settings.StopCriterionType);
            cell.Paragraphs[1]
                .Append(Resources.StopCriterion, DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(stopCriterionType, DefaultFormatting);

            // Only Timer stops add a duration. The null-forgiving operator assumes
            // StopCriterionDuration is set for this type; if it is null, .Value throws
            // InvalidOperationException.
            if (settings.StopCriterionType == StopCriterionType.Timer)
            {
                var stopCriterionDuration = settings.StopCriterionDuration!.Value;
                // Uses the TimeSpan Minutes and Seconds components, each padded to two digits: a
                // duration of 2 minutes 5 seconds is appended as " (02:05)".
                var minutes = stopCriterionDuration.Minutes;
                var seconds = stopCriterionDuration.Seconds;
                var message = $" ({minutes:D2}:{seconds:D2})";
                cell.Paragraphs[1].Append(message, DefaultFormatting);
            }
        }

        /// <summary>
        /// Writes the high resistance threshold and then the low one. Each is humanized with the
        /// ohm symbol and shown as a resistance symbol with a High or Low subscript.
        /// </summary>
        private static void AppendThresholds(Cell cell, InsulationExternal settings)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            cell.VerticalAlignment = verticalAlignment;

            var highResistance = DataFormatter.Humanize(settings.HighResistance, Resources.OhmSymbol);
            cell.Paragraphs[0]
                .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
                .Append($"{Resources.High}", SubscriptFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(highResistance, DefaultFormatting);

            cell.InsertParagraph();
            var lowResistance = DataFormatter.Humanize(settings.LowResistance, Resources.OhmSymbol);
            cell.Paragraphs[1]
                .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
                .Append($"{Resources.Low}", SubscriptFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(lowResistance, DefaultFormatting);
        }

        /// <summary>
        /// Shows the measured resistance, with the ohm symbol, and the applied voltage, with the
        /// volt symbol, on two lines with no subscripts.
        /// </summary>
        private static void AppendResults(Cell cell, InsulationExternalResult result)
        {
            const VerticalAlignment verticalAlignment = VerticalAlignment.Center;
            cell.VerticalAlignment = verticalAlignment;

            var resistanceInOhm = DataFormatter.Humanize(result.ResistanceInOhm, Resources.OhmSymbol);
            cell.Paragraphs[0]
                .Append($"{Resources.ResistanceSymbolUpperCase}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(resistanceInOhm, DefaultFormatting);

            cell.InsertParagraph();
            var appliedVoltageInVolt = DataFormatter.Humanize(result.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);
            cell.Paragraphs[1]
                .Append($"{Resources.VoltageSymbolUpperCase}", DefaultFormatting)
                .Append($" {Resources.EqualSymbol} ", DefaultFormatting)
                .Append(appliedVoltageInVolt, DefaultFormatting);
        }

        /// <summary>
        /// The status is written centred and bold, using the resource text that
        /// MeasureStatusStringProvider maps from the enum value.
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

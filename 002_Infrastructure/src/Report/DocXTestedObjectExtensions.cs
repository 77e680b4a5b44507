/*
 * Writes a tested object's identity into a Word document as a stack of small tables. Append first
 * inserts a one-cell header table holding the object's name. It then adds one two-column table per
 * field: the description always, and RFID and barcode only when they hold a value. Each field
 * table gets the same background, a right-aligned title cell, and a border on the outer edges only
 * from SetOutSideBorder.
 */
using Common;
using Domain.Models.History;
using Xceed.Document.NET;
using Xceed.Drawing;
using Xceed.Words.NET;
using Infrastructure.Report;

namespace Infrastructure.Report
{
    public static class DocXTestedObjectExtensions
    {
        /// <summary>
        /// The description row is always written, and when the description has no value
        /// AppendTestedObjectRow leaves the value cell empty. A missing RFID or barcode leaves out
        /// the whole row instead.
        /// </summary>
        public static void Append(this DocX document, TestedObject testedObject)
        {
            BuildTestedObjectHeader(document, testedObject.Name);
            AppendTestedObjectRow(document, Languages.Resources.Description, testedObject.Description);
            if (testedObject.RFID.HasValue)
            {
                AppendTestedObjectRow(document, Languages.Resources.RFID, testedObject.RFID);
            }

            if (testedObject.Barcode.HasValue)
            {
                AppendTestedObjectRow(document, Languages.Resources.Barcode, testedObject.Barcode);
            }
        }
         private static void BuildTestedObjectHeader(DocX document, string name)
        {
            // A 1×1 table that is taller than the field rows (32 against 16), so the object name
            // stands out as a banner.
            var table = document.InsertTable(1, 1);
            var backgroundColor = ReportColors.TestedObjectHeaderBackground;
            var rowHeight = 32;
            var shadingPattern = ReportColors.GetShadingPattern(backgroundColor);

            table.ShadingPattern = shadingPattern;

            // Header format
            var headerformat = ReportStyles.TestedObjectHeader;

            var headerRow = table.Rows[0];
            headerRow.Height = rowHeight;

            var headerCell = headerRow.Cells[0];
            headerCell.Paragraphs[0].Alignment = Alignment.center;
            headerCell.VerticalAlignment = VerticalAlignment.Center;

            headerCell.Paragraphs[0].Append($"{Languages.Resources.Object}: {name}", headerformat);
        }

        /// <summary>
        /// Each call inserts its own 1×2 table. The title cell has a fixed width of 90, is
        /// right-aligned, and gets " :" appended. The value cell is filled and written only when
        /// value has a value.
        /// </summary>
        private static void AppendTestedObjectRow(DocX document, string title, Maybe<string> value)
        {
            var table = document.InsertTable(1, 2);
            var backgroundColor = ReportColors.TestedObjectRowBackground;
            var rowHeight = 16;

            var shadingPattern = ReportColors.GetShadingPattern(backgroundColor);
            var tableRowFormat = ReportStyles.DefaultParagraph;
            tableRowFormat.ShadingPattern = shadingPattern;

            var row = table.Rows[0];
            row.Height = rowHeight;

            var titleCell = row.Cells[0];
            titleCell.Width = 90;
            titleCell.VerticalAlignment = VerticalAlignment.Center;
            titleCell.FillColor = backgroundColor;
            titleCell.Paragraphs[0].Alignment = Alignment.right;
            titleCell.Paragraphs[0].Append(title + " :", tableRowFormat);

            if (value.HasValue)
            {
                var valueCell = row.Cells[1];
                valueCell.VerticalAlignment = VerticalAlignment.Center;
                valueCell.FillColor = backgroundColor;
                valueCell.Paragraphs[0].Append(value.Value, tableRowFormat);
            }

            SetOutSideBorder(table);
        }

        /// <summary>
        /// Hides the inner horizontal and vertical borders with a none style and a transparent
        /// color. It then draws a single-line border of size two in ReportColors.BorderColor on the
        /// four outer edges.
        /// </summary>
        private static void SetOutSideBorder(Table table)
        {
            //Remove inside borders
            table.SetBorder(TableBorderType.InsideH, new Border(BorderStyle.Tcbs_none, BorderSize.one, 0,
                Color.Transparent));
            table.SetBorder(TableBorderType.InsideV, new Border(BorderStyle.Tcbs_none, BorderSize.one, 0,
                Color.Transparent));

            var border = new Border(BorderStyle.Tcbs_single, BorderSize.two, 0, ReportColors.BorderColor);

            //Create borders
            table.SetBorder(TableBorderType.Left, border);
            table.SetBorder(TableBorderType.Right, border);
            table.SetBorder(TableBorderType.Top, border);
            table.SetBorder(TableBorderType.Bottom, border);
        }
    }
}

/*
 * Appends visual inspection results to a DocX document. For each result it writes a one-cell
 * heading with the result name, followed by a bullet and the automatic script name when one is
 * given. Below that come a merged row with the description and the execution time, then a
 * two-column table of numbered instructions with their statuses. Instructions are walked to three
 * levels and flattened into a list first, because the table must be created with its row count
 * known. Unlike the tripod report, all results share the same comment shading.
 */
using Domain.Models.History;
using Domain.Models.History.VisualInspections;
using Domain.StringProviders;
using Infrastructure.Languages;
using System.Globalization;
using Xceed.Document.NET;
using Xceed.Words.NET;
using static Common.Helpers.DateTimeExtensionsCultureSpecific;

namespace Infrastructure.Report;

public static class DocXVisualInspectionResultExtensions
{
    private static readonly Formatting DefaultFormatting = ReportStyles.DefaultParagraph;
    private static readonly Formatting BoldFormatting = ReportStyles.BoldParagraph;

    /// <summary>
    /// This overload forwards no script name, so headings carry only the result name.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<VisualInspectionResult> visualInspectionResults)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(visualInspectionResults);

        BuildReport(document, visualInspectionResults);
    }

    /// <summary>
    /// A null or empty script name here produces the same headings as the first overload.
    /// </summary>
    public static void Append(this DocX document, IEnumerable<VisualInspectionResult> visualInspectionResults, string automaticScriptName)
    {
        ArgumentNullException.ThrowIfNull(document);
        ArgumentNullException.ThrowIfNull(visualInspectionResults);

        BuildReport(document, visualInspectionResults, automaticScriptName);
    }

    private static void BuildReport(DocX document, IEnumerable<VisualInspectionResult> results, string automaticScriptName = "")
    {
        // Create shared shading object once
        var commentShading = ReportColors.GetShadingPattern(ReportColors.CommentRowFirstColor);

        foreach (var result in results)
        {
            // For each result the heading table is inserted first, then the description table,
            // then the instruction table, so that is the order they appear in the document.
            BuildSingleTestTypeHeader(document, result.Name, automaticScriptName);
            BuildVisualInspectionResult(document, result, commentShading);
        }
    }

    private static void BuildSingleTestTypeHeader(DocX document, string name, string automaticScriptName)
    {
        var table = document.InsertTable(1, 1);
        var row = table.Rows[0];
        var _cell = row.Cells[0];

        table.ShadingPattern = ReportColors.GetShadingPattern(ReportColors.SingleTestTypeHeaderBackground);
        row.Height = 16;
        _cell.VerticalAlignment = VerticalAlignment.Center;
        _cell.Paragraphs[0].Alignment = Alignment.left;
        _cell.Paragraphs[0].Append(name, ReportStyles.SingleTestTypeHeader);
        // IsNullOrEmpty treats null the same as empty, so no bullet is written in either case.
        if (!string.IsNullOrEmpty(automaticScriptName))
        {
            _cell.Paragraphs[0].Append(" • ", ReportStyles.AutomaticScriptAsPrefixFormatting);
            _cell.Paragraphs[0].Append(automaticScriptName, ReportStyles.AutomaticScriptAsPrefixFormatting);
        }
    }

    private static void BuildVisualInspectionResult(DocX document, VisualInspectionResult result, ShadingPattern shadingPattern)
    {
        // This table has one row whose five columns are merged below into a single cell, and the
        // whole table uses the shared pattern.
        var table = document.InsertTable(1, 5);

        table.SetWidths(ReportConstants.ColumnWidths);
        table.ShadingPattern = shadingPattern;

        var row = table.Rows[0];

        CreateCommentAndDateTimeSection(result.Description, result.ExecutedAt, row);
        CreateInstructionResultsSection(document, result.InstructionsResults);
    }

    private static void CreateCommentAndDateTimeSection(string description, DateTime executedAt, Row row)
    {
        // The description and the date and time share the merged cell as two paragraphs, each with
        // spacing of 5 before and after.
        row.MergeCells(0, 4);

        var _cellComment = row.Cells[0];
        _cellComment.VerticalAlignment = VerticalAlignment.Center;
        var _paragraph1 = _cellComment.Paragraphs[0];
        _paragraph1.SpacingBefore(5);
        _paragraph1.Append($"{Resources.Description}: {description}", DefaultFormatting)
           .SpacingAfter(5);

        var _paragraph2 = _cellComment.InsertParagraph();
        _paragraph2.SpacingBefore(5);
        _paragraph2.Append($"{Resources.DateTime}: {executedAt.ToLocalizedShortDateTime(CultureInfo.CurrentCulture)}", DefaultFormatting)
           .SpacingAfter(5);
    }

    private static void CreateInstructionResultsSection(DocX document, IEnumerable<FirstLevelInstructionResult> instructionsResults)
    {
        // Helper to build hierarchical list
        List<(string Text, int Level, string Status)> instructionLines = new();

        // Numbers are built by joining the parents' indexes. Two sub-instructions under the first
        // instruction give "1. A", "1.1. B" and "1.2. C", and the next top-level instruction
        // becomes "2. D". Null or empty SubInstructions are skipped, and nothing below the third
        // level is listed.
        void ProcessFirstLevel(IEnumerable<FirstLevelInstructionResult> firstInstructions)
        {
            int firstIdx = 1;
            foreach (var first in firstInstructions)
            {
                var firstNumber = $"{firstIdx}";
                // The level value stored here later decides the bold style and the indentation of
                // the line.
                instructionLines.Add(($"{firstNumber}. {first.Name}", 1, first.Status.ToResourceString()));

                if (first.SubInstructions != null && first.SubInstructions.Any())
                {
                    int secondIdx = 1;
                    foreach (var second in first.SubInstructions)
                    {
                        var secondNumber = $"{firstNumber}.{secondIdx}";
                        instructionLines.Add(($"{secondNumber}. {second.Name}", 2, second.Status.ToResourceString()));

                        if (second.SubInstructions != null && second.SubInstructions.Any())
                        {
                            int thirdIdx = 1;
                            foreach (var third in second.SubInstructions)
                            {
                                var thirdNumber = $"{secondNumber}.{thirdIdx}";
                                instructionLines.Add(($"{thirdNumber}. {third.Name}", 3, third.Status.ToResourceString()));
                                thirdIdx++;
                            }
                        }
                        secondIdx++;
                    }
                }
                firstIdx++;
            }
        }

        ProcessFirstLevel(instructionsResults);

        // The row count equals the flattened line count. With no instructions no table is
        // inserted.
        if (instructionLines.Count == 0)
        {
            return;
        }

        // Column 0 holds the numbered text and column 1 holds the status. The widths are set
        // before AutoFit.Contents is applied.
        var table = document.InsertTable(instructionLines.Count, 2);
        table.SetWidths(new[] { 400f, 100f });
        table.AutoFit = AutoFit.Contents;

        for (int i = 0; i < instructionLines.Count; i++)
        {
            var (text, level, status) = instructionLines[i];
            table.Rows[i].Height = 16;

            var _cell = table.Rows[i].Cells[0];
            _cell.VerticalAlignment = VerticalAlignment.Center;

            // Apply formatting
            var _paragraph = _cell.Paragraphs[0];
            // Level 1 lines are bold with no indent. Levels 2 and 3 use the default style and are
            // indented by 20 and 40.
            var format = (level == 1) ? BoldFormatting : DefaultFormatting;
            _paragraph.Append(text, format);

            // Set indentation based on level
            _paragraph.IndentationBefore = (level - 1) * 20;

            AppendStatusToCell(table, i, status);
        }
    }

    private static void AppendStatusToCell(Table table, int i, string status)
    {
        // Row i always exists, because the caller loops over the same list that sized the table.
        var _cell = table.Rows[i].Cells[1];
        _cell.VerticalAlignment = VerticalAlignment.Center;
        _cell.Paragraphs[0].Append(status, BoldFormatting)
            .Alignment = Alignment.center;
    }
}

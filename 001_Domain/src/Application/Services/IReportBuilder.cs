/*
 * Report builder contract: Create takes a file path and culture, the Append methods add generation
 * info, a tested object and three kinds of measure results, and Save writes to a destination path.
 */
using System.Globalization;
using Domain.Models;
using Domain.Models.History;

namespace Domain.Application.Services;

public interface IReportBuilder
{
    void Create(string filePath, CultureInfo cultureInfo);
    void Save(string destinationFilePath);
    void Append(ReportGenerationInfo reportGenerationInfo);
    void Append(TestedObject testedObject);
    void AppendSingleTests(IEnumerable<MeasureResult> measures);
    void AppendAutomaticScripts(IEnumerable<MeasureResult> measures);
    void AppendVisualInspections(IEnumerable<MeasureResult> measures);
}

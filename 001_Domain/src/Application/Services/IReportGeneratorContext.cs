/*
 * Supplies the report modules path used for report generation.
 */
namespace Domain.Application.Services;

public interface IReportGeneratorContext
{
    string ReportModulesPath { get; }
}

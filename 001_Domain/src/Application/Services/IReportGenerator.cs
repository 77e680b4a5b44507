/*
 * Contract that generates a report from the given generation info.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IReportGenerator
{
    void Generate(ReportGenerationInfo reportGenerationInfo);
}

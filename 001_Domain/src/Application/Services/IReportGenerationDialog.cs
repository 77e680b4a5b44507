/*
 * Contract to show a dialog for a given report generation request.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IReportGenerationDialog
{
    void Show(ReportGenerationInfo reportRequestInfo);

}

/*
 * Holds a settable reports directory path for the report dialog.
 */
namespace Domain.Application.Services;

public interface IReportGeneratorDialogContext
{
    string ReportsDirectoryPath { get; set; }
}

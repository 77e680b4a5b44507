/*
 * Factory contract offering an FTP report generator and a local one.
 */
namespace Domain.Application.Services;

public interface IReportGeneratorFactory
{
    IReportGenerator CreateFTP();
    IReportGenerator CreateLocal();
}

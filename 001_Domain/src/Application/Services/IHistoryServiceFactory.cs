/*
 * Factory contract offering an FTP history service and a local one.
 */
namespace Domain.Application.Services;

public interface IHistoryServiceFactory
{
    IHistoryService CreateFTP();
    IHistoryService CreateLocal();
}

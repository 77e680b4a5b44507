/*
 * Factory contract offering an FTP history mapper and a local one.
 */
using Domain.Application.Mappers;

namespace Domain.Application.Services;

public interface IHistoryMapperFactory
{
    IHistoryMapper CreateFTP();
    IHistoryMapper CreateLocal();
}

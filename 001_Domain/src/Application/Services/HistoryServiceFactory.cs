/*
 * Hands out one history service for FTP and one for local history. Each is built on first request
 * from the matching mapper and reused afterwards.
 */
using Domain.Application.Services.History;

namespace Domain.Application.Services;

public class HistoryServiceFactory : IHistoryServiceFactory
{
    private readonly IHistoryMapperFactory historyMapperFactory;

    private IHistoryService? _historyServiceFTP;
    private IHistoryService? _historyServiceLocal;

    public HistoryServiceFactory(IHistoryMapperFactory historyMapperFactory)
    {
        this.historyMapperFactory = historyMapperFactory ?? throw new ArgumentNullException(nameof(historyMapperFactory));
    }

    public IHistoryService CreateFTP()
    {
        // ??= builds only while the field is null. The mapper factory is asked once, and later
        // calls return the same instance.
        _historyServiceFTP ??= new HistoryService(historyMapperFactory.CreateFTP());
        return _historyServiceFTP;
    }

    public IHistoryService CreateLocal()
    {
        _historyServiceLocal ??= new HistoryService(historyMapperFactory.CreateLocal());
        return _historyServiceLocal;
    }
}

/*
 * Provides two history mappers: one over the connection gateway and one over the local history
 * context. Each is created on its first request and cached. Later calls on the same factory return
 * that same instance, so callers share any state it holds.
 */
using System;
using Domain.Application.Mappers;
using Domain.Application.Services;
using Infrastructure.Connection;
using Infrastructure.Mappers.Fakes;

namespace Infrastructure.Mappers.History;

public class HistoryMapperFactory : IHistoryMapperFactory
{
    private readonly ILocalHistoryContext localHistoryContext;
    private readonly ConnectionGateway connectionGateway;

    /// <summary>
    /// Null until the matching Create method first runs; never reset afterwards.
    /// </summary>
    private IHistoryMapper? _historyMapperFTP;
    private IHistoryMapper? _historyMapperLocal;

    public HistoryMapperFactory(ILocalHistoryContext localHistoryContext, ConnectionGateway connectionGateway)
    {
        this.localHistoryContext = localHistoryContext ?? throw new ArgumentNullException(nameof(localHistoryContext));
        this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
    }

    public IHistoryMapper CreateFTP()
    {
        if (_historyMapperFTP == null)
        {
            _historyMapperFTP = new HistoryMapper(connectionGateway);
        }

        return _historyMapperFTP;
    }

    public IHistoryMapper CreateLocal()
    {
        if (_historyMapperLocal == null)
        {
            _historyMapperLocal = new LocalHistoryMapper(localHistoryContext);
        }

        return _historyMapperLocal;
    }
}

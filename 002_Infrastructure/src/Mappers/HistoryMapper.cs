/*
 * Serves history queries by creating a fresh finder visitor per call, handing it to the connection
 * gateway for the given device, and returning what the visitor collected. Results come from the
 * device over FTP, not from the local temp copy.
 */
using Common;
using Domain.Application.Mappers;
using Domain.Models;
using Domain.Models.History;
using Infrastructure.Connection;

namespace Infrastructure.Mappers;

public class HistoryMapper(ConnectionGateway connectionGateway) : IHistoryMapper
{
    private readonly ConnectionGateway connectionGateway =
        connectionGateway ?? throw new ArgumentNullException(nameof (connectionGateway));

    public IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device device)
    {
        var visitor = new FindMeasuresResultsVisitor(testedObject);

        connectionGateway.Accept(visitor, device);

        return visitor.MeasureResults;
    }

    public IEnumerable<Site> GetSites(Device device)
    {
        var visitor = new FindSitesVisitor();

        connectionGateway.Accept(visitor, device);

        return visitor.Sites;
    }
}

/*
 * Each call builds a new visitor and passes it, with the device, to ConnectionGateway.Accept;
 * FindByDevice reads its result from the visitor once Accept returns.
 */
using Domain.Application.Mappers;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Infrastructure.Connection;

namespace Infrastructure.Mappers.AutomaticScripts;

/// <summary>
/// Sends automatic script reads, saves and deletes to a device through the connection gateway, one
/// visitor per operation.
/// </summary>
public class AutomaticScriptMapper(ConnectionGateway connectionGateway) : IAutomaticScriptMapper
{
    /// <summary>
    /// Null is rejected here, so the methods below use the gateway without checking it.
    /// </summary>
    private readonly ConnectionGateway connectionGateway =
        connectionGateway ?? throw new ArgumentNullException(nameof (connectionGateway));

    public void Save(AutomaticScript automaticScript, Device device)
    {
        connectionGateway.Accept(new SaveAutomaticScriptVisitor(automaticScript), device);
    }

    public void Delete(AutomaticScript automaticScript, Device device)
    {
        connectionGateway.Accept(new DeleteAutomaticScriptVisitor(automaticScript), device);
    }

    public IEnumerable<AutomaticScript> FindByDevice(Device device)
    {
        var visitor = new FindAutomaticScriptsVisitor();

        connectionGateway.Accept(visitor, device);

        // Accept's return value isn't used, so the scripts come only from the visitor.
        return visitor.Scripts;
    }
}

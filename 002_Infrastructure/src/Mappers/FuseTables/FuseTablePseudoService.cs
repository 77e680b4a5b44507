/*
 * Reads a device's fuse table by passing a fresh visitor to ConnectionGateway.Accept. The
 * visitor's Visit parses fusetable.json through the base class's Ftp member. GetFuseTable reads
 * the result only after Accept returns.
 */
using Domain.Application.Services.Fuses;
using Domain.Models;
using Domain.Models.Fuses;
using Infrastructure.Connection;

namespace Infrastructure.Mappers.FuseTables;

public class FuseTablePseudoService : IFuseService
{
    private readonly ConnectionGateway connectionGateway;

    public FuseTablePseudoService(ConnectionGateway connectionGateway)
    {
        this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
    }

    public FuseTable GetFuseTable(Device device)
    {
        var visitor = new ReadFuseTableVisitor();

        connectionGateway.Accept(visitor, device);

        // If Accept returned without running Visit, this getter throws InvalidOperationException
        // instead of returning null.
        return visitor.FuseTable;
    }
}

internal class ReadFuseTableVisitor : ConnectionGatewayVisitorBase
{
    /// <summary>
    /// Stays null until Visit succeeds; FuseTable below relies on that.
    /// </summary>
    private FuseTable? retrievedTable;

    public FuseTable FuseTable => retrievedTable ?? throw new InvalidOperationException("Fuse table has not been retrieved yet.");

    protected override void Visit()
    {
        var json = Ftp.ParseJsonNode(@"/profilemanagement/fusetable.json").AsObject();
        retrievedTable = json.ParseFuseTable();
    }
}

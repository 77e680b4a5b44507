/*
 * When visited, or when StopRemote is called directly, sends the stream stop command to the device
 * over the TCP gateway.
 */
using Infrastructure.Mappers;

namespace Infrastructure.RemoteDisplays;

class StopRemoteDisplayVisitor : ConnectionGatewayVisitorBase
{
    readonly string StopRemoteCommand = "StopStream";

    protected override void Visit()
    {
        StopRemote();
    }

    public void StopRemote()
    {
        Tcp!.Execute(StopRemoteCommand);
    }
}

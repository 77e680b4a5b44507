/*
 * When visited, sends the stream start command to the device over the TCP gateway.
 */
using Infrastructure.Mappers;

namespace Infrastructure.RemoteDisplays;

class StartRemoteDisplayVisitor : ConnectionGatewayVisitorBase
{
    readonly string StartRemoteCommand = "StartStream";

    protected override void Visit()
    {
        StartRemote();
    }

    private void StartRemote()
        => Tcp!.Execute(StartRemoteCommand);
}

/*
 * Base for gateway visitors: the public Visit stores the FTP and TCP gateways in Ftp and Tcp, then
 * calls the subclass's parameterless Visit, which can use them.
 */
using Infrastructure.Connection;

namespace Infrastructure.Mappers;

abstract class ConnectionGatewayVisitorBase : IConnectionGatewayVisitor
{
    protected FtpGateway? Ftp {  get; private set; }
    protected TcpGateway? Tcp { get; private set; }

    protected abstract void Visit();

    public void Visit(FtpGateway ftpGateway, TcpGateway tcpGateway)
    {
        Ftp = ftpGateway;
        Tcp = tcpGateway;
        Visit();
    }
}

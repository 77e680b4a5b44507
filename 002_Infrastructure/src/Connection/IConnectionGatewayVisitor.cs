namespace Infrastructure.Connection
{
    /// <summary>
    /// Work done on one connected device through its FTP and TCP gateways; see
    /// ConnectionGateway.Accept.
    /// </summary>
    public interface IConnectionGatewayVisitor
    {
        void Visit(FtpGateway ftp, TcpGateway tcp);
    }
}

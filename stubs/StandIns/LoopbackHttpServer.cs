// The HTTP plumbing shared by the firmware update server and the text assistant service stand-ins:
// a minimal HTTP/1.1 over a TcpListener (one request per connection), so it needs no URL reservation
// on Windows. Each request goes to the handler given at Start, which returns the status line's
// text, the content type and the body.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandIns;

internal sealed class LoopbackHttpServer : IDisposable
{
    internal delegate (string Status, string ContentType, byte[] Body) Handler(string method, string path, byte[] body);

    private readonly TcpListener listener;
    private readonly Handler handler;

    private LoopbackHttpServer(TcpListener listener, Handler handler)
    {
        this.listener = listener;
        this.handler = handler;
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public int Port { get; }

    /// <summary>
    /// Starts serving on the given address; port 0 picks a free port.
    /// </summary>
    public static LoopbackHttpServer Start(string address, int port, Handler handler)
    {
        var ipAddress = IPAddress.TryParse(address, out var parsed) ? parsed : Dns.GetHostAddresses(address)[0];
        var listener = new TcpListener(ipAddress, port);
        listener.Start();

        var server = new LoopbackHttpServer(listener, handler);
        _ = server.AcceptLoopAsync();
        return server;
    }

    public void Dispose() => listener.Stop();

    private async Task AcceptLoopAsync()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = await listener.AcceptTcpClientAsync();
            }
            catch (Exception e) when (e is ObjectDisposedException or SocketException or InvalidOperationException)
            {
                return; // stopped
            }
            _ = Task.Run(() => Serve(client));
        }
    }

    private void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var (method, path, body) = ReadRequest(stream);
                var (status, contentType, answer) = handler(method, path, body);
                WriteResponse(stream, status, contentType, answer);
            }
            catch (IOException)
            {
                // The client went away; nothing to answer.
            }
        }
    }

    /// <summary>
    /// Reads the request head, then the body by its Content-Length.
    /// </summary>
    private static (string Method, string Path, byte[] Body) ReadRequest(Stream stream)
    {
        var head = new List<byte>();
        while (head.Count < 4 || head[^4] != '\r' || head[^3] != '\n' || head[^2] != '\r' || head[^1] != '\n')
        {
            var next = stream.ReadByte();
            if (next < 0)
                throw new IOException("The connection closed before the request head ended.");
            head.Add((byte)next);
        }

        var lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
        var contentLength = lines.Skip(1)
                                 .Select(line => line.Split(':', 2))
                                 .Where(pair => pair.Length == 2 && pair[0].Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                                 .Select(pair => int.Parse(pair[1].Trim()))
                                 .FirstOrDefault();
        var body = new byte[contentLength];
        stream.ReadExactly(body);

        var requestLine = lines[0].Split(' ');
        return (requestLine[0], requestLine.Length > 1 ? requestLine[1] : "/", body);
    }

    private static void WriteResponse(Stream stream, string status, string contentType, byte[] body)
    {
        var head = $"HTTP/1.1 {status}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body);
        stream.Flush();
    }
}

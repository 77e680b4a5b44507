// Stands in for the maker's firmware update server: the HTTP folder that FirmwareUpdatePseudoService
// reads. It serves "firmware-version" (the latest version as a line of text) and "firmware.zip"
// (holding one .swu image) under BaseAddress, the address the FirmwareUpdateServerAddress setting
// names. Both files are built in memory for the version given at Start. The HTTP is a minimal
// HTTP/1.1 over a TcpListener (one request per connection), so it needs no URL reservation on Windows.
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace StandIns;

public sealed class FirmwareUpdateServer : IDisposable
{
    private const string VersionFileName = "firmware-version";
    private const string ZipFileName = "firmware.zip";

    private readonly TcpListener listener;
    private readonly byte[] versionFile;
    private readonly byte[] zipFile;

    public int Port { get; }
    public string BaseAddress { get; }

    private FirmwareUpdateServer(TcpListener listener, string address, string firmwareVersion)
    {
        this.listener = listener;
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        BaseAddress = $"http://{address}:{Port}/";
        versionFile = Encoding.ASCII.GetBytes(firmwareVersion + "\n");
        zipFile = BuildZip(firmwareVersion);
    }

    /// <summary>
    /// Starts serving on the given address; port 0 picks a free port.
    /// </summary>
    public static FirmwareUpdateServer Start(string address, int port, string firmwareVersion)
    {
        var ipAddress = IPAddress.TryParse(address, out var parsed) ? parsed : Dns.GetHostAddresses(address)[0];
        var listener = new TcpListener(ipAddress, port);
        listener.Start();

        var server = new FirmwareUpdateServer(listener, address, firmwareVersion);
        _ = server.AcceptLoopAsync();
        return server;
    }

    public void Dispose() => listener.Stop();

    /// <summary>
    /// The archive the maker publishes: a single .swu image at its root. The image content is a
    /// stand-in (the real one is a signed SWUpdate archive); it names the version.
    /// </summary>
    private static byte[] BuildZip(string firmwareVersion)
    {
        using var memory = new MemoryStream();
        using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, leaveOpen: true))
        {
            using var image = new StreamWriter(archive.CreateEntry($"firmware-{firmwareVersion}.swu").Open(), Encoding.ASCII);
            image.Write($"stand-in firmware image\nversion={firmwareVersion}\n");
        }
        return memory.ToArray();
    }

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
                var (method, path) = ReadRequest(stream);
                var fileName = path.Split('?')[0].TrimStart('/');

                if (method != "GET")
                    WriteResponse(stream, "405 Method Not Allowed", "text/plain", Encoding.ASCII.GetBytes("Only GET is served."));
                else if (fileName == VersionFileName)
                    WriteResponse(stream, "200 OK", "text/plain", versionFile);
                else if (fileName == ZipFileName)
                    WriteResponse(stream, "200 OK", "application/zip", zipFile);
                else
                    WriteResponse(stream, "404 Not Found", "text/plain", Encoding.ASCII.GetBytes("No such file: " + fileName));
            }
            catch (IOException)
            {
                // The client went away; nothing to answer.
            }
        }
    }

    /// <summary>
    /// Reads the request head and skips any body; returns the method and the request target.
    /// </summary>
    private static (string Method, string Path) ReadRequest(Stream stream)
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
        stream.ReadExactly(new byte[contentLength]);

        var requestLine = lines[0].Split(' ');
        return (requestLine[0], requestLine.Length > 1 ? requestLine[1] : "/");
    }

    private static void WriteResponse(Stream stream, string status, string contentType, byte[] body)
    {
        var head = $"HTTP/1.1 {status}\r\nContent-Type: {contentType}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body);
        stream.Flush();
    }
}

// Stands in for the maker's firmware update server: the HTTP folder that FirmwareUpdatePseudoService
// reads. It serves "firmware-version" (the latest version as a line of text) and "firmware.zip"
// (holding one .swu image) under BaseAddress, the address the FirmwareUpdateServerAddress setting
// names. Both files are built in memory for the version given at Start; LoopbackHttpServer serves them.
using System.IO.Compression;
using System.Text;

namespace StandIns;

public sealed class FirmwareUpdateServer : IDisposable
{
    private const string VersionFileName = "firmware-version";
    private const string ZipFileName = "firmware.zip";

    private readonly LoopbackHttpServer server;
    private readonly byte[] versionFile;
    private readonly byte[] zipFile;

    public int Port { get; }
    public string BaseAddress { get; }

    private FirmwareUpdateServer(string address, int port, string firmwareVersion)
    {
        versionFile = Encoding.ASCII.GetBytes(firmwareVersion + "\n");
        zipFile = BuildZip(firmwareVersion);
        server = LoopbackHttpServer.Start(address, port, Answer);
        Port = server.Port;
        BaseAddress = $"http://{address}:{Port}/";
    }

    /// <summary>
    /// Starts serving on the given address; port 0 picks a free port.
    /// </summary>
    public static FirmwareUpdateServer Start(string address, int port, string firmwareVersion)
        => new(address, port, firmwareVersion);

    public void Dispose() => server.Dispose();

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

    private (string Status, string ContentType, byte[] Body) Answer(string method, string path, byte[] body)
    {
        var fileName = path.Split('?')[0].TrimStart('/');
        if (method != "GET")
            return ("405 Method Not Allowed", "text/plain", Encoding.ASCII.GetBytes("Only GET is served."));
        if (fileName == VersionFileName)
            return ("200 OK", "text/plain", versionFile);
        if (fileName == ZipFileName)
            return ("200 OK", "application/zip", zipFile);
        return ("404 Not Found", "text/plain", Encoding.ASCII.GetBytes("No such file: " + fileName));
    }
}

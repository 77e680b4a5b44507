// Stands in for the tester (the device) on loopback: its FTP server, serving a temporary copy of the
// seed folder device/ (the device's file system) to the standard and firmware-update accounts, and its
// TCP command port, which answers the commands that Infrastructure.Connection.TcpGateway sends (one
// ASCII line ending with "\n" per command, answered by one line "OK" or "ERR <reason>").
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.AccountManagement.Directories;
using FubarDev.FtpServer.FileSystem;
using FubarDev.FtpServer.FileSystem.DotNet;
using FubarDev.FtpServer.Localization;
using Microsoft.Extensions.DependencyInjection;
using NGettext;

namespace StandIns;

public sealed class DeviceStandIn : IDisposable
{
    private const string DeviceFolderName = "device";
    private const string FirmwareFolderName = "firmware";
    private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

    // A mid-grey 8x8 baseline JPEG: one block whose DC and AC coefficients are all zero.
    private static readonly byte[] StreamFrame = Convert.FromHexString(
        "FFD8FFE000104A46494600010100000100010000" +
        "FFDB004300" + string.Concat(Enumerable.Repeat("01", 64)) +
        "FFC0000B080008000801011100" +
        "FFC4001400" + "01" + new string('0', 30) + "00" +
        "FFC4001410" + "01" + new string('0', 30) + "00" +
        "FFDA0008010100003F00" + "3F" +
        "FFD9");

    private readonly string baseFolder;
    private readonly ServiceProvider ftpServices;
    private readonly IFtpServerHost ftpHost;
    private readonly TcpListener commandListener;
    private readonly CancellationTokenSource stopping = new();
    private readonly List<string> receivedCommands = new();
    private readonly List<TcpClient> commandClients = new();

    public int FtpPort { get; }
    public int TcpPort { get; }
    public string RootFolder { get; }
    public string FirmwareFolder { get; }

    public IReadOnlyList<string> ReceivedCommands
    {
        get
        {
            lock (receivedCommands)
            {
                return receivedCommands.ToArray();
            }
        }
    }

    private DeviceStandIn(string address, int ftpPort, int tcpPort, IReadOnlyDictionary<string, (string Password, string Folder)> accounts)
    {
        baseFolder = Path.Combine(Path.GetTempPath(), "DeviceStandIn-" + Guid.NewGuid().ToString("N"));
        RootFolder = Path.Combine(baseFolder, DeviceFolderName);
        FirmwareFolder = Path.Combine(baseFolder, FirmwareFolderName);
        CopyDirectory(Path.Combine(AppContext.BaseDirectory, DeviceFolderName), RootFolder);
        Directory.CreateDirectory(Path.Combine(RootFolder, "remote"));
        Directory.CreateDirectory(FirmwareFolder);

        var services = new ServiceCollection();
        services.Configure<DotNetFileSystemOptions>(options =>
        {
            options.RootPath = baseFolder;
            options.AllowNonEmptyDirectoryDelete = true;
        });
        services.Configure<FtpServerOptions>(options =>
        {
            options.ServerAddress = address;
            options.Port = ftpPort;
        });
        services.Configure<FtpConnectionOptions>(options =>
        {
            options.DefaultEncoding = Encoding.UTF8;
            options.InactivityTimeout = null;
        });
        services.AddFtpServer(builder => builder.UseDotNetFileSystem().DisableChecks());
        services.AddSingleton<IMembershipProvider>(new AccountsMembershipProvider(accounts));
        services.AddSingleton<IAccountDirectoryQuery>(new AccountsDirectoryQuery(accounts));
        services.AddSingleton<IFtpCatalogLoader>(new MissingFileCatalogLoader());
        ftpServices = services.BuildServiceProvider();

        ftpHost = ftpServices.GetRequiredService<IFtpServerHost>();
        ftpHost.StartAsync(CancellationToken.None).GetAwaiter().GetResult();
        FtpPort = WaitForFtpPort(ftpServices.GetRequiredService<IFtpServer>());

        commandListener = new TcpListener(IPAddress.Parse(address), tcpPort);
        commandListener.Start();
        TcpPort = ((IPEndPoint)commandListener.LocalEndpoint).Port;
        _ = AcceptCommandClientsAsync();
    }

    /// <summary>
    /// Port 0 picks a free port; the ports actually bound are in FtpPort and TcpPort.
    /// </summary>
    public static DeviceStandIn Start(string address, int ftpPort, int tcpPort, string standardUser, string standardPassword, string firmwareUser, string firmwarePassword)
    {
        var accounts = new Dictionary<string, (string, string)>
        {
            [standardUser] = (standardPassword, DeviceFolderName),
            [firmwareUser] = (firmwarePassword, FirmwareFolderName),
        };
        return new DeviceStandIn(address, ftpPort, tcpPort, accounts);
    }

    private static int WaitForFtpPort(IFtpServer server)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!server.Ready || server.Port == 0)
        {
            if (DateTime.UtcNow > deadline)
                throw new InvalidOperationException("The device stand-in's FTP server did not start.");
            Thread.Sleep(10);
        }
        return server.Port;
    }

    private async Task AcceptCommandClientsAsync()
    {
        while (!stopping.IsCancellationRequested)
        {
            TcpClient client;
            try
            {
                client = await commandListener.AcceptTcpClientAsync(stopping.Token);
            }
            catch (Exception) when (stopping.IsCancellationRequested)
            {
                return;
            }
            lock (commandClients)
            {
                commandClients.Add(client);
            }
            _ = ServeCommandClientAsync(client);
        }
    }

    private async Task ServeCommandClientAsync(TcpClient client)
    {
        try
        {
            using var stream = client.GetStream();
            using var reader = new StreamReader(stream, Encoding.ASCII);
            using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
            while (await reader.ReadLineAsync(stopping.Token) is { } command)
            {
                lock (receivedCommands)
                {
                    receivedCommands.Add(command);
                }
                await writer.WriteLineAsync(Answer(command));
            }
        }
        catch (Exception) when (stopping.IsCancellationRequested || client.Client is { Connected: false })
        {
        }
        catch (IOException)
        {
        }
        finally
        {
            lock (commandClients)
            {
                commandClients.Remove(client);
            }
            client.Dispose();
        }
    }

    /// <summary>
    /// Does what the device does for each command. The reload commands only acknowledge, since the
    /// stand-in reads its files afresh on every request.
    /// </summary>
    private string Answer(string command)
    {
        var (name, argument) = command.IndexOf(' ') is var space and > 0
            ? (command[..space], command[(space + 1)..])
            : (command, "");

        switch (name)
        {
            case "StartStream":
                // Writes one fixed grey frame and the ready flag once; nothing refreshes
                // Stream.jpg afterwards, so every read until StopStream gets the same picture.
                File.WriteAllBytes(Path.Combine(RootFolder, "remote", "Stream.jpg"), StreamFrame);
                File.WriteAllText(Path.Combine(RootFolder, "remote", "StreamReady.json"), "{ \"Ready\": true }");
                return "OK";
            case "StopStream":
                File.Delete(Path.Combine(RootFolder, "remote", "StreamReady.json"));
                File.Delete(Path.Combine(RootFolder, "remote", "Stream.jpg"));
                return "OK";
            case "UpdateProfiles" or "UpdateVisualInspections" or "UpdateAutomaticScripts":
                return "OK";
            case "RequestFirmwareUpdate":
                // Only checks that some .swu file was uploaded to the firmware folder; no image is
                // read or installed, and the file stays where it was.
                return Directory.EnumerateFiles(FirmwareFolder, "*.swu").Any()
                    ? "OK"
                    : "ERR No firmware image (.swu) was uploaded.";
            case "SetDateTime":
                return DateTime.TryParseExact(argument, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                    ? "OK"
                    : $"ERR Invalid date and time '{argument}'.";
            default:
                return $"ERR Unknown command '{command}'.";
        }
    }

    private static void CopyDirectory(string source, string destination)
    {
        if (!Directory.Exists(source))
            throw new DirectoryNotFoundException($"The device seed folder '{source}' is missing.");

        Directory.CreateDirectory(destination);
        foreach (var directory in Directory.EnumerateDirectories(source, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(Path.Combine(destination, Path.GetRelativePath(source, directory)));
        foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            File.Copy(file, Path.Combine(destination, Path.GetRelativePath(source, file)));
    }

    public void Dispose()
    {
        if (stopping.IsCancellationRequested)
            return;
        stopping.Cancel();
        commandListener.Stop();
        lock (commandClients)
        {
            commandClients.ForEach(client => client.Dispose());
        }
        ftpHost.StopAsync(CancellationToken.None).GetAwaiter().GetResult();
        ftpServices.Dispose();
        try
        {
            Directory.Delete(baseFolder, true);
        }
        catch (IOException)
        {
        }
    }

    /// <summary>
    /// Accepts exactly the two accounts given to Start.
    /// </summary>
    private sealed class AccountsMembershipProvider(IReadOnlyDictionary<string, (string Password, string Folder)> accounts) : IMembershipProvider
    {
        public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
        {
            if (!accounts.TryGetValue(username, out var account) || account.Password != password)
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));

            var identity = new ClaimsIdentity([new Claim(ClaimTypes.Name, username)], "custom");
            return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser, new ClaimsPrincipal(identity)));
        }
    }

    /// <summary>
    /// The standard account sees the device's file system; the firmware account lands in the
    /// firmware folder, where the relative .swu upload goes.
    /// </summary>
    private sealed class AccountsDirectoryQuery(IReadOnlyDictionary<string, (string Password, string Folder)> accounts) : IAccountDirectoryQuery
    {
        public IAccountDirectories GetDirectories(IAccountInformation accountInformation)
        {
            var folder = accounts[accountInformation.FtpUser.Identity!.Name!].Folder;
            return new GenericAccountDirectories(folder);
        }
    }

    /// <summary>
    /// FubarDev answers RETR of a missing file with "550 File doesn't exist.", a text FluentFTP does
    /// not take for a missing file. The device's wording, "No such file", makes FluentFTP raise
    /// FtpMissingObjectException, as the callers expect.
    /// </summary>
    private sealed class MissingFileCatalogLoader : IFtpCatalogLoader
    {
        private readonly Catalog catalog = new(CultureInfo.InvariantCulture);

        public MissingFileCatalogLoader()
        {
            catalog.Translations["File doesn't exist."] = ["No such file"];
        }

        public ICatalog DefaultCatalog => catalog;

        public CultureInfo DefaultLanguage => CultureInfo.InvariantCulture;

        public IReadOnlyCollection<string> GetSupportedLanguages() => ["en"];

        public Task<ICatalog> LoadAsync(CultureInfo language, CancellationToken cancellationToken = default) => Task.FromResult<ICatalog>(catalog);
    }
}

// Starts the three stand-ins on loopback until Ctrl+C: the device (DeviceStandIn), the firmware update
// server (FirmwareUpdateServer) and the text assistant service (TextAssistantService), on the ports and
// accounts that 004_PresentationWPF/appsettings.json names by default.
// Usage: dotnet run --project stubs/StandIns [--address A] [--ftp-port N] [--tcp-port N]
//        [--firmware-port N] [--assistant-port N] [--firmware-version V]
using StandIns;

var options = new Dictionary<string, string>
{
    ["--address"] = "127.0.0.1",
    ["--ftp-port"] = "2121",
    ["--tcp-port"] = "5025",
    ["--firmware-port"] = "8085",
    ["--assistant-port"] = "8086",
    ["--firmware-version"] = "0.1.5.0",
};
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (!options.ContainsKey(args[i]))
    {
        Console.Error.WriteLine($"Unknown option '{args[i]}'. Known: {string.Join(", ", options.Keys)}.");
        return 1;
    }
    options[args[i]] = args[i + 1];
}

var address = options["--address"];
using var device = DeviceStandIn.Start(address, int.Parse(options["--ftp-port"]), int.Parse(options["--tcp-port"]),
    "operator", "operator", "update", "update");
using var firmwareServer = FirmwareUpdateServer.Start(address, int.Parse(options["--firmware-port"]), options["--firmware-version"]);
using var assistant = TextAssistantService.Start(address, int.Parse(options["--assistant-port"]));

Console.WriteLine($"Device: FTP {address}:{device.FtpPort}, TCP {address}:{device.TcpPort}, files in {device.RootFolder}");
Console.WriteLine($"Firmware update server: {firmwareServer.BaseAddress}");
Console.WriteLine($"Text assistant service: {assistant.Endpoint}");
Console.WriteLine("Press Ctrl+C to stop.");

var stopped = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stopped.Set();
};
stopped.Wait();
return 0;

using System.Globalization;
using System.Net.Sockets;
using System.Text;

using Common.Logging;
using Domain.Exceptions;

namespace Infrastructure.Connection
{
    /// <summary>
    /// Sends text commands to the device over one TCP connection. The wire protocol lives here and
    /// only here: one ASCII command per line ending with "\n"; the device answers each with one line,
    /// "OK" or "ERR &lt;reason&gt;". Calls are serialised, one command and its reply at a time.
    /// </summary>
    public class TcpGateway : IDisposable
    {
        private const string LineTerminator = "\n";
        private const string SuccessReply = "OK";
        private const string UpdateProfilesCommand = "UpdateProfiles";
        private const string UpdateVisualInspectionsCommand = "UpdateVisualInspections";
        private const string UpdateAutomaticScriptsCommand = "UpdateAutomaticScripts";
        private const string RequestFirmwareUpdateCommand = "RequestFirmwareUpdate";
        /// <summary>
        /// Followed by a space and the PC's local time, e.g. "SetDateTime 2024-05-01 14:03:22", the
        /// format the device writes its own dates in.
        /// </summary>
        private const string SetDateTimeCommand = "SetDateTime";
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(5);
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(30);

        private readonly object @lock = new object();
        private readonly TcpClient client;
        private readonly StreamReader reader;
        private readonly StreamWriter writer;

        public TcpGateway(string host, int port)
        {
            client = new TcpClient();
            try
            {
                using var timeout = new CancellationTokenSource(ConnectTimeout);
                client.ConnectAsync(host, port, timeout.Token).AsTask().GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                client.Dispose();
                throw;
            }
            client.ReceiveTimeout = (int)ReplyTimeout.TotalMilliseconds;
            client.SendTimeout = (int)ReplyTimeout.TotalMilliseconds;
            var stream = client.GetStream();
            reader = new StreamReader(stream, Encoding.ASCII);
            writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = LineTerminator, AutoFlush = true };
        }

        /// <summary>
        /// Sends a raw command (e.g. "StartStream") and throws InfrastructureException unless the
        /// device answers "OK".
        /// </summary>
        public void Execute(string command)
        {
            lock (@lock)
            {
                Log.Trace($"TCP command '{command}'");
                writer.WriteLine(command);
                var reply = reader.ReadLine()
                    ?? throw new InfrastructureException($"The device closed the connection before answering '{command}'.");

                if (reply != SuccessReply)
                {
                    throw new InfrastructureException($"The device refused '{command}': {reply}");
                }
            }
        }

        public void UpdateProfiles() => Execute(UpdateProfilesCommand);

        public void UpdateVisualInspections() => Execute(UpdateVisualInspectionsCommand);

        public void UpdateAutomaticScripts() => Execute(UpdateAutomaticScriptsCommand);

        public void RequestFirmwareUpdate() => Execute(RequestFirmwareUpdateCommand);

        public void SynchronizeWithMachineDateTime()
            => Execute($"{SetDateTimeCommand} {DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture)}");

        public void Dispose()
        {
            lock (@lock)
            {
                client.Dispose();
            }
        }
    }
}

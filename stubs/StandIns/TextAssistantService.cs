// Stands in for the text assistant service (an OpenAI-style chat-completions endpoint) that
// Infrastructure.AIAssistants.OpenAiClient posts to. It reads the limits (at most N suggestions of
// at most M characters, the culture) from the system message that RequestBuilder writes and
// answers with rephrasings COMPUTED from the user's text (punctuated, emphasised, upper-cased,
// compacted and shortened variants), one per line, in the usual chat.completion shape. The HTTP is
// a minimal HTTP/1.1 over a TcpListener (one request per connection), so it needs no URL
// reservation on Windows.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandIns;

public sealed class TextAssistantService : IDisposable
{
    private const string ChatCompletionsPath = "/v1/chat/completions";
    private const int DefaultMaxSuggestions = 3;
    private const int DefaultMaxCharacters = 500;

    private readonly TcpListener listener;
    private int answeredRequests;

    public int Port { get; }
    public string Endpoint { get; }

    private TextAssistantService(TcpListener listener, string address)
    {
        this.listener = listener;
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Endpoint = $"http://{address}:{Port}{ChatCompletionsPath}";
    }

    /// <summary>
    /// Starts serving on the given address; port 0 picks a free port.
    /// </summary>
    public static TextAssistantService Start(string address, int port)
    {
        var ipAddress = IPAddress.TryParse(address, out var parsed) ? parsed : Dns.GetHostAddresses(address)[0];
        var listener = new TcpListener(ipAddress, port);
        listener.Start();

        var service = new TextAssistantService(listener, address);
        _ = service.AcceptLoopAsync();
        return service;
    }

    public void Dispose() => listener.Stop();

    private string Answer(string method, string path, byte[] body, out string status)
    {
        if (path.Split('?')[0] != ChatCompletionsPath)
        {
            status = "404 Not Found";
            return Error("Unknown path " + path);
        }
        if (method != "POST")
        {
            status = "405 Method Not Allowed";
            return Error("Use POST.");
        }

        string model, instruction, text;
        try
        {
            var request = JsonNode.Parse(body);
            var messages = request["messages"].AsArray();
            model = request["model"]?.GetValue<string>() ?? "";
            instruction = string.Join("\n", messages.Where(m => m["role"].GetValue<string>() == "system")
                                                    .Select(m => m["content"].GetValue<string>()));
            text = messages.Last(m => m["role"].GetValue<string>() == "user")["content"].GetValue<string>();
        }
        catch (Exception e)
        {
            status = "400 Bad Request";
            return Error("Not a chat-completions request: " + e.Message);
        }

        var suggestions = Rephrase(text,
                                   ReadLimit(instruction, "suggestions", DefaultMaxSuggestions),
                                   ReadLimit(instruction, "characters", DefaultMaxCharacters),
                                   ReadCulture(instruction));

        status = "200 OK";
        return new JsonObject
        {
            ["id"] = "chatcmpl-standin-" + Interlocked.Increment(ref answeredRequests),
            ["object"] = "chat.completion",
            ["created"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            ["model"] = model,
            ["choices"] = new JsonArray
            {
                new JsonObject
                {
                    ["index"] = 0,
                    ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = string.Join("\n", suggestions) },
                    ["finish_reason"] = "stop"
                }
            }
        }.ToJsonString();
    }

    /// <summary>
    /// Variants of the text: sentence-cased with a full stop, with an exclamation mark, upper-cased,
    /// without its short words (three letters or fewer, the first word kept), and its first half. Each is fitted to maxCharacters at a word boundary; variants equal to the
    /// text itself are left out, then at most maxSuggestions are returned.
    /// </summary>
    private static List<string> Rephrase(string text, int maxSuggestions, int maxCharacters, CultureInfo culture)
    {
        var words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var original = string.Join(' ', words);
        var core = Capitalise(original.TrimEnd('.', '!', '?', ',', ';', ':'), culture);
        if (core.Length == 0 || maxCharacters < 1)
            return [];

        var candidates = new List<string> { core + ".", core + "!", culture.TextInfo.ToUpper(core) + "!" };
        var compact = words.Where((word, index) => index == 0 || word.Length > 3).ToList();
        if (compact.Count < words.Length)
            candidates.Add(Capitalise(string.Join(' ', compact).TrimEnd('.', '!', '?', ',', ';', ':'), culture) + ".");
        if (words.Length > 1)
            candidates.Add(Capitalise(string.Join(' ', words.Take((words.Length + 1) / 2)).TrimEnd('.', '!', '?', ',', ';', ':'), culture) + "…");

        return candidates.Select(candidate => Fit(candidate, maxCharacters))
                         .Where(candidate => candidate != original)
                         .Distinct()
                         .Take(Math.Max(0, maxSuggestions))
                         .ToList();
    }

    private static string Capitalise(string text, CultureInfo culture)
        => text.Length == 0 ? text : culture.TextInfo.ToUpper(text[0]) + text[1..];

    private static string Fit(string text, int maxCharacters)
    {
        if (text.Length <= maxCharacters)
            return text;

        var cut = text[..(maxCharacters - 1)];
        var lastSpace = text[maxCharacters - 1] == ' ' ? cut.Length : cut.LastIndexOf(' ');
        return (lastSpace > 0 ? cut[..lastSpace] : cut).TrimEnd(',', ';', ':') + "…";
    }

    private static int ReadLimit(string instruction, string unit, int defaultValue)
    {
        var match = Regex.Match(instruction, $@"at most (\d+) {unit}");
        return match.Success ? int.Parse(match.Groups[1].Value) : defaultValue;
    }

    private static CultureInfo ReadCulture(string instruction)
    {
        var match = Regex.Match(instruction, @"culture ([A-Za-z0-9-]+)");
        try
        {
            return match.Success ? CultureInfo.GetCultureInfo(match.Groups[1].Value) : CultureInfo.InvariantCulture;
        }
        catch (CultureNotFoundException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    private static string Error(string message)
        => new JsonObject { ["error"] = new JsonObject { ["message"] = message, ["type"] = "invalid_request_error" } }.ToJsonString();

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
                var answer = Answer(method, path, body, out var status);
                WriteResponse(stream, status, "application/json", Encoding.UTF8.GetBytes(answer));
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
        var head = $"HTTP/1.1 {status}\r\nContent-Type: {contentType}; charset=utf-8\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
        stream.Write(Encoding.ASCII.GetBytes(head));
        stream.Write(body);
        stream.Flush();
    }
}

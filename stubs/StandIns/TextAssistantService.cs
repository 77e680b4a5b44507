// Stands in for the text assistant service (an OpenAI-style chat-completions endpoint) that
// Infrastructure.AIAssistants.OpenAiClient posts to. It reads the limits (at most N suggestions of
// at most M characters, the culture) from the system message that RequestBuilder writes and
// answers with rephrasings COMPUTED from the user's text (punctuated, emphasised, upper-cased,
// compacted and shortened variants), one per line, in the usual chat.completion shape, served by
// LoopbackHttpServer.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandIns;

public sealed class TextAssistantService : IDisposable
{
    private const string ChatCompletionsPath = "/v1/chat/completions";
    private const int DefaultMaxSuggestions = 3;
    private const int DefaultMaxCharacters = 500;

    private readonly LoopbackHttpServer server;
    private int answeredRequests;

    public int Port { get; }
    public string Endpoint { get; }

    private TextAssistantService(string address, int port)
    {
        server = LoopbackHttpServer.Start(address, port, Serve);
        Port = server.Port;
        Endpoint = $"http://{address}:{Port}{ChatCompletionsPath}";
    }

    /// <summary>
    /// Starts serving on the given address; port 0 picks a free port.
    /// </summary>
    public static TextAssistantService Start(string address, int port)
        => new(address, port);

    public void Dispose() => server.Dispose();

    private (string Status, string ContentType, byte[] Body) Serve(string method, string path, byte[] body)
    {
        var answer = Answer(method, path, body, out var status);
        return (status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer));
    }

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
}

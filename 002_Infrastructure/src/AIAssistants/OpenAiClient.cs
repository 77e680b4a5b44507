using Common.Logging;
using Domain.Exceptions;
using System.Text.Json.Nodes;

namespace Infrastructure.AIAssistants;

/// <summary>
/// Posts chat-completions requests over the given HttpClient. The request carries its own address
/// and headers, so the HttpClient needs neither a BaseAddress nor default headers.
/// </summary>
public class OpenAiClient(HttpClient httpClient) : IOpenAiClient
{
    private readonly HttpClient httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));

    public string Send(HttpRequestMessage request)
    {
        Log.Debug("Sending text assistant request to '" + request.RequestUri + "'");
        using var response = httpClient.Send(request);
        var body = response.Content.ReadAsStringAsync().Result;

        if (!response.IsSuccessStatusCode)
        {
            Log.Warning($"Text assistant service answered {(int)response.StatusCode}", body);
            throw new InfrastructureException($"The text assistant service answered {(int)response.StatusCode} ({response.ReasonPhrase}).");
        }

        var content = JsonNode.Parse(body)?["choices"]?[0]?["message"]?["content"]?.GetValue<string>();

        Log.Debug("Text assistant answer received");
        return content ?? throw new InfrastructureException("The text assistant service answered without a message.");
    }
}

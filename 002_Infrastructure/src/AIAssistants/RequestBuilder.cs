using Common.Logging;
using Domain.AIAssistants;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;

namespace Infrastructure.AIAssistants;

/// <summary>
/// Builds an OpenAI-style chat-completions request: a system message stating how many suggestions
/// of what length and in which language, then the user's text. The answer is expected as one
/// suggestion per line.
/// </summary>
public class RequestBuilder(ITextAssistantContext textAssistantContext) : IRequestBuilder
{
    private readonly ITextAssistantContext textAssistantContext = textAssistantContext ?? throw new ArgumentNullException(nameof(textAssistantContext));

    public HttpRequestMessage Build(string text, TextAssistantOptions options)
    {
        Log.Debug($"Building text assistant request for model '{textAssistantContext.TextAssistantModel}' at '{textAssistantContext.TextAssistantEndpoint}'");

        var body = new JsonObject
        {
            ["model"] = textAssistantContext.TextAssistantModel,
            ["messages"] = new JsonArray
            {
                new JsonObject { ["role"] = "system", ["content"] = GetInstruction(options) },
                new JsonObject { ["role"] = "user", ["content"] = text }
            }
        };

        var request = new HttpRequestMessage(HttpMethod.Post, textAssistantContext.TextAssistantEndpoint)
        {
            Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")
        };

        // A local service may need no key; then no Authorization header is sent.
        if (!string.IsNullOrEmpty(textAssistantContext.TextAssistantApiKey))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", textAssistantContext.TextAssistantApiKey);
        }

        return request;
    }

    private static string GetInstruction(TextAssistantOptions options)
    {
        var instruction = $"Give at most {options.MaxSuggestions} suggestions rephrasing the message that the user wrote for an operator. "
                        + $"Each suggestion has at most {options.MaxCharactersPerSuggestion} characters "
                        + $"and is written in the language of the culture {options.Culture.Name} ({options.Culture.EnglishName}). "
                        + "Answer with one suggestion per line, without numbering or any other text.";

        return string.IsNullOrEmpty(options.Context) ? instruction : instruction + " Context: " + options.Context;
    }
}

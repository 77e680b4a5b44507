using Common.Helpers;
using Common.Logging;
using Domain.AIAssistants;

namespace Infrastructure.AIAssistants;

/// <summary>
/// Suggests rephrasings of a text through an OpenAI-style chat-completions service. An empty text
/// is refused with the validator's DomainException; a failed call gives SuggestionsResult.FromError.
/// </summary>
public class OpenAITextAssistant(IOpenAiClient openAiClient, IRequestBuilder requestBuilder, IPromptValidator promptValidator) : ITextAssistant
{
    private readonly IOpenAiClient openAiClient = openAiClient ?? throw new ArgumentNullException(nameof(openAiClient));
    private readonly IRequestBuilder requestBuilder = requestBuilder ?? throw new ArgumentNullException(nameof(requestBuilder));
    private readonly IPromptValidator promptValidator = promptValidator ?? throw new ArgumentNullException(nameof(promptValidator));

    public SuggestionsResult SuggestLike(string text, TextAssistantOptions options = null)
    {
        options ??= TextAssistantOptions.Default;
        promptValidator.Validate(text);

        try
        {
            using var request = requestBuilder.Build(text, options);
            var answer = openAiClient.Send(request);

            // The service is asked for one suggestion per line; the limits are applied here too,
            // since a model does not always keep to them.
            var suggestions = answer.Split('\n')
                                    .Select(line => line.Trim())
                                    .Where(line => line.Length > 0)
                                    .Take(options.MaxSuggestions)
                                    .Select(line => line.Shorten(options.MaxCharactersPerSuggestion))
                                    .ToList();

            Log.Debug($"Text assistant gave {suggestions.Count} suggestion(s)");
            return SuggestionsResult.FromSuggestions(suggestions);
        }
        catch (Exception e)
        {
            return SuggestionsResult.FromError(e.Message);
        }
    }
}

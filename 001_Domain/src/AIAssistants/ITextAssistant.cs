/*
 * Contract for producing text suggestions from input text, with optional options.
 */
namespace Domain.AIAssistants;

public interface ITextAssistant
{
    SuggestionsResult SuggestLike(string text, TextAssistantOptions options = null);
}

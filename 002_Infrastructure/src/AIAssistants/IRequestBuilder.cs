using Domain.AIAssistants;

namespace Infrastructure.AIAssistants;

public interface IRequestBuilder
{
    /// <summary>
    /// Builds the chat-completions request asking for suggestions like the given text. The caller
    /// owns the returned request, which can be sent once.
    /// </summary>
    HttpRequestMessage Build(string text, TextAssistantOptions options);
}

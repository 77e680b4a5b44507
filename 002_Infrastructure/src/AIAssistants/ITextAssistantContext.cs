namespace Infrastructure.AIAssistants;

/// <summary>
/// Supplies the chat-completions endpoint, the model and the key the text assistant uses.
/// </summary>
public interface ITextAssistantContext
{
    string TextAssistantEndpoint { get; }
    string TextAssistantModel { get; }
    string TextAssistantApiKey { get; }
}

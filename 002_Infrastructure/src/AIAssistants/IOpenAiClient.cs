namespace Infrastructure.AIAssistants;

public interface IOpenAiClient
{
    /// <summary>
    /// Sends a chat-completions request and returns the content of the first choice's message.
    /// Throws an InfrastructureException when the service refuses the request or answers without a message.
    /// </summary>
    string Send(HttpRequestMessage request);
}

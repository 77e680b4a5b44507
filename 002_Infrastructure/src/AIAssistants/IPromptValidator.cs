namespace Infrastructure.AIAssistants;

/// <summary>
/// Checks the text before anything is sent to the text assistant service.
/// </summary>
public interface IPromptValidator
{
    /// <summary>
    /// Throws a DomainException when the text cannot be sent.
    /// </summary>
    void Validate(string text);
}

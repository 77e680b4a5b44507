using Common.Logging;
using Domain.Exceptions;

namespace Infrastructure.AIAssistants;

/// <summary>
/// Refuses an empty text (null, empty or white space only).
/// </summary>
public class PromptValidator : IPromptValidator
{
    public void Validate(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            Log.Warning("Text assistant prompt refused: the text is empty");
            throw new DomainException("There is no text to make suggestions from.");
        }
    }
}

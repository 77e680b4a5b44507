/*
 * Pairs a suggestion sequence with a status and enumerates as the suggestions themselves; the two
 * factories set the status so callers can tell an answer with no suggestions apart from a failure.
 */
using Common.Logging;
using System.Collections;

namespace Domain.AIAssistants;

public record SuggestionsResult : IEnumerable<string>
{
    public StatusType Status { get; init; }
    public IEnumerable<string> Suggestions { get; init; }

    public IEnumerator<string> GetEnumerator() => Suggestions.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Any() fixes the status at creation, so an empty sequence yields Empty.
    /// </summary>
    public static SuggestionsResult FromSuggestions(IEnumerable<string> suggestions) => new()
    {
        Status = suggestions.Any() ? StatusType.Available : StatusType.Empty,
        Suggestions = suggestions
    };

    /// <summary>
    /// Logs at critical level, then returns Error with an empty list, so enumerating it yields
    /// nothing.
    /// </summary>
    public static SuggestionsResult FromError(string errorMessage = "An error occurred.")
    {
        Log.Critical("An error occured in the AI text assistant", errorMessage);

        return new()
        {
            Status = StatusType.Error,
            Suggestions = []
        };
    }
}

/*
 * Settings for a suggestion request; unset properties keep these defaults, and Default builds a
 * fresh instance on each access.
 */
using System.Globalization;

namespace Domain.AIAssistants;

public record TextAssistantOptions
{
    public int MaxSuggestions { get; init; } = 3;
    public int MaxCharactersPerSuggestion { get; init; } = 500;
    public string Context { get; init; } = string.Empty;
    public CultureInfo Culture { get; init; } = CultureInfo.CurrentCulture;

    public static TextAssistantOptions Default => new();
}

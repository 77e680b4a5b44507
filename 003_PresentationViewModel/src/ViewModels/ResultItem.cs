/*
 * Holds one labelled, formatted result value and its highlight flag.
 */
namespace Presentation.ViewModel.ViewModels
{
    public record ResultItem(string Name, string Value, bool IsHighlighted);
}

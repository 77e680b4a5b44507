/*
 * Holds the warning and action messages shown for a selected language.
 */
namespace Presentation.ViewModel.ViewModels;

public record LanguageSelectionIndecations(string LanguageSelectionWarningMessage, string LanguageSelectionActionMessage);

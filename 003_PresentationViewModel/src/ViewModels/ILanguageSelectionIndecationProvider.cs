/*
 * Looks up the LanguageSelectionIndecations value that belongs to a language code string.
 */
namespace Presentation.ViewModel.ViewModels;

public interface ILanguageSelectionIndecationProvider
{
    LanguageSelectionIndecations GetLanguageSelectionIndecation(string languageCode);
}

/*
 * Looks up two localized strings, a warning message and an action message, in the culture named by
 * a language code, and returns them together as a LanguageSelectionIndecations value. The resource
 * keys are that type's property names taken through nameof, so renaming those properties changes
 * which resources are read.
 */
using System.Globalization;
using System.Resources;
using Presentation.ViewModel.ViewModels;

namespace Presentation.ViewModel.Languages;

public class LanguageSelectionIndecationProvider : ILanguageSelectionIndecationProvider
{
    private readonly ResourceManager _resourceManager;

    public LanguageSelectionIndecationProvider()
    {
        _resourceManager = new ResourceManager(
            "Presentation.ViewModel.Languages.Resources",
            typeof(LanguageSelectionIndecationProvider).Assembly);
    }

    public LanguageSelectionIndecations GetLanguageSelectionIndecation(string languageCode)
    {
        var newLanguage = new CultureInfo(languageCode);

        // When the requested culture has no entry, ResourceManager falls back through parent
        // cultures to the neutral resources.
        var messagBoxMessage = _resourceManager
            .GetString(
                nameof(LanguageSelectionIndecations.LanguageSelectionWarningMessage),
                newLanguage);
        
        var actionMessage = _resourceManager
            .GetString(
                nameof(LanguageSelectionIndecations.LanguageSelectionActionMessage),
                newLanguage);

        return new LanguageSelectionIndecations(messagBoxMessage, actionMessage);
    }
}

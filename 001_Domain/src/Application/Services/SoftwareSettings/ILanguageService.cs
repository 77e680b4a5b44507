/*
 * Contract to set the current language by code and read that code back.
 */
namespace Domain.Application.Services.SoftwareSettings;

public interface ILanguageService
{
    void SetLanguage(string languageCode);
    string GetCurrentLanguageCode();
}

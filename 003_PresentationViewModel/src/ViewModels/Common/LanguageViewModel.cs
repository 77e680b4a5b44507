/*
 * Wraps a language code with display names resolved through LanguageViewModelProvider and a pack
 * URI pointing at a flag image. Each name property calls the provider on its first read and caches
 * the result; a null result is not cached, so the next read calls the provider again.
 */
using Presentation.ViewModel.Helpers;

namespace Presentation.ViewModel.ViewModels.Common;

public class LanguageViewModel : ViewModel
{
    #region Static Properties

    public const string FlagsFolder = @"Flags/";

    #endregion

    #region Properties

    private string? _nativeLanguage;
    public string LanguageCode { get; }

    public string? NativeLanguage
    {
        get
        {
            _nativeLanguage ??= LanguageViewModelProvider.GetNativeLanguageName(LanguageCode);
            return _nativeLanguage;
        }
    }

    private string? _language;
    public string? Language
    {
        get
        {
            _language ??= LanguageViewModelProvider.GetDisplayLanguageName(LanguageCode);
            return _language;
        }
    }

    private string? _languageBasedCulture;
    public string? LanguageBasedCulture
    {
        get
        {
            _languageBasedCulture ??= LanguageViewModelProvider.GetLanguageNameInCulture(LanguageCode);
            return _languageBasedCulture;
        }
    }

    public string Icon { get; }

    #endregion

    #region Constructors

    public LanguageViewModel(string languageCode, string icon)
    {
        LanguageCode = languageCode ?? throw new ArgumentNullException(nameof(languageCode));
        Icon = icon is null ? throw new ArgumentNullException(nameof(icon)) : GetFlagIcon(icon);
    }

    #endregion

    #region Static Methods

    private static string GetFlagIcon(string icon) => $@"pack://application:,,,/Themes/Icons/{FlagsFolder}{icon}";

    #endregion
}

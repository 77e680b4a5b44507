/*
 * Holds the seventeen supported UI languages as shared LanguageViewModel instances, each pairing a
 * culture code with a flag image file. It converts between these instances, the domain Language
 * enum, culture codes and localized language names. GetLanguages and ToResourceString hand out the
 * instances. The string overload of GetLanguageFrom maps a code to a localized name, and the
 * view-model overload maps LanguageBasedCulture text back to the enum. The remaining methods ask
 * CultureInfo for native or display names and return a fixed fallback text when a code is unknown.
 */
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;

namespace Presentation.ViewModel.Helpers;

public static class LanguageViewModelProvider
{
    /// <summary>
    /// Each instance is created once and reused, so callers of GetLanguages and ToResourceString
    /// receive these same objects. The first argument is the culture code that the string overload
    /// of GetLanguageFrom also switches on.
    /// </summary>
    private static readonly LanguageViewModel English = new("en", "united-kingdom.svg");
    private static readonly LanguageViewModel French = new("fr", "france.svg");
    private static readonly LanguageViewModel German = new("de", "germany.svg");
    private static readonly LanguageViewModel Bulgarian = new("bg", "bulgaria.svg");
    private static readonly LanguageViewModel Italian = new("it", "italy.svg");
    private static readonly LanguageViewModel Spanish = new("es", "spain.svg");
    private static readonly LanguageViewModel Swedish = new("sv", "sweden.svg");
    private static readonly LanguageViewModel Finnish = new("fi", "finland.svg");
    private static readonly LanguageViewModel Dutch = new("nl", "netherlands.svg");
    private static readonly LanguageViewModel Polish = new("pl", "poland.svg");
    private static readonly LanguageViewModel Czech = new("cs", "czechia.svg");
    private static readonly LanguageViewModel Romanian = new("ro", "romania.svg");
    private static readonly LanguageViewModel Turkish = new("tr", "turkey.svg");
    private static readonly LanguageViewModel Vietnamese = new("vi", "vietnam.svg");
    private static readonly LanguageViewModel Russian = new("ru", "russia.svg");
    private static readonly LanguageViewModel Chinese = new("zh-hans", "china.svg");
    private static readonly LanguageViewModel Thai = new("th-TH", "thailand.svg");

    /// <summary>
    /// The array order is the order in which callers of GetLanguages see the languages.
    /// </summary>
    private static IEnumerable<LanguageViewModel> languages = new LanguageViewModel[]
    {
        English, French, German, Bulgarian, Italian, Spanish, Swedish, Finnish, 
        Dutch, Polish, Czech, Romanian, Turkish, Vietnamese, Russian, Chinese, Thai,
    };
    
    /// <summary>
    /// Returns the same array object on every call.
    /// </summary>
    public static IEnumerable<LanguageViewModel> GetLanguages()
    {
        return languages;
    }

    /// <summary>
    /// Returns the shared instance for each enum member. A value outside the seventeen members
    /// throws ArgumentException.
    /// </summary>
    public static LanguageViewModel ToResourceString(this Domain.Languages.Language language)
    {
        return language switch
        {
            Domain.Languages.Language.English => English,
            Domain.Languages.Language.French => French,
            Domain.Languages.Language.German => German,
            Domain.Languages.Language.Bulgarian => Bulgarian,
            Domain.Languages.Language.Italian => Italian,
            Domain.Languages.Language.Spanish => Spanish,
            Domain.Languages.Language.Swedish => Swedish,
            Domain.Languages.Language.Finnish => Finnish,
            Domain.Languages.Language.Dutch => Dutch,
            Domain.Languages.Language.Polish => Polish,
            Domain.Languages.Language.Czech => Czech,
            Domain.Languages.Language.Romanian => Romanian,
            Domain.Languages.Language.Turkish => Turkish,
            Domain.Languages.Language.Vietnamese => Vietnamese,
            Domain.Languages.Language.Russian => Russian,
            Domain.Languages.Language.Chinese => Chinese,
            Domain.Languages.Language.Thai => Thai,
            _ => throw new ArgumentException($"Invalid language: {language}", nameof(language))
        };
    }
    
    /// <summary>
    /// Matching uses LanguageBasedCulture, not the culture code. That text must equal one of the
    /// localized language names in Resources, the same strings the string overload of
    /// GetLanguageFrom returns. The comparison is exact and case-sensitive, so text captured while
    /// Resources returned different names will not match and throws.
    /// </summary>
    public static Domain.Languages.Language GetLanguageFrom(LanguageViewModel languageViewModel)
    {
        string languageResourceForFile = languageViewModel.LanguageBasedCulture;
        if (languageResourceForFile == Resources.English)
        {
            return Domain.Languages.Language.English;
        }

        if (languageResourceForFile == Resources.French)
        {
            return Domain.Languages.Language.French;
        }

        if (languageResourceForFile == Resources.German)
        {
            return Domain.Languages.Language.German;
        }

        if (languageResourceForFile == Resources.Bulgarian)
        {
            return Domain.Languages.Language.Bulgarian;
        }

        if (languageResourceForFile == Resources.Italian)
        {
            return Domain.Languages.Language.Italian;
        }

        if (languageResourceForFile == Resources.Spanish)
        {
            return Domain.Languages.Language.Spanish;
        }

        if (languageResourceForFile == Resources.Swedish)
        {
            return Domain.Languages.Language.Swedish;
        }

        if (languageResourceForFile == Resources.Finnish)
        {
            return Domain.Languages.Language.Finnish;
        }

        if (languageResourceForFile == Resources.Dutch)
        {
            return Domain.Languages.Language.Dutch;
        }

        if (languageResourceForFile == Resources.Polish)
        {
            return Domain.Languages.Language.Polish;
        }

        if (languageResourceForFile == Resources.Czech)
        {
            return Domain.Languages.Language.Czech;
        }

        if (languageResourceForFile == Resources.Romanian)
        {
            return Domain.Languages.Language.Romanian;
        }

        if (languageResourceForFile == Resources.Turkish)
        {
            return Domain.Languages.Language.Turkish;
        }

        if (languageResourceForFile == Resources.Vietnamese)
        {
            return Domain.Languages.Language.Vietnamese;
        }

        if (languageResourceForFile == Resources.Russian)
        {
            return Domain.Languages.Language.Russian;
        }

        if (languageResourceForFile == Resources.Chinese)
        {
            return Domain.Languages.Language.Chinese;
        }

        if (languageResourceForFile == Resources.Thai)
        {
            return Domain.Languages.Language.Thai;
        }

        throw new ArgumentException($"Invalid language resource: {languageResourceForFile}", "language");
    }
    
    /// <summary>
    /// Gets the culture through CultureInfo.GetCultureInfo and raises the first letter of its
    /// NativeName using the current culture's casing rules, so a lowercase native name is shown
    /// capitalized. An unknown code gives the fallback text instead of CultureNotFoundException.
    /// </summary>
    public static string GetNativeLanguageName(string languageCode)
    {
        try
        {
            var culture = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
            return char.ToUpper(culture.NativeName[0]) +
                culture.NativeName.Substring(1);
        }
        catch (System.Globalization.CultureNotFoundException)
        {
            return "Unknown language code";
        }
    }
    
    /// <summary>
    /// Same lookup, capitalization and fallback as GetNativeLanguageName, but uses DisplayName, the
    /// localized culture name.
    /// </summary>
    public static string GetDisplayLanguageName(string languageCode)
    {
        try
        {
            var culture = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
            return char.ToUpper(culture.DisplayName[0]) + culture.DisplayName.Substring(1);
        }
        catch (System.Globalization.CultureNotFoundException)
        {
            return "Unknown language code";
        }
    }
    
    /// <summary>
    /// The lookup only checks that languageCode names a known culture. The returned text is the
    /// DisplayName of the culture argument, with its first letter raised.
    /// </summary>
    internal static string GetDisplayLanguageBasedCulture(string languageCode, System.Globalization.CultureInfo culture)
    {
        try
        {
            _ = System.Globalization.CultureInfo.GetCultureInfo(languageCode);
            return char.ToUpper(culture.DisplayName[0]) + culture.DisplayName.Substring(1);
        }
        catch (System.Globalization.CultureNotFoundException)
        {
            return "Unknown language code";
        }
    }
    
    /// <summary>
    /// Delegates to GetLanguageFrom, so the result is the Resources name for the code and unknown
    /// codes throw.
    /// </summary>
    public static string GetLanguageNameInCulture(string langCode)
    {
        return GetLanguageFrom(langCode);
    }
    
    /// <summary>
    /// Codes must match exactly, including case. "zh-hans" and "th-TH" work as written, while
    /// "zh-Hans" or "th" throw ArgumentException.
    /// </summary>
    public static string GetLanguageFrom(string languageCode)
    {
        return languageCode switch
        {
            "en" => Resources.English,
            "fr" => Resources.French,
            "de" => Resources.German,
            "bg" => Resources.Bulgarian,
            "it" => Resources.Italian,
            "es" => Resources.Spanish,
            "sv" => Resources.Swedish,
            "fi" => Resources.Finnish,
            "nl" => Resources.Dutch,
            "pl" => Resources.Polish,
            "cs" => Resources.Czech,
            "ro" => Resources.Romanian,
            "tr" => Resources.Turkish,
            "vi" => Resources.Vietnamese,
            "ru" => Resources.Russian,
            "th-TH" => Resources.Thai,
            "zh-hans" => Resources.Chinese,
            _ => throw new ArgumentException($"Invalid language resource: {languageCode}", nameof(languageCode))
        };
    }
}

/*
 * Picks default profile preferences from the user's culture. The constructor maps two-letter
 * language codes to fixed preference sets, and GetDefaultPreferences looks up the culture's code
 * in that map, falling back to ProfilePreferences.CreateWithDefaults for any other language.
 */
using Domain.Languages;
using Domain.Models;
using Domain.Models.Profiles;
using Domain.Models.Profiles.SharedTypes;
using System.Globalization;

namespace Domain.Application.Providers;

public class CultureBasedProfilePreferencesProvider : IProfilePreferencesProvider
{
    private readonly CultureInfo userCulture;
    private readonly Dictionary<string, ProfilePreferences> culturePreferences;

    public CultureBasedProfilePreferencesProvider(CultureInfo userCulture)
    {
        this.userCulture = userCulture;

        culturePreferences = new() {
            { "en", EnglishDefaultProfilePreferences },
            { "fr", FrenchDefaultProfilePreferences }
        };
    }

    public ProfilePreferences GetDefaultPreferences()
    {
        // Only the language part of the culture counts: "fr-CA" gives "fr" and gets the French
        // set, while "de-DE" finds no key and falls through.
        if (culturePreferences.TryGetValue(userCulture.TwoLetterISOLanguageName, out ProfilePreferences? value))
        {
            return value;
        }

        return ProfilePreferences.CreateWithDefaults();
    }

    /// <summary>
    /// Each read of this property builds a new object, but the constructor reads it once, so every
    /// lookup returns that same stored instance.
    /// </summary>
    private static ProfilePreferences EnglishDefaultProfilePreferences => new(
               Language.English,
               DateFormat.MonthDayYear,
               TimeFormat.AM_PM,
               ScreenLayout.Abridged,
               false,
               false,
               4);

    private static ProfilePreferences FrenchDefaultProfilePreferences => new(
       Language.French,
       DateFormat.DayMonthYear,
       TimeFormat._24h,
       ScreenLayout.Detailed,
       true,
       true,
       3);
}

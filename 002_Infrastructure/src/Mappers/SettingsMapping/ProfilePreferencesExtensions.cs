/*
 * Translates a profile's preferences to and from a JSON node. FillWith writes seven keyed values,
 * and ParseProfilePreferences reads the same keys back. If any read or conversion throws, parsing
 * falls back to default preferences, so the key strings must match exactly in both directions.
 */
#region Usings

using System.Text.Json.Nodes;
using Domain.Models;
using Domain.Models.Profiles.SharedTypes;
using Infrastructure.Helpers;

#endregion

namespace Infrastructure.Mappers.SettingsMapping;

public static class ProfilePreferencesExtensions
{
    public static void FillWith(this JsonNode preferencesNode, ProfilePreferences preferences)
    {
        preferencesNode["Language"] = preferences.Language.ToNormalized();
        preferencesNode["Date Format"] = preferences.DateFormat.ToNormalized();
        preferencesNode["Time Format"] = preferences.TimeFormat.ToNormalized();
        preferencesNode["Layout"] = preferences.ScreenLayout.ToNormalized();
        preferencesNode["Alarm"] = preferences.Alarm.ToOptionFlag();
        preferencesNode["Touch Sound"] = preferences.TouchSound.ToOptionFlag();
        // Brightness is stored as a raw JSON number rather than a normalized string, which is why
        // parsing reads it with GetValue<int> instead of ToString.
        preferencesNode["Brightness"] = preferences.Brightness;
    }

    public static ProfilePreferences ParseProfilePreferences(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.AsObject().TryParseProfilePreferences(), ProfilePreferences.CreateWithDefaults);

    private static ProfilePreferences TryParseProfilePreferences(this JsonObject node)
    {
        var language = node["Language"]!.ToString().ParseLanguage();
        var dateFormat = node["Date Format"]!.ToString().ParseDateFormat();
        var timeFormat = node["Time Format"]!.ToString().ParseTimeFormat();
        var screenLayout = node["Layout"]!.ToString().ParseScreenLayout();
        var alarm = node["Alarm"]!.ToString().ParseOptionFlag();
        var touchSound = node["Touch Sound"]!.ToString().ParseOptionFlag();
        var brightness = node["Brightness"]!.GetValue<int>();

        return new ProfilePreferences(language, dateFormat, timeFormat, screenLayout, alarm, touchSound, brightness);
    }
}

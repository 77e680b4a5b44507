/*
 * Converts profile preferences between their stored form and the localized labels shown in
 * pickers. It covers the ScreenLayout enum and two on/off settings, alarm and touch sound, which
 * are stored as bool. Each setting has a label list, a forward conversion and a reverse conversion
 * that throws ArgumentException on unknown text. Both on/off settings share the Activated and
 * Deactivated labels, so a label from either list converts back with either reverse method.
 */
using Domain.Models.Profiles.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.Helpers;

public static class ProfilePreferencesDetailProvider
{
    public static IEnumerable<string> GetScreenLayouts()
    {                                                                                    
        return
        [
            Resources.ScreenLayout_Detailed,
            Resources.ScreenLayout_Abridged
        ];
    }
    
    /// <summary>
    /// Enum values other than Detailed and Abridged throw instead of producing a label.
    /// </summary>
    public static string ToResourceString(this ScreenLayout screenLayout)
    {
        return screenLayout switch
        {
            ScreenLayout.Detailed => Resources.ScreenLayout_Detailed,
            ScreenLayout.Abridged => Resources.ScreenLayout_Abridged,
            _ => throw new ArgumentException($"Invalid screen layout: {screenLayout}", nameof(screenLayout))
        };
    }
    
    public static ScreenLayout GetScreenLayoutFrom(string screenLayout)
    {
        if (screenLayout == Resources.ScreenLayout_Detailed)
        {
            return ScreenLayout.Detailed;
        }

        if (screenLayout == Resources.ScreenLayout_Abridged)
        {
            return ScreenLayout.Abridged;
        }

        throw new ArgumentException($"Invalid screen layout: {screenLayout}", nameof(screenLayout));
    }
    
    public static IEnumerable<string> GetAlarmStatus()
    {
        return 
        [
            Resources.Activated,
            Resources.Deactivated
        ];
    }
    
    /// <summary>
    /// True maps to the Activated label and false to Deactivated; GetAlarmStatusFrom reverses this
    /// exactly.
    /// </summary>
    public static string ToAlarmStatusResourceString(this bool alarmStatus)
    {
        return alarmStatus ? Resources.Activated : Resources.Deactivated;
    }

    /// <summary>
    /// Only the exact Activated or Deactivated text is accepted; null or any other string throws.
    /// </summary>
    public static bool GetAlarmStatusFrom(string alarmStatus)
    {
        if (alarmStatus == Resources.Activated)
        {
            return true;
        }

        if (alarmStatus == Resources.Deactivated)
        {
            return false;
        }

        throw new ArgumentException($"Invalid alarm status: {alarmStatus}", nameof(alarmStatus));
    }
    
    public static IEnumerable<string> GetTouchSoundStatus()
    {
        return 
        [
            Resources.Activated,
            Resources.Deactivated
        ];
    }
    
    public static string ToTouchSoundStatusResourceString(this bool soundStatus)
    {
        return soundStatus ? Resources.Activated : Resources.Deactivated;
    }

    /// <summary>
    /// Same exact-match rule as GetAlarmStatusFrom, applied to the touch sound setting.
    /// </summary>
    public static bool GetTouchSoundStatusFrom(string soundStatus)
    {
        if (soundStatus == Resources.Activated)
        {
            return true;
        }

        if (soundStatus == Resources.Deactivated)
        {
            return false;
        }

        throw new ArgumentException($"Invalid sound status: {soundStatus}", nameof(soundStatus));
    }
}

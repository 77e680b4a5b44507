/*
 * Holds a profile's device preferences as a record whose properties can only be set in the
 * constructor. The constructor checks that brightness is in range, logging a critical message and
 * throwing if it is not, and CreateWithDefaults builds the standard set.
 */
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.Profiles.SharedTypes;

namespace Domain.Models;

public record ProfilePreferences
{
    private const bool DefaultAlarm = false;
    private const int DefaultBrightness = 5;
    private const int BrightnessLevelMin = 1;
    private const int BrightnessLevelMax = 7;
    private const DateFormat DefaultDateFormat = DateFormat.YearMonthDay;
    private const Language DefaultLanguage = Language.English;
    private const TimeFormat DefaultTimeFormat = TimeFormat._24h;
    private const ScreenLayout DefaultScreenLayout = ScreenLayout.Detailed;
    private const bool DefaultTouchSound = true;

    public bool Alarm { get; }
    public int Brightness { get; }
    /// <summary>
    /// Exposes the inclusive brightness range so callers can bound their input to it.
    /// </summary>
    public static int BrightnessMin => BrightnessLevelMin;
    public static int BrightnessMax => BrightnessLevelMax;

    public DateFormat DateFormat { get; }
    public Language Language { get; }
    public TimeFormat TimeFormat { get; }
    public ScreenLayout ScreenLayout { get; }
    public bool TouchSound { get; }

    public ProfilePreferences(Language language, DateFormat dateFormat, TimeFormat timeFormat, ScreenLayout screenLayout, bool endOfMeasureBip, bool touchSound, int brightness)
    {
        Validate(brightness);

        // The constructor's end-of-measure flag is the value stored as Alarm.
        Alarm = endOfMeasureBip;
        Brightness = brightness;
        DateFormat = dateFormat;
        Language = language;
        TimeFormat = timeFormat;
        ScreenLayout = screenLayout;
        TouchSound = touchSound;
    }
    
    private void Validate(int brightness)
    {
        ValidateBrightnessWithinRange(brightness);
    }

    private void ValidateBrightnessWithinRange(int brightness)
    {
        // Both ends are allowed: 1 and 7 pass, while 0 or 8 are logged and then rejected with a
        // message that shows the value and the range.
        if (brightness < BrightnessLevelMin || brightness > BrightnessLevelMax)
        {
            Common.Logging.Log.Critical($"Invalid brightness value: {brightness} for {nameof(ProfilePreferences)}. Value must be between {BrightnessLevelMin} and {BrightnessLevelMax}.");
            
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, brightness, BrightnessLevelMin, BrightnessLevelMax));
        }
    }
    
    /// <summary>
    /// Defaults are English, year-month-day dates, 24-hour time, detailed layout, alarm off, touch
    /// sound on and brightness 5, which lies within 1 to 7.
    /// </summary>
    public static ProfilePreferences CreateWithDefaults()
    {
        return new ProfilePreferences(
            Language.English,
            DateFormat.YearMonthDay,
            TimeFormat._24h,
            ScreenLayout.Detailed,
            false,
            true,
            5
        );
    }
}

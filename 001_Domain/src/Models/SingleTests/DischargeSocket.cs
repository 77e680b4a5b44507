/*
 * Holds the immutable settings of a socket discharge test: a voltage, a measure type, a maximum
 * discharge time and a duration. The constructor runs both range checks before assigning any
 * property, so an instance exists only with both times inside their inclusive bounds. A failed
 * check logs a critical entry and throws DomainException. The Min and Max properties are rebuilt
 * from the same constants the checks use, so callers can show limits that match validation.
 * CreateWithDefaults builds a preset that passes those checks.
 */
using System.Globalization;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
using Common.Logging;

namespace Domain.Models.SingleTests;

public record DischargeSocket
{
    /// <summary>
    /// Defaults used only by CreateWithDefaults; 5 s and 15 s sit inside the 0–9.9 s and 2–599 s
    /// ranges below, so the factory never throws.
    /// </summary>
    private const DischargeVoltage DefaultDischargeVoltage = DischargeVoltage._60V;
    private const DischargeMeasureType DefaultDischargeMeasureType = DischargeMeasureType.Socket;
    private const int DefaultMaximumDischargeTimeInSeconds = 5;
    private const int DefaultDurationInSeconds = 15;

    /// <summary>
    /// Inclusive bounds in seconds: a maximum discharge time of 9.9 s is accepted and 10 s is
    /// rejected, while a duration of 1 s fails and 2 s passes.
    /// </summary>
    private const double MaximumDischargeTimeMinInSeconds = 0;
    private const double MaximumDischargeTimeMaxInSeconds = 9.9;
    private const int DurationMinInSeconds = 2;
    private const int DurationMaxInSeconds = 599;

    public DischargeSocket(DischargeVoltage dischargeVoltage, DischargeMeasureType dischargeMeasureType, TimeSpan maximumDischargeTime, TimeSpan duration)
    {
        // Checks run before any assignment; the two enum arguments are not range-checked here and
        // are stored as given.
        Validate(maximumDischargeTime, duration);
        DischargeVoltage = dischargeVoltage;
        DischargeMeasureType = dischargeMeasureType;
        MaximumDischargeTime = maximumDischargeTime;
        Duration = duration;
    }

    private void Validate(TimeSpan maximumDischargeTime, TimeSpan duration)
    {
        ValidateMaximumDischargeTimeWithinRange(maximumDischargeTime);
        ValidateDurationWithinRange(duration);
    }

    private void ValidateMaximumDischargeTimeWithinRange(TimeSpan maximumDischargeTime)
    {
        var minDischargeTime = TimeSpan.FromSeconds(MaximumDischargeTimeMinInSeconds);
        var maxDischargeTime = TimeSpan.FromSeconds(MaximumDischargeTimeMaxInSeconds);

        if (maximumDischargeTime < minDischargeTime || maximumDischargeTime > maxDischargeTime)
        {
            // The log entry reports TotalSeconds as a number, while the thrown message formats the
            // TimeSpan values themselves with the current culture.
            Log.Critical($"Invalid maximum discharge time value: {maximumDischargeTime.TotalSeconds} for {nameof(DischargeSocket)}. Value must be between {minDischargeTime.TotalSeconds} and {maxDischargeTime.TotalSeconds}.");
            throw new DomainException(string.Format(
                CultureInfo.CurrentCulture,
                Resources.ValueMustBeBetweenMinAndMax,
                maximumDischargeTime,
                minDischargeTime,
                maxDischargeTime));
        }
    }

    private void ValidateDurationWithinRange(TimeSpan duration)
    {
        var minDuration = TimeSpan.FromSeconds(DurationMinInSeconds);
        var maxDuration = TimeSpan.FromSeconds(DurationMaxInSeconds);

        if (duration < minDuration || duration > maxDuration)
        {
            Log.Critical($"Invalid duration value: {duration.TotalSeconds} for {nameof(DischargeSocket)}. Value must be between {minDuration.TotalSeconds} and {maxDuration.TotalSeconds}.");
            throw new DomainException(string.Format(
                CultureInfo.CurrentCulture,
                Resources.ValueMustBeBetweenMinAndMax,
                duration,
                minDuration,
                maxDuration));
        }
    }

    /// <summary>
    /// Fixed per type: every socket discharge reports SenseType.Socket whatever the constructor
    /// received.
    /// </summary>
    public SenseType SenseType => SenseType.Socket;
    public DischargeVoltage DischargeVoltage { get; }
    public DischargeMeasureType DischargeMeasureType { get; }
    public TimeSpan MaximumDischargeTime { get; }
    public TimeSpan MaximumDischargeTimeMin => TimeSpan.FromSeconds(MaximumDischargeTimeMinInSeconds);
    public TimeSpan MaximumDischargeTimeMax => TimeSpan.FromSeconds(MaximumDischargeTimeMaxInSeconds);
    public TimeSpan Duration { get; }
    public TimeSpan DurationMin => TimeSpan.FromSeconds(DurationMinInSeconds);
    public TimeSpan DurationMax => TimeSpan.FromSeconds(DurationMaxInSeconds);

    public static DischargeSocket CreateWithDefaults()
    {
        return new DischargeSocket(
            dischargeVoltage: DefaultDischargeVoltage,
            dischargeMeasureType: DefaultDischargeMeasureType,
            maximumDischargeTime: TimeSpan.FromSeconds(DefaultMaximumDischargeTimeInSeconds),
            duration: TimeSpan.FromSeconds(DefaultDurationInSeconds));
    }
}

/*
 * Holds the settings of a substitution leakage test: two optional threshold currents and a stop
 * criterion with an optional duration, and refuses values that break its rules. The constructor
 * runs Validate on the raw arguments, which checks each threshold's range, then that high exceeds
 * low, then the duration rules. Each failure logs a critical message and throws DomainException
 * before any field is set. CreateWithDefaults sends the private defaults through that same
 * constructor. The limits and rules match LeakageDirectSocket, without its delay, standard or
 * inversion settings.
 */
using System;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;

namespace Domain.Models.SingleTests;

/// <summary>
/// Being a record, two instances compare by value over all four private fields.
/// </summary>
public record LeakageSubstitution
{
    /// <summary>
    /// These are inclusive bounds for both thresholds. The defaults use these ends, so low 0 with
    /// high 0.05 passes the range and strictly-greater checks.
    /// </summary>
    public const double ThresholdCurrentMin = 0;
    public const double ThresholdCurrentMax = 0.05;
    private const double DefaultLowThresholdCurrent = ThresholdCurrentMin;
    private const double DefaultHighThresholdCurrent = ThresholdCurrentMax;
    private const SharedTypes.StopCriterionType DefaultStopCriterionType = SharedTypes.StopCriterionType.Timer;
    /// <summary>
    /// The const declared below is resolved at compile time, so declaration order does not matter
    /// and this is 5 seconds.
    /// </summary>
    private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
    private const int DefaultStopCriterionDurationInSeconds = 5;
    /// <summary>
    /// These limits are inclusive: 3 s and 599 s pass, while 600 s throws.
    /// </summary>
    private const int StopCriterionDurationMinInSeconds = 3;
    private const int StopCriterionDurationMaxInSeconds = 599;
    private readonly Maybe<double> lowThresholdCurrent;
    private readonly Maybe<double> highThresholdCurrent;
    private readonly SharedTypes.StopCriterionType stopCriterionType;
    private readonly Maybe<TimeSpan> stopCriterionDuration;

    public LeakageSubstitution(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA,
        SharedTypes.StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration)
    {
        // Validation reads the raw arguments before assignment, so a failure leaves no partly set
        // instance.
        Validate(
            lowThresholdCurrentInA,
            highThresholdCurrentInA,
            stopCriterionType,
            stopCriterionDuration);

        // An empty Maybe is accepted as an unset value; only a null reference is rejected.
        this.lowThresholdCurrent = lowThresholdCurrentInA ?? throw new ArgumentNullException(nameof(lowThresholdCurrentInA));
        this.highThresholdCurrent = highThresholdCurrentInA ?? throw new ArgumentNullException(nameof(highThresholdCurrentInA));
        this.stopCriterionType = stopCriterionType;
        this.stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
    }

    private void Validate(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA,
        SharedTypes.StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration)
    {
        ValidateLowThresholdCurrent(lowThresholdCurrentInA);
        ValidateHighThresholdCurrent(highThresholdCurrentInA);
        ValidateHighGreaterThanLow(lowThresholdCurrentInA, highThresholdCurrentInA);
        ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
    }

    private void ValidateLowThresholdCurrent(Maybe<double> LowThresholdCurrentInA)
    {
        ValidateWithinRange(
            LowThresholdCurrentInA,
            ThresholdCurrentMin,
            ThresholdCurrentMax,
            nameof(LowThresholdCurrentInA)
        );
    }

    /// <summary>
    /// Both ends are inclusive, and an unset value always passes. For example, 0 and 0.05 pass
    /// while -0.001 throws.
    /// </summary>
    private void ValidateWithinRange(
        Maybe<double> value,
        double min,
        double max,
        string propertyName)
    {
        if (value.HasValue && (value.Value < min || value.Value > max))
        {
            Log.Critical(
                $"Invalid {propertyName} value: {value.Value} for {nameof(LeakageSubstitution)}. Value must be between {min} and {max}."
            );
            throw new DomainException(
                string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
        }
    }

    private void ValidateHighThresholdCurrent(Maybe<double> HighThresholdCurrentInA)
    {
        ValidateWithinRange(
            HighThresholdCurrentInA,
            ThresholdCurrentMin,
            ThresholdCurrentMax,
            nameof(HighThresholdCurrentInA));
    }

    /// <summary>
    /// This applies only when both thresholds are set. Equal values fail, so 0.03 with 0.03 throws
    /// while high 0.031 passes.
    /// </summary>
    private static void ValidateHighGreaterThanLow(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA)
    {
        if (highThresholdCurrentInA.HasValue &&
            lowThresholdCurrentInA.HasValue &&
            highThresholdCurrentInA.Value <= lowThresholdCurrentInA.Value)
        {
            Log.Critical($"High threshold current must be greater than low threshold current for {nameof(LeakageSubstitution)}");
            throw new DomainException(Resources.HighIntensityMustBeGreaterThanLowIntensity);
        }
    }

    /// <summary>
    /// A duration is allowed only with the Timer criterion, while Timer without a duration passes.
    /// A set duration must then lie within 3 s to 599 s inclusive.
    /// </summary>
    private void ValidateStopCriterionDuration(
        SharedTypes.StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration)
    {
        if (stopCriterionDuration.HasValue && stopCriterionType != SharedTypes.StopCriterionType.Timer)
        {
            Log.Critical(
                $"Stop criterion duration must be defined only for timer for {nameof(LeakageSubstitution)}");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }

        TimeSpan minStopCriterionDuration = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        TimeSpan maxStopCriterionDuration = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration.HasValue &&
            (stopCriterionDuration.Value < minStopCriterionDuration || 
             stopCriterionDuration.Value > maxStopCriterionDuration))
        {
            Log.Critical(
                $"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(LeakageSubstitution)}. " +
                $"Value must be between {minStopCriterionDuration} and {maxStopCriterionDuration}.");
            throw new DomainException(
                string.Format(
                    Resources.ValueMustBeBetweenMinAndMax,
                    stopCriterionDuration.Value,
                    minStopCriterionDuration,
                    maxStopCriterionDuration
                )
            );
        }
    }

    public Maybe<double> LowThresholdCurrent => lowThresholdCurrent;
    public Maybe<double> HighThresholdCurrent => highThresholdCurrent;
    public SharedTypes.StopCriterionType StopCriterionType => stopCriterionType;
    public Maybe<TimeSpan> StopCriterionDuration => stopCriterionDuration;
    /// <summary>
    /// The limits are exposed so callers can read the allowed range from the same constants the
    /// check uses.
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    /// <summary>
    /// This builds low 0, high 0.05 and Timer with 5 s through the validating constructor.
    /// </summary>
    public static LeakageSubstitution CreateWithDefaults()
    {
        return new LeakageSubstitution(
            Maybe<double>.From(DefaultLowThresholdCurrent),
            Maybe<double>.From(DefaultHighThresholdCurrent),
            DefaultStopCriterionType,
            Maybe<TimeSpan>.From(DefaultStopCriterionDuration));
    }
}

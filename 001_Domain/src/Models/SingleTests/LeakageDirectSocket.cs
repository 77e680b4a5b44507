/*
 * Holds the settings of a leakage test: two optional threshold currents, a stop criterion with an
 * optional duration, an optional delay, a touch-leakage standard and an inversion flag. It refuses
 * any combination that breaks its rules. The constructor first runs Validate on the raw arguments,
 * which calls the per-setting checks in a fixed order, so the first broken rule decides which
 * DomainException is thrown. Each failing check logs a critical message before throwing, and
 * fields are assigned only after every check passes. CreateWithDefaults sends the private default
 * constants through the same constructor, so the defaults must themselves satisfy every rule.
 */
using System;
using System.Linq;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;

namespace Domain.Models.SingleTests;

/// <summary>
/// Being a record, two instances compare by value over all their private fields, so settings built
/// from equal inputs are equal.
/// </summary>
public record LeakageDirectSocket
{
    /// <summary>
    /// These are inclusive bounds for both threshold currents. The defaults take these two ends, so
    /// low 0 with high 0.05 passes both the range check and the strictly-greater check.
    /// </summary>
    public const double ThresholdCurrentMin = 0;
    public const double ThresholdCurrentMax = 0.05;
    private const double DefaultLowThresholdCurrent = ThresholdCurrentMin;
    private const double DefaultHighThresholdCurrent = ThresholdCurrentMax;
    private const SharedTypes.StopCriterionType DefaultStopCriterionType = SharedTypes.StopCriterionType.Timer;
    /// <summary>
    /// Reading the constant declared further down is fine here because a const is resolved at
    /// compile time, not by static initialisation order, so this is 5 seconds.
    /// </summary>
    private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
    /// <summary>
    /// There is no delay by default, which matches DefaultLN_Inversion being false, since a set
    /// delay is rejected unless inversion is on.
    /// </summary>
    private static readonly Maybe<TimeSpan> DefaultDelay = Maybe<TimeSpan>.Nothing;
    private const int DefaultStopCriterionDurationInSeconds = 5;
    /// <summary>
    /// These limits are inclusive: 3 s and 599 s are accepted, while 2.9 s or 600 s are rejected.
    /// </summary>
    private const int StopCriterionDurationMinInSeconds = 3;
    private const int StopCriterionDurationMaxInSeconds = 599;
    /// <summary>
    /// These delay limits are inclusive: 0.5 s and 5 s pass, while 0.4 s or 5.1 s throw.
    /// </summary>
    private const double DelayMinInSeconds = 0.5;
    private const double DelayMaxInSeconds = 5;
    private const SharedTypes.TouchLeakageStandard DefaultStandard = SharedTypes.TouchLeakageStandard.Unweighted;
    private const bool DefaultLN_Inversion = false;
    private readonly Maybe<double> lowThresholdCurrent;
    private readonly Maybe<double> highThresholdCurrent;
    private readonly SharedTypes.StopCriterionType stopCriterionType;
    private readonly Maybe<TimeSpan> stopCriterionDuration;
    private readonly Maybe<TimeSpan> delay;
    private readonly SharedTypes.TouchLeakageStandard standard;
    private readonly bool lnInversion;

    public LeakageDirectSocket(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA,
        SharedTypes.StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration,
        Maybe<TimeSpan> delay,
        SharedTypes.TouchLeakageStandard standard,
        bool LN_Inversion)
    {
        // Checks run on the raw arguments before any field is set, so a failing check never leaves
        // a partly assigned instance.
        Validate(
            lowThresholdCurrentInA,
            highThresholdCurrentInA,
            stopCriterionType,
            stopCriterionDuration,
            LN_Inversion,
            delay,
            standard);

        // An empty Maybe is allowed and means the value is not set; only a null reference is
        // rejected here.
        this.lowThresholdCurrent = lowThresholdCurrentInA ?? throw new ArgumentNullException(nameof(lowThresholdCurrentInA));
        this.highThresholdCurrent = highThresholdCurrentInA ?? throw new ArgumentNullException(nameof(highThresholdCurrentInA));
        this.stopCriterionType = stopCriterionType;
        this.stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
        this.delay = delay ?? throw new ArgumentNullException(nameof(delay));
        this.standard = standard;
        this.lnInversion = LN_Inversion;
    }

    private void Validate(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA,
        SharedTypes.StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration,
        bool LN_Inversion,
        Maybe<TimeSpan> delay,
        SharedTypes.TouchLeakageStandard standard)
    {
        // The order only decides which error is reported. Range checks come before the
        // high-over-low check, so high 0.06 with low 0.07 reports the range error for the high
        // threshold.
        ValidateLowThresholdCurrent(lowThresholdCurrentInA);
        ValidateHighThresholdCurrent(highThresholdCurrentInA);
        ValidateHighGreaterThanLow(lowThresholdCurrentInA, highThresholdCurrentInA);
        ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
        ValidateDelay(LN_Inversion, delay);
        ValidateStandard(standard);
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
    /// Both ends are inclusive, and an empty Maybe skips the check, so an unset value is always
    /// accepted. For example, 0.05 passes while 0.051 throws with the min and max in the message.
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
                $"Invalid {propertyName} value: {value.Value} for {nameof(LeakageDirectSocket)}. Value must be between {min} and {max}."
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
    /// This runs only when both thresholds are set. Equal values are rejected, so low 0.02 with
    /// high 0.02 throws while high 0.021 passes.
    /// </summary>
    private static void ValidateHighGreaterThanLow(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA)
    {
        if (highThresholdCurrentInA.HasValue &&
            lowThresholdCurrentInA.HasValue &&
            highThresholdCurrentInA.Value <= lowThresholdCurrentInA.Value)
        {
            Log.Critical(
                $"High threshold current must be greater than low threshold current for {nameof(LeakageDirectSocket)}");
            throw new DomainException(Resources.HighIntensityMustBeGreaterThanLowIntensity);
        }
    }

    /// <summary>
    /// A duration is allowed only with the Timer criterion, while Timer without a duration passes.
    /// A set duration must then lie between 3 s and 599 s inclusive.
    /// </summary>
    private void ValidateStopCriterionDuration(
        SharedTypes.StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration)
    {
        if (stopCriterionDuration.HasValue && stopCriterionType != SharedTypes.StopCriterionType.Timer)
        {
            Log.Critical(
                $"Stop criterion duration must be defined only for timer for {nameof(LeakageDirectSocket)}");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }

        TimeSpan minStopCriterionDuration = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        TimeSpan maxStopCriterionDuration = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration.HasValue &&
            (stopCriterionDuration.Value < minStopCriterionDuration || 
             stopCriterionDuration.Value > maxStopCriterionDuration))
        {
            Log.Critical(
                $"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(LeakageDirectSocket)}. " +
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

    /// <summary>
    /// A delay needs LN inversion enabled, yet inversion without any delay is accepted. A set delay
    /// must then lie between 0.5 s and 5 s inclusive.
    /// </summary>
    private void ValidateDelay(bool LN_Inversion, Maybe<TimeSpan> delay)
    {
        if (delay.HasValue && LN_Inversion == false)
        {
            Log.Critical($"Delay can be defined only when LN inversion is enabled for {nameof(LeakageDirectSocket)}");
            throw new DomainException(Resources.DelayCanBeDefinedOnlyWhenLNInversionIsEnabled);
        }

        TimeSpan minDelay = TimeSpan.FromSeconds(DelayMinInSeconds);
        TimeSpan maxDelay = TimeSpan.FromSeconds(DelayMaxInSeconds);

        if (delay.HasValue &&
            (delay.Value < minDelay || delay.Value > maxDelay))
        {
            Log.Critical(
                $"Invalid delay value: {delay.Value} for {nameof(LeakageDirectSocket)}. " +
                $"Value must be between {minDelay} and {maxDelay}.");
            throw new DomainException(
                string.Format(
                    Resources.ValueMustBeBetweenMinAndMax,
                    delay.Value,
                    minDelay,
                    maxDelay
                )
            );
        }
    }

    /// <summary>
    /// Only the four listed standards are accepted, so any other value of the enum, including a
    /// number cast to it, throws.
    /// </summary>
    private void ValidateStandard(SharedTypes.TouchLeakageStandard standard)
    {
        if (!new[]
            {
                SharedTypes.TouchLeakageStandard.Unweighted,
                SharedTypes.TouchLeakageStandard.WeightedPerception,
                SharedTypes.TouchLeakageStandard.WeightedLetGo,
                SharedTypes.TouchLeakageStandard.WeightedForHighFrequency
            }.Contains(standard))
        {
            Log.Critical($"Invalid touch leakage standard value: {standard} for {nameof(LeakageDirectSocket)}.");
            throw new DomainException(
                string.Format(
                    Resources.InvalidTouchLeakageStandardValue,
                    standard
                )
            );
        }
    }

    public Maybe<double> LowThresholdCurrent => lowThresholdCurrent;
    public Maybe<double> HighThresholdCurrent => highThresholdCurrent;
    public SharedTypes.StopCriterionType StopCriterionType => stopCriterionType;
    public Maybe<TimeSpan> StopCriterionDuration => stopCriterionDuration;
    /// <summary>
    /// The allowed ranges are exposed so callers can read them from the same constants the checks
    /// use.
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);
    public Maybe<TimeSpan> Delay => delay;
    public TimeSpan DelayMin => TimeSpan.FromSeconds(DelayMinInSeconds);
    public TimeSpan DelayMax => TimeSpan.FromSeconds(DelayMaxInSeconds);
    public SharedTypes.TouchLeakageStandard Standard => standard;
    public bool LN_Inversion => lnInversion;

    /// <summary>
    /// This goes through the validating constructor with thresholds 0 and 0.05, Timer with 5 s, no
    /// delay, Unweighted and inversion off.
    /// </summary>
    public static LeakageDirectSocket CreateWithDefaults()
    {
        return new LeakageDirectSocket(
            Maybe<double>.From(DefaultLowThresholdCurrent),
            Maybe<double>.From(DefaultHighThresholdCurrent),
            DefaultStopCriterionType,
            Maybe<TimeSpan>.From(DefaultStopCriterionDuration),
            DefaultDelay,
            DefaultStandard,
            DefaultLN_Inversion);
    }
}

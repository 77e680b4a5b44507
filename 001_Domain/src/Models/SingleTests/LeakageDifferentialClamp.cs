using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests;

/// <summary>
/// Represents the default configuration for a leakage differential clamp test.
/// </summary>
/// <param name="LowThresholdCurrent">The low intensity current threshold in amperes.</param>
/// <param name="HighThresholdCurrent">The high intensity current threshold in amperes.</param>
/// <param name="StopCriterionType">The type of stop criterion.</param>
/// <param name="StopCriterionDuration">The duration of the stop criterion.</param>
public record LeakageDifferentialClamp
{
    private const double DefaultLowThresholdCurrent = 0.0D;
    /// <summary>
    /// The default high threshold equals ThresholdCurrentMax. That is accepted because the range
    /// check is inclusive.
    /// </summary>
    private const double DefaultHighThresholdCurrent = 40.0D;
    /// <summary>
    /// These bounds are public constants, so callers can use them. Both thresholds share the same
    /// inclusive range of 0 to 40 A.
    /// </summary>
    public const double ThresholdCurrentMin = 0.0D;
    public const double ThresholdCurrentMax = 40.0D;

    private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
    /// <summary>
    /// This static field is built from a const declared below it. Declaration order does not matter
    /// here, because a const is fixed at compile time. Changing that const to a static readonly
    /// field would make this read a zero duration.
    /// </summary>
    private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
    /// <summary>
    /// This must lie within the 3..599 s range below, otherwise CreateWithDefaults throws. 5 s
    /// fits.
    /// </summary>
    private const int DefaultStopCriterionDurationInSeconds = 5;
    private const int StopCriterionDurationMinInSeconds = 3;
    private const int StopCriterionDurationMaxInSeconds = 599;

    private readonly Maybe<double> lowThresholdCurrent;
    private readonly Maybe<double> highThresholdCurrent;
    private readonly StopCriterionType stopCriterionType;
    private readonly Maybe<TimeSpan> stopCriterionDuration;

    /// <summary>
    /// Initializes a new instance of the <see cref="LeakageDifferentialClamp"/> record.
    /// </summary>
    /// <param name="lowThresholdCurrentInA">The low intensity current threshold in amperes.</param>
    /// <param name="highThresholdCurrentInA">The high intensity current threshold in amperes.</param>
    /// <param name="stopCriterionType">The type of stop criterion.</param>
    /// <param name="stopCriterionDuration">The duration of the stop criterion.</param>
    /// <exception cref="ArgumentNullException">Thrown when any of the parameters is null.</exception>
    /// <exception cref="DomainException">Thrown when any of the parameters is invalid.</exception>
    /// <remarks>
    /// The <paramref name="stopCriterionDuration"/> parameter may only hold a value if the <paramref name="stopCriterionType"/> is <see cref="StopCriterionType.Timer"/>.
    /// </remarks>
    /// <seealso cref="StopCriterionType"/>
    /// <seealso cref="TimeSpan"/>
    /// <seealso cref="ArgumentNullException"/>
    /// <seealso cref="DomainException"/>
    public LeakageDifferentialClamp(Maybe<double> lowThresholdCurrentInA, Maybe<double> highThresholdCurrentInA,
        StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {
        // Validation runs before any field is assigned, so a record is never built with an invalid
        // configuration.
        Validate(lowThresholdCurrentInA, highThresholdCurrentInA, stopCriterionType, stopCriterionDuration);

        this.lowThresholdCurrent = lowThresholdCurrentInA ??
                                   throw new ArgumentNullException(nameof(lowThresholdCurrentInA));
        this.highThresholdCurrent = highThresholdCurrentInA ??
                                    throw new ArgumentNullException(nameof(highThresholdCurrentInA));
        this.stopCriterionType = stopCriterionType;
        this.stopCriterionDuration = stopCriterionDuration ??
                                     throw new ArgumentNullException(nameof(stopCriterionDuration));
    }

    private void Validate(
        Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA,
        StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration
    )
    {
        // Range checks run before the ordering check. If a value is both out of range and out of
        // order, the range error is the one reported.
        ValidateLowThresholdCurrent(lowThresholdCurrentInA);
        ValidateHighThresholdCurrent(highThresholdCurrentInA);
        // The check applies only when both thresholds hold a value. Equal values are rejected, so
        // a high of 10 A with a low of 10 A fails.
        ValidateHighGreaterThanLow(lowThresholdCurrentInA, highThresholdCurrentInA);
        ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
    }

    private void ValidateLowThresholdCurrent(Maybe<double> LowThresholdCurrentInA)
    {
        ValidateWithinRange(LowThresholdCurrentInA, ThresholdCurrentMin, ThresholdCurrentMax,
            nameof(LowThresholdCurrentInA));
    }

    /// <summary>
    /// An empty value skips the check, and the bounds are inclusive. The property name is used only
    /// in the log text, not in the localized message.
    /// </summary>
    private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
    {
        if (value.HasValue && (value.Value < min || value.Value > max))
        {
            Log.Critical(
                $"Invalid {propertyName} value: {value.Value} for {nameof(LeakageDifferentialClamp)}. Value must be between {min} and {max}.");
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                value.Value, min, max));
        }
    }

    private void ValidateHighThresholdCurrent(Maybe<double> HighThresholdCurrentInA)
    {
        ValidateWithinRange(HighThresholdCurrentInA, ThresholdCurrentMin, ThresholdCurrentMax,
            nameof(HighThresholdCurrentInA));
    }

    private static void ValidateHighGreaterThanLow(Maybe<double> lowThresholdCurrentInA,
        Maybe<double> highThresholdCurrentInA)
    {
        if (highThresholdCurrentInA.HasValue && lowThresholdCurrentInA.HasValue &&
            highThresholdCurrentInA.Value <= lowThresholdCurrentInA.Value)
        {
            Log.Critical(
                "High threshold current must be greater than low threshold current for LeakageDifferentialClamp");
            throw new DomainException(Resources.HighIntensityMustBeGreaterThanLowIntensity);
        }

    }

    private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {

        // A duration is allowed only for a timer stop. An empty duration passes with any stop
        // criterion type.
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Log.Critical("Stop criterion duration must be defined only for timer for LeakageDifferentialClamp");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }

        // These are the same bounds exposed by StopCriterionDurationMin and
        // StopCriterionDurationMax, built here from the same constants.
        var stopCriterionDurationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var stopCriterionDurationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        // The bounds are inclusive, so 3 s and 599 s are both accepted.
        if (stopCriterionDuration.HasValue && (stopCriterionDuration.Value < stopCriterionDurationMin ||
                                               stopCriterionDuration.Value > stopCriterionDurationMax))
        {
            Log.Critical(
                $"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(LeakageDifferentialClamp)}. Value must be between {stopCriterionDurationMin} and {stopCriterionDurationMax}.");
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                stopCriterionDuration.Value,
                stopCriterionDurationMin,
                stopCriterionDurationMax
            ));
        }
    }




    /// <summary>
    /// Low intensity current threshold in amperes
    /// </summary>
    public Maybe<double> LowThresholdCurrent => lowThresholdCurrent;
    /// <summary>
    /// High intensity current threshold in amperes
    /// </summary>
    public Maybe<double> HighThresholdCurrent => highThresholdCurrent;

    /// <summary>
    /// Stop criterion type
    /// </summary>
    public StopCriterionType StopCriterionType => stopCriterionType;
    /// <summary>
    /// Stop criterion duration
    /// </summary>
    public Maybe<TimeSpan> StopCriterionDuration => stopCriterionDuration;


    /// <summary>
    /// Min value for <see cref=" StopCriterionDuration"/>
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    /// <summary>
    /// Max value for <see cref=" StopCriterionDuration"/>
    /// </summary>
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);


    /// <summary>
    /// Creates a new instance of <see cref="LeakageDifferentialClamp"/> with default configuration values.
    /// </summary>
    /// <returns>A new instance of <see cref="LeakageDifferentialClamp"/> with default configuration values.</returns>
    public static LeakageDifferentialClamp CreateWithDefaults()
    {
        // Defaults go through the validating constructor: 0 A to 40 A with a 5 s timer. That
        // passes because 40 > 0 and both values sit inside the inclusive 0..40 A range.
        return new LeakageDifferentialClamp(
            Maybe<double>.From(DefaultLowThresholdCurrent),
            Maybe<double>.From(DefaultHighThresholdCurrent),
            DefaultStopCriterionType,
            Maybe<TimeSpan>.From(DefaultStopCriterionDuration)
        );
    }
}

/*
 * Holds an immutable set of touch-leakage tripod test settings: three optional current thresholds,
 * a stop criterion with an optional duration, and a standard. The constructor validates all
 * arguments through Validate before storing them in readonly fields behind get-only properties. A
 * failed check logs a critical message and throws DomainException. CreateWithDefaults produces a
 * configuration that satisfies every check.
 */
using Common;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
namespace Domain.Models.SingleTests;

public record TouchLeakageTripod
{
    /// <summary>
    /// The AC, DC and max thresholds each default to 0.01 and are bounded inclusively by 0.0 and
    /// 0.03. The bounds are public so other code can read the allowed window.
    /// </summary>
    private const double DefaultACThresholdCurrent = 0.01;
    public const double ACThresholdCurrentMin = 0.0;
    public const double ACThresholdCurrentMax = 0.03;

    private const double DefaultDCThresholdCurrent = 0.01;
    public const double DCThresholdCurrentMin = 0.0;
    public const double DCThresholdCurrentMax = 0.03;

    private const double DefaultMaxThresholdCurrent = 0.01;
    public const double MaxThresholdCurrentMin = 0.0;
    public const double MaxThresholdCurrentMax = 0.03;

    private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;

    /// <summary>
    /// The 120 s default is within the 1–599 s window enforced below.
    /// </summary>
    private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(120);

    private const int DefaultStopCriterionDurationInSeconds = 120;
    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 599;

    private const TouchLeakageStandard DefaultStandard = TouchLeakageStandard.Unweighted;



    private readonly Maybe<double> _ACThresholdCurrent;
    private readonly Maybe<double> _DCThresholdCurrent;
    private readonly Maybe<double> _maxThresholdCurrent;

    private readonly StopCriterionType _stopCriterionType;
    private readonly Maybe<TimeSpan> _stopCriterionDuration;

    private readonly TouchLeakageStandard _standard;

    /// <summary>
    /// Because validation comes first, an invalid value throws before any field is set. A null
    /// Maybe argument is rejected afterwards with ArgumentNullException naming the parameter.
    /// </summary>
    public TouchLeakageTripod(Maybe<double> ACThresholdCurrentInA, Maybe<double> DCThresholdCurrentInA, Maybe<double> maxThresholdCurrentInA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration, TouchLeakageStandard standard)
    {
        Validate(ACThresholdCurrentInA, DCThresholdCurrentInA, maxThresholdCurrentInA, stopCriterionType, stopCriterionDuration);

        _ACThresholdCurrent = ACThresholdCurrentInA ?? throw new ArgumentNullException(nameof(ACThresholdCurrentInA));
        _DCThresholdCurrent = DCThresholdCurrentInA ?? throw new ArgumentNullException(nameof(DCThresholdCurrentInA));
        _maxThresholdCurrent = maxThresholdCurrentInA ?? throw new ArgumentNullException(nameof(maxThresholdCurrentInA));

        _stopCriterionType = stopCriterionType;
        _stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));

        _standard = standard;
    }



    /// <summary>
    /// The current checks run before the stop criterion check, and the first exception stops the
    /// rest.
    /// </summary>
    private void Validate(Maybe<double> ACThresholdCurrentInA, Maybe<double> DCThresholdCurrentInA, Maybe<double> maxThresholdCurrentInA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {
        ValidateACThresholdCurrent(ACThresholdCurrentInA);
        ValidateDCThresholdCurrent(DCThresholdCurrentInA);
        ValidateMaxThresholdCurrent(maxThresholdCurrentInA);
        ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
    }
    private void ValidateACThresholdCurrent(Maybe<double> ACThresholdCurrentInA)
    {
        ValidateWithinRange(ACThresholdCurrentInA, ACThresholdCurrentMin, ACThresholdCurrentMax, nameof(ACThresholdCurrentInA));
    }
    /// <summary>
    /// Empty values are never range-checked. A present value outside [min, max] is logged with the
    /// property name and then thrown with a localized message. For example, -0.001 against
    /// 0.0..0.03 throws, while 0.0 passes.
    /// </summary>
    private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
    {
        if (value.HasValue)
        {
            if (value.Value < min || value.Value > max)
            {
                Common.Logging.Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(TouchLeakageTripod)}. Value must be between {min} and {max}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
            }
        }
    }
    private void ValidateDCThresholdCurrent(Maybe<double> DCThresholdCurrentInA)
    {
        ValidateWithinRange(DCThresholdCurrentInA, DCThresholdCurrentMin, DCThresholdCurrentMax, nameof(DCThresholdCurrentInA));
    }
    private void ValidateMaxThresholdCurrent(Maybe<double> maxThresholdCurrentInA)
    {
        ValidateWithinRange(maxThresholdCurrentInA, MaxThresholdCurrentMin, MaxThresholdCurrentMax, nameof(MaxThresholdCurrent));
    }
    /// <summary>
    /// A duration is only meaningful for a Timer criterion: any present duration with another
    /// criterion type throws before the range is examined. A present duration must then be 1–599 s
    /// inclusive, so 0.5 s throws and 1 s passes. An empty duration passes for every criterion
    /// type.
    /// </summary>
    private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Common.Logging.Log.Critical($"Stop criterion duration must be defined only for timer for {nameof(TouchLeakageTripod)}");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }

        var stopCriterionDurationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var stopCriterionDurationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration.HasValue)
        {
            if (stopCriterionDuration.Value < stopCriterionDurationMin || stopCriterionDuration.Value > stopCriterionDurationMax)
            {
                Common.Logging.Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(TouchLeakageTripod)}. Value must be between {stopCriterionDurationMin} and {stopCriterionDurationMax}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, stopCriterionDurationMin, stopCriterionDurationMax));
            }
        }
    }

    public Maybe<double> ACThresholdCurrent => _ACThresholdCurrent;
    public Maybe<double> DCThresholdCurrent => _DCThresholdCurrent;
    public Maybe<double> MaxThresholdCurrent => _maxThresholdCurrent;

    public StopCriterionType StopCriterionType => _stopCriterionType;
    public Maybe<TimeSpan> StopCriterionDuration => _stopCriterionDuration;
    /// <summary>
    /// These expose the validator's duration bounds, recomputed on every access from the
    /// second-based constants.
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    public TouchLeakageStandard Standard => _standard;



    /// <summary>
    /// Builds Timer with 120 s, thresholds of 0.01 and the unweighted standard. All values lie
    /// inside their windows, so construction succeeds.
    /// </summary>
    public static TouchLeakageTripod CreateWithDefaults() => new(
        ACThresholdCurrentInA: Maybe<double>.From(DefaultACThresholdCurrent),
        DCThresholdCurrentInA: Maybe<double>.From(DefaultDCThresholdCurrent),
        maxThresholdCurrentInA: Maybe<double>.From(DefaultMaxThresholdCurrent),
        stopCriterionType: DefaultStopCriterionType,
        stopCriterionDuration: Maybe<TimeSpan>.From(DefaultStopCriterionDuration),
        standard: DefaultStandard);
}

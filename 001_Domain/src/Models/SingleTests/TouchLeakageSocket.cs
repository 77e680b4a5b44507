/*
 * Holds an immutable set of touch-leakage socket test settings and rejects any combination that
 * breaks its rules when it is constructed. The constructor runs Validate first, which calls each
 * per-setting check in a fixed order, and only then copies the arguments into readonly fields
 * exposed through get-only properties. Optional values are carried as Maybe, where an empty value
 * skips the range check. The stop duration is allowed only with a timer stop criterion, and the
 * delay only when LN inversion is on. CreateWithDefaults builds an instance from the private
 * default constants.
 */
using Common;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
namespace Domain.Models.SingleTests;

public record TouchLeakageSocket
{
    /// <summary>
    /// Each current setting has a private default and public inclusive bounds, and the three share
    /// the same numbers: a default of 0.01 inside a window of 0.0 to 0.03.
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
    /// The 120 s default lies inside the 1–599 s window checked by ValidateStopCriterionDuration,
    /// so the default timer setting passes validation.
    /// </summary>
    private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(120);
    private const int DefaultStopCriterionDurationInSeconds = 120;
    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 599;

    /// <summary>
    /// The delay window is 0.5 s to 5 s inclusive. The default delay is empty because the default
    /// LN inversion is off, and any delay given with inversion off is rejected.
    /// </summary>
    private const double DelayMinInSeconds = 0.5;
    private const double DelayMaxInSeconds = 5;
    private static readonly Maybe<TimeSpan> DefaultDelay = Maybe<TimeSpan>.Nothing;


    private const TouchLeakageStandard DefaultStandard = TouchLeakageStandard.Unweighted;
    private const bool DefaultPE_Fault = false;
    private const bool DefaultNeutralFault = false;
    private const bool DefaultLN_Inversion = false;




    private readonly Maybe<double> _ACThresholdCurrent;
    private readonly Maybe<double> _DCThresholdCurrent;
    private readonly Maybe<double> _maxThresholdCurrent;

    private readonly StopCriterionType _stopCriterionType;
    private readonly Maybe<TimeSpan> _stopCriterionDuration;

    private readonly Maybe<TimeSpan> _delay;

    private readonly TouchLeakageStandard _standard;
    private readonly bool _PE_Fault;
    private readonly bool _neutralFault;
    private readonly bool _LN_Inversion;

    /// <summary>
    /// Validation runs before any field is assigned, so an out-of-range or disallowed value throws
    /// DomainException and no instance is produced. Once validation passes, a null Maybe argument
    /// is rejected with ArgumentNullException.
    /// </summary>
    public TouchLeakageSocket(Maybe<double> ACThresholdCurrentInA, Maybe<double> DCThresholdCurrentInA, Maybe<double> maxThresholdCurrentInA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration, Maybe<TimeSpan> delay, TouchLeakageStandard standard, bool PE_Fault, bool neutralFault, bool LN_Inversion)
    {
        Validate(ACThresholdCurrentInA, DCThresholdCurrentInA, maxThresholdCurrentInA, stopCriterionType, stopCriterionDuration, LN_Inversion, delay);

        _ACThresholdCurrent = ACThresholdCurrentInA ?? throw new ArgumentNullException(nameof(ACThresholdCurrentInA));
        _DCThresholdCurrent = DCThresholdCurrentInA ?? throw new ArgumentNullException(nameof(DCThresholdCurrentInA));
        _maxThresholdCurrent = maxThresholdCurrentInA ?? throw new ArgumentNullException(nameof(maxThresholdCurrentInA));

        _stopCriterionType = stopCriterionType;
        _stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
        _delay = delay ?? throw new ArgumentNullException(nameof(delay));

        _standard = standard;
        _PE_Fault = PE_Fault;
        _neutralFault = neutralFault;
        _LN_Inversion = LN_Inversion;
    }



    /// <summary>
    /// The checks run in sequence and the first failure ends construction. If both the AC current
    /// and the delay are invalid, only the AC error is logged and thrown.
    /// </summary>
    private void Validate(Maybe<double> ACThresholdCurrentInA, Maybe<double> DCThresholdCurrentInA, Maybe<double> maxThresholdCurrentInA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration, bool LN_Inversion, Maybe<TimeSpan> delay)
    {
        ValidateACThresholdCurrent(ACThresholdCurrentInA);
        ValidateDCThresholdCurrent(DCThresholdCurrentInA);
        ValidateMaxThresholdCurrent(maxThresholdCurrentInA);
        ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
        ValidateDelay(LN_Inversion, delay);
    }
    private void ValidateACThresholdCurrent(Maybe<double> ACThresholdCurrentInA)
    {
        ValidateWithinRange(ACThresholdCurrentInA, ACThresholdCurrentMin, ACThresholdCurrentMax, nameof(ACThresholdCurrentInA));
    }
    /// <summary>
    /// An empty value is accepted without comparison. A present value must satisfy min &lt;= value
    /// &lt;= max: with bounds 0.0 and 0.03, a value of 0.03 passes and 0.031 throws. A failure is
    /// logged as critical with the property name, then thrown with the localized message formatted
    /// from the value, min and max.
    /// </summary>
    private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
    {
        if (value.HasValue)
        {
            if (value.Value < min || value.Value > max)
            {
                Common.Logging.Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(TouchLeakageSocket)}. Value must be between {min} and {max}.");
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
    /// There are two rules in order. First, a duration paired with any criterion other than Timer
    /// fails regardless of its size. Second, a present duration must lie within 1–599 s inclusive,
    /// so 599 s passes and 600 s throws. An empty duration passes with any criterion type,
    /// including Timer.
    /// </summary>
    private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Common.Logging.Log.Critical($"Stop criterion duration must be defined only for timer for {nameof(TouchLeakageSocket)}");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }

        var stopCriterionDurationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var stopCriterionDurationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration.HasValue)
        {
            if (stopCriterionDuration.Value < stopCriterionDurationMin || stopCriterionDuration.Value > stopCriterionDurationMax)
            {
                Common.Logging.Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(TouchLeakageSocket)}. Value must be between {stopCriterionDurationMin} and {stopCriterionDurationMax}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, stopCriterionDurationMin, stopCriterionDurationMax));
            }
        }
    }
    /// <summary>
    /// This follows the same pattern as the stop duration check, tied to the LN inversion flag
    /// instead. With inversion on, 0.5 s passes and 0.4 s throws. With inversion off, even an
    /// in-range 1 s delay throws. An empty delay always passes.
    /// </summary>
    private void ValidateDelay(bool LN_Inversion, Maybe<TimeSpan> delay)
    {
        if (delay.HasValue && !LN_Inversion)
        {
            Common.Logging.Log.Critical($"Delay can be defined only when LN inversion is enabled for {nameof(TouchLeakageSocket)}");
            throw new DomainException(Resources.DelayCanBeDefinedOnlyWhenLNInversionIsEnabled);
        }

        var delayMin = TimeSpan.FromSeconds(DelayMinInSeconds);
        var delayMax = TimeSpan.FromSeconds(DelayMaxInSeconds);

        if (delay.HasValue)
        {
            if (delay.Value < delayMin || delay.Value > delayMax)
            {
                Common.Logging.Log.Critical($"Invalid delay value: {delay.Value} for {nameof(TouchLeakageSocket)}. Value must be between {delayMin} and {delayMax}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, delay.Value, delayMin, delayMax));
            }
        }
    }

    public Maybe<double> ACThresholdCurrent => _ACThresholdCurrent;
    public Maybe<double> DCThresholdCurrent => _DCThresholdCurrent;
    public Maybe<double> MaxThresholdCurrent => _maxThresholdCurrent;

    public StopCriterionType StopCriterionType => _stopCriterionType;
    public Maybe<TimeSpan> StopCriterionDuration => _stopCriterionDuration;
    /// <summary>
    /// These return the same bounds the validator uses, rebuilt from the second-based constants on
    /// each read.
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    public Maybe<TimeSpan> Delay => _delay;
    public TimeSpan DelayMin => TimeSpan.FromSeconds(DelayMinInSeconds);
    public TimeSpan DelayMax => TimeSpan.FromSeconds(DelayMaxInSeconds);

    public TouchLeakageStandard Standard => _standard;
    public bool PE_Fault => _PE_Fault;
    public bool NeutralFault => _neutralFault;
    public bool LN_Inversion => _LN_Inversion;



    /// <summary>
    /// The defaults are thresholds of 0.01 each, a Timer criterion with a 120 s duration, no delay,
    /// inversion off, both fault flags off and the unweighted standard. Every check accepts this
    /// combination, so the call does not throw.
    /// </summary>
    public static TouchLeakageSocket CreateWithDefaults() => new(
        ACThresholdCurrentInA: Maybe<double>.From(DefaultACThresholdCurrent),
        DCThresholdCurrentInA: Maybe<double>.From(DefaultDCThresholdCurrent),
        maxThresholdCurrentInA: Maybe<double>.From(DefaultMaxThresholdCurrent),
        stopCriterionType: DefaultStopCriterionType,
        stopCriterionDuration: Maybe<TimeSpan>.From(DefaultStopCriterionDuration),
        delay: DefaultDelay,
        standard: DefaultStandard,
        PE_Fault: DefaultPE_Fault,
        neutralFault: DefaultNeutralFault,
        LN_Inversion: DefaultLN_Inversion);
}

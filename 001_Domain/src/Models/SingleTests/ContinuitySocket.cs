/*
 * Holds one validated parameter set for a socket continuity measurement: the nominal current, low
 * and high resistance limits, a compensation resistance and the stop criterion. The constructor
 * validates every argument before assigning, so invalid input logs a critical entry, throws
 * DomainException and produces no instance. Limits come from the public per-current lookup
 * methods, which cover only 100mA, 200mA and 10A. Any other current, such as 25A, throws
 * ArgumentOutOfRangeException during construction. There is no wire type or wire section here, so
 * the compensation resistance is only range-checked.
 */
namespace Domain.Models.SingleTests;

using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

/// <summary>
/// A plain class, so instances compare by reference; all properties are get-only and set once in
/// the constructor.
/// </summary>
public class ContinuitySocket
{
    private const double DefaultLowResistance = 0;
    /// <summary>
    /// Also serves as the 100mA upper resistance limit in GetResistanceThresholdMaxFor.
    /// </summary>
    private const double DefaultHighResistance = 120;
    private const double DefaultCompensationResistance = 0;

    private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
    private const int DefaultStopCriterionDurationInSeconds = 180;
    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 180;

    public ContinuitySocket(
        NominalCurrent selectedNominalCurrent,
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm,
        Maybe<double> compensationResistanceInOhm,
        Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType)
    {
        // Runs before any property is assigned. The lookups inside are called even when every
        // Maybe is empty, so an unsupported current fails here.
        this.Validate(
            selectedNominalCurrent,
            lowResistanceInOhm,
            highResistanceInOhm,
            compensationResistanceInOhm,
            stopCriterionDuration,
            stopCriterionType);

        this.SelectedNominalCurrent = selectedNominalCurrent;
        this.LowResistance = lowResistanceInOhm ?? throw new ArgumentNullException(nameof(lowResistanceInOhm));
        this.HighResistance = highResistanceInOhm ?? throw new ArgumentNullException(nameof(highResistanceInOhm));
        this.CompensationResistance = compensationResistanceInOhm ??
                                      throw new ArgumentNullException(nameof(compensationResistanceInOhm));
        this.StopCriterionDuration = stopCriterionDuration ??
                                     throw new ArgumentNullException(nameof(stopCriterionDuration));
        this.StopCriterionType = stopCriterionType;
    }

    private void Validate(
        NominalCurrent nominalCurrent,
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm,
        Maybe<double> compensationResistanceInOhm,
        Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType)
    {
        // Rules run in this order and the first failure throws: resistance limits, compensation
        // range, then stop criterion.
        this.ValidateResistanceThresoldValues(nominalCurrent, lowResistanceInOhm, highResistanceInOhm);
        this.ValidateCompensationResistance(nominalCurrent, compensationResistanceInOhm);
        this.ValidateStopCriterionDuration(stopCriterionDuration, stopCriterionType);
    }

    private void ValidateResistanceThresoldValues(
        NominalCurrent nominalCurrent,
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm)
    {
        // Ordering is checked before ranges, so low 50 and high 40 at 200mA report the ordering
        // error although both lie within 0 to 60.
        ValidateHighGreaterThanLow(lowResistanceInOhm, highResistanceInOhm);
        this.ValidateWithinRange(nominalCurrent, lowResistanceInOhm);
        this.ValidateWithinRange(nominalCurrent, highResistanceInOhm);
    }

    /// <summary>
    /// Low and high share one inclusive range per current: at 200mA, 60 passes and 60.1 throws.
    /// Absent values are skipped.
    /// </summary>
    private void ValidateWithinRange(NominalCurrent nominalCurrent, Maybe<double> resistanceInOhm)
    {
        var lowResistanceMin = this.GetResistanceThresholdMinFor(nominalCurrent);
        var lowResistanceMax = this.GetResistanceThresholdMaxFor(nominalCurrent);

        if (resistanceInOhm.HasValue && (resistanceInOhm.Value < lowResistanceMin ||
                                         resistanceInOhm.Value > lowResistanceMax))
        {
            Log.Critical(
                $"Invalid resistance value: {resistanceInOhm.Value} for {nameof(ContinuitySocket)}. Value must be between {lowResistanceMin} and {lowResistanceMax}.",
                string.Empty);
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                resistanceInOhm.Value, lowResistanceMin, lowResistanceMax));
        }
    }

    private static void ValidateHighGreaterThanLow(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm)
    {
        // Applies only when both values are present. Equal values such as 0 and 0 fail because
        // high must be strictly greater.
        if (highResistanceInOhm.HasValue && lowResistanceInOhm.HasValue &&
            highResistanceInOhm.Value <= lowResistanceInOhm.Value)
        {
            Log.Critical($"High resistance must be greater than low resistance for ContinuitySocket",
                string.Empty);
            throw new DomainException(Resources.HighResistanceMustBeGreaterThanLowResistance);
        }
    }

    /// <summary>
    /// Only the range is checked, because this type has no wire type that limits when compensation
    /// may be given.
    /// </summary>
    private void ValidateCompensationResistance(NominalCurrent nominalCurrent,
        Maybe<double> compensationResistanceInOhm)
    {
        this.ValidateCompensationResistanceWithinRange(nominalCurrent, compensationResistanceInOhm);
    }

    private void ValidateCompensationResistanceWithinRange(NominalCurrent nominalCurrent,
        Maybe<double> compensationResistanceInOhm)
    {
        var compensationResistanceMin = this.GetCompensationResistanceThresholdMinFor(nominalCurrent);
        var compensationResistanceMax = this.GetCompensationResistanceThresholdMaxFor(nominalCurrent);

        // Bounds are inclusive: at 10A, 0.3 passes and 0.35 throws, and an absent value passes.
        if (compensationResistanceInOhm.HasValue && (compensationResistanceInOhm.Value < compensationResistanceMin ||
                                                     compensationResistanceInOhm.Value > compensationResistanceMax))
        {
            Log.Critical(
                $"Invalid compensation resistance value: {compensationResistanceInOhm.Value} for {nameof(ContinuitySocket)}. Value must be between {compensationResistanceMin} and {compensationResistanceMax}.",
                string.Empty);
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                compensationResistanceInOhm.Value, compensationResistanceMin, compensationResistanceMax));
        }
    }

    private void ValidateStopCriterionDuration(Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType)
    {
        this.ValidateStopCriterionExistingCondition(stopCriterionDuration, stopCriterionType);
        ValidateStopCriterionDurationWithinRange(stopCriterionDuration);
    }

    private void ValidateStopCriterionExistingCondition(Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType)
    {
        // A duration with any criterion other than Timer throws; Timer without a duration is
        // allowed.
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Log.Critical($"Stop criterion duration must be defined only for timer for ContinuitySocket",
                string.Empty);
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }
    }

    private void ValidateStopCriterionDurationWithinRange(Maybe<TimeSpan> stopCriterionDuration)
    {
        var stopCriterionDurationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var stopCriterionDurationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        // Bounds are 1 and 180 seconds inclusive, so 180 passes and 181 throws. This runs after
        // the presence check, so any duration that reaches it belongs to a Timer.
        if (stopCriterionDuration.HasValue && (stopCriterionDuration.Value < stopCriterionDurationMin ||
                                               stopCriterionDuration.Value > stopCriterionDurationMax))
        {
            Log.Critical(
                $"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(ContinuitySocket)}. Value must be between {stopCriterionDurationMin} and {stopCriterionDurationMax}.",
                string.Empty);
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                stopCriterionDuration.Value, stopCriterionDurationMin, stopCriterionDurationMax));
        }
    }

    public NominalCurrent SelectedNominalCurrent { get; }
    public Maybe<double> LowResistance { get; }
    public Maybe<double> HighResistance { get; }
    public Maybe<double> CompensationResistance { get; }

    public Maybe<TimeSpan> StopCriterionDuration { get; }
    public StopCriterionType StopCriterionType { get; }

    /// <summary>
    /// These mirror the bounds used by ValidateStopCriterionDurationWithinRange so callers can
    /// offer the same limits.
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    public double GetResistanceThresholdMinFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => 0,
            NominalCurrent._200mA => 0,
            NominalCurrent._10A => 0,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid resistance threasholds for continuity socket test measure")
        };
    }

    /// <summary>
    /// The maximum per current is 120 at 100mA, 60 at 200mA and 0.5 at 10A.
    /// </summary>
    public double GetResistanceThresholdMaxFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => DefaultHighResistance,
            NominalCurrent._200mA => 60,
            NominalCurrent._10A => 0.5,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid resistance threasholds for continuity socket test measure")
        };
    }

    public double GetCompensationResistanceThresholdMinFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => 0,
            NominalCurrent._200mA => 0,
            NominalCurrent._10A => 0,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid measure type for continuity socket test measure")
        };
    }

    /// <summary>
    /// The compensation maximum is 5 for 100mA and 200mA and 0.3 for 10A, and every minimum is 0.
    /// </summary>
    public double GetCompensationResistanceThresholdMaxFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => 5,
            NominalCurrent._200mA => 5,
            NominalCurrent._10A => 0.3,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid measure type for continuity socket test measure")
        };
    }

    /// <summary>
    /// Passes every rule: high 120 exceeds low 0 and equals the 100mA maximum; compensation 0 lies
    /// within 0 to 5; 180 seconds with Timer sits on the inclusive upper bound.
    /// </summary>
    public static ContinuitySocket CreateWithDefaults()
    {
        return new ContinuitySocket(
            NominalCurrent._100mA,
            Maybe<double>.From(DefaultLowResistance),
            Maybe<double>.From(DefaultHighResistance),
            Maybe<double>.From(DefaultCompensationResistance),
            Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds)),
            DefaultStopCriterionType);
    }
}

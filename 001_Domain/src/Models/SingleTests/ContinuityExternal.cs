/*
 * Holds one validated parameter set for an external continuity measurement: the selected nominal
 * current, low and high resistance limits, an optional compensation resistance, the stop criterion
 * and the wiring. The constructor runs every check through Validate before assigning any property,
 * so a failed rule leaves no instance behind. Each rule writes a critical log entry and then
 * throws DomainException. The allowed ranges come from the public per-current lookup methods,
 * which the validators call and which callers can also use to show limits. CreateWithDefaults
 * builds a configuration that passes every check.
 */
namespace Domain.Models.SingleTests;

using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

/// <summary>
/// Declared as a record, so instances compare by their property values rather than by reference;
/// every property is get-only and set once in the constructor.
/// </summary>
public record ContinuityExternal
{
    /// <summary>
    /// DefaultHighResistance also serves as the 100mA upper resistance limit in
    /// GetResistanceThresholdMaxFor, so changing it moves that limit too.
    /// </summary>
    private const double DefaultLowResistance = 0;
    private const double DefaultHighResistance = 120;
    private const double DefaultCompensationResistance = 0;

    private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
    /// <summary>
    /// The default of 180 seconds equals StopCriterionDurationMaxInSeconds, so the default duration
    /// sits exactly on the inclusive upper bound.
    /// </summary>
    private const int DefaultStopCriterionDurationInSeconds = 180;
    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 180;

    public ContinuityExternal(
        NominalCurrent selectedNominalCurrent,
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm,
        Maybe<double> compensationResistanceInOhm,
        Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType,
        WireType wireType,
        Maybe<WiresSection> wiresSection)
    {
        // Validation runs on the raw arguments before any assignment. The threshold lookups are
        // called even when every Maybe is empty, so an unsupported nominal current surfaces here
        // as ArgumentOutOfRangeException.
        this.Validate(
            selectedNominalCurrent,
            lowResistanceInOhm,
            highResistanceInOhm,
            compensationResistanceInOhm,
            stopCriterionDuration,
            stopCriterionType,
            wireType,
            wiresSection);

        this.SelectedNominalCurrent = selectedNominalCurrent;
        this.LowResistance = lowResistanceInOhm ?? throw new ArgumentNullException(nameof(lowResistanceInOhm));
        this.HighResistance = highResistanceInOhm ?? throw new ArgumentNullException(nameof(highResistanceInOhm));
        this.CompensationResistance = compensationResistanceInOhm ??
                                      throw new ArgumentNullException(nameof(compensationResistanceInOhm));
        this.StopCriterionDuration = stopCriterionDuration ??
                                     throw new ArgumentNullException(nameof(stopCriterionDuration));
        this.StopCriterionType = stopCriterionType;
        this.WireType = wireType;
        this.WiresSection = wiresSection ?? throw new ArgumentNullException(nameof(wiresSection));
    }

    private void Validate(
        NominalCurrent nominalCurrent,
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm,
        Maybe<double> compensationResistanceInOhm,
        Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType,
        WireType wireType,
        Maybe<WiresSection> wiresSection)
    {
        // Order decides which error the caller sees: resistance limits first, then compensation,
        // stop criterion and wire section; the first failing rule throws and the later ones are
        // not checked.
        this.ValidateResistanceThresoldValues(nominalCurrent, lowResistanceInOhm, highResistanceInOhm);
        this.ValidateCompensationResistance(nominalCurrent, wireType, compensationResistanceInOhm);
        this.ValidateStopCriterionDuration(stopCriterionDuration, stopCriterionType);
        this.ValidateWireSection(wireType, nominalCurrent, wiresSection);
    }

    private void ValidateResistanceThresoldValues(
        NominalCurrent nominalCurrent,
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm)
    {
        // The ordering check runs before the range checks, so low 0.4 and high 0.3 at 10A are
        // reported as an ordering error although both lie inside 0 to 0.5.
        ValidateHighGreaterThanLow(lowResistanceInOhm, highResistanceInOhm);
        this.ValidateWithinRange(nominalCurrent, lowResistanceInOhm);
        this.ValidateWithinRange(nominalCurrent, highResistanceInOhm);
    }

    /// <summary>
    /// Checks one limit against the inclusive range for the current, and low and high share that
    /// range. At 10A the range is 0 to 0.5, so 0.5 passes and 0.6 throws; an absent value is
    /// skipped.
    /// </summary>
    private void ValidateWithinRange(NominalCurrent nominalCurrent, Maybe<double> resistanceInOhm)
    {
        var lowResistanceMin = this.GetResistanceThresholdMinFor(nominalCurrent);
        var lowResistanceMax = this.GetResistanceThresholdMaxFor(nominalCurrent);

        if (resistanceInOhm.HasValue && (resistanceInOhm.Value < lowResistanceMin ||
                                         resistanceInOhm.Value > lowResistanceMax))
        {
            Log.Critical(
                $"Invalid resistance value: {resistanceInOhm.Value} for {nameof(ContinuityExternal)}. Value must be between {lowResistanceMin} and {lowResistanceMax}.",
                string.Empty);
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                resistanceInOhm.Value, lowResistanceMin, lowResistanceMax));
        }
    }

    /// <summary>
    /// Applies only when both values are present. Equal values fail as well: high 60 with low 60
    /// throws, because high must be strictly greater.
    /// </summary>
    private static void ValidateHighGreaterThanLow(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm)
    {
        if (highResistanceInOhm.HasValue && lowResistanceInOhm.HasValue &&
            highResistanceInOhm.Value <= lowResistanceInOhm.Value)
        {
            Log.Critical($"High resistance must be greater than low resistance for ContinuityExternal",
                string.Empty);
            throw new DomainException(Resources.HighResistanceMustBeGreaterThanLowResistance);
        }
    }

    private void ValidateCompensationResistance(NominalCurrent nominalCurrent,
        WireType wireType,
        Maybe<double> compensationResistanceInOhm)
    {
        // Presence is checked before range, so a compensation value on a setup that is not
        // two-wire is rejected for being present even if it would be in range.
        ValidateCompensationResistanceExistingCondition(wireType, compensationResistanceInOhm);
        this.ValidateCompensationResistanceWithinRange(nominalCurrent, compensationResistanceInOhm);
    }

    private static void ValidateCompensationResistanceExistingCondition(WireType wireType,
        Maybe<double> compensationResistanceInOhm)
    {
        // Any wire type other than TwoWires combined with a compensation value throws; an absent
        // value is allowed for every wire type.
        if (wireType != WireType.TwoWires && compensationResistanceInOhm.HasValue)
        {
            Log.Critical($"Compensation resistance must be defined only for two wires for ContinuityExternal",
                string.Empty);
            throw new DomainException(Resources.CompensationResistanceMustBeDefinedOnlyForTwoWires);
        }
    }

    /// <summary>
    /// Uses the per-current compensation range, inclusive at both ends: at 25A a value of 0.3
    /// passes and 0.31 throws.
    /// </summary>
    private void ValidateCompensationResistanceWithinRange(NominalCurrent nominalCurrent,
        Maybe<double> compensationResistanceInOhm)
    {
        var compensationResistanceMin = this.GetCompensationResistanceThresholdMinFor(nominalCurrent);
        var compensationResistanceMax = this.GetCompensationResistanceThresholdMaxFor(nominalCurrent);

        if (compensationResistanceInOhm.HasValue && (compensationResistanceInOhm.Value < compensationResistanceMin ||
                                                     compensationResistanceInOhm.Value > compensationResistanceMax))
        {
            Log.Critical(
                $"Invalid compensation resistance value: {compensationResistanceInOhm.Value} for {nameof(ContinuityExternal)}. Value must be between {compensationResistanceMin} and {compensationResistanceMax}.",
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

    /// <summary>
    /// A duration may only accompany the Timer criterion, and with Timer it may still be absent.
    /// </summary>
    private void ValidateStopCriterionExistingCondition(Maybe<TimeSpan> stopCriterionDuration,
        StopCriterionType stopCriterionType)
    {
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Log.Critical($"Stop criterion duration must be defined only for timer for ContinuityExternal",
                string.Empty);
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }
    }

    /// <summary>
    /// Bounds are inclusive: 1 and 180 seconds pass, while 0.5 or 181 seconds throw.
    /// </summary>
    private void ValidateStopCriterionDurationWithinRange(Maybe<TimeSpan> stopCriterionDuration)
    {
        var stopCriterionDurationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var stopCriterionDurationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration.HasValue && (stopCriterionDuration.Value < stopCriterionDurationMin ||
                                               stopCriterionDuration.Value > stopCriterionDurationMax))
        {
            Log.Critical(
                $"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(ContinuityExternal)}. Value must be between {stopCriterionDurationMin} and {stopCriterionDurationMax}.",
                string.Empty);
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                stopCriterionDuration.Value, stopCriterionDurationMin, stopCriterionDurationMax));
        }
    }

    private void ValidateWireSection(WireType wireType,
        NominalCurrent selectedNominalCurrent,
        Maybe<WiresSection> wiresSection)
    {
        // A wire section is accepted only with FourWires together with 10A. FourWires at 25A, or
        // TwoWires at 10A, throw when a section is given, and an absent section passes for any
        // combination.
        if (wiresSection.HasValue &&
            (wireType != WireType.FourWires || selectedNominalCurrent != NominalCurrent._10A))
        {
            Log.Critical($"Wire section must be defined only for four wires and 10A for ContinuityExternal",
                string.Empty);
            throw new DomainException(Resources.WireSectionMustBeDefinedOnlyForFourWiresAnd10A);
        }
    }

    public NominalCurrent SelectedNominalCurrent { get; }
    public Maybe<double> LowResistance { get; }
    public Maybe<double> HighResistance { get; }
    public Maybe<double> CompensationResistance { get; }

    public StopCriterionType StopCriterionType { get; }
    public Maybe<TimeSpan> StopCriterionDuration { get; }

    public WireType WireType { get; }
    public Maybe<WiresSection> WiresSection { get; }

    /// <summary>
    /// These expose the same inclusive bounds that ValidateStopCriterionDurationWithinRange
    /// applies, so callers can offer matching limits.
    /// </summary>
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    /// <summary>
    /// Traced through Validate: high 120 exceeds low 0 and equals the 100mA maximum; compensation 0
    /// lies within 0 to 5 on two wires; 180 seconds with Timer is on the inclusive maximum; no wire
    /// section is given.
    /// </summary>
    public static ContinuityExternal CreateWithDefaults()
    {
        return new ContinuityExternal(
            NominalCurrent._100mA,
            Maybe<double>.From(DefaultLowResistance),
            Maybe<double>.From(DefaultHighResistance),
            Maybe<double>.From(DefaultCompensationResistance),
            Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds)),
            DefaultStopCriterionType,
            WireType.TwoWires,
            Maybe<WiresSection>.Nothing);
    }

    /// <summary>
    /// The minimum is 0 for all four listed currents. Any other NominalCurrent throws
    /// ArgumentOutOfRangeException, which also aborts construction because the validators call
    /// this.
    /// </summary>
    public double GetResistanceThresholdMinFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => 0,
            NominalCurrent._200mA => 0,
            NominalCurrent._10A => 0,
            NominalCurrent._25A => 0,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid resistance threasholds for continuity external test measure")
        };
    }

    /// <summary>
    /// The maximum shrinks as the current grows: 120 at 100mA, 60 at 200mA, 0.5 at 10A and 0.4 at
    /// 25A.
    /// </summary>
    public double GetResistanceThresholdMaxFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => DefaultHighResistance,
            NominalCurrent._200mA => 60,
            NominalCurrent._10A => 0.5,
            NominalCurrent._25A => 0.4,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid resistance threasholds for continuity external test measure")
        };
    }

    public double GetCompensationResistanceThresholdMinFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => 0,
            NominalCurrent._200mA => 0,
            NominalCurrent._10A => 0,
            NominalCurrent._25A => 0,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid measure type for continuity external test measure")
        };
    }

    /// <summary>
    /// The compensation maximum is 5 at 100mA and 200mA and 0.3 at 10A and 25A; any other current
    /// throws.
    /// </summary>
    public double GetCompensationResistanceThresholdMaxFor(NominalCurrent nominalCurrent)
    {
        return nominalCurrent switch
        {
            NominalCurrent._100mA => 5,
            NominalCurrent._200mA => 5,
            NominalCurrent._10A => 0.3,
            NominalCurrent._25A => 0.3,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalCurrent), nominalCurrent,
                "Invalid measure type for continuity external test measure")
        };
    }
}

/*
 * Holds the immutable settings of an external insulation test: optional low and high resistance
 * thresholds, a nominal voltage, a stop criterion and an optional stop duration. The constructor
 * runs every check through Validate before assigning, and each failure logs a critical entry and
 * throws DomainException. Resistance limits depend on the nominal voltage through the two public
 * GetResistanceThreshold methods, which callers can also use to show the allowed range. The stop
 * duration may only be present for a Timer criterion and must lie within 1–2400 s.
 */
using System.Globalization;
using Common;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
using Common.Logging;

namespace Domain.Models.SingleTests;

public record InsulationExternal
{
    /// <summary>
    /// These defaults feed CreateWithDefaults and face the same checks as user values. At 250 V, 0
    /// and 50e6 lie within 0–99.99e6, and 50e6 exceeds 0. With a Timer criterion, 180 s passes the
    /// duration checks.
    /// </summary>
    private const double DefaultLowResistance = 0; // Default low resistance
    private const double DefaultHighResistance = 50e6; // Default high resistance
    private const NominalVoltage DefaultNominalVoltage = NominalVoltage._250V;
    private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
    private const int DefaultStopCriterionDurationInSeconds = 180;

    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 2400;

    public InsulationExternal(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm,
        NominalVoltage nominalVoltageInVolt, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {
        Validate(lowResistanceInOhm, highResistanceInOhm, nominalVoltageInVolt, stopCriterionType, stopCriterionDuration);
        LowResistance = lowResistanceInOhm ?? throw new ArgumentNullException(nameof(lowResistanceInOhm));
        HighResistance = highResistanceInOhm ?? throw new ArgumentNullException(nameof(highResistanceInOhm));
        NominalVoltage = nominalVoltageInVolt;
        StopCriterionType = stopCriterionType;
        StopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
    }

    private void Validate(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm, NominalVoltage nominalVoltage, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
    {
        // Resistance checks run before duration checks, so input with both kinds of error reports
        // the resistance one.
        ValidateResistanceThresoldValues(nominalVoltage, lowResistanceInOhm, highResistanceInOhm);
        ValidateStopCriterionDuration(stopCriterionDuration, stopCriterionType);
    }

    private void ValidateResistanceThresoldValues(NominalVoltage nominalVoltage, Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm)
    {
        // The ordering check runs before the range checks, so a high value equal to or below the
        // low one is reported even when either value is also out of range.
        ValidateHighGreaterThanLow(lowResistanceInOhm, highResistanceInOhm);
        ValidateWithinRange(nominalVoltage, lowResistanceInOhm);
        ValidateWithinRange(nominalVoltage, highResistanceInOhm);
    }

    private void ValidateWithinRange(NominalVoltage nominalVoltage,
        Maybe<double> resistanceInOhm)
    {
        // The limits are looked up before HasValue is tested, so an unsupported nominal voltage
        // throws ArgumentOutOfRangeException even when the resistance is absent.
        var minResistance = GetResistanceThresholdMinFor(nominalVoltage);
        var maxResistance = GetResistanceThresholdMaxFor(nominalVoltage);
        if (resistanceInOhm.HasValue)
        {
            if (resistanceInOhm.Value < minResistance || resistanceInOhm.Value > maxResistance)
            {
                Log.Critical($"Invalid resistance value: {resistanceInOhm.Value} for {nameof(InsulationExternal)}. Value must be between {minResistance} and {maxResistance}.");
                throw new DomainException(string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.ValueMustBeBetweenMinAndMax,
                    resistanceInOhm.Value,
                    minResistance,
                    maxResistance));
            }
        }
    }

    private static void ValidateHighGreaterThanLow(Maybe<double> lowResistanceInOhm, Maybe<double> highResistanceInOhm)
    {
        // Applies only when both thresholds are present; equal values fail because the comparison
        // is <=, so a low of 1e6 with a high of 1e6 throws.
        if (highResistanceInOhm.HasValue && lowResistanceInOhm.HasValue)
        {
            if (highResistanceInOhm.Value <= lowResistanceInOhm.Value)
            {
                Log.Critical("High resistance must be greater than low resistance for InsulationExternal");
                throw new DomainException(Resources.HighResistanceMustBeGreaterThanLowResistance);
            }
        }
    }

    private void ValidateStopCriterionDuration(Maybe<TimeSpan> stopCriterionDuration, StopCriterionType stopCriterionType)
    {
        ValidateStopCriterionExistingCondition(stopCriterionDuration, stopCriterionType);
        ValidateStopCriterionDurationWithinRange(stopCriterionDuration);
    }

    private void ValidateStopCriterionExistingCondition(Maybe<TimeSpan> stopCriterionDuration, StopCriterionType stopCriterionType)
    {
        // A duration is rejected for any criterion other than Timer; a Timer with no duration
        // passes here and in the range check.
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Log.Critical("Stop criterion duration must be defined only for timer for InsulationExternal");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }
    }

    private void ValidateStopCriterionDurationWithinRange(Maybe<TimeSpan> stopCriterionDuration)
    {
        var minDuration = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var maxDuration = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration.HasValue)
        {
            // Inclusive: 1 s and 2400 s pass, while 0.5 s or 2401 s throw. Unlike the discharge
            // types, the bounds are logged as TimeSpan values rather than seconds.
            if (stopCriterionDuration.Value < minDuration || stopCriterionDuration.Value > maxDuration)
            {
                Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(InsulationExternal)}. Value must be between {minDuration} and {maxDuration}.");
                throw new DomainException(string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.ValueMustBeBetweenMinAndMax,
                    stopCriterionDuration.Value,
                    minDuration,
                    maxDuration));
            }
        }
    }

    public Maybe<Double> LowResistance { get; }
    public Maybe<double> HighResistance { get; }
    public NominalVoltage NominalVoltage { get; }
    public StopCriterionType StopCriterionType { get; }
    public Maybe<TimeSpan> StopCriterionDuration { get; }
    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    /// <summary>
    /// The lower limit is 0 for each of the four supported voltages; any other enum value throws
    /// ArgumentOutOfRangeException instead of returning a limit.
    /// </summary>
    public double GetResistanceThresholdMinFor(NominalVoltage nominalVoltage) =>
        nominalVoltage switch
        {
            NominalVoltage._100V => 0,
            NominalVoltage._250V => 0,
            NominalVoltage._500V => 0,
            NominalVoltage._1000V => 0,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalVoltage), nominalVoltage,
                "Invalid nominal voltage for insulation external test measure")
        };

    /// <summary>
    /// The upper limit grows with voltage: 99.99e6 at 100 V and 250 V, 30e9 at 500 V and 50e9 at
    /// 1000 V. For example, a high threshold of 40e9 passes at 1000 V but fails at 500 V.
    /// </summary>
    public double GetResistanceThresholdMaxFor(NominalVoltage nominalVoltage) =>
        nominalVoltage switch
        {
            NominalVoltage._100V => 99.99e6,
            NominalVoltage._250V => 99.99e6,
            NominalVoltage._500V => 30e9, // 30 GOhm
            NominalVoltage._1000V => 50e9, // 50 GOhm
            _ => throw new ArgumentOutOfRangeException(nameof(nominalVoltage), nominalVoltage,
                "Invalid nominal voltage for insulation external test measure")
        };

    /// <summary>
    /// Wraps each default in Maybe.From, so the preset always carries both thresholds and a
    /// duration.
    /// </summary>
    public static InsulationExternal CreateWithDefaults()
    {
        return new InsulationExternal(
            lowResistanceInOhm: Maybe<double>.From(DefaultLowResistance),
            highResistanceInOhm: Maybe<double>.From(DefaultHighResistance),
            nominalVoltageInVolt: DefaultNominalVoltage,
            stopCriterionType: DefaultStopCriterionType,
            stopCriterionDuration: Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds))
        );
    }
}

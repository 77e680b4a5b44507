using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests;

/// <summary>
/// Represents the default configuration for an insulation socket test.
/// </summary>
/// <param name="LowResistance">The low resistance threshold in ohm.</param>
/// <param name="HighResistance">The high resistance threshold in ohm.</param>
/// <param name="NominalVoltage">The nominal voltage.</param>
/// <param name="StopCriterionType">The type of stop criterion.</param>
/// <param name="StopCriterionDuration">The duration of the stop criterion.</param>
public record InsulationSocket
{
    /// <summary>
    /// Together with the 250 V default below, this lies inside the 0 to 99,990,000 ohm range for
    /// that voltage. The range check runs when the defaults are built, so this pairing has to stay
    /// valid.
    /// </summary>
    private const double DefaultLowResistance = 0.0D;
    /// <summary>
    /// This is 50,000,000 ohm (50 MΩ). It must stay above DefaultLowResistance, because equal
    /// values are rejected as well.
    /// </summary>
    private const double DefaultHighResistance = 50000000.0D;
    private const NominalVoltage DefaultNominalVoltage = NominalVoltage._250V;
    private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
    /// <summary>
    /// This must lie within StopCriterionDurationMinInSeconds..StopCriterionDurationMaxInSeconds,
    /// otherwise CreateWithDefaults throws. 180 s is within 1..2400 s.
    /// </summary>
    private const int DefaultStopCriterionDurationInSeconds = 180;
    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 2400;

    /// <summary>
    /// An empty Maybe means the threshold is not set. Every check in this record skips an empty
    /// value.
    /// </summary>
    private readonly Maybe<double> lowResistance;
    private readonly Maybe<double> highResistance;
    private readonly NominalVoltage nominalVoltage;
    private readonly StopCriterionType stopCriterionType;
    private readonly Maybe<TimeSpan> stopCriterionDuration;


    /// <summary>
    /// Initializes a new instance of the <see cref="InsulationSocket"/> record.
    /// </summary>
    /// <param name="lowResistanceInOhm">The low resistance threshold in ohm.</param>
    /// <param name="highResistanceInOhm">The high resistance threshold in ohm.</param>
    /// <param name="nominalVoltageInVolt">The nominal voltage.</param>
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

    public InsulationSocket(
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm,
        NominalVoltage nominalVoltageInVolt,
        StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration
    )
    {
        // Validation runs before any field is assigned, so a record is never built with an invalid
        // configuration.
        Validate(
            lowResistanceInOhm,
            highResistanceInOhm,
            nominalVoltageInVolt,
            stopCriterionType,
            stopCriterionDuration
        );

        this.lowResistance = lowResistanceInOhm ?? throw new ArgumentNullException(nameof(lowResistanceInOhm));
        this.highResistance = highResistanceInOhm ?? throw new ArgumentNullException(nameof(highResistanceInOhm));
        this.nominalVoltage = nominalVoltageInVolt;
        this.stopCriterionType = stopCriterionType;
        this.stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
    }

    private void Validate(
        Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm,
        NominalVoltage nominalVoltage,
        StopCriterionType stopCriterionType,
        Maybe<TimeSpan> stopCriterionDuration
    )
    {
        // The thresholds are checked against the chosen nominal voltage, because the allowed
        // maximum depends on it.
        ValidateResistanceThresoldValues(nominalVoltage, lowResistanceInOhm, highResistanceInOhm);
        ValidateStopCriterionDuration(stopCriterionDuration, stopCriterionType);
    }

    private void ValidateResistanceThresoldValues(NominalVoltage nominalVoltage, Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm)
    {
        // The ordering check runs before the range checks. If the thresholds are both out of order
        // and out of range, the ordering error is the one reported.
        ValidateHighGreaterThanLow(lowResistanceInOhm, highResistanceInOhm);
        ValidateWithinRange(nominalVoltage, lowResistanceInOhm);
        ValidateWithinRange(nominalVoltage, highResistanceInOhm);
    }

    /// <summary>
    /// The bounds are inclusive. For example, at 500 V a value of exactly 499,900,000 ohm passes.
    /// For an undefined voltage, the lookups below throw ArgumentOutOfRangeException rather than
    /// DomainException.
    /// </summary>
    private void ValidateWithinRange(NominalVoltage nominalVoltage, Maybe<double> resistanceInOhm)
    {
        var min = GetResistanceThresholdMinFor(nominalVoltage);
        var max = GetResistanceThresholdMaxFor(nominalVoltage);
        if (resistanceInOhm.HasValue && (resistanceInOhm.Value < min || resistanceInOhm.Value > max))
        {
            Log.Critical(
                $"Invalid resistance value: {resistanceInOhm.Value} for {nameof(InsulationSocket)}. Value must be between {min} and {max}.");
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                resistanceInOhm.Value, min, max));
        }
    }

    private static void ValidateHighGreaterThanLow(Maybe<double> lowResistanceInOhm,
        Maybe<double> highResistanceInOhm)
    {
        // The check applies only when both thresholds hold a value. Equal values are rejected, so
        // the high threshold must be strictly greater than the low one.
        if (highResistanceInOhm.HasValue && lowResistanceInOhm.HasValue &&
            highResistanceInOhm.Value <= lowResistanceInOhm.Value)
        {
            Log.Critical("High resistance must be greater than low resistance for InsulationSocket");
            throw new DomainException(Resources.HighResistanceMustBeGreaterThanLowResistance);
        }
    }

    private void ValidateStopCriterionDuration(Maybe<TimeSpan> stopCriterionDuration, StopCriterionType stopCriterionType)
    {
        // A duration is allowed only for a timer stop. The range check after this one is reached
        // only if that rule holds.
        ValidateStopCriterionExistingCondition(stopCriterionDuration, stopCriterionType);
        ValidateStopCriterionDurationWithinRange(stopCriterionDuration);
    }

    private void ValidateStopCriterionExistingCondition(Maybe<TimeSpan> stopCriterionDuration, StopCriterionType stopCriterionType)
    {
        // An empty duration is always accepted, whatever the stop criterion type.
        if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
        {
            Log.Critical("Stop criterion duration must be defined only for timer for InsulationSocket");
            throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
        }
    }

    private void ValidateStopCriterionDurationWithinRange(Maybe<TimeSpan> stopCriterionDuration)
    {
        // The bounds are inclusive, so 1 s and 2400 s (40 minutes) are both accepted.
        if (stopCriterionDuration.HasValue && (stopCriterionDuration.Value < StopCriterionDurationMin ||
                                               stopCriterionDuration.Value > StopCriterionDurationMax))
        {
            Log.Critical(
                $"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(InsulationSocket)}. Value must be between {StopCriterionDurationMin} and {StopCriterionDurationMax}.");
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                stopCriterionDuration.Value,
                StopCriterionDurationMin,
                StopCriterionDurationMax
            ));
        }
    }


    /// <summary>
    /// Low resistance threshold in ohm
    /// </summary>
    public Maybe<double> LowResistance => lowResistance;

    /// <summary>
    /// High resistance threshold in ohm
    /// </summary>
    public Maybe<double> HighResistance => highResistance;

    /// <summary>
    /// Nominal voltage
    /// </summary>
    public NominalVoltage NominalVoltage => nominalVoltage;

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
    /// Returns the minimum resistance threshold for the given nominal voltage.
    /// </summary>
    /// <param name="nominalVoltage">The nominal voltage.</param>
    /// <returns>The minimum resistance threshold in ohm.</returns>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the nominal voltage is invalid.</exception>
    /// <seealso cref="GetResistanceThresholdMaxFor"/>
    public double GetResistanceThresholdMinFor(NominalVoltage nominalVoltage)
    {
        // Every supported voltage currently shares a lower bound of 0 ohm. The switch still lists
        // each one, so an undefined enum value throws.
        return nominalVoltage switch
        {
            NominalVoltage._100V => 0.0D,
            NominalVoltage._250V => 0.0D,
            NominalVoltage._500V => 0.0D,
            NominalVoltage._1000V => 0.0D,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalVoltage), nominalVoltage,
                "Invalid nominal voltage for insulation socket test measure"),
        };
    }

    /// <summary>
    /// Returns the maximum resistance threshold for the given nominal voltage.
    /// </summary>
    /// <param name="nominalVoltage">The nominal voltage.</param>
    /// <returns>The maximum resistance threshold in ohm.</returns>
    /// <exception cref="ArgumentOutOfRangeException">Thrown when the nominal voltage is invalid.</exception>
    /// <seealso cref="GetResistanceThresholdMinFor"/>
    public double GetResistanceThresholdMaxFor(NominalVoltage nominalVoltage)
    {
        // The upper bound grows with the test voltage: 100 V and 250 V allow up to 99.99 MΩ, 500 V
        // up to 499.9 MΩ, and 1000 V up to 1 GΩ.
        return nominalVoltage switch
        {
            NominalVoltage._100V => 99990000.0D,
            NominalVoltage._250V => 99990000.0D,
            NominalVoltage._500V => 499900000.0D,
            NominalVoltage._1000V => 1000000000.0D,
            _ => throw new ArgumentOutOfRangeException(nameof(nominalVoltage), nominalVoltage,
                "Invalid nominal voltage for insulation socket test measure"),
        };
    }

    /// <summary>
    /// Creates a new instance of <see cref="InsulationSocket"/> with default configuration values.
    /// </summary>
    /// <returns>A new instance of <see cref="InsulationSocket"/> with default configuration values.</returns>
    public static InsulationSocket CreateWithDefaults()
    {
        // Defaults go through the same constructor, so they are validated like any other input. If
        // the constants stop fitting the ranges, this throws DomainException.
        return new InsulationSocket(
            Maybe<double>.From(DefaultLowResistance),
            Maybe<double>.From(DefaultHighResistance),
            DefaultNominalVoltage,
            DefaultStopCriterionType,
            Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds))
        );
    }
}

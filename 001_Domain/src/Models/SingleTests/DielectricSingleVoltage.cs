/*
 * Holds the settings of a single-voltage dielectric test and rejects values outside the limits
 * declared as constants. The settings are optional low and high current thresholds, one nominal
 * voltage and a stop-criterion duration. The constructor calls Validate before assigning anything;
 * it checks the intensity pair, then the voltage, then the duration. The first failure logs a
 * critical message and throws DomainException. Properties return the stored values, a fixed Timer
 * stop criterion and the bounds the checks use, and CreateWithDefaults builds an instance from the
 * Default constants.
 */
namespace Domain.Models.SingleTests;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Models.SingleTests.SharedTypes;
using static Domain.Languages.Resources;


public record DielectricSingleVoltage
{
    /// <summary>
    /// The 0.2 default high threshold equals IntensityMax and passes because the range check is
    /// inclusive; the 30 s default lies inside 1..180 s.
    /// </summary>
    private const double DefaultLowIntensity = 0.0;
    private const double DefaultHighIntensity = 0.2;
    private const int DefaultNominalVoltage = 1000;
    private const int DefaultStopCriterionDurationInSeconds = 30;

    private const double IntensityMin = 0.0;
    private const double IntensityMax = 0.20;

    private const int NominalVoltageMin = 40;
    private const int NominalVoltageMax = 5350;

    private const int StopCriterionDurationMinInSeconds = 1;
    private const int StopCriterionDurationMaxInSeconds = 180;

    private readonly Maybe<double> LowIntensityImplementation;
    private readonly Maybe<double> HighIntensityImplementation;
    private readonly int NominalVoltageImplementation;
    private readonly TimeSpan StopCriterionDurationImplementation;

    public DielectricSingleVoltage(
        Maybe<double> lowIntensityInA, 
        Maybe<double> highIntensityInA, 
        int nominalVoltageInVolt,
        TimeSpan stopCriterionDuration)
    {
        // Validation runs before assignment, so an invalid value throws DomainException and no
        // field is set.
        Validate(
            lowIntensityInA, 
            highIntensityInA, 
            nominalVoltageInVolt, 
            stopCriterionDuration);
        
        // An empty Maybe is accepted and skips both intensity checks.
        LowIntensityImplementation = lowIntensityInA ?? throw new ArgumentNullException(nameof(lowIntensityInA));
        HighIntensityImplementation = highIntensityInA ?? throw new ArgumentNullException(nameof(highIntensityInA));
        NominalVoltageImplementation = nominalVoltageInVolt;
        StopCriterionDurationImplementation = stopCriterionDuration;
    }

    private void Validate(
        Maybe<double> lowIntensityInA, 
        Maybe<double> highIntensityInA, 
        int nominalVoltage,
        TimeSpan stopCriterionDuration)
    {
        ValidateIntensityThresoldValues(lowIntensityInA, highIntensityInA);
        ValidateNominalVoltage(nominalVoltage);
        ValidateStopCriterionDuration(stopCriterionDuration);
    }

    private void ValidateIntensityThresoldValues(Maybe<double> lowIntensityInA, Maybe<double> highIntensityInA)
    {
        // Ordering is checked before ranges, so low 0.5 with high 0.3 reports the ordering error
        // rather than the range error.
        ValidateHighGreaterThanLow(lowIntensityInA, highIntensityInA);
        ValidateIntensityWithinRange(lowIntensityInA);
        ValidateIntensityWithinRange(highIntensityInA);
    }

    private static void ValidateHighGreaterThanLow(Maybe<double> lowIntensityInA, Maybe<double> highIntensityInA)
    {
        // This applies only when both values are present; equal values throw, for example 0.1 and
        // 0.1.
        if (highIntensityInA.HasValue && lowIntensityInA.HasValue && highIntensityInA.Value <= lowIntensityInA.Value)
        {
            Log.Critical($"High intensity must be greater than low intensity for {nameof(DielectricSingleVoltage)}");
            throw new DomainException(HighIntensityMustBeGreaterThanLowIntensity);
        }
    }

    private void ValidateIntensityWithinRange(Maybe<double> intensityInA)
    {
        if (intensityInA.HasValue)
        {
            // The bounds are inclusive: 0.0 and 0.2 pass, while a negative value or 0.21 throws.
            if (intensityInA.Value < IntensityMin || intensityInA.Value > IntensityMax)
            {
                Log.Critical($"Invalid intensity value: {intensityInA.Value} for {nameof(DielectricSingleVoltage)}. Value must be between {IntensityMin} and {IntensityMax}.");
                throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, intensityInA.Value, IntensityMin, IntensityMax));
            }
        }
    }

    private void ValidateNominalVoltage(int nominalVoltage)
    {
        // The bounds are inclusive, 40..5350; with a single voltage there is no ordering check
        // between two voltages.
        if (nominalVoltage < NominalVoltageMin || nominalVoltage > NominalVoltageMax)
        {
            Log.Critical($"Invalid nominal voltage value: {nominalVoltage} for {nameof(DielectricSingleVoltage)}. Value must be between {NominalVoltageMin} and {NominalVoltageMax}.");
            throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, nominalVoltage, NominalVoltageMin, NominalVoltageMax));
        }
    }

    private void ValidateStopCriterionDuration(TimeSpan stopCriterionDuration)
    {
        ValidateStopCriterionDurationWithinRange(stopCriterionDuration);
    }

    private void ValidateStopCriterionDurationWithinRange(TimeSpan stopCriterionDuration)
    {
        // These bounds match what StopCriterionDurationMin/Max return. TimeSpan comparison keeps
        // sub-second precision, so 0.5 s throws and 180.5 s throws.
        var min = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        var max = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        if (stopCriterionDuration < min || stopCriterionDuration > max)
        {
            Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration} for {nameof(DielectricSingleVoltage)}. Value must be between {min} and {max}.");
            throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, stopCriterionDuration, min, max));
        }
    }

    public Maybe<double> LowIntensity => LowIntensityImplementation;
    public Maybe<double> HighIntensity => HighIntensityImplementation;
    public int NominalVoltage => NominalVoltageImplementation;
    
    /// <summary>
    /// This is always Timer; no constructor argument changes it.
    /// </summary>
    public StopCriterionType StopCriterionType => StopCriterionType.Timer;

    public TimeSpan StopCriterionDuration => StopCriterionDurationImplementation;

    public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
    public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

    /// <summary>
    /// These return the private limit constants unchanged, the same values the range checks compare
    /// against.
    /// </summary>
    public double IntensityThresholdMin => IntensityMin;
    public double IntensityThresholdMax => IntensityMax;
    public int NominalVoltageThresholdMin => NominalVoltageMin;
    public int NominalVoltageThresholdMax => NominalVoltageMax;
    
    public static DielectricSingleVoltage CreateWithDefaults() => new(
        lowIntensityInA: Maybe.From(DefaultLowIntensity),
        highIntensityInA: Maybe.From(DefaultHighIntensity),
        nominalVoltageInVolt: DefaultNominalVoltage,
        stopCriterionDuration: TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds));
}

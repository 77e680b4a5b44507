/*
 * Holds the settings of a dielectric ramp test and refuses to build an instance whose values break
 * the limits declared as constants. The settings are optional low and high current thresholds, a
 * starting and a nominal voltage, and ramp-up, ramp-down and test durations. The constructor runs
 * Validate before assigning anything, and the first failing check logs a critical message and
 * throws DomainException. Read-only properties return the stored values, a fixed Timer stop
 * criterion and the bounds the checks use. CreateWithDefaults builds an instance from the Default
 * constants through the same constructor.
 */
namespace Domain.Models.SingleTests;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Models.SingleTests.SharedTypes;
using static Domain.Languages.Resources;


/// <summary>
/// As a record it compares by field values; a with-expression copies fields through the copy
/// constructor and does not run Validate.
/// </summary>
public record DielectricRamp
{
    /// <summary>
    /// Defaults are used only by CreateWithDefaults: 10 s for each phase gives a 30 s total, and
    /// every default lies inside its range.
    /// </summary>
    private const double DefaultLowIntensity = 0.0;
    private const double DefaultHighIntensity = 0.1;
    private const int DefaultStartingVoltage = 500;
    private const int DefaultNominalVoltage = 1000;
    private const int DefaultRampUpDurationInSeconds = 10;
    private const int DefaultRampDownDurationInSeconds = 10;
    private const int DefaultTestDurationInSeconds = 10;

    /// <summary>
    /// Both bounds are inclusive; the range check writes the lower bound as a literal 0.0, which
    /// has the same value as IntensityMin.
    /// </summary>
    private const double IntensityMin = 0.00;
    private const double IntensityMax = 0.20;

    private const int StartingVoltageMin = 40;
    private const int StartingVoltageMax = 5350;

    private const int NominalVoltageMin = 40;
    private const int NominalVoltageMax = 5350;

    private const int RampUpDurationMinInSeconds = 1;
    private const int RampUpDurationMaxInSeconds = 60;

    private const int RampDownDurationMinInSeconds = 1;
    private const int RampDownDurationMaxInSeconds = 60;

    private const int TestDurationMinInSeconds = 1;
    private const int TestDurationMaxInSeconds = 180;

    /// <summary>
    /// This caps ramp-up plus ramp-down plus test time. At the per-phase maxima, 60 + 60 + 180 s =
    /// 300 s, which is exactly this limit.
    /// </summary>
    private const int MaxTotalDurationInMinutes = 5;

    private readonly Maybe<double> LowIntensityImplementation;
    private readonly Maybe<double> HighIntensityImplementation;
    private readonly int StartingVoltageImplementation;
    private readonly int NominalVoltageImplementation;
    private readonly TimeSpan RampUpDurationImplementation;
    private readonly TimeSpan RampDownDurationImplementation;
    private readonly TimeSpan TestDurationImplementation;

    public DielectricRamp(
        Maybe<double> lowIntensityInA,
        Maybe<double> highIntensityInA,
        int startingVoltageInVolt,
        int nominalVoltageInVolt,
        TimeSpan rampUpDuration,
        TimeSpan rampDownDuration,
        TimeSpan testDuration)
    {
        // Validation runs before any field is assigned, so invalid input throws and no instance is
        // produced.
        Validate(
            lowIntensityInA,
            highIntensityInA,
            startingVoltageInVolt,
            nominalVoltageInVolt,
            rampUpDuration,
            rampDownDuration,
            testDuration);

        // An empty Maybe is accepted here and skips every intensity check.
        LowIntensityImplementation = lowIntensityInA ?? throw new ArgumentNullException(nameof(lowIntensityInA));
        HighIntensityImplementation = highIntensityInA ?? throw new ArgumentNullException(nameof(highIntensityInA));
        StartingVoltageImplementation = startingVoltageInVolt;
        NominalVoltageImplementation = nominalVoltageInVolt;
        RampUpDurationImplementation = rampUpDuration;
        RampDownDurationImplementation = rampDownDuration;
        TestDurationImplementation = testDuration;
    }

    /// <summary>
    /// The order decides which message the caller sees: intensities, then voltages, then the total
    /// duration, then each phase, and later checks do not run once one throws. For example, 60 + 60
    /// + 200 s = 320 s trips the total check before the 200 s test duration reaches its own range
    /// check.
    /// </summary>
    private void Validate(
        Maybe<double> lowIntensityInA,
        Maybe<double> highIntensityInA,
        int startingVoltageInVolt,
        int nominalVoltageInVolt,
        TimeSpan rampUpDuration,
        TimeSpan rampDownDuration,
        TimeSpan testDuration)
    {
        ValidateIntensityThresoldValues(lowIntensityInA, highIntensityInA);
        ValidateVoltageValues(startingVoltageInVolt, nominalVoltageInVolt);
        ValidateMaxDuration(rampUpDuration, rampDownDuration, testDuration);
        ValidateStopCriterionDuration(rampUpDuration, rampDownDuration,  testDuration);
    }

    private void ValidateIntensityThresoldValues(Maybe<double> lowIntensityInA, Maybe<double> highIntensityInA)
    {
        // The ordering check runs before the range checks, so low 0.3 with high 0.1 reports the
        // ordering error rather than the out-of-range value.
        ValidateHighGreaterThanLow(lowIntensityInA, highIntensityInA);
        ValidateIntensityWithinRange(lowIntensityInA);
        ValidateIntensityWithinRange(highIntensityInA);
    }

    private static void ValidateHighGreaterThanLow(Maybe<double> lowIntensityInA, Maybe<double> highIntensityInA)
    {
        // This applies only when both thresholds hold a value. Equal values are rejected, so low
        // 0.1 with high 0.1 throws.
        if (highIntensityInA.HasValue && lowIntensityInA.HasValue && highIntensityInA.Value <= lowIntensityInA.Value)
        {
            Log.Critical($"High intensity must be greater than low intensity for {nameof(DielectricRamp)}");
            throw new DomainException(HighIntensityMustBeGreaterThanLowIntensity);
        }
    }

    private void ValidateIntensityWithinRange(Maybe<double> intensityInA)
    {
        if (intensityInA.HasValue)
        {
            // The bounds are inclusive, so 0.0 and 0.2 pass and 0.21 or any negative value throws.
            if (intensityInA.Value < 0.0 || intensityInA.Value > IntensityMax)
            {
                Log.Critical($"Invalid intensity value: {intensityInA.Value} for {nameof(DielectricRamp)}. Value must be between {0.0} and {IntensityMax}.");
                throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, intensityInA.Value, 0.0, IntensityMax));
            }
        }
    }

    private void ValidateVoltageValues(int startingVoltageInVolt, int nominalVoltageInVolt)
    {
        // Equal voltages pass, for example 1000 and 1000. Starting 1200 with nominal 1000 throws
        // here even though both lie within 40..5350.
        ValidateNominalVoltageGreaterThanOrEqualToStartingVoltage(startingVoltageInVolt, nominalVoltageInVolt);
        ValidateStartingVoltage(startingVoltageInVolt);
        ValidateNominalVoltage(nominalVoltageInVolt);
    }

    private void ValidateNominalVoltageGreaterThanOrEqualToStartingVoltage(int startingVoltageInVolt, int nominalVoltageInVolt)
    {
        if (nominalVoltageInVolt < startingVoltageInVolt)
        {
            Log.Critical($"Nominal voltage must be greater than or equal to starting voltage for {nameof(DielectricRamp)}");
            throw new DomainException(NominalVoltageMustBeGreaterThanOrEqualToStartingVoltage);
        }
    }

    private void ValidateStartingVoltage(int startingVoltage)
    {
        // The bounds are inclusive: 40 and 5350 pass, while 39 and 5351 throw.
        if (startingVoltage < StartingVoltageMin || startingVoltage > StartingVoltageMax)
        {
            Log.Critical($"Invalid starting voltage value: {startingVoltage} for {nameof(DielectricRamp)}. Value must be between {StartingVoltageMin} and {StartingVoltageMax}.");
            throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, startingVoltage, StartingVoltageMin, StartingVoltageMax));
        }
    }

    private void ValidateNominalVoltage(int nominalVoltage)
    {
        if (nominalVoltage < NominalVoltageMin || nominalVoltage > NominalVoltageMax)
        {
            Log.Critical($"Invalid nominal voltage value: {nominalVoltage} for {nameof(DielectricRamp)}. Value must be between {NominalVoltageMin} and {NominalVoltageMax}.");
            throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, nominalVoltage, NominalVoltageMin, NominalVoltageMax));
        }
    }

    /// <summary>
    /// Each phase is checked against the public Min/Max properties, which build fresh TimeSpans
    /// from the second constants on every read.
    /// </summary>
    private void ValidateStopCriterionDuration(TimeSpan rampUpDuration, TimeSpan rampDownDuration, TimeSpan testDuration)
    {
        ValidateStopCriterionDurationWithinRange(rampUpDuration, RampUpDurationMin, RampUpDurationMax);
        ValidateStopCriterionDurationWithinRange(rampDownDuration, RampDownDurationMin, RampDownDurationMax);
        ValidateStopCriterionDurationWithinRange(testDuration, TestDurationMin, TestDurationMax);
    }

    private void ValidateStopCriterionDurationWithinRange(TimeSpan duration, TimeSpan durationMin, TimeSpan durationMax)
    {
        // TimeSpan comparison keeps sub-second precision, so 0.5 s fails the 1 s minimum and 60.5
        // s fails a 60 s maximum.
        if (duration < durationMin || duration > durationMax)
        {
            Log.Critical($"Invalid duration value: {duration} for {nameof(DielectricRamp)}. Value must be between {durationMin} and {durationMax}.");
            throw new DomainException(string.Format(ValueMustBeBetweenMinAndMax, duration, durationMin, durationMax));
        }
    }

    private void ValidateMaxDuration(TimeSpan rampUpDuration, TimeSpan rampDownDuration, TimeSpan testDuration)
    {
        // The three phases are summed before their own ranges are checked, and a total of exactly
        // 300 s passes because the test is strictly greater. With every phase inside its range the
        // sum cannot exceed 300 s. So this throws only when some phase is also above its maximum,
        // and its message is then the one the caller sees.
        var totalDuration = rampUpDuration + rampDownDuration + testDuration;
            var maxDuration = TimeSpan.FromMinutes(MaxTotalDurationInMinutes);

            if (totalDuration > maxDuration)
            {
                Log.Critical($"Total duration exceeds maximum allowed duration for {nameof(DielectricRamp)}. Total duration: {totalDuration}, Max duration: {maxDuration}.");
                // The message states the limit in minutes; the computed total appears only in the
                // log entry.
                throw new DomainException(string.Format(TotalDurationInMinutesExceedsLimit, MaxTotalDurationInMinutes));
            }
    }

    public Maybe<double> LowIntensity => LowIntensityImplementation;
    public Maybe<double> HighIntensity => HighIntensityImplementation;
    public int StartingVoltage => StartingVoltageImplementation;
    public int NominalVoltage => NominalVoltageImplementation;

    /// <summary>
    /// This is always Timer; no constructor argument changes it.
    /// </summary>
    public StopCriterionType StopCriterionType => StopCriterionType.Timer;

    public TimeSpan RampUpDuration => RampUpDurationImplementation;
    public TimeSpan RampDownDuration => RampDownDurationImplementation;
    public TimeSpan TestDuration => TestDurationImplementation;

    public TimeSpan RampUpDurationMin => TimeSpan.FromSeconds(RampUpDurationMinInSeconds);
    public TimeSpan RampUpDurationMax => TimeSpan.FromSeconds(RampUpDurationMaxInSeconds);

    public TimeSpan RampDownDurationMin => TimeSpan.FromSeconds(RampDownDurationMinInSeconds);
    public TimeSpan RampDownDurationMax => TimeSpan.FromSeconds(RampDownDurationMaxInSeconds);

    public TimeSpan TestDurationMin => TimeSpan.FromSeconds(TestDurationMinInSeconds);
    public TimeSpan TestDurationMax => TimeSpan.FromSeconds(TestDurationMaxInSeconds);

    /// <summary>
    /// These return the private limit constants unchanged, the same values the constructor's checks
    /// use.
    /// </summary>
    public double IntensityThresholdMin => IntensityMin;
    public double IntensityThresholdMax => IntensityMax;
    public int StartingVoltageThresholdMin => StartingVoltageMin;
    public int StartingVoltageThresholdMax => StartingVoltageMax;
    public int NominalVoltageThresholdMin => NominalVoltageMin;
    public int NominalVoltageThresholdMax => NominalVoltageMax;

    /// <summary>
    /// Going through the normal constructor means the defaults pass the same validation as any
    /// other input.
    /// </summary>
    public static DielectricRamp CreateWithDefaults() => new(
        lowIntensityInA: Maybe.From(DefaultLowIntensity),
        highIntensityInA: Maybe.From(DefaultHighIntensity),
        startingVoltageInVolt: DefaultStartingVoltage,
        nominalVoltageInVolt: DefaultNominalVoltage,
        rampUpDuration: TimeSpan.FromSeconds(DefaultRampUpDurationInSeconds),
        rampDownDuration: TimeSpan.FromSeconds(DefaultRampDownDurationInSeconds),
        testDuration: TimeSpan.FromSeconds(DefaultTestDurationInSeconds));
}

/*
 * Holds one executed power socket test, with the same readings as the power clamp result but
 * PowerSocket settings.
 */
using Common;
using Domain.Models.SingleTests;


namespace Domain.Models.History.SingleTestResults;


/// <summary>
/// The base receives the name "PowerSocket" and its test type; any reading here may be an empty
/// Maybe.
/// </summary>
public record PowerSocketResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    PowerSocket Settings,
    Maybe<double> ApparentPowerInVoltAmpere,
    Maybe<double> ActivePowerInWatt,
    Maybe<double> CurrentInAmpere,
    Maybe<double> VoltageLineNeutralInVolt,
    Maybe<double> FrequencyInHertz,
    Maybe<double> PowerFactor,
    Maybe<double> CosineOfPhaseShift,
    Maybe<double> TotalHarmonicDistortionVoltage,
    Maybe<double> TotalHarmonicDistortionCurrent,
    Maybe<TimeSpan> ElapsedTime) : SingleTestResult(nameof(SingleTestType.PowerSocket), Description, SingleTestType.PowerSocket, Status, ExecutedAt)
{
    /// <summary>
    /// Names apparent power as the highlighted reading, returning the property name string rather
    /// than the measured value.
    /// </summary>
    public override string HighlightedPropertyName => nameof(ApparentPowerInVoltAmpere);
}

/*
 * Holds one executed power clamp test with its settings and optional electrical readings.
 */
using Common;
using Domain.Models.SingleTests;


namespace Domain.Models.History.SingleTestResults;


/// <summary>
/// Passes the base the fixed name "PowerClamp" and the matching test type; each reading is a Maybe,
/// so an absent value stays empty rather than becoming a number.
/// </summary>
public record PowerClampResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    PowerClamp Settings,
    Maybe<double> ApparentPowerInVoltAmpere,
    Maybe<double> ActivePowerInWatt,
    Maybe<double> CurrentInAmpere,
    Maybe<double> VoltageLineNeutralInVolt,
    Maybe<double> FrequencyInHertz,
    Maybe<double> PowerFactor,
    Maybe<double> CosineOfPhaseShift,
    Maybe<double> TotalHarmonicDistortionVoltage,
    Maybe<double> TotalHarmonicDistortionCurrent,
    Maybe<TimeSpan> ElapsedTime) : SingleTestResult(nameof(SingleTestType.PowerClamp), Description, SingleTestType.PowerClamp, Status, ExecutedAt)
{
    /// <summary>
    /// Yields the property's name, not its value, marking apparent power as the highlighted
    /// reading.
    /// </summary>
    public override string HighlightedPropertyName => nameof(ApparentPowerInVoltAmpere);
}

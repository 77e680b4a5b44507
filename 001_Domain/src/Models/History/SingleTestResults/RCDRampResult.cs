/*
 * Stores one RCD ramp test outcome: settings, status, run time and optional Maybe readings,
 * including the trip current and the trip duration; the base gets the type as both enum and nameof
 * string "RCDRamp".
 */
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

public record RCDRampResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    RCDRamp Settings,
    Maybe<double> TripCurrentInAmpere,
    Maybe<double> VoltageBetweenLineAndNeutralInVolt,
    Maybe<double> VoltageBetweenLineAndEarthInVolt,
    Maybe<double> VoltageBetweenNeutralAndEarthInVolt,
    Maybe<double> FrequencyInHertz,
    Maybe<double> FaultVoltageInVolt,
    Maybe<TimeSpan> TripDuration) : SingleTestResult(nameof(SingleTestType.RCDRamp), Description, SingleTestType.RCDRamp, Status, ExecutedAt)
{
    /// <summary>
    /// Highlights the trip current, whereas the pulse result highlights its trip duration.
    /// </summary>
    public override string HighlightedPropertyName => nameof(TripCurrentInAmpere);
}

/*
 * Stores one RCD pulse test outcome with its settings, status, run time and optional Maybe
 * readings, and adds a measured trip duration to the fields the no-trip result carries.
 */
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

public record RCDPulseResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    RCDPulse Settings,
    Maybe<double> VoltageBetweenLineAndNeutralInVolt,
    Maybe<double> VoltageBetweenLineAndEarthInVolt,
    Maybe<double> VoltageBetweenNeutralAndEarthInVolt,
    Maybe<double> FrequenceInHertz,
    Maybe<double> FaultVoltageInVolt,
    Maybe<TimeSpan> TripDuration) : SingleTestResult(nameof(SingleTestType.RCDPulse), Description, SingleTestType.RCDPulse, Status, ExecutedAt)
{
    /// <summary>
    /// nameof keeps this string matched to the TripDuration property if that property is renamed.
    /// </summary>
    public override string HighlightedPropertyName => nameof(TripDuration);
}

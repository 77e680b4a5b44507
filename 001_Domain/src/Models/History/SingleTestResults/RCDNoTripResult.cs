/*
 * Stores one RCD no-trip test outcome: settings, status, run time and voltage, frequency and
 * fault-voltage readings, each optional as Maybe.
 */
using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

public record RCDNoTripResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    RCDNoTrip Settings,
    Maybe<double> VoltageBetweenLineAndNeutralInVolts,
    Maybe<double> VoltageBetweenLineAndEarthInVolts,
    Maybe<double> VoltageBetweenNeutralAndEarthInVolts,
    Maybe<double> FrequenceInHertz,
    Maybe<double> FaultVoltageInVolt) : SingleTestResult(nameof(SingleTestType.RCDNoTrip), Description, SingleTestType.RCDNoTrip, Status, ExecutedAt)
{
    /// <summary>
    /// Returns an empty name, unlike the pulse and ramp results, which each name one of their own
    /// properties here.
    /// </summary>
    public override string HighlightedPropertyName => string.Empty;
}

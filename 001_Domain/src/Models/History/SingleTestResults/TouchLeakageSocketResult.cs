using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Passes its own name and SingleTestType to the base; InputVoltageFrequencyInHertz precedes
/// InputVoltageInVolt here, the reverse of the tripod record, so positional calls differ.
/// </summary>
public record TouchLeakageSocketResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    TouchLeakageSocket Settings,
    Maybe<double> MaximumCurrentInAmpere,
    Maybe<double> AlternatingCurrentInAmpere,
    Maybe<double> DirectCurrentInAmpere,
    Maybe<double> CurrentPeakInAmpere,
    Maybe<double> InputVoltageFrequencyInHertz,
    Maybe<double> InputVoltageInVolt
) : SingleTestResult(nameof(SingleTestType.TouchLeakageSocket), Description, SingleTestType.TouchLeakageSocket, Status, ExecutedAt)
{
    public override string HighlightedPropertyName => nameof(MaximumCurrentInAmpere);
}

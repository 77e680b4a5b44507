using Common;
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Passes its own name and SingleTestType to the base; InputVoltageInVolt precedes
/// InputVoltageFrequencyInHertz here, the reverse of the socket record.
/// </summary>
public record TouchLeakageTripodResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    TouchLeakageTripod Settings,
    Maybe<double> MaximumCurrentInAmpere,
    Maybe<double> AlternatingCurrentInAmpere,
    Maybe<double> DirectCurrentInAmpere,
    Maybe<double> CurrentPeakInAmpere,
    Maybe<double> InputVoltageInVolt,
    Maybe<double> InputVoltageFrequencyInHertz
) : SingleTestResult(nameof(SingleTestType.TouchLeakageTripod), Description, SingleTestType.TouchLeakageTripod, Status, ExecutedAt)
{
    public override string HighlightedPropertyName => nameof(MaximumCurrentInAmpere);
}

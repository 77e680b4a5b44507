using Common;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Passes its own name and SingleTestType to the base, so a wrapping MeasureResult is tagged as a
/// phase rotation.
/// </summary>
public record PhaseRotationResult(
    string Description,
    MeasureStatus Status,
    DateTime ExecutedAt,
    Maybe<string> PhaseRotation,
    Maybe<double> U12InVolt,
    Maybe<double> U23InVolt,
    Maybe<double> U31InVolt,
    Maybe<double> FrequencyInHertz
) : SingleTestResult(nameof(Models.SingleTests.SingleTestType.PhaseRotation), Description, Models.SingleTests.SingleTestType.PhaseRotation, Status, ExecutedAt)
{
    public override string HighlightedPropertyName => nameof(PhaseRotation);
}

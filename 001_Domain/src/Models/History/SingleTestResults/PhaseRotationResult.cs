using Common;

namespace Domain.Models.History.SingleTestResults;

/// <summary>
/// Passes default for Name and SingleTestType to the base, so both always hold their default values
/// here.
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
) : SingleTestResult(default, Description, default, Status, ExecutedAt)
{
    public override string HighlightedPropertyName => nameof(PhaseRotation);
}

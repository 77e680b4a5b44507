/*
 * Top-level outcome of one visual inspection run, holding its name, description, execution time
 * and first-level instruction results. Status is computed once in the constructor by picking the
 * most dominant status among the children, a different rule from the lower levels' all-or-mixed
 * checks.
 */
using System.Text;

namespace Domain.Models.History.VisualInspections;

public record VisualInspectionResult
{
    public VisualInspectionResult(
        string name,
        string description,
        DateTime executedAt,
        IEnumerable<FirstLevelInstructionResult> instructionsResults)
    {
        Name = name;
        Description = description;
        ExecutedAt = executedAt;

        // The sequence is kept as passed, and EvaluateStatus reads it again, so a lazy sequence is
        // enumerated more than once.
        InstructionsResults = instructionsResults;
        Status = EvaluateStatus(instructionsResults);
    }

    public string Name { get; }

    public string Description { get; }

    public MeasureStatus Status { get; }

    public DateTime ExecutedAt { get; }

    public IEnumerable<FirstLevelInstructionResult> InstructionsResults { get; }

    private static void Validate(IEnumerable<FirstLevelInstructionResult> instructionsResults)
    {
        if (instructionsResults == null)
        {
            throw new ArgumentNullException(nameof(instructionsResults));
        }

        if (!instructionsResults.Any())
        {
            throw new ArgumentException("Instructions cannot be empty.", nameof(instructionsResults));
        }
    }

    private static MeasureStatus EvaluateStatus(
        IEnumerable<FirstLevelInstructionResult> results)
    {
        if (results == null || !results.Any())
        {
            return MeasureStatus.NotApplicable;
        }

        // Distinct collapses repeats, e.g. three Success and one NotPerformed become {Success,
        // NotPerformed}.
        var evaluatedStatuses = results
                                .Select(i => i.Status)
                                .Distinct()
                                .ToArray();

        return SelectDominantStatusAmong(evaluatedStatuses);
    }

    private static MeasureStatus SelectDominantStatusAmong(
        IEnumerable<MeasureStatus> evaluatedStatuses)
    {
        // Walks the dominance list and returns the first status present: {Success, NotPerformed}
        // gives NotPerformed and {Success, NotApplicable} gives Success, whereas at the lower
        // levels either mix would become Performed.
        foreach (var status in GetStatusesOrderedByDominance())
        {
            if (evaluatedStatuses.Contains(status))
            {
                return status;
            }
        }
        // Reached only if no present status is among the five listed.
        throw new InvalidOperationException("No dominant status found. Not supposed to get here.");
    }

    private static MeasureStatus[] GetStatusesOrderedByDominance()
    {
        return [MeasureStatus.Failed,
                MeasureStatus.NotPerformed,
                MeasureStatus.Performed,
                MeasureStatus.Success,
                MeasureStatus.NotApplicable];
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(nameof(VisualInspectionResult) + " { ");
        if (PrintMembers(sb))
        {
            sb.Append(' ');
        }
        sb.Append('}');
        return sb.ToString();
    }
}

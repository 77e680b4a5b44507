/*
 * Records one automatic script run with its name, description, time and measure results, plus an
 * overall status derived once in the constructor. The distinct statuses of the results are checked
 * against a fixed dominance list, and the first match wins, so any Failed result makes the whole
 * script Failed.
 */
using System.Text.Json.Serialization;

namespace Domain.Models.History;

public record AutomaticScriptResult
{
    private string? name;
    private string? description;
    /// <summary>
    /// Set only by the constructor from the sequence passed there, and not recomputed when
    /// MeasureResults is replaced later through init or a with-expression.
    /// </summary>
    private readonly MeasureStatus status;
    private DateTime executedAt;
    private readonly IEnumerable<MeasureResult> measureResults;

    public string? Name { get => name; set => name = value; }

    public string? Description { get => description; set => description = value; }

    public MeasureStatus Status => status;

    public DateTime ExecutedAt { get => executedAt; set => executedAt = value; }

    public IEnumerable<MeasureResult> MeasureResults
    {
        get => measureResults;
        init => measureResults = value;
    }

    public AutomaticScriptResult(string name, string description, DateTime executedAt, IEnumerable<MeasureResult> measureResults)
    {
        Name = name;
        Description = description;
        ExecutedAt = executedAt;
        MeasureResults = measureResults;
        status = EvaluateStatus(measureResults);
    }

    #region Private Statics

    private static MeasureStatus EvaluateStatus(IEnumerable<MeasureResult> results)
    {
        // A null sequence fails here in Select before any status is chosen.
        return SelectDominantStatusAmong(results.Select(i => i.Status).Distinct().ToArray());
    }

    private static MeasureStatus SelectDominantStatusAmong(IEnumerable<MeasureStatus> evaluatedStatuses)
    {
        // Example: statuses Success, Performed, Success reduce to Success and Performed, and the
        // scan through Failed, Aborted, NotPerformed and Performed stops at Performed.
        var statusesByDominanceOrder = GetStatusesOrderedByDominance();
        foreach (var status in statusesByDominanceOrder)
            if (evaluatedStatuses.Contains(status))
                return status;

        // Reached when the sequence is empty or none of its statuses is in the dominance list.
        throw new InvalidOperationException("No dominant status found. Not supposed to get here.");
    }

    private static MeasureStatus[] GetStatusesOrderedByDominance() => [
        MeasureStatus.Failed,
        MeasureStatus.Aborted,
        MeasureStatus.NotPerformed,
        MeasureStatus.Performed,
        MeasureStatus.Success,
        MeasureStatus.NotApplicable
    ];

    #endregion
}

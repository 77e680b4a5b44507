/*
 * Base record for single-test results; the derived records shown pass their own test type's name
 * as Name.
 */
using Domain.Models.SingleTests;

namespace Domain.Models.History.SingleTestResults;

public abstract record SingleTestResult(
    string Name,
    string Description,
    SingleTestType SingleTestType,
    MeasureStatus Status,
    DateTime ExecutedAt
)
{
    /// <summary>
    /// Each derived record returns nameof one of its own properties, such as
    /// MaximumCurrentInAmpere.
    /// </summary>
    public abstract string HighlightedPropertyName { get; }
}

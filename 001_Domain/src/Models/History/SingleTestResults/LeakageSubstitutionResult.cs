/*
 * Holds one substitution leakage test outcome. It pairs the settings used with optional current,
 * power, line-neutral voltage and elapsed-time readings under the shared SingleTestResult base.
 */
using Common;

namespace Domain.Models.History.SingleTestResults
{
    /// <summary>
    /// nameof turns the enum member into the string "LeakageSubstitution", so the name and the enum
    /// value passed to the base come from the same member.
    /// </summary>
    public record LeakageSubstitutionResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        Models.SingleTests.LeakageSubstitution Settings,
        Maybe<double> CurrentInAmpere,
        Maybe<double> PowerInWatt,
        Maybe<double> VoltageLineNeutralInVolt,
        Maybe<TimeSpan> ElapsedTime)
        : SingleTestResult(nameof(Models.SingleTests.SingleTestType.LeakageSubstitution), Description, Models.SingleTests.SingleTestType.LeakageSubstitution, Status, ExecutedAt)
    {
        public override string HighlightedPropertyName
        {
            get
            {
                return "CurrentInAmpere";
            }
        }
    }
}

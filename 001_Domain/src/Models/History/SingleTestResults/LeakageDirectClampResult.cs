/*
 * Holds one direct clamp leakage test outcome. It pairs the settings used with optional current,
 * power, line-neutral voltage and elapsed-time readings, and passes the test type to
 * SingleTestResult as both its enum name and its value.
 */
using Common;

namespace Domain.Models.History.SingleTestResults
{
    public record LeakageDirectClampResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        Models.SingleTests.LeakageDirectClamp Settings,
        Maybe<double> CurrentInAmpere,
        Maybe<double> PowerInWatt,
        Maybe<double> VoltageLineNeutralInVolt,
        Maybe<TimeSpan> ElapsedTime)
        : SingleTestResult(nameof(Models.SingleTests.SingleTestType.LeakageDirectClamp), Description, Models.SingleTests.SingleTestType.LeakageDirectClamp, Status, ExecutedAt)
    {
        public override string HighlightedPropertyName
        {
            get
            {
                // This is a plain literal, so it must be edited by hand if CurrentInAmpere is
                // renamed.
                return "CurrentInAmpere";
            }
        }
    }
}

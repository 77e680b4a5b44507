/*
 * Holds one direct socket leakage test outcome. It pairs the settings used with optional current,
 * power, line-neutral voltage and elapsed-time readings, and reports the LeakageDirectSocket test
 * type to the shared SingleTestResult base.
 */
using Common;

namespace Domain.Models.History.SingleTestResults
{
    public record LeakageDirectSocketResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        Models.SingleTests.LeakageDirectSocket Settings,
        Maybe<double> CurrentInAmpere,
        Maybe<double> PowerInWatt,
        Maybe<double> VoltageLineNeutralInVolt,
        Maybe<TimeSpan> ElapsedTime)
        : SingleTestResult(nameof(Models.SingleTests.SingleTestType.LeakageDirectSocket), Description, Models.SingleTests.SingleTestType.LeakageDirectSocket, Status, ExecutedAt)
    {
        public override string HighlightedPropertyName
        {
            get
            {
                // This must match the CurrentInAmpere property name exactly. Unlike the nameof in
                // the base call, it will not follow a rename.
                return "CurrentInAmpere";
            }
        }
    }
}

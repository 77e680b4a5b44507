/*
 * Holds one line impedance test outcome. It pairs the settings used with optional readings for
 * impedance, short-circuit current, resistance, inductance, and initial input voltage and
 * frequency, registered with SingleTestResult under the LineImpedance type.
 */
using Common;

namespace Domain.Models.History.SingleTestResults
{
    public record LineImpedanceResult(
        string Description,
        MeasureStatus Status,
        DateTime ExecutedAt,
        Models.SingleTests.LineImpedance Settings,
        Maybe<double> ImpedanceInOhm,
        Maybe<double> ShortCircuitCurrentInAmpere,
        Maybe<double> ResistanceInOhm,
        Maybe<double> InductanceInHenry,
        Maybe<double> InitialInputVoltageInVolt,
        Maybe<double> InitialInputVoltageFrequenceInHertz)
        : SingleTestResult(nameof(Models.SingleTests.SingleTestType.LineImpedance), Description, Models.SingleTests.SingleTestType.LineImpedance, Status, ExecutedAt)
    {
        public override string HighlightedPropertyName
        {
            get
            {
                // This is a literal rather than nameof, so it must be changed by hand if
                // ImpedanceInOhm is renamed.
                return "ImpedanceInOhm";
            }
        }
    }
}

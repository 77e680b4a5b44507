/*
 * Builds display rows for a differential leakage measurement taken with a clamp. The constructor
 * takes the typed result and its settings from MeasureResult. Results then yields four measured
 * rows, and Settings yields three or four label/value pairs, each from one private helper. The
 * highlight flag is fixed per row rather than read from the result: the current row is always
 * highlighted and the others never are.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
    public class LeakageDifferentialClampResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed result fixed at construction; the four result rows read from it.
        /// </summary>
        private readonly LeakageDifferentialClampResult leakageDifferentialClampResult;
        /// <summary>
        /// Settings carried by the result; they hold the current thresholds and the stop criterion.
        /// </summary>
        private readonly LeakageDifferentialClamp settings;

        /// <summary>
        /// The base constructor must have set MeasureResult before GetResult is called; Name is
        /// then replaced by the result's name.
        /// </summary>
        public LeakageDifferentialClampResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
            : base(measureResult, dateTimeHumanizer)
        {
            leakageDifferentialClampResult = MeasureResult.GetResult<LeakageDifferentialClampResult>();
            Name = leakageDifferentialClampResult.Name;
            settings = leakageDifferentialClampResult.Settings;
        }

        /// <summary>
        /// Rows come in this order: current, power, line-neutral voltage, elapsed time. Each read
        /// calls the helpers again and returns a new array.
        /// </summary>
        protected override IEnumerable<ResultItem> Results =>
        [
            GetCurrentLeakage(),
            GetPower(),
            GetVoltageLineNeutral(),
            GetElapsedTime()
        ];

        /// <summary>
        /// Low limit, high limit and stop criterion always appear, in that order. A Timer criterion
        /// appends the duration last, so the list has three or four entries.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                var resource = new List<KeyValuePair<string, string>>
                {
                    GetLowLimitIntensity(),
                    GetHighLimitIntensity(),
                    GetStopCriterion()
                };

                if (settings.StopCriterionType is Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
                {
                    resource.Add(GetDuration());
                }

                return resource;
            }
        }

        /// <summary>
        /// The local name is the display label, not a property name. Passing true makes this the
        /// only highlighted row.
        /// </summary>
        private ResultItem GetCurrentLeakage()
        {
            var name = Languages.Resources.Current;
            var value = Humanize(leakageDifferentialClampResult.CurrentInAmpere, Resources.AmpereSymbolUpperCase);

            return new ResultItem(name, value, true);
        }

        private ResultItem GetPower()
        {
            var name = Languages.Resources.Power;
            // Power is labelled with PowerSymbolUpperCase.
            var value = Humanize(leakageDifferentialClampResult.PowerInWatt, Resources.PowerSymbolUpperCase);

            return new ResultItem(name, value, false);
        }

        private ResultItem GetVoltageLineNeutral()
        {
            var name = Languages.Resources.VoltageLineNeutral;
            var value = Humanize(leakageDifferentialClampResult.VoltageLineNeutralInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(name, value, false);
        }

        private ResultItem GetElapsedTime()
        {
            var name = Languages.Resources.ElapsedTime;
            // Elapsed time is humanized without a unit.
            var value = Humanize(leakageDifferentialClampResult.ElapsedTime);

            return new ResultItem(name, value, false);
        }

        private KeyValuePair<string, string> GetLowLimitIntensity()
        {
            // The threshold uses the same ampere symbol as the measured current.
            var value = Humanize(settings.LowThresholdCurrent, Resources.AmpereSymbolUpperCase);

            return new KeyValuePair<string, string>(Languages.Resources.LowLimitIntensity, value);
        }

        private KeyValuePair<string, string> GetHighLimitIntensity()
        {
            var value = Humanize(settings.HighThresholdCurrent, Resources.AmpereSymbolUpperCase);

            return new KeyValuePair<string, string>(Languages.Resources.HighLimitIntensity, value);
        }

        private KeyValuePair<string, string> GetStopCriterion()
        {
            // Shows the stop criterion type itself; whether a duration follows is decided in
            // Settings.
            var value = Humanize(settings.StopCriterionType);

            return new KeyValuePair<string, string>(Languages.Resources.StopCriterion, value);
        }

        private KeyValuePair<string, string> GetDuration()
        {
            var value = Humanize(settings.StopCriterionDuration);

            return new KeyValuePair<string, string>(Languages.Resources.Duration, value);
        }
    }
}

/*
 * Builds display rows for a differential leakage measurement taken through a socket. The
 * constructor takes the typed result and its settings from MeasureResult. Results always yields
 * four rows, and the current row is the only one highlighted. Settings depends on two settings
 * values: the L-N inversion flag decides whether a delay row appears, and a Timer stop criterion
 * decides whether a duration row appears. This gives four to six label/value pairs, each built by
 * one private helper.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
    public class LeakageDifferentialSocketResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed result taken at construction; the measured rows read from it.
        /// </summary>
        private readonly LeakageDifferentialSocketResult leakageDifferentialSocketResult;
        /// <summary>
        /// Settings carried by the result; Settings branches on its LN_Inversion and
        /// StopCriterionType members.
        /// </summary>
        private readonly LeakageDifferentialSocket settings;

        /// <summary>
        /// Relies on the base constructor having set MeasureResult; Name comes from the typed
        /// result.
        /// </summary>
        public LeakageDifferentialSocketResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
            : base(measureResult, dateTimeHumanizer)
        {
            leakageDifferentialSocketResult = MeasureResult.GetResult<LeakageDifferentialSocketResult>();
            Name = leakageDifferentialSocketResult.Name;
            settings = leakageDifferentialSocketResult.Settings;
        }

        /// <summary>
        /// Current, power, line-neutral voltage, elapsed time, in that order, rebuilt on every
        /// read.
        /// </summary>
        protected override IEnumerable<ResultItem> Results =>
        [
            GetCurrentLeakage(),
            GetPower(),
            GetVoltageLineNeutral(),
            GetElapsedTime()
        ];

        /// <summary>
        /// The order is low limit, high limit, inversion, then the delay if inversion is on, then
        /// stop criterion, then the duration if the criterion is Timer. Inversion off with a
        /// non-timer criterion gives four entries; both on gives six.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                var resource = new List<KeyValuePair<string, string>>
                {
                    GetLowLimitIntensity(),
                    GetHighLimitIntensity(),
                    GetLN_Inversion(),
                };

                // The delay row appears only when inversion is enabled and sits directly after the
                // inversion row.
                if (settings.LN_Inversion)
                {
                    resource.Add(GetDelay());
                }

                // Added here, not in the initializer, so that an optional delay falls between
                // inversion and stop criterion.
                resource.Add(GetStopCriterion());

                if (settings.StopCriterionType is Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
                {
                    resource.Add(GetDuration());
                }

                return resource;
            }
        }

        private ResultItem GetCurrentLeakage()
        {
            var name = Languages.Resources.Current;
            // The unit is the literal "A" here, while the threshold rows below use
            // AmpereSymbolUpperCase.
            var value = Humanize(leakageDifferentialSocketResult.CurrentInAmpere, "A");

            // true makes current the one highlighted row.
            return new ResultItem(name, value, true);
        }

        private ResultItem GetPower()
        {
            var name = Languages.Resources.Power;
            var value = Humanize(leakageDifferentialSocketResult.PowerInWatt, "W");

            return new ResultItem(name, value, false);
        }

        private ResultItem GetVoltageLineNeutral()
        {
            var name = Languages.Resources.VoltageLineNeutral;
            var value = Humanize(leakageDifferentialSocketResult.VoltageLineNeutralInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(name, value, false);
        }

        private ResultItem GetElapsedTime()
        {
            var name = Languages.Resources.ElapsedTime;
            var value = Humanize(leakageDifferentialSocketResult.ElapsedTime);

            return new ResultItem(name, value, false);
        }

        private KeyValuePair<string, string> GetLowLimitIntensity()
        {
            var value = Humanize(settings.LowThresholdCurrent, Resources.AmpereSymbolUpperCase);

            return new KeyValuePair<string, string>(Languages.Resources.LowLimitIntensity, value);
        }

        private KeyValuePair<string, string> GetHighLimitIntensity()
        {
            var value = Humanize(settings.HighThresholdCurrent, Resources.AmpereSymbolUpperCase);

            return new KeyValuePair<string, string>(Languages.Resources.HighLimitIntensity, value);
        }

        private KeyValuePair<string, string> GetLN_Inversion()
        {
            // The flag is shown as localized Enabled/Disabled text rather than through Humanize.
            var value = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;

            return new KeyValuePair<string, string>(Languages.Resources.LN_Inversion, value);
        }

        private KeyValuePair<string, string> GetDelay()
        {
            // Built only when LN_Inversion is true.
            var value = Humanize(settings.Delay);

            return new KeyValuePair<string, string>(Languages.Resources.Delay, value);
        }

        private KeyValuePair<string, string> GetStopCriterion()
        {
            var value = Humanize(settings.StopCriterionType);

            return new KeyValuePair<string, string>(Languages.Resources.StopCriterion, value);
        }

        private KeyValuePair<string, string> GetDuration()
        {
            // Built only when Settings sees a Timer stop criterion.
            var value = Humanize(settings.StopCriterionDuration);

            return new KeyValuePair<string, string>(Languages.Resources.Duration, value);
        }
    }
}

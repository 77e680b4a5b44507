/*
 * Builds display rows for a direct leakage measurement taken through a socket. The constructor
 * takes the typed result and its settings from MeasureResult. Results yields four measured rows,
 * and only the current row is highlighted. Settings lists the thresholds, the leakage standard and
 * the L-N inversion state, then a delay row when inversion is on. It always ends with both stop
 * criterion and duration, giving six or seven label/value pairs.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
    public class LeakageDirectSocketResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed result taken at construction; the measured rows read from it.
        /// </summary>
        private readonly LeakageDirectSocketResult leakageDirectSocketResult;
        /// <summary>
        /// Settings carried by the result; its LN_Inversion flag controls whether a delay row is
        /// shown.
        /// </summary>
        private readonly LeakageDirectSocket settings;

        /// <summary>
        /// Depends on MeasureResult set by the base constructor; Name is taken from the typed
        /// result.
        /// </summary>
        public LeakageDirectSocketResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
            : base(measureResult, dateTimeHumanizer)
        {
            leakageDirectSocketResult = MeasureResult.GetResult<LeakageDirectSocketResult>();
            Name = leakageDirectSocketResult.Name;
            settings = leakageDirectSocketResult.Settings;
        }

        /// <summary>
        /// Current, power, line-neutral voltage and elapsed time, in that order, recomputed on each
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
        /// The order is low limit, high limit, standard, inversion, an optional delay, stop
        /// criterion, duration. Duration is added regardless of the stop criterion type, so the
        /// list holds six entries, or seven with inversion enabled.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                var resource = new List<KeyValuePair<string, string>>
                {
                    GetLowLimitIntensity(),
                    GetHighLimitIntensity(),
                    GetLeakageStandard(),
                    GetLN_Inversion(),
                };

                // The delay row is shown only with inversion on, right after the inversion row.
                if (settings.LN_Inversion)
                {
                    resource.Add(GetDelay());
                }

                // Appended after the optional delay so the delay stays next to the inversion row.
                resource.Add(GetStopCriterion());
                resource.Add(GetDuration());

                return resource;
            }
        }

        private ResultItem GetCurrentLeakage()
        {
            var name = Languages.Resources.Current;
            // The unit here is the literal "A", while the threshold rows use
            // AmpereSymbolUpperCase.
            var value = Humanize(leakageDirectSocketResult.CurrentInAmpere, "A");

            // The fixed true makes current the only highlighted row.
            return new ResultItem(name, value, true);
        }

        private ResultItem GetPower()
        {
            var name = Languages.Resources.Power;
            var value = Humanize(leakageDirectSocketResult.PowerInWatt, "W");

            return new ResultItem(name, value, false);
        }

        private ResultItem GetVoltageLineNeutral()
        {
            var name = Languages.Resources.VoltageLineNeutral;
            var value = Humanize(leakageDirectSocketResult.VoltageLineNeutralInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(name, value, false);
        }

        private ResultItem GetElapsedTime()
        {
            var name = Languages.Resources.ElapsedTime;
            var value = Humanize(leakageDirectSocketResult.ElapsedTime);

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

        private KeyValuePair<string, string> GetLeakageStandard()
        {
            // The standard is humanized and labelled with the ContactCurrentEN60990 resource.
            var value = Humanize(settings.Standard);

            return new KeyValuePair<string, string>(Languages.Resources.ContactCurrentEN60990, value);
        }

        private KeyValuePair<string, string> GetLN_Inversion()
        {
            // The flag becomes localized Enabled/Disabled text rather than going through Humanize.
            var value = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;

            return new KeyValuePair<string, string>(Languages.Resources.LN_Inversion, value);
        }

        private KeyValuePair<string, string> GetDelay()
        {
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
            // Shown for every stop criterion type, since Settings adds it unconditionally.
            var value = Humanize(settings.StopCriterionDuration);

            return new KeyValuePair<string, string>(Languages.Resources.Duration, value);
        }
    }
}

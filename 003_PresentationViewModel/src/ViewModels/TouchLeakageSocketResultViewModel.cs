/*
 * Shows the result of a socket-based touch-leakage measurement. The constructor takes the typed
 * result and its settings from the base class's MeasureResult and sets Name, after the base
 * constructor has filled the shared properties. Results lists six readings, each formatted through
 * the inherited Humanize overloads. A reading is marked highlighted when the result's
 * HighlightedPropertyName matches that reading's property name. Settings builds labelled text for
 * the thresholds, standard, fault checks and stop criterion, and adds the delay and duration
 * entries only when the settings call for them.
 */
using System.Collections.Generic;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public class TouchLeakageSocketResultViewModel : SingleTestResultViewModel
    {
        #region fields

        /// <summary>
        /// Typed result, read once in the constructor; it is still null while the base constructor
        /// runs.
        /// </summary>
        private readonly TouchLeakageSocketResult touchLeakageSocketResult;
        private readonly TouchLeakageSocket settings;

        #endregion

        #region properties

        /// <summary>
        /// A new array is built on each access, so the highlight checks and formatting run again
        /// whenever the view reads the results. This order is the display order, apart from the
        /// highlighted reading, which moves to the front.
        /// </summary>
        protected override IEnumerable<ResultItem> Results => new[]
            {
            GetMaximumCurrent(),
            GetAlternatingCurrent(),
            GetDirectCurrent(),
            GetPeakCurrent(),
            GetInputVoltage(),
            GetInputVoltageFrequence()
        };

        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                // These seven entries are always present, in this order.
                var items = new List<KeyValuePair<string, string>>
                {
                    GetCurrentLimitAC(),
                    GetCurrentLimitDC(),
                    GetCurrentLimitMax(),
                    GetContactCurrentEN60990(),
                    GetPE_Fault(),
                    GetNeutralFault(),
                    GetLN_Inversion()
                };

                // The delay entry appears only when line/neutral inversion is enabled, and it
                // comes directly after the inversion's on/off entry.
                if (settings.LN_Inversion)
                    items.Add(GetDelay());

                items.Add(GetStopCriterion());

                // Duration appears only for the timer stop criterion. For example, inversion
                // enabled with a timer gives ten entries, and inversion disabled with a manual
                // stop gives eight.
                if (settings.StopCriterionType == StopCriterionType.Timer)
                    items.Add(GetDuration());

                return items;
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// The base constructor runs first and fills description, date and status; Name and the
        /// fields below are assigned only afterwards.
        /// </summary>
        public TouchLeakageSocketResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
        {
            touchLeakageSocketResult = MeasureResult.GetResult<TouchLeakageSocketResult>();
            Name = touchLeakageSocketResult.Name;
            settings = touchLeakageSocketResult.Settings;
        }
        #endregion

        #region methods

        private ResultItem GetMaximumCurrent()
        {
            var name = Resources.MaximumCurrent;
            // The current readings pass the literal unit "A", while the voltage reading below uses
            // the localized volt symbol.
            var value = Humanize(touchLeakageSocketResult.MaximumCurrentInAmpere, "A");
            // nameof yields the bare property name, so the stored HighlightedPropertyName must
            // equal it exactly; renaming the property changes this string and stops the match.
            var isHighlighted = touchLeakageSocketResult.HighlightedPropertyName == nameof(touchLeakageSocketResult.MaximumCurrentInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetAlternatingCurrent()
        {
            var name = Resources.AlternatingCurrent;
            var value = Humanize(touchLeakageSocketResult.AlternatingCurrentInAmpere, "A");
            var isHighlighted = touchLeakageSocketResult.HighlightedPropertyName == nameof(touchLeakageSocketResult.AlternatingCurrentInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetDirectCurrent()
        {
            var name = Resources.DirectCurrent;
            var value = Humanize(touchLeakageSocketResult.DirectCurrentInAmpere, "A");
            var isHighlighted = touchLeakageSocketResult.HighlightedPropertyName == nameof(touchLeakageSocketResult.DirectCurrentInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetPeakCurrent()
        {
            var name = Resources.PeakCurrent;
            var value = Humanize(touchLeakageSocketResult.CurrentPeakInAmpere, "A");
            var isHighlighted = touchLeakageSocketResult.HighlightedPropertyName == nameof(touchLeakageSocketResult.CurrentPeakInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetInputVoltage()
        {
            var name = Resources.InputVoltage;
            var value = Humanize(touchLeakageSocketResult.InputVoltageInVolt, Resources.VoltSymbolUpperCase);
            var isHighlighted = touchLeakageSocketResult.HighlightedPropertyName == nameof(touchLeakageSocketResult.InputVoltageInVolt);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetInputVoltageFrequence()
        {
            var name = Resources.InputVoltageFrequency;
            var value = Humanize(touchLeakageSocketResult.InputVoltageFrequencyInHertz, "Hz");
            var isHighlighted = touchLeakageSocketResult.HighlightedPropertyName == nameof(touchLeakageSocketResult.InputVoltageFrequencyInHertz);

            return new ResultItem(name, value, isHighlighted);
        }

        private KeyValuePair<string, string> GetCurrentLimitAC()
        {
            // The threshold settings use the localized ampere symbol as their unit.
            return new KeyValuePair<string, string>(Resources.CurrentLimitAC, Humanize(settings.ACThresholdCurrent, Resources.AmpereSymbolUpperCase));
        }

        private KeyValuePair<string, string> GetCurrentLimitDC()
        {
            return new KeyValuePair<string, string>(Resources.CurrentLimitDC, Humanize(settings.DCThresholdCurrent, Resources.AmpereSymbolUpperCase));
        }

        private KeyValuePair<string, string> GetCurrentLimitMax()
        {
            return new KeyValuePair<string, string>(Resources.CurrentLimitMax, Humanize(settings.MaxThresholdCurrent, Resources.AmpereSymbolUpperCase));
        }

        private KeyValuePair<string, string> GetContactCurrentEN60990()
        {
            return new KeyValuePair<string, string>(Resources.ContactCurrentEN60990, Humanize(settings.Standard));
        }

        /// <summary>
        /// Only reached when inversion is enabled; formatted through whichever inherited Humanize
        /// overload matches the type of Delay.
        /// </summary>
        private KeyValuePair<string, string> GetDelay()
        {
            return new KeyValuePair<string, string>(Resources.Delay, Humanize(settings.Delay));
        }

        private KeyValuePair<string, string> GetPE_Fault()
        {
            // Each boolean check is shown as localized Enabled or Disabled text.
            var state = settings.PE_Fault ? Resources.Enabled : Resources.Disabled;
            return new KeyValuePair<string, string>(Resources.PE_Fault, state);
        }

        private KeyValuePair<string, string> GetNeutralFault()
        {
            var state = settings.NeutralFault ? Resources.Enabled : Resources.Disabled;
            return new KeyValuePair<string, string>(Resources.NeutralFault, state);
        }

        private KeyValuePair<string, string> GetLN_Inversion()
        {
            var state = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;
            return new KeyValuePair<string, string>(Resources.LN_Inversion, state);
        }

        private KeyValuePair<string, string> GetStopCriterion()
        {
            // An unmapped stop criterion throws here, which makes reading the whole Settings list
            // throw.
            return new KeyValuePair<string, string>(Resources.StopCriterion, Humanize(settings.StopCriterionType));
        }

        private KeyValuePair<string, string> GetDuration()
        {
            // Only added by Settings when the stop criterion is the timer.
            return new KeyValuePair<string, string>(Resources.Duration, Humanize(settings.StopCriterionDuration));
        }

        #endregion
    }
}

/*
 * Shows the result of a tripod-based touch-leakage measurement in the same way as the socket
 * variant. The constructor takes the typed result and its settings from MeasureResult after the
 * base constructor has filled the shared properties. Results lists the same six readings, each
 * highlighted when HighlightedPropertyName equals its property name, and every unit comes from
 * localized resources. Settings has no fault-check, inversion or delay entries: only the
 * thresholds, the standard and the stop criterion, plus a duration for timed stops.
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
    public class TouchLeakageTripodResultViewModel : SingleTestResultViewModel
    {
        #region fields

        /// <summary>
        /// Typed result, read once in the constructor; it is still null while the base constructor
        /// runs.
        /// </summary>
        private readonly TouchLeakageTripodResult touchLeakageTripodResult;
        private readonly TouchLeakageTripod settings;

        #endregion

        #region properties

        /// <summary>
        /// Rebuilt on each access; OrdredResults later moves the highlighted reading to the front.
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
                // These five entries are always present, with the stop criterion last among them.
                var items = new List<KeyValuePair<string, string>>
                {
                    GetCurrentLimitAC(),
                    GetCurrentLimitDC(),
                    GetCurrentLimitMax(),
                    GetContactCurrentEN60990(),
                    GetStopCriterion()
                };

                // Adds Duration only for the timer stop criterion, giving six entries; any other
                // criterion leaves five.
                if (settings.StopCriterionType == StopCriterionType.Timer)
                    items.Add(GetDuration());

                return items;
            }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Name and the fields are assigned after the base constructor has filled the shared
        /// properties, so they are unset while it runs.
        /// </summary>
        public TouchLeakageTripodResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
        {
            touchLeakageTripodResult = MeasureResult.GetResult<TouchLeakageTripodResult>();
            Name = touchLeakageTripodResult.Name;
            settings = touchLeakageTripodResult.Settings;
        }
        #endregion

        #region methods

        private ResultItem GetMaximumCurrent()
        {
            var name = Resources.MaximumCurrent;
            var value = Humanize(touchLeakageTripodResult.MaximumCurrentInAmpere, Resources.AmpereSymbolUpperCase);
            // Matches against the bare property name from nameof; renaming the property breaks the
            // match with stored names.
            var isHighlighted = touchLeakageTripodResult.HighlightedPropertyName == nameof(touchLeakageTripodResult.MaximumCurrentInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetAlternatingCurrent()
        {
            var name = Resources.AlternatingCurrent;
            var value = Humanize(touchLeakageTripodResult.AlternatingCurrentInAmpere, Resources.AmpereSymbolUpperCase);
            var isHighlighted = touchLeakageTripodResult.HighlightedPropertyName == nameof(touchLeakageTripodResult.AlternatingCurrentInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetDirectCurrent()
        {
            var name = Resources.DirectCurrent;
            var value = Humanize(touchLeakageTripodResult.DirectCurrentInAmpere, Resources.AmpereSymbolUpperCase);
            var isHighlighted = touchLeakageTripodResult.HighlightedPropertyName == nameof(touchLeakageTripodResult.DirectCurrentInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetPeakCurrent()
        {
            var name = Resources.PeakCurrent;
            var value = Humanize(touchLeakageTripodResult.CurrentPeakInAmpere, Resources.AmpereSymbolUpperCase);
            var isHighlighted = touchLeakageTripodResult.HighlightedPropertyName == nameof(touchLeakageTripodResult.CurrentPeakInAmpere);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetInputVoltage()
        {
            var name = Resources.InputVoltage;
            var value = Humanize(touchLeakageTripodResult.InputVoltageInVolt, Resources.VoltSymbolUpperCase);
            var isHighlighted = touchLeakageTripodResult.HighlightedPropertyName == nameof(touchLeakageTripodResult.InputVoltageInVolt);

            return new ResultItem(name, value, isHighlighted);
        }

        private ResultItem GetInputVoltageFrequence()
        {
            var name = Resources.InputVoltageFrequency;
            // The frequency unit comes from resources, as every unit in this class does.
            var value = Humanize(touchLeakageTripodResult.InputVoltageFrequencyInHertz, Resources.HertzSymbolUpperCase);
            var isHighlighted = touchLeakageTripodResult.HighlightedPropertyName == nameof(touchLeakageTripodResult.InputVoltageFrequencyInHertz);

            return new ResultItem(name, value, isHighlighted);
        }

        private KeyValuePair<string, string> GetCurrentLimitAC()
        {
            // The threshold settings are formatted with the same inherited Humanize overloads as
            // the readings.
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

        private KeyValuePair<string, string> GetStopCriterion()
        {
            // An unmapped stop criterion throws NotSupportedException here, which makes reading
            // the whole Settings list throw.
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

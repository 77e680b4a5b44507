/*
 * Turns one stored external continuity measurement into display rows: the measured values become
 * result items that can be highlighted, and the test configuration becomes title/value text pairs.
 * The constructor takes the typed result and its settings out of the measure result once, and
 * every getter reads those two fields. A result row is highlighted only when the result's
 * HighlightedPropertyName equals the name of the value that row shows. The settings list is
 * rebuilt on every read, and which rows it holds depends on the wire type and the stop criterion.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
    public class ContinuityExternalResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed result taken from the measure result in the constructor; it supplies all measured
        /// values and the highlight name.
        /// </summary>
        private readonly ContinuityExternalResult continuityExternalResult;
        /// <summary>
        /// Test configuration stored with the result; it decides which settings rows appear.
        /// </summary>
        private readonly ContinuityExternal settings;

        public ContinuityExternalResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
        {
            // Relies on MeasureResult having been set by the base constructor, which runs before
            // this body.
            continuityExternalResult = MeasureResult.GetResult<ContinuityExternalResult>();
            Name = continuityExternalResult.Name;
            settings = continuityExternalResult.Settings;
        }

        /// <summary>
        /// A new array is built on each read, and its order is the order the seven rows are
        /// enumerated in, from applied voltage first to elapsed time last.
        /// </summary>
        protected override IEnumerable<ResultItem> Results => new ResultItem[]
        {
            GetAppliedVoltage(),
            GetResistance(),
            GetCurrent(),
            GetMaxResistanceInOhm(),
            GetInputVoltage(),
            GetInputVoltageFrequenceInHertz(),
            GetElapsedTime()
        };

        /// <summary>
        /// Built fresh on each get, so the list reflects the settings as they are at read time.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                // These four rows appear in every case and always come first, in this fixed order.
                var thresholdList = new List<KeyValuePair<string, string>>()
                {
                    GetNominalCurrent(),
                    GetHighResistance(),
                    GetLowResistance(),
                    GetMeasurementMode(),
                };

                // Example: a two-wire setup with a timer stop gives seven rows: nominal current,
                // high and low limits, mode, compensation resistance, stop criterion and duration.
                // A wire type that is neither two nor four wires gets neither extra block and ends
                // with five or six rows.
                if (settings.WireType == WireType.TwoWires)
                {
                    thresholdList.Add(GetCompensationResistance());
                }

                // A four-wire setup adds delta U and wire section instead of the compensation row;
                // with a non-timer stop that also makes seven rows.
                if (settings.WireType == WireType.FourWires)
                {
                    thresholdList.Add(GetDeltaU());
                    thresholdList.Add(GetWiresSection());
                }

                // The stop criterion always follows the wire-specific rows, and the duration is
                // added after it only for the timer criterion.
                thresholdList.Add(GetStopCriterionType());

                if (settings.StopCriterionType == StopCriterionType.Timer)
                {
                    thresholdList.Add(GetStopCriterionDuration());
                }

                return thresholdList;
            }
        }

        private ResultItem GetResistance()
        {
            // nameof gives just the member name, "ResistanceInOhm", so the highlight matches only
            // when the result stores exactly that string; renaming the property changes what is
            // compared.
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.ResistanceInOhm);
            var resultTitle = Resources.Resistance;
            // The unit symbol is passed as a literal here, while the settings rows use
            // Resources.OhmSymbol.
            var resultValue = Humanize(continuityExternalResult.ResistanceInOhm, "Ω");
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private ResultItem GetAppliedVoltage()
        {
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.AppliedVoltageInVolt);
            var resultTitle = Resources.AppliedVoltage;
            var resultValue = Humanize(continuityExternalResult.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private ResultItem GetCurrent()
        {
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.CurrentInAmpere);
            var resultTitle = Resources.Current;
            var resultValue = Humanize(continuityExternalResult.CurrentInAmpere, "A");
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private ResultItem GetMaxResistanceInOhm()
        {
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.MaxResistanceInOhm);
            var resultTitle = Resources.MaximumResistance;
            var resultValue = Humanize(continuityExternalResult.MaxResistanceInOhm, "Ω");
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private ResultItem GetInputVoltage()
        {
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.InitialInputVoltageInVolt);
            var resultTitle = Resources.InputVoltage;
            var resultValue = Humanize(continuityExternalResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private ResultItem GetInputVoltageFrequenceInHertz()
        {
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.InitialInputVoltageFrequenceInHertz);
            var resultTitle = Resources.InputVoltageFrequency;
            var resultValue = Humanize(continuityExternalResult.InitialInputVoltageFrequenceInHertz, "Hz");
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private ResultItem GetElapsedTime()
        {
            var isHighlighted = continuityExternalResult.HighlightedPropertyName == nameof(continuityExternalResult.ElapsedTime);
            var resultTitle = Resources.ElapsedTime;
            // Uses the Humanize overload that takes no unit, unlike the other result rows.
            var resultValue = Humanize(continuityExternalResult.ElapsedTime);
            return new ResultItem(resultTitle, resultValue, isHighlighted);
        }

        private KeyValuePair<string, string> GetHighResistance()
        {
            var title = Resources.HighLimitResistance;
            // Settings rows are plain pairs and carry no highlight flag.
            var value = Humanize(settings.HighResistance, Resources.OhmSymbol);
            return new KeyValuePair<string, string>(title, value);
        }
        private KeyValuePair<string, string> GetLowResistance()
        {
            var title = Resources.LowLimitResistance;
            var value = Humanize(settings.LowResistance, Resources.OhmSymbol);
            return new KeyValuePair<string, string>(title, value);
        }
        private KeyValuePair<string, string> GetNominalCurrent()
        {
            var title = Resources.NominalCurrent;
            // No unit symbol is passed; the nominal current is formatted by its own Humanize
            // overload.
            var value = Humanize(settings.SelectedNominalCurrent);
            return new KeyValuePair<string, string>(title, value);
        }

        private KeyValuePair<string, string> GetCompensationResistance()
        {
            var title = Resources.CompensationResistance;
            var value = Humanize(settings.CompensationResistance, Resources.OhmSymbol);
            return new KeyValuePair<string, string>(title, value);
        }

        private KeyValuePair<string, string> GetWiresSection()
        {
            var title = Resources.WiresSection;
            var value = Humanize(settings.WiresSection);
            return new KeyValuePair<string, string>(title, value);
        }

        private KeyValuePair<string, string> GetStopCriterionType()
        {
            var title = Resources.StopCriterion;
            var value = Humanize(settings.StopCriterionType);
            return new KeyValuePair<string, string>(title, value);
        }
        private KeyValuePair<string, string> GetDeltaU()
        {
            var title = Resources.DeltaU;
            var value = settings.WiresSection.HasValue ? Resources.Enabled : Resources.Disabled;
            return new KeyValuePair<string, string>(title, value);
        }

        private KeyValuePair<string, string> GetStopCriterionDuration()
        {
            var title = Resources.Duration;
            // Only reached when the stop criterion is the timer.
            var value = Humanize(settings.StopCriterionDuration);
            return new KeyValuePair<string, string>(title, value);
        }

        private KeyValuePair<string, string> GetMeasurementMode()
        {
            var title = Resources.MeasurementMode;
            // The wire type itself is what is shown as the measurement mode.
            var value = Humanize(settings.WireType);
            return new KeyValuePair<string, string>(title, value);
        }
    }
}

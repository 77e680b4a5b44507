/*
 * Turns a stored RCD pulse test measurement into display rows. The constructor pulls the
 * RCDPulseResult and its RCDPulse settings out of the MeasureResult handed to the base class, and
 * Results and Settings then build fresh lists on every read. Each result row pairs a label from
 * Resources with a value formatted by the base class's Humanize. A row is flagged highlighted when
 * the result's HighlightedPropertyName equals that row's property name. Settings rows are plain
 * label/value pairs, and the variable current is added only for a user-defined tripping current.
 */
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;


namespace Presentation.ViewModel.ViewModels
{
    public class RCDPulseResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Extracted once in the constructor; every result row reads its value and the highlight
        /// name from it.
        /// </summary>
        private readonly RCDPulseResult rCDPulseResult;
        /// <summary>
        /// Test parameters carried by the result itself; the settings rows and the user-defined
        /// check read from here.
        /// </summary>
        private readonly RCDPulse settings;
        public RCDPulseResultViewModel(
            MeasureResult measureResult,
            IDateTimeHumanizer dateTimeHumanizer)
            : base(measureResult, dateTimeHumanizer)
        {
            // MeasureResult is the base-class property set from the constructor argument, and C#
            // has run the base constructor by this point, so the typed result can be read here.
            rCDPulseResult = MeasureResult.GetResult<RCDPulseResult>();
            Name = rCDPulseResult.Name;
            settings = rCDPulseResult.Settings;
        }

        /// <summary>
        /// Expression-bodied, so the six rows are rebuilt on each access, and the order listed here
        /// is the order they are returned in.
        /// </summary>
        protected override IEnumerable<ResultItem> Results => [
           GetTripDuration(),
           GetVoltageLineNeutral(),
           GetVoltageLineToProtectiveEarth(),
           GetVoltageNeutralToProtectiveEarth(),
           GetFrequence(),
           GetFaultVoltage()
        ];

        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                // This local shadows the settings field, which is why the check below must write
                // this.settings to reach the test parameters.
                List<KeyValuePair<string, string>> settings =
                [
                    GetCurrentWaveform(),
                    GetRCDType(),
                    GetRCDDelay(),
                    GetVoltageLimit(),
                    GetNominalTrippingCurrent(),
                    GetCurrentFactor(),
                ];

                // Variable current is appended, as the last row, only for a user-defined tripping
                // current; otherwise exactly six rows are returned.
                if (this.settings.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined)
                {
                    settings.Add(GetVariableCurrent());
                }

                return settings;
            }
        }

        private ResultItem GetTripDuration()
        {
            // nameof yields only the bare member name, here "TripDuration", so
            // HighlightedPropertyName must hold that name. Each row compares against a different
            // name, so at most one row is highlighted.
            bool isHighlighted =
                rCDPulseResult.HighlightedPropertyName == nameof(rCDPulseResult.TripDuration);
            string propertyName = Resources.TripDuration;
            string value = Humanize(rCDPulseResult.TripDuration);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetFrequence()
        {
            bool isHighlighted =
                rCDPulseResult.HighlightedPropertyName == nameof(rCDPulseResult.FrequenceInHertz);
            string propertyName = Resources.Frequence;
            // The hertz unit is a fixed literal, while the volt and ampere symbols come from
            // Resources.
            string value = Humanize(rCDPulseResult.FrequenceInHertz, "Hz");

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetVoltageLineNeutral()
        {
            bool isHighlighted = rCDPulseResult.HighlightedPropertyName == 
                nameof(rCDPulseResult.VoltageBetweenLineAndNeutralInVolt);
            string propertyName = Resources.VoltageLineNeutral;
            string value = Humanize(
                rCDPulseResult.VoltageBetweenLineAndNeutralInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetFaultVoltage()
        {
            bool isHighlighted =
                rCDPulseResult.HighlightedPropertyName == nameof(rCDPulseResult.FaultVoltageInVolt);
            string propertyName = Resources.FaultVoltage;
            string value = Humanize(
                rCDPulseResult.FaultVoltageInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetVoltageLineToProtectiveEarth()
        {
            bool isHighlighted =
                rCDPulseResult.HighlightedPropertyName == nameof(rCDPulseResult.VoltageBetweenLineAndEarthInVolt);
            string propertyName = Resources.VoltageLineToProtectiveEarth;
            string value = Humanize(
                rCDPulseResult.VoltageBetweenLineAndEarthInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetVoltageNeutralToProtectiveEarth()
        {
            bool isHighlighted = rCDPulseResult.HighlightedPropertyName ==
                nameof(rCDPulseResult.VoltageBetweenNeutralAndEarthInVolt);
            string propertyName = Resources.VoltageNeutralToProtectiveEarth;
            string value = Humanize(
                rCDPulseResult.VoltageBetweenNeutralAndEarthInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private KeyValuePair<string, string> GetCurrentWaveform() => new(
            Resources.CurrentWaveform,
            Humanize(settings.SignalForm));

        /// <summary>
        /// Current factor is listed for pulse tests only; the ramp view model has no such row.
        /// </summary>
        private KeyValuePair<string, string> GetCurrentFactor() => new(
            Resources.CurrentFactor,
            Humanize(settings.CurrentFactor));

        private KeyValuePair<string, string> GetVoltageLimit() => new(
            Resources.VoltageLimit,
            Humanize(settings.FaultVoltageLimit));

        private KeyValuePair<string, string> GetNominalTrippingCurrent() => new(
            Resources.NominalTrippingCurrent,
            Humanize(settings.SelectedTrippingCurrent));

        /// <summary>
        /// Reached only through the user-defined branch in Settings; the value carries the ampere
        /// symbol from Resources.
        /// </summary>
        private KeyValuePair<string, string> GetVariableCurrent() => new(
            Resources.VariableCurrent,
            Humanize(settings.VariableCurrent, Resources.AmpereSymbolUpperCase));

        private KeyValuePair<string, string> GetRCDDelay() => new(
            Resources.RCDDelay,
            Humanize(settings.RcdTimeDelay));

        private KeyValuePair<string, string> GetRCDType() => new(
            Resources.RCDType,
            Humanize(settings.RcdType));
    }
}

/*
 * Turns a stored RCD ramp test measurement into display rows in the same way as the pulse view
 * model. Here the first result row is the trip current in amperes rather than a trip duration, and
 * the settings have no current factor. The constructor extracts the RCDRampResult and its RCDRamp
 * settings from the MeasureResult held by the base class, and Results and Settings rebuild their
 * lists on each read. A row is highlighted when HighlightedPropertyName equals that row's property
 * name, and the variable current is listed only for a user-defined tripping current.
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
    public class RCDRampResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Extracted once in the constructor; every result row reads its value and the highlight
        /// name from it.
        /// </summary>
        private readonly RCDRampResult rCDRampResult;
        /// <summary>
        /// Ramp test parameters carried by the result; the settings rows and the user-defined check
        /// read from here.
        /// </summary>
        private readonly RCDRamp settings;
        public RCDRampResultViewModel(
            MeasureResult measureResult,
            IDateTimeHumanizer dateTimeHumanizer)
            : base(measureResult, dateTimeHumanizer)
        {
            // Reads the base-class MeasureResult, which was set from the constructor argument
            // before this body runs.
            rCDRampResult = MeasureResult.GetResult<RCDRampResult>();
            Name = rCDRampResult.Name;
            settings = rCDRampResult.Settings;
        }

        /// <summary>
        /// Rebuilt on every access, and returned in the listed order, starting with the trip
        /// current.
        /// </summary>
        protected override IEnumerable<ResultItem> Results => [
           GetTripCurrent(),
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
                // The local shadows the settings field, so the check below needs this.settings.
                // Only five fixed rows, since ramp settings have no current factor.
                List<KeyValuePair<string, string>> settings =
                [
                    GetCurrentWaveform(),
                    GetRCDType(),
                    GetRCDDelay(),
                    GetVoltageLimit(),
                    GetNominalTrippingCurrent(),
                ];

                // With a user-defined tripping current the variable current becomes a sixth, final
                // row; otherwise five rows are returned.
                if (this.settings.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined)
                {
                    settings.Add(GetVariableCurrent());
                }

                return settings;
            }
        }

        private ResultItem GetTripCurrent()
        {
            // The comparison is against the bare name "TripCurrentInAmpere", so
            // HighlightedPropertyName must hold exactly that for this row to light up.
            bool isHighlighted =
                rCDRampResult.HighlightedPropertyName == nameof(rCDRampResult.TripCurrentInAmpere);
            string propertyName = Resources.TripCurrent;
            string value = Humanize(rCDRampResult.TripCurrentInAmpere, Resources.AmpereSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetFrequence()
        {
            bool isHighlighted =
                rCDRampResult.HighlightedPropertyName == nameof(rCDRampResult.FrequencyInHertz);
            string propertyName = Resources.Frequence;
            string value = Humanize(rCDRampResult.FrequencyInHertz, "Hz");

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetVoltageLineNeutral()
        {
            bool isHighlighted = rCDRampResult.HighlightedPropertyName == 
                nameof(rCDRampResult.VoltageBetweenLineAndNeutralInVolt);
            string propertyName = Resources.VoltageLineNeutral;
            string value = Humanize(
                rCDRampResult.VoltageBetweenLineAndNeutralInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetFaultVoltage()
        {
            bool isHighlighted =
                rCDRampResult.HighlightedPropertyName == nameof(rCDRampResult.FaultVoltageInVolt);
            string propertyName = Resources.FaultVoltage;
            string value = Humanize(
                rCDRampResult.FaultVoltageInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetVoltageLineToProtectiveEarth()
        {
            bool isHighlighted =
                rCDRampResult.HighlightedPropertyName == nameof(rCDRampResult.VoltageBetweenLineAndEarthInVolt);
            string propertyName = Resources.VoltageLineToProtectiveEarth;
            string value = Humanize(
                rCDRampResult.VoltageBetweenLineAndEarthInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private ResultItem GetVoltageNeutralToProtectiveEarth()
        {
            bool isHighlighted = rCDRampResult.HighlightedPropertyName ==
                nameof(rCDRampResult.VoltageBetweenNeutralAndEarthInVolt);
            string propertyName = Resources.VoltageNeutralToProtectiveEarth;
            string value = Humanize(
                rCDRampResult.VoltageBetweenNeutralAndEarthInVolt,
                Resources.VoltSymbolUpperCase);

            return new ResultItem(propertyName, value, isHighlighted);
        }

        private KeyValuePair<string, string> GetCurrentWaveform() => new(
            Resources.CurrentWaveform,
            Humanize(settings.SignalForm));

        private KeyValuePair<string, string> GetVoltageLimit() => new(
            Resources.VoltageLimit,
            Humanize(settings.FaultVoltageLimit));

        private KeyValuePair<string, string> GetNominalTrippingCurrent() => new(
            Resources.NominalTrippingCurrent,
            Humanize(settings.SelectedTrippingCurrent));

        /// <summary>
        /// Reached only through the user-defined branch in Settings.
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

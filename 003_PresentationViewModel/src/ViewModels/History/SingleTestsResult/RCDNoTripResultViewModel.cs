/*
 * Builds the history view of a stored RCD no-trip test result: the five measured values as result
 * rows, and the test configuration as name/value pairs. The constructor pulls the typed result and
 * its settings out of the base class's MeasureResult once. The `Results` and `Settings` getters
 * then build fresh lists on every read from those two cached objects. Each row's label comes from
 * the localized Resources. Its value text comes from the inherited Humanize overloads, with or
 * without a unit symbol.
 */
using Domain.Application.Humanizers;
using Domain.Models;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels.History.SingleTestsResult
{
    public class RCDNoTripResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed payload extracted from the base MeasureResult; every result row and the displayed
        /// name read from it, so it must be set before either getter is used.
        /// </summary>
        private readonly RCDNoTripResult rCDNoTripResult;
        private readonly Domain.Models.SingleTests.RCDNoTrip settings;

        public RCDNoTripResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
        {
            // GetResult<T> is called in the constructor, so a MeasureResult that does not hold an
            // RCDNoTripResult fails at construction rather than when the view binds.
            rCDNoTripResult = MeasureResult.GetResult<RCDNoTripResult>();
            Name = rCDNoTripResult.Name;
            settings = rCDNoTripResult.Settings;
        }

        /// <summary>
        /// List order is display order: the three voltages, then frequency, then fault voltage
        /// last. A new list is allocated on each access.
        /// </summary>
        protected override IEnumerable<ResultItem> Results => new List<ResultItem>
        {
            GetVoltageLineNeutral(),
            GetVoltageLineToProtectiveEarth(),
            GetVoltageNeutralToProtectiveEarth(),
            GetFrequence(),
            GetFaultVoltage()
        };
       
        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>
                {
                    GetCurrentWaveform(),
                    GetRCDType(),
                    GetRCDDelay(),
                    GetVoltageLimit(),
                    GetNominalTrippingCurrent()
                };
                // The user-defined current is only meaningful when the nominal current is set to
                // UserDefined, so that row appears only then, inserted before the duration. For
                // example, UserDefined yields seven pairs, and any other selection yields six.
                if (settings.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined)
                {
                    result.Add(GetVariableCurrent());
                }
                result.Add(GetDuration());
                return result;
            }           
        }      

        private ResultItem GetFrequence()
        {
            // HighlightedPropertyName holds a single property name, so comparing it to nameof of
            // each measured property flags at most one row as an error. A name matching none of
            // the five flags nothing.
            bool isError = rCDNoTripResult.HighlightedPropertyName == nameof(RCDNoTripResult.FrequenceInHertz);
            string nameText = Resources.Frequence;
            string valueText = Humanize(rCDNoTripResult.FrequenceInHertz, "Hz");
            return new ResultItem(nameText, valueText, isError);
        }        

        private ResultItem GetVoltageLineNeutral()
        {
            bool isError = rCDNoTripResult.HighlightedPropertyName == nameof(RCDNoTripResult.VoltageBetweenLineAndNeutralInVolts);
            string nameText = Resources.VoltageLineNeutral;
            string valueText = Humanize(rCDNoTripResult.VoltageBetweenLineAndNeutralInVolts, Resources.VoltSymbolUpperCase);
            return new ResultItem(nameText, valueText, isError);
        }

        private ResultItem GetFaultVoltage()
        {
            bool isError = rCDNoTripResult.HighlightedPropertyName == nameof(RCDNoTripResult.FaultVoltageInVolt);
            string nameText = Resources.FaultVoltage;
            string valueText = Humanize(rCDNoTripResult.FaultVoltageInVolt, Resources.VoltSymbolUpperCase);
            return new ResultItem(nameText, valueText, isError);
        }

        private ResultItem GetVoltageLineToProtectiveEarth()
        {
            bool isError = rCDNoTripResult.HighlightedPropertyName == nameof(RCDNoTripResult.VoltageBetweenLineAndEarthInVolts);
            string nameText = Resources.VoltageLineToProtectiveEarth;
            string valueText = Humanize(rCDNoTripResult.VoltageBetweenLineAndEarthInVolts, Resources.VoltSymbolUpperCase);
            return new ResultItem(nameText, valueText, isError);
        }

        private ResultItem GetVoltageNeutralToProtectiveEarth()
        {
            bool isError = rCDNoTripResult.HighlightedPropertyName == nameof(RCDNoTripResult.VoltageBetweenNeutralAndEarthInVolts);
            string nameText = Resources.VoltageNeutralToProtectiveEarth;
            string valueText = Humanize(rCDNoTripResult.VoltageBetweenNeutralAndEarthInVolts, Resources.VoltSymbolUpperCase);
            return new ResultItem(nameText, valueText, isError);
        }

        private KeyValuePair<string, string> GetCurrentWaveform()
        {
            // Settings values without a unit use the single-argument Humanize overload; only the
            // variable current gets an explicit ampere symbol.
            return new KeyValuePair<string, string>(Resources.CurrentWaveform, Humanize(settings.SignalForm));
        }

        private KeyValuePair<string, string> GetVoltageLimit()
        {
            return new KeyValuePair<string, string>(Resources.VoltageLimit, Humanize(settings.FaultVoltageLimit));
        }

        private KeyValuePair<string, string> GetNominalTrippingCurrent()
        {
            return new KeyValuePair<string, string>(Resources.NominalTrippingCurrent, Humanize(settings.SelectedTrippingCurrent));
        }

        private KeyValuePair<string, string> GetVariableCurrent()
        {
            return new KeyValuePair<string, string>(Resources.VariableCurrent, Humanize(settings.VariableCurrent, Resources.AmpereSymbolUpperCase));
        }

        private KeyValuePair<string, string> GetDuration()
        {
            return new KeyValuePair<string, string>(Resources.Duration, Humanize(settings.TestDuration));
        }

        private KeyValuePair<string, string> GetRCDDelay()
        {
            return new KeyValuePair<string, string>(Resources.RCDDelay, Humanize(settings.RcdTimeDelay));
        }

        private KeyValuePair<string, string> GetRCDType()
        {
            return new KeyValuePair<string, string>(Resources.RCDType, Humanize(settings.RcdType));
        }
    }
}

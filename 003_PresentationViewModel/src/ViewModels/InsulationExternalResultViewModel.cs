/*
 * Turns an insulation-external measurement result into display rows for a result view. The
 * constructor takes the typed result and its settings out of the base MeasureResult once, and
 * every later read goes through those two readonly fields. Results yields six measured values as
 * ResultItem rows. Each row is flagged when the result's HighlightedPropertyName matches the
 * property that row shows. Settings yields title/value string pairs built from the public
 * properties at the bottom. Both collections are rebuilt on every access.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.StringProviders;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Derives from SingleTestResultViewModel and supplies only the test-specific parts: the result
    /// rows, the settings rows and the name taken from the result.
    /// </summary>
    public class InsulationExternalResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed result taken from MeasureResult in the constructor; it holds the measured values
        /// and the name of the property to highlight.
        /// </summary>
        private readonly InsulationExternalResult insulationExternalResult;
        /// <summary>
        /// Test settings carried by the result; every settings value property below formats one of
        /// its members.
        /// </summary>
        private readonly InsulationExternal settings;

        /// <summary>
        /// The base constructor runs first, so MeasureResult is already set when GetResult is
        /// called here. Name is then replaced by the result's own name.
        /// </summary>
        public InsulationExternalResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
        {
            insulationExternalResult = MeasureResult.GetResult<InsulationExternalResult>();
            Name = insulationExternalResult.Name;
            settings = insulationExternalResult.Settings;
        }

        /// <summary>
        /// The order here is the row order, so applied voltage comes before resistance. The
        /// collection expression builds a new array on each read and calls all six getters again.
        /// </summary>
        protected override IEnumerable<ResultItem> Results =>
        [
            GetAppliedVoltage(),
            GetResistance(),
            GetCurrent(),
            GetInputVoltage(),
            GetInputVoltageFrequenceInHertz(),
            GetElapsedTime()
        ];

        /// <summary>
        /// Starts with four fixed pairs and appends the duration only for a Timer stop criterion.
        /// This gives four entries, or five when StopCriterionType is Timer.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Settings
        {
            get
            {
                var resource = new List<KeyValuePair<string, string>>
                {
                    new(HighResistanceTitle, HighResistance),
                    new(LowResistanceTitle, LowResistance),
                    new(NominalVoltageTitle, NominalVoltage),
                    new(StopCriterionTypeTitle, StopCriterionType)
                };

                if (settings.StopCriterionType is Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
                {
                    resource.Add(new(StopCriterionDurationTitle, StopCriterionDuration));
                }

                return resource;
            }
        }

        /// <summary>
        /// The row is highlighted only when HighlightedPropertyName equals the string
        /// "ResistanceInOhm" that nameof produces; a null or different name leaves it plain.
        /// Renaming the result property changes this string, so whatever fills
        /// HighlightedPropertyName must produce the new name. The other getters follow the same
        /// pattern.
        /// </summary>
        private ResultItem GetResistance()
        {
            var name = nameof(InsulationExternalResult.ResistanceInOhm);
            var isHighlighted = insulationExternalResult.HighlightedPropertyName == name;
            var value = Humanize(insulationExternalResult.ResistanceInOhm, "Ω");

            return new ResultItem(Resources.Resistance, value, isHighlighted);
        }

        private ResultItem GetAppliedVoltage()
        {
            var name = nameof(InsulationExternalResult.AppliedVoltageInVolt);
            var isHighlighted = insulationExternalResult.HighlightedPropertyName == name;
            var value = Humanize(insulationExternalResult.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(Resources.AppliedVoltage, value, isHighlighted);
        }

        private ResultItem GetCurrent()
        {
            var name = nameof(InsulationExternalResult.CurrentInAmpere);
            var isHighlighted = insulationExternalResult.HighlightedPropertyName == name;
            var value = Humanize(insulationExternalResult.CurrentInAmpere, "A");

            return new ResultItem(Resources.Current, value, isHighlighted);
        }

        private ResultItem GetInputVoltage()
        {
            // Reads the initial input voltage but shows it under the plain input voltage label.
            var name = nameof(InsulationExternalResult.InitialInputVoltageInVolt);
            var isHighlighted = insulationExternalResult.HighlightedPropertyName == name;
            var value = Humanize(insulationExternalResult.InitialInputVoltageInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(Resources.InputVoltage, value, isHighlighted);
        }

        private ResultItem GetInputVoltageFrequenceInHertz()
        {
            // This row is flagged only when the result names InitialInputVoltageFrequencyInHertz
            // exactly.
            var name = nameof(InsulationExternalResult.InitialInputVoltageFrequencyInHertz);
            var isHighlighted = insulationExternalResult.HighlightedPropertyName == name;
            var value = Humanize(insulationExternalResult.InitialInputVoltageFrequencyInHertz, "Hz");

            return new ResultItem(Resources.InputVoltageFrequency, value, isHighlighted);
        }

        private ResultItem GetElapsedTime()
        {
            var name = nameof(InsulationExternalResult.ElapsedTime);
            var isHighlighted = insulationExternalResult.HighlightedPropertyName == name;
            // Elapsed time uses the Humanize overload that takes no unit argument.
            var value = Humanize(insulationExternalResult.ElapsedTime);

            return new ResultItem(Resources.ElapsedTime, value, isHighlighted);
        }

        /// <summary>
        /// Titles and values come in pairs that Settings reads, so changing a label or format here
        /// also changes the settings rows.
        /// </summary>
        public string HighResistanceTitle => Resources.HighLimitResistance;

        public string HighResistance => Humanize(settings.HighResistance, "Ω");

        public string LowResistanceTitle => Resources.LowLimitResistance;

        public string LowResistance => Humanize(settings.LowResistance, "Ω");

        public string NominalVoltageTitle => Resources.NominalVoltage;

        /// <summary>
        /// Nominal voltage is converted by NominalVoltageStringProvider instead of Humanize.
        /// </summary>
        public string NominalVoltage => NominalVoltageStringProvider.ToResourceString(settings.NominalVoltage);

        public string StopCriterionTypeTitle => Resources.StopCriterion;

        public string StopCriterionType => Humanize(settings.StopCriterionType);

        public string StopCriterionDurationTitle => Resources.Duration;

        /// <summary>
        /// Settings shows this value only for a Timer stop criterion.
        /// </summary>
        public string StopCriterionDuration => Humanize(settings.StopCriterionDuration);
    }
}

/*
 * Turns an insulation-socket measurement result into display rows for a result view. The
 * constructor takes the typed result and its settings from the base MeasureResult. Results and
 * Settings then read only the two readonly fields. Each measured row compares
 * HighlightedPropertyName with the nameof of the property it shows, so at most the one matching
 * row is flagged. Settings pairs the public title and value properties. It adds a duration row
 * only when the stop criterion is a timer. Both collections are rebuilt on each read.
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
    /// Supplies the socket-specific result rows, settings rows and name on top of
    /// SingleTestResultViewModel.
    /// </summary>
    public class InsulationSocketResultViewModel : SingleTestResultViewModel
    {
        /// <summary>
        /// Typed result, fixed at construction; it is the source of every measured value and of the
        /// highlighted property name.
        /// </summary>
        private readonly InsulationSocketResult insulationSocketResult;
        /// <summary>
        /// Settings the test ran with, taken from the result rather than passed in separately.
        /// </summary>
        private readonly InsulationSocket settings;

        /// <summary>
        /// MeasureResult is set by the base constructor, which is why GetResult can be called on it
        /// here. Name is then taken from the result.
        /// </summary>
        public InsulationSocketResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer) : base(measureResult, dateTimeHumanizer)
        {
            insulationSocketResult = MeasureResult.GetResult<InsulationSocketResult>();
            Name = insulationSocketResult.Name;
            settings = insulationSocketResult.Settings;
        }

        /// <summary>
        /// The rows appear in this order, with applied voltage first. Every access calls the six
        /// getters again and returns a fresh array.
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
        /// Four pairs are always present: high limit, low limit, nominal voltage and stop
        /// criterion. A Timer criterion appends the duration as a fifth pair.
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
        /// isHighlighted is true only when HighlightedPropertyName equals the string
        /// "ResistanceInOhm"; a null name matches no row. Renaming the result property silently
        /// changes the expected string.
        /// </summary>
        private ResultItem GetResistance()
        {
            var name = nameof(InsulationSocketResult.ResistanceInOhm);
            var isHighlighted = insulationSocketResult.HighlightedPropertyName == name;
            var value = Humanize(insulationSocketResult.ResistanceInOhm, "Ω");

            return new ResultItem(Resources.Resistance, value, isHighlighted);
        }

        private ResultItem GetAppliedVoltage()
        {
            var name = nameof(InsulationSocketResult.AppliedVoltageInVolt);
            var isHighlighted = insulationSocketResult.HighlightedPropertyName == name;
            var value = Humanize(insulationSocketResult.AppliedVoltageInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(Resources.AppliedVoltage, value, isHighlighted);
        }

        private ResultItem GetCurrent()
        {
            var name = nameof(InsulationSocketResult.CurrentInAmpere);
            var isHighlighted = insulationSocketResult.HighlightedPropertyName == name;
            var value = Humanize(insulationSocketResult.CurrentInAmpere, "A");

            return new ResultItem(Resources.Current, value, isHighlighted);
        }

        private ResultItem GetInputVoltage()
        {
            // Reads InputVoltageInVolt, so the result must name that property for this row to be
            // highlighted.
            var name = nameof(InsulationSocketResult.InputVoltageInVolt);
            var isHighlighted = insulationSocketResult.HighlightedPropertyName == name;
            var value = Humanize(insulationSocketResult.InputVoltageInVolt, Resources.VoltSymbolUpperCase);

            return new ResultItem(Resources.InputVoltage, value, isHighlighted);
        }

        private ResultItem GetInputVoltageFrequenceInHertz()
        {
            // The highlight key and the value both come from the property spelled
            // InputVoltageFrequenceInHertz.
            var name = nameof(InsulationSocketResult.InputVoltageFrequenceInHertz);
            var isHighlighted = insulationSocketResult.HighlightedPropertyName == name;
            var value = Humanize(insulationSocketResult.InputVoltageFrequenceInHertz, "Hz");

            return new ResultItem(Resources.InputVoltageFrequency, value, isHighlighted);
        }

        private ResultItem GetElapsedTime()
        {
            var name = nameof(InsulationSocketResult.ElapsedTime);
            var isHighlighted = insulationSocketResult.HighlightedPropertyName == name;
            // Elapsed time is humanized with no unit.
            var value = Humanize(insulationSocketResult.ElapsedTime);

            return new ResultItem(Resources.ElapsedTime, value, isHighlighted);
        }

        /// <summary>
        /// Settings reads these title/value pairs, so editing one changes the settings rows as
        /// well.
        /// </summary>
        public string HighResistanceTitle => Resources.HighLimitResistance;

        /// <summary>
        /// Resistance limits are formatted with the same "Ω" unit as the measured resistance.
        /// </summary>
        public string HighResistance => Humanize(settings.HighResistance, "Ω");

        public string LowResistanceTitle => Resources.LowLimitResistance;

        public string LowResistance => Humanize(settings.LowResistance, "Ω");

        public string NominalVoltageTitle => Resources.NominalVoltage;

        /// <summary>
        /// Nominal voltage is mapped through NominalVoltageStringProvider rather than Humanize.
        /// </summary>
        public string NominalVoltage => NominalVoltageStringProvider.ToResourceString(settings.NominalVoltage);

        public string StopCriterionTypeTitle => Resources.StopCriterion;

        public string StopCriterionType => Humanize(settings.StopCriterionType);

        public string StopCriterionDurationTitle => Resources.Duration;

        /// <summary>
        /// Included in Settings only when the stop criterion is Timer.
        /// </summary>
        public string StopCriterionDuration => Humanize(settings.StopCriterionDuration);
    }
}

/*
 * Turns one stored measurement result into display text for a single-test detail view. The base
 * class fills the shared properties once in its constructor: description, localized execution
 * time, status icon and success flag. Subclasses supply their readings and settings lines through
 * the abstract Results and Settings members. OrdredResults, HighlightedResult and ShownResults
 * each read Results again on every access and move the one highlighted reading to the front, so
 * the view can show it apart from the rest. The protected Humanize overloads turn enum, numeric,
 * optional and time values into localized strings, and throw NotSupportedException for enum values
 * they do not map. The base constructor runs before a subclass's constructor body, so the
 * subclass's own fields are still unassigned while the shared properties are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public abstract class SingleTestResultViewModel : ViewModel
    {
        #region fields

        /// <summary>
        /// Kept for subclasses, which read their typed result from it after the base constructor
        /// has null-checked it.
        /// </summary>
        protected readonly MeasureResult MeasureResult;
        private string _statusIcon;
        /// <summary>
        /// Backing field of CurrentMeasureCreated; it is false only while the shared properties are
        /// being filled.
        /// </summary>
        private bool _currentMeasureCreated;
        /// <summary>
        /// Captured from the constructing thread's culture when the instance is created. The
        /// wire-section and voltage-limit formatters use it, so a later culture change on the
        /// thread does not affect them. The date is different: GetHumanizedDate reads the culture
        /// when it is called.
        /// </summary>
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;

        #endregion

        #region properties

        /// <summary>
        /// Each icon getter calls GetIcon on every access rather than caching a value.
        /// </summary>
        private string SingleTestIcon => GetIcon("flask_grey.svg");
        private string NotApplicableIcon => GetIcon("ban_E3B600.svg");
        private string NotPerformedIcon => GetIcon("alertquestion_9095A1.svg");
        private string AbortedIcon => GetIcon("circle_minus_DE3B40.svg");
        private string FailedIcon => GetIcon("xmark_DE3B40.svg");
        private string PerformedIcon => GetIcon("circle_117933.svg");
        private string SuccessIcon => GetIcon("check_117933.svg");
        public string DescriptionIcon => GetIcon("message_lightgrey.svg");
        public string ResultsIcon => GetIcon("activity_chart_565D6D.svg");
        public string SettingsIcon => GetIcon("sliders_565D6D.svg");

        public string ResultsTitle => Resources.Results;
        public string SettingsTitle => Resources.Settings;
        public string Type => Resources.SingleTest;
        public string NoSettingsForThisSingleTest => Resources.NoSettingsForThisSingleTest;

        public string Name { get; protected set; }
        public string Description { get; private set; }
        public string HumanizedExecutedAt { get; private set; }

        /// <summary>
        /// Every single-test result shows the same flask icon whatever its status; the status
        /// itself is shown through StatusIcon.
        /// </summary>
        public string MeasureIcon => SingleTestIcon;
        public bool IsSatisfy { get; private set; }
        /// <summary>
        /// Settings is rebuilt on each call; in the subclasses here the list starts with fixed
        /// entries, so this is true for them.
        /// </summary>
        public bool HasSettings => Settings.Any();

        public string StatusIcon
        {
            get { return _statusIcon; }
            // Raises PropertyChanged only when the value actually changes.
            private set { if (_statusIcon != value) { _statusIcon = value; OnPropertyChanged(nameof(StatusIcon)); } }
        }

        public bool CurrentMeasureCreated
        {
            get { return _currentMeasureCreated; }
            // Unlike StatusIcon, this setter raises PropertyChanged on every assignment, even when
            // the value is unchanged.
            set
            {
                _currentMeasureCreated = value;
                OnPropertyChanged(nameof(CurrentMeasureCreated));
            }
        }

        /// <summary>
        /// Rebuilds Results on each access. SingleOrDefault yields null when nothing is highlighted
        /// and throws InvalidOperationException if a subclass marks more than one item, so at most
        /// one item may be highlighted.
        /// </summary>
        public ResultItem HighlightedResult => Results.SingleOrDefault(r => r.IsHighlighted);
        /// <summary>
        /// Everything after the highlighted item. When one reading is highlighted, this is every
        /// other reading; when none is, every reading in Results is kept in this list.
        /// </summary>
        public IEnumerable<ResultItem> ShownResults => OrdredResults.Skip(HighlightedResult is null ? 0 : 1).ToArray();

        /// <summary>
        /// Copies Results into a list and moves the highlighted item, if any, to the front; the
        /// other items keep their relative order. For example, readings A, B, C, D with C
        /// highlighted come out as C, A, B, D, and with none highlighted as A, B, C, D.
        /// </summary>
        public IEnumerable<ResultItem> OrdredResults
        {
            get
            {
                var results = Results.ToList();
                var formerFirstElement = MeasureResult.GetResult<SingleTestResult>();
                var highlightedPropertyName = formerFirstElement.HighlightedPropertyName;

                // Searches the copied list, so the Remove below works on the same list instance
                // the item came from.
                var firstElement = results.SingleOrDefault(r => r.IsHighlighted);
                if (firstElement != null)
                {
                    results.Remove(firstElement);
                    results.Insert(0, firstElement);
                }

                return results;
            }
        }

        /// <summary>
        /// Each subclass returns its readings in display order; OrdredResults moves whichever item
        /// is marked highlighted to the front.
        /// </summary>
        protected abstract IEnumerable<ResultItem> Results { get; }
        /// <summary>
        /// Label and value pairs for the settings section, already formatted as text.
        /// </summary>
        public abstract IEnumerable<KeyValuePair<string, string>> Settings { get; }

        #endregion

        #region ctor

        /// <summary>
        /// Both arguments must be non-null; dateTimeHumanizer is checked first, and either null
        /// throws ArgumentNullException before any property is set. The shared properties are
        /// filled here, before a subclass constructor body runs. Nothing called from this
        /// constructor may therefore read Results, Settings or subclass fields, which are still
        /// unassigned.
        /// </summary>
        public SingleTestResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
        {
            ArgumentNullException.ThrowIfNull(dateTimeHumanizer, nameof(dateTimeHumanizer));
            MeasureResult = measureResult ?? throw new ArgumentNullException(nameof(measureResult));

            InitializePropertiesMethod(measureResult);
        }

        #endregion

        #region methods

        private void InitializePropertiesMethod(MeasureResult measureResult)
        {
            // Brackets the initialization so listeners see CurrentMeasureCreated go false and then
            // true, which marks when the shared properties are complete.
            CurrentMeasureCreated = false;
            InitializeProperties(measureResult);
            CurrentMeasureCreated = true;
        }

        private void InitializeProperties(MeasureResult measureResult)
        {
            Description = GetDescription(measureResult.Description);
            HumanizedExecutedAt = GetHumanizedDate(measureResult.ExecutedAt);
            StatusIcon = GetStatusIcon(measureResult.Status);
            // Only the Success status counts as satisfied; every other status gives false.
            IsSatisfy = measureResult.Status == Domain.Models.History.MeasureStatus.Success;
        }

        private string GetHumanizedDate(DateTime executedAt)
        {
            // Reads the thread culture at call time; this local hides the culture field.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            return global::Common.Helpers.DateTimeExtensionsCultureSpecific.ToLocalizedShortDateTime(executedAt, culture);
        }

        private string GetDescription(string description)
        {
            // A null or empty description falls back to the localized placeholder; whitespace-only
            // text is kept as it is.
            if (!string.IsNullOrEmpty(description))
                return description;
            return Resources.DescriptionEmpty;
        }

        private string GetStatusIcon(MeasureStatus status)
        {
            return MeasureResultExtesions.GetStatusIcon(status);
        }

        #region Humanize

        /// <summary>
        /// These overloads pass straight through to DataFormatter, so subclasses can format
        /// readings without referring to it directly.
        /// </summary>
        protected string Humanize(int value, string unit)
        {
            return DataFormatter.Humanize(value, unit);
        }

        protected string Humanize(Maybe<double> maybeValue, string unit)
        {
            return DataFormatter.Humanize(maybeValue, unit);
        }

        protected string Humanize(Maybe<TimeSpan> maybeValue)
        {
            return DataFormatter.Humanize(maybeValue);
        }

        protected string Humanize(TimeSpan value)
        {
            return value.Humanize();
        }

        protected string Humanize(StopCriterionType stopCriterionType)
        {
            // Maps each stop criterion to its localized label; Timer is shown with the Duration
            // label. Any other value, including an integer cast to the enum, throws
            // NotSupportedException, and that exception also breaks any Settings list built with
            // it.
            return stopCriterionType switch
            {
                StopCriterionType.Timer => Resources.Duration,
                StopCriterionType.Manual => Resources.Manual,
                StopCriterionType.Automatic => Resources.Automatic,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(NominalCurrent nominalCurrent)
        {
            string mA = Resources.MilliAmpereAbbreviation;
            string A = Resources.AmpereSymbolUpperCase;

            // The number is fixed text and only the unit comes from resources. For example, _100mA
            // becomes "100 " followed by the localized milliampere abbreviation.
            return nominalCurrent switch
            {
                NominalCurrent._10A => $"10 {A}",
                NominalCurrent._25A => $"25 {A}",
                NominalCurrent._100mA => $"100 {mA}",
                NominalCurrent._200mA => $"200 {mA}",
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(Maybe<WiresSection> wiresSection)
        {
            // A missing wire section is shown as the localized undefined-result text instead of
            // throwing.
            if (wiresSection.HasValue)
                return Humanize(wiresSection.Value);
            return Resources.UndefinedResult;
        }

        private string Humanize(WiresSection wiresSection)
        {
            var mm = Resources.MilliMetreSymbolLowerCase;

            // Numbers are formatted with the captured culture, so 0.5 becomes "0,5" under a
            // culture that uses a comma as decimal separator. The open-ended largest section is
            // fixed text and does not depend on the culture.
            return wiresSection switch
            {
                WiresSection._0_5mm => 0.5.ToString(culture) ?? "",
                WiresSection._0_75mm => 0.75.ToString(culture) ?? "",
                WiresSection._1mm => 1.ToString(culture) ?? "",
                WiresSection._1_5mm => 1.5.ToString(culture) ?? "",
                WiresSection._2_5mm => 2.5.ToString(culture) ?? "",
                WiresSection._4mm => 4.ToString(culture) ?? "",
                WiresSection._6mmAndUp => "≥ 6",
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(SignalForm signalForm)
        {
            // Each of the six signal forms maps to its own localized label; any other value throws
            // NotSupportedException.
            return signalForm switch
            {
                SignalForm.ACPlusMinus => Resources.ACPlusMinus,
                SignalForm.ACMinusPlus => Resources.ACMinusPlus,
                SignalForm.HalfwavePlus => Resources.HWPlus,
                SignalForm.HalfwaveMinus => Resources.HWMinus,
                SignalForm.DCPlus => Resources.DCPlus,
                SignalForm.DCMinus => Resources.DCMinus,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(RcdTimeDelay rcdTimeDelay)
        {
            return rcdTimeDelay switch
            {
                RcdTimeDelay.S => Resources.SelectiveRcdTimeDelay,
                RcdTimeDelay.G => Resources.GeneralRcdTimeDelay,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(RcdType rcdType)
        {
            return rcdType switch
            {
                RcdType.A => Resources.RCDType_A,
                RcdType.AC => Resources.RCDType_AC,
                RcdType.B => Resources.RCDType_B,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(FaultVoltageLimit faultVoltageLimit)
        {
            var V = Resources.VoltSymbolUpperCase;

            // A whole double such as 25.0 prints without decimals, so _25V becomes "25", a space
            // and the localized volt symbol.
            return faultVoltageLimit switch
            {
                FaultVoltageLimit._25V => 25.0.ToString(culture) + " " + V,
                FaultVoltageLimit._50V => 50.0.ToString(culture) + " " + V,
                FaultVoltageLimit._65V => 65.0.ToString(culture) + " " + V,
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// Delegates to the shared string provider instead of mapping values here; the next two
        /// overloads of this kind work the same way.
        /// </summary>
        protected string Humanize(RCDNoTripDuration rCDNoTripDuration)
        {
            return RCDNoTripDurationStringProvider.ToResourceString(rCDNoTripDuration);
        }

        protected string Humanize(RCDTrippingCurrent rCDTrippingCurrent)
        {
            return RCDTrippingCurrentStringProvider.ToResourceString(rCDTrippingCurrent);
        }

        protected string Humanize(CurrentFactor currentFactor)
        {
            // Factors are fixed text with a period as decimal separator, whatever the culture,
            // unlike the wire sections above.
            return currentFactor switch
            {
                CurrentFactor.x0_5 => "x0.5",
                CurrentFactor.x1 => "x1",
                CurrentFactor.x2 => "x2",
                CurrentFactor.x4 => "x4",
                CurrentFactor.x5 => "x5",
                CurrentFactor.x10 => "x10",
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(DischargeMeasureType dischargeMeasureType)
        {
            return dischargeMeasureType switch
            {
                DischargeMeasureType.Socket => Resources.Socket,
                DischargeMeasureType.Tripod => Resources.Tripod,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(DischargeVoltage dischargeVoltage)
        {
            return DischargeVoltageStringProvider.ToResourceString(dischargeVoltage);
        }

        protected string Humanize(TouchLeakageStandard standard)
        {
            // Maps each touch-leakage weighting to its localized label; unmapped values throw
            // NotSupportedException.
            return standard switch
            {
                TouchLeakageStandard.Unweighted => Resources.Unweighted,
                TouchLeakageStandard.WeightedPerception => Resources.WeightedPerception,
                TouchLeakageStandard.WeightedLetGo => Resources.WeightedLetGo,
                TouchLeakageStandard.WeightedForHighFrequency => Resources.WeightedForHighFrequency,
                TouchLeakageStandard.WeldingCircuit => Resources.WeldingCircuit,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(WireType wireType)
        {
            return wireType switch
            {
                WireType.TwoWires => Resources.TwoWires,
                WireType.FourWires => Resources.FourWires,
                _ => throw new NotSupportedException()
            };
        }

        protected string Humanize(ElectricalNetwork electricalNetwork)
        {
            return electricalNetwork switch
            {
                ElectricalNetwork.SinglePhase => Resources.SinglePhase,
                ElectricalNetwork.ThreePhase => Resources.ThreePhase,
                _ => throw new NotSupportedException()
            };
        }
        #endregion

        #endregion
    }
}

/*
 * Loads a LeakageDirectSocket model into editable UI properties, keeps those properties consistent
 * while the user edits them, and turns them back into a new LeakageDirectSocket on request. The
 * constructor and UpdateWith store the model and call ResetProperties, whose Fill methods copy
 * each model value into string, bool and TimeSpan properties, converting currents from A to mA.
 * Checkbox and radio setters run small Set methods that clear dependent text or move the focus
 * marker, so the order in which properties are assigned changes the result. ToModel runs every
 * validation first, and then the Get methods read the properties back, converting mA to A, and
 * pass them to the LeakageDirectSocket constructor.
 */
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Each mutually exclusive choice in the model, such as stop criterion type, weighting standard
    /// and L-N inversion, is mirrored as one bool per option. The Get methods turn these back into
    /// one value by taking the first true flag in a fixed order.
    /// </summary>
    public class LeakageDirectSocketViewModel : SingleTestViewModel<LeakageDirectSocket>
    {
        /// <summary>
        /// The model that ResetProperties reads from. It is replaced only by UpdateWith, and
        /// ToModel never writes to it.
        /// </summary>
        private LeakageDirectSocket leakageDirectSocket;

        /// <summary>
        /// Names the input that should receive keyboard focus. Setters assign it when a field is
        /// switched on, and ResetProperties sets it last.
        /// </summary>
        public enum LeakageDirectSocketFocusField
        {
            None,
            LowThresholdCurrent,
            HighThresholdCurrent,
            Delay,
            StopCriterion,
        }

        /// <summary>
        /// Throws ArgumentNullException before any property is filled, so the Fill methods never
        /// see a null model.
        /// </summary>
        public LeakageDirectSocketViewModel(
                    string title,
                    string iconFileName,
                    LeakageDirectSocket leakageDirectSocket,
                    string information = "")
                : base(title, iconFileName, information)
        {
            this.leakageDirectSocket = leakageDirectSocket ?? throw new ArgumentNullException(nameof(leakageDirectSocket));
            // Fills every bindable property from the model that was just stored.
            ResetProperties();
        }

        /// <summary>
        /// Read-only localized label texts for the view. Each is read from Resources on every get,
        /// and the Low and High labels are upper-cased there.
        /// </summary>
        public string CurrentText => Resources.Current;
        public string LimitsText => Resources.Limits;
        public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
        public string LowUpperCaseText => Resources.Low.ToUpper();
        public string HighUpperCaseText => Resources.High.ToUpper();
        public string AndLowerCaseText => Resources.AndLowerCase;
        public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;
        public string StopCriterionText => Resources.StopCriterion;
        public string AutomaticText => Resources.Automatic;
        public string DurationText => Resources.Duration;
        public string ManualText => Resources.Manual;
        public string LN_InversionText => Resources.LN_Inversion;
        public string EnabledText => Resources.Enabled;
        public string DisabledText => Resources.Disabled;
        public string ContactCurrentEN60990Text => Resources.ContactCurrentEN60990;
        public string UnweightedText => Resources.Unweighted;
        public string WeightedPerceptionText => Resources.WeightedPerception;
        public string WeightedLetGoText => Resources.WeightedLetGo;
        public string WeightedForHighFrequencyText => Resources.WeightedForHighFrequency;
        public string DelayText => Resources.Delay;
        public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
        public string SecondsText => Resources.Seconds;
        /// <summary>
        /// Filled by ResetProperties from TimeFormatProvider. The chosen entry is held in
        /// SelectedStopCriterionUnit.
        /// </summary>
        public IEnumerable<string> TimeUnits { get; private set; }

        /// <summary>
        /// Every setter below follows the same pattern: it stores the value and raises change
        /// notification only when the value actually differs. Any side-effect method is therefore
        /// skipped when the same value is assigned again.
        /// </summary>
        private LeakageDirectSocketFocusField _focusedElement;
        public LeakageDirectSocketFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                if (_focusedElement != value)
                {
                    _focusedElement = value;
                    OnPropertyChanged(nameof(FocusedElement));
                }
            }
        }

        /// <summary>
        /// Hint text for the current range, built once in FillLowThresholdCurrentFields. Both the
        /// low and the high threshold share this range.
        /// </summary>
        private string _ThresholdsText;
        public string ThresholdsText
        {
            get => _ThresholdsText;
            set
            {
                if (_ThresholdsText != value)
                {
                    _ThresholdsText = value;
                    OnPropertyChanged(nameof(ThresholdsText));
                }
            }
        }

        /// <summary>
        /// Lower bound in mA for both threshold inputs. FillLowThresholdCurrentFields sets it to 0.
        /// </summary>
        private double _ThresholdCurrentMinInmA;
        public double ThresholdCurrentMinInmA
        {
            get => _ThresholdCurrentMinInmA;
            set
            {
                if (_ThresholdCurrentMinInmA != value)
                {
                    _ThresholdCurrentMinInmA = value;
                    OnPropertyChanged(nameof(ThresholdCurrentMinInmA));
                }
            }
        }

        /// <summary>
        /// Upper bound in mA for both threshold inputs. FillLowThresholdCurrentFields sets it to
        /// 50.
        /// </summary>
        private double _ThresholdCurrentMaxInmA;
        public double ThresholdCurrentMaxInmA
        {
            get => _ThresholdCurrentMaxInmA;
            set
            {
                if (_ThresholdCurrentMaxInmA != value)
                {
                    _ThresholdCurrentMaxInmA = value;
                    OnPropertyChanged(nameof(ThresholdCurrentMaxInmA));
                }
            }
        }

        private bool _isLowThresholdCurrentChecked;
        public bool IsLowThresholdCurrentChecked
        {
            get => _isLowThresholdCurrentChecked;
            set
            {
                if (_isLowThresholdCurrentChecked != value)
                {
                    _isLowThresholdCurrentChecked = value;
                    OnPropertyChanged(nameof(IsLowThresholdCurrentChecked));
                    // Runs after notification. Checking the box moves focus to the low field, and
                    // unchecking it empties the low text so GetLowThresholdCurrentValueInA has
                    // nothing stale to read.
                    SetLowThresholdCurrentValue();
                }
            }
        }

        /// <summary>
        /// Holds the low threshold in mA as raw user text. It is parsed only during validation and
        /// in GetLowThresholdCurrentValueInA.
        /// </summary>
        private string _LowThresholdCurrentValueInmA;
        public string LowThresholdCurrentValueInmA
        {
            get => _LowThresholdCurrentValueInmA;
            set
            {
                if (_LowThresholdCurrentValueInmA != value)
                {
                    _LowThresholdCurrentValueInmA = value;
                    OnPropertyChanged(nameof(LowThresholdCurrentValueInmA));
                }
            }
        }

        private bool _isHighThresholdCurrentChecked;
        public bool IsHighThresholdCurrentChecked
        {
            get => _isHighThresholdCurrentChecked;
            set
            {
                if (_isHighThresholdCurrentChecked != value)
                {
                    _isHighThresholdCurrentChecked = value;
                    OnPropertyChanged(nameof(IsHighThresholdCurrentChecked));
                    SetHighThresholdCurrentValue();
                }
            }
        }

        private string _HighThresholdCurrentValueInmA;
        /// <summary>
        /// Holds the high threshold in mA as raw user text, with the same 0 to 50 range as the low
        /// value.
        /// </summary>
        public string HighThresholdCurrentValueInmA
        {
            get => _HighThresholdCurrentValueInmA;
            set
            {
                if (_HighThresholdCurrentValueInmA != value)
                {
                    _HighThresholdCurrentValueInmA = value;
                    OnPropertyChanged(nameof(HighThresholdCurrentValueInmA));
                    // Also signals that the low value changed, so anything bound to the low field
                    // reads it again whenever the high value is edited.
                    OnPropertyChanged(nameof(LowThresholdCurrentValueInmA));
                }
            }
        }

        /// <summary>
        /// Holds the stop-criterion duration as integer text. It is read in the unit held by
        /// SelectedStopCriterionUnit, not in a fixed unit.
        /// </summary>
        private string _stopCriterionDuration;
        public string StopCriterionDuration
        {
            get => _stopCriterionDuration;
            set
            {
                if (_stopCriterionDuration != value)
                {
                    _stopCriterionDuration = value;
                    OnPropertyChanged(nameof(StopCriterionDuration));
                }
            }
        }

        private string _stopCriterionThresholdsText;
        public string StopCriterionThresholdsText
        {
            get => _stopCriterionThresholdsText;
            set
            {
                if (_stopCriterionThresholdsText != value)
                {
                    _stopCriterionThresholdsText = value;
                    OnPropertyChanged(nameof(StopCriterionThresholdsText));
                }
            }
        }

        private TimeSpan _stopCriterionDurationMin;
        public TimeSpan StopCriterionDurationMin
        {
            get => _stopCriterionDurationMin;
            set
            {
                if (_stopCriterionDurationMin != value)
                {
                    _stopCriterionDurationMin = value;
                    OnPropertyChanged(nameof(StopCriterionDurationMin));
                }
            }
        }
        private TimeSpan _stopCriterionDurationMax;
        public TimeSpan StopCriterionDurationMax
        {
            get => _stopCriterionDurationMax;
            set
            {
                if (_stopCriterionDurationMax != value)
                {
                    _stopCriterionDurationMax = value;
                    OnPropertyChanged(nameof(StopCriterionDurationMax));
                }
            }
        }

        /// <summary>
        /// Holds the unit that gives StopCriterionDuration its meaning. For example, the same text
        /// "5" becomes a different TimeSpan when this unit changes.
        /// </summary>
        private string _selectedStopCriterionUnit;
        public string SelectedStopCriterionUnit
        {
            get => _selectedStopCriterionUnit;
            set
            {
                if (_selectedStopCriterionUnit != value)
                {
                    _selectedStopCriterionUnit = value;
                    OnPropertyChanged(nameof(SelectedStopCriterionUnit));
                    // Signals a duration change as well, because the stored text now stands for a
                    // different length of time.
                    OnPropertyChanged(nameof(StopCriterionDuration));
                }
            }
        }

        /// <summary>
        /// The Automatic, Duration and Manual flags all call SetStopCriterionDuration. Any of them
        /// that changes can clear the duration text or move the focus.
        /// </summary>
        private bool _isAutomaticChecked;
        public bool IsAutomaticChecked
        {
            get => _isAutomaticChecked;
            set
            {
                if (_isAutomaticChecked != value)
                {
                    _isAutomaticChecked = value;
                    OnPropertyChanged(nameof(IsAutomaticChecked));
                    // Runs after the flag is stored, so SetStopCriterionDuration sees the new
                    // state.
                    SetStopCriterionDuration();
                }
            }
        }

        private bool _isDurationChecked;
        public bool IsDurationChecked
        {
            get => _isDurationChecked;
            set
            {
                if (_isDurationChecked != value)
                {
                    _isDurationChecked = value;
                    OnPropertyChanged(nameof(IsDurationChecked));
                    SetStopCriterionDuration();
                }
            }
        }

        private bool _isManualChecked;
        public bool IsManualChecked
        {
            get => _isManualChecked;
            set
            {
                if (_isManualChecked != value)
                {
                    _isManualChecked = value;
                    OnPropertyChanged(nameof(IsManualChecked));
                    SetStopCriterionDuration();
                }
            }
        }

        /// <summary>
        /// Says whether the delay input can be used at all. Only SetDelayEnable writes it, based on
        /// the L-N inversion choice.
        /// </summary>
        private bool _isDelayEnabled;
        public bool IsDelayEnabled
        {
            get => _isDelayEnabled;
            set
            {
                if (_isDelayEnabled != value)
                {
                    _isDelayEnabled = value;
                    OnPropertyChanged(nameof(IsDelayEnabled));
                }
            }
        }

        /// <summary>
        /// Delay checkbox. Checking it focuses the delay field, and unchecking it empties
        /// DelayInSeconds.
        /// </summary>
        private bool _isDelayChecked;
        public bool IsDelayChecked
        {
            get => _isDelayChecked;
            set
            {
                if (_isDelayChecked != value)
                {
                    _isDelayChecked = value;
                    OnPropertyChanged(nameof(IsDelayChecked));
                    SetDelay();
                }
            }
        }

        /// <summary>
        /// Holds the delay as text in seconds. Fractions are allowed, so "2.5" means 2.5 s.
        /// </summary>
        private string _delayInSeconds;
        public string DelayInSeconds
        {
            get => _delayInSeconds;
            set
            {
                if (_delayInSeconds != value)
                {
                    _delayInSeconds = value;
                    OnPropertyChanged(nameof(DelayInSeconds));
                }
            }
        }

        /// <summary>
        /// Hint text for the allowed delay range, built in FillDelay from DelayMin and DelayMax.
        /// </summary>
        private string _delayThresholdsText;
        public string DelayThresholdsText
        {
            get => _delayThresholdsText;
            set
            {
                if (_delayThresholdsText != value)
                {
                    _delayThresholdsText = value;
                    OnPropertyChanged(nameof(DelayThresholdsText));
                }
            }
        }

        /// <summary>
        /// DelayMin and DelayMax are copied from the model in FillDelay and bound the check in
        /// DelayIsInvalid.
        /// </summary>
        private TimeSpan _delayMin;
        public TimeSpan DelayMin
        {
            get => _delayMin;
            set
            {
                if (_delayMin != value)
                {
                    _delayMin = value;
                    OnPropertyChanged(nameof(DelayMin));
                }
            }
        }
        private TimeSpan _delayMax;
        public TimeSpan DelayMax
        {
            get => _delayMax;
            set
            {
                if (_delayMax != value)
                {
                    _delayMax = value;
                    OnPropertyChanged(nameof(DelayMax));
                }
            }
        }

        /// <summary>
        /// The four standard flags mirror one TouchLeakageStandard value. GetStandard reads them in
        /// this declaration order.
        /// </summary>
        private bool _isUnweightedSelected;
        public bool IsUnweightedSelected
        {
            get => _isUnweightedSelected;
            set
            {
                if (_isUnweightedSelected != value)
                {
                    _isUnweightedSelected = value;
                    OnPropertyChanged(nameof(IsUnweightedSelected));
                }
            }
        }

        private bool _isWeightedPerceptionSelected;
        public bool IsWeightedPerceptionSelected
        {
            get => _isWeightedPerceptionSelected;
            set
            {
                if (_isWeightedPerceptionSelected != value)
                {
                    _isWeightedPerceptionSelected = value;
                    OnPropertyChanged(nameof(IsWeightedPerceptionSelected));
                }
            }
        }

        private bool _isWeightedLetGoSelected;
        public bool IsWeightedLetGoSelected
        {
            get => _isWeightedLetGoSelected;
            set
            {
                if (_isWeightedLetGoSelected != value)
                {
                    _isWeightedLetGoSelected = value;
                    OnPropertyChanged(nameof(IsWeightedLetGoSelected));
                }
            }
        }

        private bool _isWeightedForHighFrequencySelected;
        public bool IsWeightedForHighFrequencySelected
        {
            get => _isWeightedForHighFrequencySelected;
            set
            {
                if (_isWeightedForHighFrequencySelected != value)
                {
                    _isWeightedForHighFrequencySelected = value;
                    OnPropertyChanged(nameof(IsWeightedForHighFrequencySelected));
                }
            }
        }

        /// <summary>
        /// The enabled and disabled inversion flags both call SetDelayEnable, which decides whether
        /// the delay input is usable.
        /// </summary>
        private bool _isLNInversionEnabledSelected;
        public bool IsLNInversionEnabledSelected
        {
            get => _isLNInversionEnabledSelected;
            set
            {
                if (_isLNInversionEnabledSelected != value)
                {
                    _isLNInversionEnabledSelected = value;
                    OnPropertyChanged(nameof(IsLNInversionEnabledSelected));
                    // Runs only when the flag actually changes. Assigning the value it already has
                    // leaves the delay fields as they are.
                    SetDelayEnable();
                }
            }
        }

        private bool _isLNInversionDisabledSelected;
        public bool IsLNInversionDisabledSelected
        {
            get => _isLNInversionDisabledSelected;
            set
            {
                if (_isLNInversionDisabledSelected != value)
                {
                    _isLNInversionDisabledSelected = value;
                    OnPropertyChanged(nameof(IsLNInversionDisabledSelected));
                    SetDelayEnable();
                }
            }
        }

        /// <summary>
        /// Validation must come first: GetModelFromProperties parses the text fields and does not
        /// check them itself. The result is a new instance built from the current properties.
        /// </summary>
        public override LeakageDirectSocket ToModel()
        {
            // Throws InvalidSingleTestTypeInputException on the first invalid field, so no model
            // is built.
            Validate();
            return GetModelFromProperties();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one message is shown
        /// at a time. The low/high comparison comes after both single-field checks, so it only
        /// parses text that has already passed them.
        /// </summary>
        private void Validate()
        {
            ValidateLowThresholdCurrentValue();
            ValidateHighThresholdCurrentValue();
            ValidateHighValueGreaterThanLow();
            ValidateDelay();
            ValidateStopCriterionDuration();
        }

        /// <summary>
        /// Checks the low value only while its checkbox is ticked. When unticked, the field is
        /// ignored whatever it holds.
        /// </summary>
        private void ValidateLowThresholdCurrentValue()
        {
            if (IsLowThresholdCurrentChecked && LowThresholdCurrentValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                        string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitIntensity, Resources.LeakageDirectSocket),
                        SingleTestType.LeakageDirectSocket);
            }
        }

        private bool LowThresholdCurrentValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(LowThresholdCurrentValueInmA))
            {
                return true;
            }

            // Compares the value in mA, the same unit as the bounds, before any conversion to A.
            return FieldValidator.IsOutOfRange(LowThresholdCurrentValueInmA.ToDouble(), ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA);
        }

        private void ValidateHighThresholdCurrentValue()
        {
            if (IsHighThresholdCurrentChecked && HighThresholdCurrentValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                        string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitIntensity, Resources.LeakageDirectSocket),
                        SingleTestType.LeakageDirectSocket);
            }
        }

        private bool HighThresholdCurrentValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(HighThresholdCurrentValueInmA))
            {
                return true;
            }
            return FieldValidator.IsOutOfRange(HighThresholdCurrentValueInmA.ToDouble(), ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA);
        }

        /// <summary>
        /// Applies only when both thresholds are ticked. For example, low "10" with high "10"
        /// fails, because equal values are rejected by the &gt;= test.
        /// </summary>
        private void ValidateHighValueGreaterThanLow()
        {
            if (IsLowThresholdCurrentChecked && IsHighThresholdCurrentChecked)
            {
                var lowValue = LowThresholdCurrentValueInmA.ToDouble();
                var highValue = HighThresholdCurrentValueInmA.ToDouble();

                if (lowValue >= highValue)
                {
                    throw new InvalidSingleTestTypeInputException
                        (string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitIntensity, Resources.LowLimitIntensity, Resources.LeakageDirectSocket),
                        SingleTestType.LeakageDirectSocket);
                }
            }
        }

        /// <summary>
        /// A duration is only required when the Duration criterion is chosen. Automatic and Manual
        /// skip this check.
        /// </summary>
        private void ValidateStopCriterionDuration()
        {
            if (IsDurationChecked && StopCriterionDurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException
                    (string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.LeakageDirectSocket),
                    SingleTestType.LeakageDirectSocket);
            }
        }

        /// <summary>
        /// Empty or whitespace text is rejected before parsing. Only integers are accepted here,
        /// unlike the delay field, which accepts decimals.
        /// </summary>
        private bool StopCriterionDurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return true;
            }

            if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration))
            {
                return true;
            }

            // Converts the number with the selected unit before the range check. The same text can
            // therefore pass under one unit and fail under another.
            var durationTimespan = TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit);
            return FieldValidator.TimeSpanIsOutOfRange(durationTimespan, StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private void ValidateDelay()
        {
            if (IsDelayChecked && DelayIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException
                    (string.Format(Resources.InvalidFieldInSingleTest, Resources.Delay, Resources.LeakageDirectSocket),
                    SingleTestType.LeakageDirectSocket);
            }
        }

        /// <summary>
        /// Rejects blank text first, then text that is not a positive decimal. Only then does it
        /// parse the seconds.
        /// </summary>
        private bool DelayIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(DelayInSeconds))
            {
                return true;
            }

            if (FieldValidator.InputIsNotAPositiveDouble(DelayInSeconds))
            {
                return true;
            }

            // For example, "1.5" becomes a TimeSpan of 1.5 seconds, which is then compared with
            // DelayMin and DelayMax from the model.
            var durationTimespan = TimeSpan.FromSeconds(DelayInSeconds.ToDouble());
            return FieldValidator.TimeSpanIsOutOfRange(durationTimespan, DelayMin, DelayMax);
        }

        /// <summary>
        /// Each argument comes from one Get method. The stop criterion type, standard and inversion
        /// Get methods throw if no option flag is set.
        /// </summary>
        private LeakageDirectSocket GetModelFromProperties()
        {
            return new LeakageDirectSocket(
                lowThresholdCurrentInA: GetLowThresholdCurrentValueInA(),
                highThresholdCurrentInA: GetHighThresholdCurrentValueInA(),
                stopCriterionType: GetStopCriterionType(),
                stopCriterionDuration: GetStopCriterionDuration(),
                delay: GetDelay(),
                standard: GetStandard(),
                LN_Inversion: GetLN_Inversion()
                );
        }

        /// <summary>
        /// Returns Nothing when unticked, so the model receives no low threshold.
        /// </summary>
        private Maybe<double> GetLowThresholdCurrentValueInA()
        {
            if (IsLowThresholdCurrentChecked)
            {
                // For example, text "12.5" mA becomes 0.0125 A.
                return Maybe<double>
                    .From(value: LowThresholdCurrentValueInmA.ToDouble() / 1000); // Transform from mA to A
            }
            return Maybe<double>.Nothing;
        }

        private Maybe<double> GetHighThresholdCurrentValueInA()
        {
            if (IsHighThresholdCurrentChecked)
            {
                return Maybe<double>
                    .From(value: HighThresholdCurrentValueInmA.ToDouble() / 1000); // Transform from mA to A
            }
            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// Depends only on whether the text is empty, not on IsDurationChecked.
        /// SetStopCriterionDuration empties the text when Automatic or Manual is chosen, which
        /// makes this return Nothing in those cases.
        /// </summary>
        private Maybe<TimeSpan> GetStopCriterionDuration()
        {
            if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return Maybe<TimeSpan>.From(value: TimeFormatProvider
                        .GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
            }
            return Maybe<TimeSpan>.Nothing;
        }

        /// <summary>
        /// Priority is Automatic, then Duration, which maps to Timer, then Manual. If more than one
        /// flag is true, the earlier one wins.
        /// </summary>
        private StopCriterionType GetStopCriterionType()
        {
            if (IsAutomaticChecked)
            {
                return StopCriterionType.Automatic;
            }

            if (IsDurationChecked)
            {
                return StopCriterionType.Timer;
            }

            if (IsManualChecked)
            {
                return StopCriterionType.Manual;
            }

            // Reached only when none of the three flags is set. The message names the Duration
            // field.
            throw new InvalidSingleTestTypeInputException
                (string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.LeakageDirectSocket), SingleTestType.LeakageDirectSocket);
        }

        /// <summary>
        /// Both conditions are needed: the checkbox must be ticked and the text must be non-blank.
        /// Either one missing gives Nothing.
        /// </summary>
        private Maybe<TimeSpan> GetDelay()
        {
            if (IsDelayChecked && !string.IsNullOrWhiteSpace(DelayInSeconds))
            {
                return Maybe<TimeSpan>.From(value: TimeSpan.FromSeconds(DelayInSeconds.ToDouble()));
            }
            return Maybe<TimeSpan>.Nothing;
        }

        /// <summary>
        /// Picks the first true flag in this order: Unweighted, WeightedPerception, WeightedLetGo,
        /// WeightedForHighFrequency. It throws if none is set.
        /// </summary>
        private TouchLeakageStandard GetStandard()
        {
            if (IsUnweightedSelected)
            {
                return TouchLeakageStandard.Unweighted;
            }
            if (IsWeightedPerceptionSelected)
            {
                return TouchLeakageStandard.WeightedPerception;
            }
            if (IsWeightedLetGoSelected)
            {
                return TouchLeakageStandard.WeightedLetGo;
            }
            if (IsWeightedForHighFrequencySelected)
            {
                return TouchLeakageStandard.WeightedForHighFrequency;
            }

            throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest, Resources.ContactCurrentEN60990, Resources.LeakageDirectSocket),
                    SingleTestType.LeakageDirectSocket);
        }

        /// <summary>
        /// The enabled flag is checked first, so it wins if both are true. Neither being set is
        /// treated as invalid input.
        /// </summary>
        private bool GetLN_Inversion()
        {
            if (IsLNInversionEnabledSelected)
            {
                return true;
            }

            if (IsLNInversionDisabledSelected)
            {
                return false;
            }

            throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest, Resources.LN_Inversion, Resources.LeakageDirectSocket),
                    SingleTestType.LeakageDirectSocket);
        }

        /// <summary>
        /// The Fill methods run in a fixed order because their setters have side effects. For
        /// example, FillLN_Inversion runs after FillDelay, and when the disabled flag becomes true
        /// it unticks the delay and clears the delay text that FillDelay just loaded.
        /// </summary>
        public override void ResetProperties()
        {
            FillLowThresholdCurrentFields();
            FillHighThresholdCurrentFields();
            FillStopCriterionFields();
            FillDelay();
            FillStandard();
            FillLN_Inversion();
            // Reloaded on every reset, so the unit list is rebuilt each time the model changes.
            TimeUnits = TimeFormatProvider.GetTimeUnits();
            // Set last so it overrides any focus moves made by checkbox setters during the Fill
            // calls.
            FocusedElement = LeakageDirectSocketFocusField.LowThresholdCurrent;
        }

        /// <summary>
        /// Also defines the shared current range and its hint text, which the high field and both
        /// validations use.
        /// </summary>
        private void FillLowThresholdCurrentFields()
        {
            // The flag is set before the text. Its side effect, which focuses or clears the field,
            // therefore runs before the loaded value is written and cannot wipe it.
            IsLowThresholdCurrentChecked = leakageDirectSocket.LowThresholdCurrent.HasValue;

            if (leakageDirectSocket.LowThresholdCurrent.HasValue)
            {
                // For example, 0.0125 A becomes 12.5 mA and is shown as the text "12.5".
                var valueInmA = leakageDirectSocket.LowThresholdCurrent.Value * 1000; // Transform from A to mA
                LowThresholdCurrentValueInmA = valueInmA.ToNonScientificString();
            }
            else
            {
                LowThresholdCurrentValueInmA = string.Empty;
            }

            // The range is fixed here at 0 to 50 mA rather than read from the model.
            ThresholdCurrentMinInmA = 0;
            ThresholdCurrentMaxInmA = 50;
            ThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA, Resources.MilliAmpereAbbreviation);
        }

        /// <summary>
        /// Uses the same pattern as the low field: flag first, then text. It relies on the range
        /// that FillLowThresholdCurrentFields has already set.
        /// </summary>
        private void FillHighThresholdCurrentFields()
        {
            IsHighThresholdCurrentChecked = leakageDirectSocket.HighThresholdCurrent.HasValue;
            if (leakageDirectSocket.HighThresholdCurrent.HasValue)
            {
                var valueInmA = leakageDirectSocket.HighThresholdCurrent.Value * 1000; // Transform from A to mA
                HighThresholdCurrentValueInmA = valueInmA.ToNonScientificString();
            }
            else
            {
                HighThresholdCurrentValueInmA = string.Empty;
            }
        }

        /// <summary>
        /// Sets the three criterion flags from the model's type. Each change runs
        /// SetStopCriterionDuration, and the duration text is assigned afterwards so that clearing
        /// does not erase it.
        /// </summary>
        private void FillStopCriterionFields()
        {
            IsDurationChecked = leakageDirectSocket.StopCriterionType == StopCriterionType.Timer;
            IsManualChecked = leakageDirectSocket.StopCriterionType == StopCriterionType.Manual;
            IsAutomaticChecked = leakageDirectSocket.StopCriterionType == StopCriterionType.Automatic;
            // Splits a stored duration into an integer and a unit via TimeFormatProvider. The unit
            // is assigned before the number so that both notifications reflect the new pair.
            if (leakageDirectSocket.StopCriterionDuration.HasValue)
            {
                (var duration, var durationUnit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(leakageDirectSocket.StopCriterionDuration.Value);
                SelectedStopCriterionUnit = durationUnit;
                StopCriterionDuration = duration.ToString();
            }
            else
            {
                StopCriterionDuration = string.Empty;
                // With no stored duration, the unit defaults to the localized minutes
                // abbreviation.
                SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
            }

            // The bounds come from the model, so the allowed range can vary with each model passed
            // to UpdateWith.
            StopCriterionDurationMin = leakageDirectSocket.StopCriterionDurationMin;
            StopCriterionDurationMax = leakageDirectSocket.StopCriterionDurationMax;
            StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
        }

        /// <summary>
        /// Loads the delay as seconds text and copies the model's delay bounds. For example, a
        /// 2-second delay becomes "2".
        /// </summary>
        private void FillDelay()
        {
            // The flag comes before the text, so SetDelay's clearing runs before the loaded value
            // is written.
            IsDelayChecked = leakageDirectSocket.Delay.HasValue;
            if (leakageDirectSocket.Delay.HasValue)
            {
                var delayValueInSeconds = leakageDirectSocket.Delay.Value.TotalSeconds;
                DelayInSeconds = delayValueInSeconds.ToNonScientificString();
            }
            else
            {
                DelayInSeconds = string.Empty;
            }

            // These bounds feed both DelayThresholdsText and the check in DelayIsInvalid.
            DelayMin = leakageDirectSocket.DelayMin;
            DelayMax = leakageDirectSocket.DelayMax;
            DelayThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(DelayMin, DelayMax);
        }
        /// <summary>
        /// Sets exactly one of the four flags to true for any of the four standard values. Any
        /// other value leaves all four false, which makes GetStandard throw.
        /// </summary>
        private void FillStandard()
        {
            IsUnweightedSelected = leakageDirectSocket.Standard == TouchLeakageStandard.Unweighted;
            IsWeightedPerceptionSelected = leakageDirectSocket.Standard == TouchLeakageStandard.WeightedPerception;
            IsWeightedLetGoSelected = leakageDirectSocket.Standard == TouchLeakageStandard.WeightedLetGo;
            IsWeightedForHighFrequencySelected = leakageDirectSocket.Standard == TouchLeakageStandard.WeightedForHighFrequency;
        }

        /// <summary>
        /// The two flags are always opposites after this call. The one that changes runs
        /// SetDelayEnable.
        /// </summary>
        private void FillLN_Inversion()
        {
            IsLNInversionEnabledSelected = leakageDirectSocket.LN_Inversion;
            IsLNInversionDisabledSelected = !leakageDirectSocket.LN_Inversion;
        }

        /// <summary>
        /// Called from the low checkbox setter. It focuses the field when ticked and empties its
        /// text when unticked.
        /// </summary>
        private void SetLowThresholdCurrentValue()
        {
            if (IsLowThresholdCurrentChecked)
            {
                FocusedElement = LeakageDirectSocketFocusField.LowThresholdCurrent;
            }
            else
            {
                LowThresholdCurrentValueInmA = string.Empty;
            }
        }

        /// <summary>
        /// Mirrors SetLowThresholdCurrentValue for the high threshold field.
        /// </summary>
        private void SetHighThresholdCurrentValue()
        {
            if (IsHighThresholdCurrentChecked)
            {
                FocusedElement = LeakageDirectSocketFocusField.HighThresholdCurrent;
            }
            else
            {
                HighThresholdCurrentValueInmA = string.Empty;
            }
        }

        /// <summary>
        /// The two checks are independent: choosing Automatic or Manual clears the duration text,
        /// and choosing Duration moves focus to it.
        /// </summary>
        private void SetStopCriterionDuration()
        {
            // This clears the text even while the Duration flag is also true.
            if (IsAutomaticChecked || IsManualChecked)
            {
                StopCriterionDuration = string.Empty;
            }

            if (IsDurationChecked)
            {
                FocusedElement = LeakageDirectSocketFocusField.StopCriterion;
            }
        }

        /// <summary>
        /// Called from the delay checkbox setter. It focuses the delay field when ticked and
        /// empties the delay text when unticked.
        /// </summary>
        private void SetDelay()
        {
            if (IsDelayChecked)
            {
                FocusedElement = LeakageDirectSocketFocusField.Delay;
            }
            else
            {
                DelayInSeconds = string.Empty;
            }
        }

        /// <summary>
        /// Enabled inversion only makes the delay usable. Disabled inversion also unticks the delay
        /// and clears its text. When neither flag is set, IsDelayEnabled keeps its current value.
        /// </summary>
        private void SetDelayEnable()
        {
            // Enabled is tested first, so it decides the outcome when both flags are true.
            if (IsLNInversionEnabledSelected)
            {
                IsDelayEnabled = true;
            }
            else if (IsLNInversionDisabledSelected)
            {
                // Unticking the delay runs SetDelay, which also empties the text. The explicit
                // clear after it covers the case where the delay was already unticked.
                IsDelayEnabled = false;
                IsDelayChecked = false;
                DelayInSeconds = string.Empty;
            }
        }

        /// <summary>
        /// Replaces the source model and reloads every property from it, discarding any unsaved
        /// edits. Focus returns to the low threshold field.
        /// </summary>
        public override void UpdateWith(LeakageDirectSocket leakageDirectSocket)
        {
            this.leakageDirectSocket = leakageDirectSocket;
            ResetProperties();
        }
    }
}

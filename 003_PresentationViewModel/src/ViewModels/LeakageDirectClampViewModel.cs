/*
 * Edits a LeakageDirectClamp single test by unpacking the model's optional low and high current
 * thresholds and its stop criterion into bindable text, unit and checkbox properties, then
 * validating them and building a new model. The constructor and UpdateWith both store a model and
 * call ResetProperties, which fills the low-threshold, high-threshold and stop-criterion fields in
 * that order and then sets the focus. Checkbox setters call small helpers that either clear the
 * paired text or move the focus to it. ToModel runs the checks in a fixed order and throws
 * InvalidSingleTestTypeInputException at the first failure; only input that passes is converted to
 * amperes, a stop-criterion type and Maybe values. Every property setter raises change
 * notification only when the new value differs, and some also re-notify dependent value
 * properties.
 */
using Common;
using Common.Helpers;

using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;

using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public class LeakageDirectClampViewModel : SingleTestViewModel<LeakageDirectClamp>
    {
        /// <summary>
        /// Source model read by ResetProperties for initial values, the stop-criterion duration
        /// limits and the stop-criterion type; replacing it through UpdateWith is what makes a
        /// reset show new data.
        /// </summary>
        private LeakageDirectClamp leakageDirectClamp;
        private LeakageDirectClampFocusField _focusedElement;
        private string _ThresholdsText;
        /// <summary>
        /// Range bounds in milliamperes shared by both threshold checks; only
        /// FillLowThresholdCurrentFields sets them, so after any reset they are 0 and 40000.
        /// </summary>
        private double _ThresholdCurrentMinInmA;
        private double _ThresholdCurrentMaxInmA;
        private bool _isLowThresholdCurrentChecked;
        /// <summary>
        /// Raw typed text kept as a string; it is parsed only during validation and model building,
        /// always together with the selected unit string.
        /// </summary>
        private string _LowThresholdCurrentValue;
        private string _selectedLowThresholdCurrentUnit;
        private bool _isHighThresholdCurrentChecked;
        private string _HighThresholdCurrentValue;
        private string _selectedHighThresholdCurrentUnit;
        /// <summary>
        /// Duration text expected to hold a positive integer counted in _selectedStopCriterionUnit.
        /// </summary>
        private string _stopCriterionDuration;
        private string _stopCriterionThresholdsText;
        private TimeSpan _stopCriterionDurationMin;
        private TimeSpan _stopCriterionDurationMax;
        private string _selectedStopCriterionUnit;
        /// <summary>
        /// The three stop-criterion flags are not cleared by each other's setters;
        /// GetStopCriterionType settles any overlap by checking Automatic, then Duration, then
        /// Manual.
        /// </summary>
        private bool _isAutomaticChecked;
        private bool _isDurationChecked;
        private bool _isManualChecked;

        /// <summary>
        /// A null model throws before anything is filled; ResetProperties then assigns every field,
        /// raising change notifications for each one that differs from its default.
        /// </summary>
        public LeakageDirectClampViewModel(string title, string iconFileName, LeakageDirectClamp leakageDirectClamp, string information = "")
            : base(title, iconFileName, information)
        {
            this.leakageDirectClamp = leakageDirectClamp ?? throw new ArgumentNullException(nameof(leakageDirectClamp));
            ResetProperties();
        }

        public string CurrentText => Resources.Current;
        public string LimitsText => Resources.Limits;
        public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
        public string LowUpperCaseText => Resources.Low.ToUpper();
        public string HighUpperCaseText => Resources.High.ToUpper();
        public string AndLowerCaseText => Resources.AndLowerCase;
        public string AmpereSymbolUpperCaseText => Resources.AmpereSymbolUpperCase;
        public string StopCriterionText => Resources.StopCriterion;
        public string AutomaticText => Resources.Automatic;
        public string DurationText => Resources.Duration;
        public string ManualText => Resources.Manual;
        /// <summary>
        /// Option lists for the unit pickers; the selected unit strings are passed back to these
        /// same providers when values are converted.
        /// </summary>
        public IEnumerable<string> TimeUnits => TimeFormatProvider.GetTimeUnits();
        public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromMilliToBase();

        public LeakageDirectClampFocusField FocusedElement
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

        /// <summary>
        /// Runs SetLowThresholdCurrentValue on every real change: turning the flag on moves focus
        /// to the low field, turning it off empties the text. GetLowThresholdCurrentValueInA checks
        /// the flag first, so the emptied text is never parsed.
        /// </summary>
        public bool IsLowThresholdCurrentChecked
        {
            get => _isLowThresholdCurrentChecked;
            set
            {
                if (_isLowThresholdCurrentChecked != value)
                {
                    _isLowThresholdCurrentChecked = value;
                    OnPropertyChanged(nameof(IsLowThresholdCurrentChecked));
                    SetLowThresholdCurrentValue();
                }
            }
        }

        public string LowThresholdCurrentValue
        {
            get => _LowThresholdCurrentValue;
            set
            {
                if (_LowThresholdCurrentValue != value)
                {
                    _LowThresholdCurrentValue = value;
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }

        /// <summary>
        /// Changing the unit also re-raises LowThresholdCurrentValue so bound views re-read the
        /// value next to its new unit; the stored text is not rescaled, so "5" stays "5" in the new
        /// unit.
        /// </summary>
        public string SelectedLowThresholdCurrentUnit
        {
            get => _selectedLowThresholdCurrentUnit;
            set
            {
                if (_selectedLowThresholdCurrentUnit != value)
                {
                    _selectedLowThresholdCurrentUnit = value;
                    OnPropertyChanged(nameof(SelectedLowThresholdCurrentUnit));
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }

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

        /// <summary>
        /// Besides its own notification this also raises LowThresholdCurrentValue, so anything
        /// bound to the low value re-evaluates when the high value changes.
        /// </summary>
        public string HighThresholdCurrentValue
        {
            get => _HighThresholdCurrentValue;
            set
            {
                if (_HighThresholdCurrentValue != value)
                {
                    _HighThresholdCurrentValue = value;
                    OnPropertyChanged(nameof(HighThresholdCurrentValue));
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }

        /// <summary>
        /// Re-raises both threshold values, mirroring the low and high value setters above.
        /// </summary>
        public string SelectedHighThresholdCurrentUnit
        {
            get => _selectedHighThresholdCurrentUnit;
            set
            {
                if (_selectedHighThresholdCurrentUnit != value)
                {
                    _selectedHighThresholdCurrentUnit = value;
                    OnPropertyChanged(nameof(SelectedHighThresholdCurrentUnit));
                    OnPropertyChanged(nameof(HighThresholdCurrentValue));
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }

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
        /// Re-raises StopCriterionDuration after a unit change; the number itself is kept as typed
        /// and is reinterpreted in the new unit.
        /// </summary>
        public string SelectedStopCriterionUnit
        {
            get => _selectedStopCriterionUnit;
            set
            {
                if (_selectedStopCriterionUnit != value)
                {
                    _selectedStopCriterionUnit = value;
                    OnPropertyChanged(nameof(SelectedStopCriterionUnit));
                    OnPropertyChanged(nameof(StopCriterionDuration));
                }
            }
        }

        /// <summary>
        /// Each of the three stop-criterion flag setters calls SetStopCriterionDuration on every
        /// change, whether the flag is turned on or off.
        /// </summary>
        public bool IsAutomaticChecked
        {
            get => _isAutomaticChecked;
            set
            {
                if (_isAutomaticChecked != value)
                {
                    _isAutomaticChecked = value;
                    OnPropertyChanged(nameof(IsAutomaticChecked));
                    SetStopCriterionDuration();
                }
            }
        }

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
        /// Validate throws on the first bad field, so GetModelFromProperties only parses text that
        /// has passed its checks; GetStopCriterionType can still throw when no stop-criterion flag
        /// is set.
        /// </summary>
        public override LeakageDirectClamp ToModel()
        {
            Validate();

            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateLowThresholdCurrentValue();
            ValidateHighThresholdCurrentValue();
            ValidateHighValueGreaterThanLow();
            ValidateStopCriterionDuration();
        }

        /// <summary>
        /// An unchecked low threshold is not validated at all, whatever its text holds.
        /// </summary>
        private void ValidateLowThresholdCurrentValue()
        {
            if (IsLowThresholdCurrentChecked && LowThresholdCurrentValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                                  Resources.LowLimitIntensity,
                                  Resources.LeakageDirectClamp),
                    SingleTestType.LeakageDirectClamp);
            }
        }

        /// <summary>
        /// The format check comes first, so the range check only parses accepted text. The value is
        /// converted to milliamperes before comparing with the bounds: a low value of 50 in amperes
        /// gives 50000 mA, above the 40000 upper bound.
        /// </summary>
        private bool LowThresholdCurrentValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(LowThresholdCurrentValue))
            {
                return true;
            }

            return FieldValidator.IsOutOfRange(CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(LowThresholdCurrentValue.ToDouble(),
                                                SelectedLowThresholdCurrentUnit),
                                               ThresholdCurrentMinInmA,
                                               ThresholdCurrentMaxInmA);
        }

        /// <summary>
        /// Same rule as the low threshold, applied to the high value and reported with the
        /// high-limit resource name.
        /// </summary>
        private void ValidateHighThresholdCurrentValue()
        {
            if (IsHighThresholdCurrentChecked && HighThresholdCurrentValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                                  Resources.HighLimitIntensity,
                                  Resources.LeakageDirectClamp),
                    SingleTestType.LeakageDirectClamp);
            }
        }

        /// <summary>
        /// Mirrors LowThresholdCurrentValueIsInvalid, checked against the same shared milliampere
        /// bounds.
        /// </summary>
        private bool HighThresholdCurrentValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(HighThresholdCurrentValue))
            {
                return true;   
            }

            return FieldValidator.IsOutOfRange(CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(HighThresholdCurrentValue.ToDouble(),
                                               SelectedHighThresholdCurrentUnit),
                                               ThresholdCurrentMinInmA,
                                               ThresholdCurrentMaxInmA);
        }

        /// <summary>
        /// Both values are converted to milliamperes, so units may differ: a low value of 500 mA
        /// against a high value of 0.4 A gives 500 &gt;= 400 and throws. Equal values also throw,
        /// because the test is &gt;=.
        /// </summary>
        private void ValidateHighValueGreaterThanLow()
        {
            if (IsLowThresholdCurrentChecked && IsHighThresholdCurrentChecked)
            {
                var lowThresholdCurrentInmA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(LowThresholdCurrentValue.ToDouble(),
                                              SelectedLowThresholdCurrentUnit);
                var highThresholdCurrentInmA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(HighThresholdCurrentValue.ToDouble(),
                                               SelectedHighThresholdCurrentUnit);

                if (lowThresholdCurrentInmA >= highThresholdCurrentInmA)
                {
                    throw new InvalidSingleTestTypeInputException(
                        string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
                                      Resources.HighLimitIntensity,
                                      Resources.LowLimitIntensity,
                                      Resources.LeakageDirectClamp),
                        SingleTestType.LeakageDirectClamp);
                }
            }
        }

        /// <summary>
        /// The duration is only checked while the Duration flag is set; with Automatic or Manual
        /// chosen, its text is not checked here.
        /// </summary>
        private void ValidateStopCriterionDuration()
        {
            if (IsDurationChecked && StopCriterionDurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                    Resources.StopCriterion,
                    Resources.LeakageDirectClamp),
                    SingleTestType.LeakageDirectClamp);
            }
        }

        /// <summary>
        /// Blank text is rejected before the integer check. Accepted text is turned into a TimeSpan
        /// with the selected unit and compared with the model's minimum and maximum.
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

            return FieldValidator.TimeSpanIsOutOfRange(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(),
                                                       SelectedStopCriterionUnit),
                                                       StopCriterionDurationMin,
                                                       StopCriterionDurationMax);
        }

        /// <summary>
        /// Currents are passed in amperes here, unlike the milliamperes used during validation. The
        /// named arguments are evaluated in the order written, so both threshold conversions run
        /// before GetStopCriterionType can throw.
        /// </summary>
        private LeakageDirectClamp GetModelFromProperties()
        {
            return new LeakageDirectClamp(
                lowThresholdCurrentInA: GetLowThresholdCurrentValueInA(),
                highThresholdCurrentInA: GetHighThresholdCurrentValueInA(),
                stopCriterionType: GetStopCriterionType(),
                stopCriterionDuration: GetStopCriterionDuration()
            );
        }

        /// <summary>
        /// Returns Nothing while the box is unchecked, so the model can tell a disabled threshold
        /// from a value of 0.
        /// </summary>
        private Maybe<double> GetLowThresholdCurrentValueInA()
        {
            if (IsLowThresholdCurrentChecked)
            {
                return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(LowThresholdCurrentValue.ToDouble(),
                       SelectedLowThresholdCurrentUnit));
            }

            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// Same as the low threshold: an ampere value when checked, otherwise Nothing.
        /// </summary>
        private Maybe<double> GetHighThresholdCurrentValueInA()
        {
            if (IsHighThresholdCurrentChecked)
            {
                return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(HighThresholdCurrentValue.ToDouble(),
                       SelectedHighThresholdCurrentUnit));
            }

            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// Emits a duration whenever the text is non-blank, whatever criterion is chosen.
        /// FillStopCriterionFields sets the flags before the duration text, so a duration stored in
        /// the model is still shown, and passed on here, when the type is Automatic or Manual.
        /// </summary>
        private Maybe<TimeSpan> GetStopCriterionDuration()
        {
            if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(),
                       SelectedStopCriterionUnit));
            }

            return Maybe<TimeSpan>.Nothing;
        }

        /// <summary>
        /// Automatic wins over Duration, and Duration over Manual. If none is set, it throws using
        /// the Duration resource as the field name.
        /// </summary>
        private StopCriterionType GetStopCriterionType()
        {
            if (IsAutomaticChecked)
            {
                return StopCriterionType.Automatic;
            }
            else if (IsDurationChecked)
            {
                return StopCriterionType.Timer;
            }
            else if (IsManualChecked)
            {
                return StopCriterionType.Manual;
            }
            else
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                    Resources.Duration,
                    Resources.LeakageDirectClamp),
                    SingleTestType.LeakageDirectClamp);
            }
        }

        /// <summary>
        /// The low-threshold fill also sets the current range used by both thresholds. Focus is set
        /// last, overriding any focus moves made by checkbox setters during the fills.
        /// </summary>
        public override void ResetProperties()
        {
            FillLowThresholdCurrentFields();
            FillHighThresholdCurrentFields();
            FillStopCriterionFields();
            FocusedElement = LeakageDirectClampFocusField.LowThresholdCurrent;
        }

        /// <summary>
        /// The flag is assigned before the text: switching it to false already clears the text
        /// through SetLowThresholdCurrentValue, and switching it to true moves focus, which
        /// ResetProperties later overwrites. The unit is set before the value, so the value
        /// notification arrives last.
        /// </summary>
        private void FillLowThresholdCurrentFields()
        {
            IsLowThresholdCurrentChecked = leakageDirectClamp.LowThresholdCurrent.HasValue;
            if (leakageDirectClamp.LowThresholdCurrent.HasValue)
            {
                (var currentAmount, var unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(leakageDirectClamp.LowThresholdCurrent.Value);
                SelectedLowThresholdCurrentUnit = unit;
                LowThresholdCurrentValue = currentAmount.ToNonScientificString();
            }
            else
            {
                // With no stored threshold the picker defaults to amperes and the field is left
                // empty.
                SelectedLowThresholdCurrentUnit = Resources.AmpereSymbolUpperCase;
                LowThresholdCurrentValue = string.Empty;
            }

            // Fixed range of 0 to 40 A, stored in milliamperes for validation (40 × 1000 = 40000)
            // and shown to the user in amperes through ThresholdsText.
            var minThreshold = 0.0;
            var maxThreshold = 40.0;
            ThresholdCurrentMinInmA = minThreshold * 1000;
            ThresholdCurrentMaxInmA = maxThreshold * 1000;
            ThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets,
                                           minThreshold,
                                           maxThreshold,
                                           Resources.AmpereSymbolUpperCase);
        }
        /// <summary>
        /// Mirrors the low-threshold fill but sets no range, relying on the bounds set just before
        /// it in ResetProperties.
        /// </summary>
        private void FillHighThresholdCurrentFields()
        {
            IsHighThresholdCurrentChecked = leakageDirectClamp.HighThresholdCurrent.HasValue;
            if (leakageDirectClamp.HighThresholdCurrent.HasValue)
            {
                (var currentAmount, var unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(leakageDirectClamp.HighThresholdCurrent.Value);
                SelectedHighThresholdCurrentUnit = unit;
                HighThresholdCurrentValue = currentAmount.ToNonScientificString();
            }
            else
            {
                SelectedHighThresholdCurrentUnit = Resources.AmpereSymbolUpperCase;
                HighThresholdCurrentValue = string.Empty;
            }
        }
        /// <summary>
        /// Each flag that becomes true triggers SetStopCriterionDuration, which can clear the
        /// duration text or move focus before the stored duration is filled in below. With no
        /// stored duration, the unit defaults to minutes.
        /// </summary>
        private void FillStopCriterionFields()
        {
            IsDurationChecked = leakageDirectClamp.StopCriterionType == StopCriterionType.Timer;
            IsManualChecked = leakageDirectClamp.StopCriterionType == StopCriterionType.Manual;
            IsAutomaticChecked = leakageDirectClamp.StopCriterionType == StopCriterionType.Automatic;
            if (leakageDirectClamp.StopCriterionDuration.HasValue)
            {
                (int timeAmount, string unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(leakageDirectClamp.StopCriterionDuration.Value);
                SelectedStopCriterionUnit = unit;
                StopCriterionDuration = timeAmount.ToString();
            }
            else
            {
                StopCriterionDuration = string.Empty;
                SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
            }

            // The limits come from the model and feed both TimeSpanIsOutOfRange and the hint text
            // built from them.
            StopCriterionDurationMin = leakageDirectClamp.StopCriterionDurationMin;
            StopCriterionDurationMax = leakageDirectClamp.StopCriterionDurationMax;
            StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
        }
        
        /// <summary>
        /// Called only from the low-threshold flag setter, and only when the flag actually changes.
        /// </summary>
        private void SetLowThresholdCurrentValue()
        {
            if (IsLowThresholdCurrentChecked)
            {
                FocusedElement = LeakageDirectClampFocusField.LowThresholdCurrent;
            }
            else
            {
                LowThresholdCurrentValue = string.Empty;
            }
        }

        /// <summary>
        /// Same behaviour as SetLowThresholdCurrentValue, applied to the high threshold and its
        /// focus target.
        /// </summary>
        private void SetHighThresholdCurrentValue()
        {
            if (IsHighThresholdCurrentChecked)
            {
                FocusedElement = LeakageDirectClampFocusField.HighThresholdCurrent;
            }
            else
            {
                HighThresholdCurrentValue = string.Empty;
            }
        }

        /// <summary>
        /// The two checks are independent: choosing Automatic or Manual empties the duration, while
        /// the Duration flag moves focus to the stop-criterion field.
        /// </summary>
        private void SetStopCriterionDuration()
        {
            if (IsAutomaticChecked || IsManualChecked)
            {
                StopCriterionDuration = string.Empty;
            }
            if (IsDurationChecked)
            {
                FocusedElement = LeakageDirectClampFocusField.StopCriterion;
            }
        }

        /// <summary>
        /// Replaces the source model and rebuilds every field from it, discarding any edits not yet
        /// turned into a model.
        /// </summary>
        public override void UpdateWith(LeakageDirectClamp leakageDirectClamp)
        {
            this.leakageDirectClamp = leakageDirectClamp;
            ResetProperties();
        }
        
        /// <summary>
        /// Focus targets for the view; None is only the default value of _focusedElement before the
        /// constructor's reset, and is never assigned in this class.
        /// </summary>
        public enum LeakageDirectClampFocusField 
        { 
            None, LowThresholdCurrent, HighThresholdCurrent, StopCriterion 
        }
    }
}

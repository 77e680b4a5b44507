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
    public class LeakageDifferentialClampViewModel : SingleTestViewModel<LeakageDifferentialClamp>
    {
        /// <summary>
        /// Source model that ResetProperties reads from. The constructor sets it and UpdateWith
        /// replaces it; this view model never changes it.
        /// </summary>
        private LeakageDifferentialClamp leakageDifferentialClamp;

        /// <summary>
        /// Names the input the view should focus; FocusedElement holds the current choice.
        /// </summary>
        public enum LeakageDifferentialClampFocusField
        {
            None,
            LowThresholdCurrent,
            HighThresholdCurrent,
            StopCriterion
        }

        public LeakageDifferentialClampViewModel(
            string title, string iconFileName, LeakageDifferentialClamp leakageDifferentialClamp, string information = "")
            : base(title, iconFileName, information)
        {
            // Null is rejected here, before ResetProperties dereferences the model.
            this.leakageDifferentialClamp = leakageDifferentialClamp ?? throw new ArgumentNullException(nameof(leakageDifferentialClamp));
            ResetProperties();
        }

        public string CurrentText => Resources.Current;
        public string LimitsText => Resources.Limits;
        public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
        /// <summary>
        /// ToUpper uses the current culture, so the casing follows the active UI language.
        /// </summary>
        public string LowUpperCaseText => Resources.Low.ToUpper();
        public string HighUpperCaseText => Resources.High.ToUpper();
        public string AndLowerCaseText => Resources.AndLowerCase;
        public string AmpereSymbolUpperCaseText => Resources.AmpereSymbolUpperCase;

        public string StopCriterionText => Resources.StopCriterion;
        public string AutomaticText => Resources.Automatic;
        public string DurationText => Resources.Duration;
        public string ManualText => Resources.Manual;

        /// <summary>
        /// Unit lists for the selectors; SelectedStopCriterionUnit and the threshold unit
        /// selections hold strings that the providers convert back from.
        /// </summary>
        public IEnumerable<string> TimeUnits => TimeFormatProvider.GetTimeUnits();
        public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromMilliToBase();

        private LeakageDifferentialClampFocusField _focusedElement;
        public LeakageDifferentialClampFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                if (_focusedElement != value)
                {
                    _focusedElement = value;
                    // Raised only on an actual change, so setting the same field again does not
                    // move focus in the view.
                    OnPropertyChanged(nameof(FocusedElement));
                }
            }
        }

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
        /// Lower bound, in milliamperes, for both the low and the high threshold.
        /// FillLowThresholdCurrentFields sets it, and both validators read it.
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


        /// <summary>
        /// Enables the low threshold. When it is unchecked the value is cleared and the model gets
        /// Nothing for this threshold.
        /// </summary>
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
                    // Runs only on a change: checking moves focus to the low field, unchecking
                    // empties its text.
                    SetLowThresholdCurrentValue();
                }
            }
        }

        private string _LowThresholdCurrentValue;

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

        private string _selectedLowThresholdCurrentUnit;
        public string SelectedLowThresholdCurrentUnit
        {
            get => _selectedLowThresholdCurrentUnit;
            set
            {
                if (_selectedLowThresholdCurrentUnit != value)
                {
                    _selectedLowThresholdCurrentUnit = value;
                    OnPropertyChanged(nameof(SelectedLowThresholdCurrentUnit));
                    // Also raised for the value so that bindings on the value field re-evaluate
                    // after a unit switch, even though the text itself is unchanged.
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }

        //High threshold current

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

        private string _HighThresholdCurrentValue;

        public string HighThresholdCurrentValue
        {
            get => _HighThresholdCurrentValue;
            set
            {
                if (_HighThresholdCurrentValue != value)
                {
                    _HighThresholdCurrentValue = value;
                    OnPropertyChanged(nameof(HighThresholdCurrentValue));
                    // A change to the high value also notifies the low value, so anything bound to
                    // the low field re-evaluates when its counterpart changes.
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }

        private string _selectedHighThresholdCurrentUnit;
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
                    // A unit change on the high side re-notifies both values, because the low/high
                    // comparison depends on both units.
                    OnPropertyChanged(nameof(LowThresholdCurrentValue));
                }
            }
        }
        
        //Stop criterion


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
                // Copied from the model during reset; StopCriterionDurationIsInvalid uses it with
                // the maximum as the allowed range.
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
                    OnPropertyChanged(nameof(StopCriterionDuration));
                }
            }
        }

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
                    // Each of the three stop-criterion setters calls SetStopCriterionDuration, so
                    // a change to any one of them re-applies the clearing and focus rules.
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
        /// Validate throws InvalidSingleTestTypeInputException on the first bad field. A model is
        /// built only when every check passes.
        /// </summary>
        public override LeakageDifferentialClamp ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateLowThresholdCurrentValue();
            ValidateHighThresholdCurrentValue();
            // This must come after the two single-value checks. It converts both strings without
            // guarding them, which is only safe once each one has been proven a positive double.
            ValidateHighValueGreaterThanLow();
            ValidateStopCriterionDuration();
        }

        private void ValidateLowThresholdCurrentValue()
        {
            // An unchecked threshold is never validated, whatever text it holds.
            if (IsLowThresholdCurrentChecked && LowThresholdCurrentValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitIntensity, Resources.LeakageDifferentialClamp), SingleTestType.LeakageDifferentialClamp);
            }
        }

        private bool LowThresholdCurrentValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(LowThresholdCurrentValue)) return true;

            // The value is converted to milliamperes before the range check. With the range set
            // during fill (0 to 40000 mA), "50" with a milliampere unit passes as 50 mA.
            return FieldValidator.IsOutOfRange(
                CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(LowThresholdCurrentValue.ToDouble(), SelectedLowThresholdCurrentUnit),
                ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA);
        }

        private void ValidateHighThresholdCurrentValue()
        {
            if (IsHighThresholdCurrentChecked && HighThresholdCurrentValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitIntensity, Resources.LeakageDifferentialClamp), SingleTestType.LeakageDifferentialClamp);
            }
        }

        private bool HighThresholdCurrentValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(HighThresholdCurrentValue)) return true;

            return FieldValidator.IsOutOfRange(
                CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(HighThresholdCurrentValue.ToDouble(), SelectedHighThresholdCurrentUnit),
                ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA);
        }

        private void ValidateHighValueGreaterThanLow()
        {
            if (IsLowThresholdCurrentChecked && IsHighThresholdCurrentChecked)
            {
                var lowInmA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(LowThresholdCurrentValue.ToDouble(), SelectedLowThresholdCurrentUnit);
                var highInmA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(HighThresholdCurrentValue.ToDouble(), SelectedHighThresholdCurrentUnit);
                // Equal values are rejected as well. For example, a low of "30" and a high of "30"
                // in the same unit give lowInmA == highInmA and throw, so the high threshold must
                // be strictly greater.
                if (lowInmA >= highInmA)
                {
                    throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitIntensity, Resources.LowLimitIntensity, Resources.LeakageDifferentialClamp), SingleTestType.LeakageDifferentialClamp);
                }
            }
        }

        private void ValidateStopCriterionDuration()
        {
            // Duration is checked only for the timer criterion. Automatic and manual need no
            // duration.
            if (IsDurationChecked && StopCriterionDurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.LeakageDifferentialClamp), SingleTestType.LeakageDifferentialClamp);
            }
        }

        private bool StopCriterionDurationIsInvalid()
        {
            // A blank duration counts as invalid here, whereas GetStopCriterionDuration turns
            // blank into Nothing.
            if (string.IsNullOrWhiteSpace(StopCriterionDuration)) return true;

            if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration)) return true;

            // The integer and the selected unit are combined into a TimeSpan and compared with the
            // model's bounds. For example, "90" with a minutes unit becomes a 90-minute span.
            return FieldValidator.TimeSpanIsOutOfRange(
                               TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit),
                               StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private LeakageDifferentialClamp GetModelFromProperties()
        {
            // Arguments are evaluated left to right, so GetStopCriterionType can still throw after
            // both thresholds are converted, when no stop criterion is checked.
            return new LeakageDifferentialClamp(GetLowThresholdCurrentValueInA(), GetHighThresholdCurrentValueInA(), GetStopCriterionType(), GetStopCriterionDuration());
        }

        private Maybe<double> GetLowThresholdCurrentValueInA()
        {
            // The model stores amperes, so the text goes through the ampere conversion rather than
            // the milliampere one used in validation.
            if (IsLowThresholdCurrentChecked) return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(LowThresholdCurrentValue.ToDouble(), SelectedLowThresholdCurrentUnit));

            return Maybe<double>.Nothing;
        }

        private Maybe<double> GetHighThresholdCurrentValueInA()
        {
            if (IsHighThresholdCurrentChecked) return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(HighThresholdCurrentValue.ToDouble(), SelectedHighThresholdCurrentUnit));

            return Maybe<double>.Nothing;
        }

        private Maybe<TimeSpan> GetStopCriterionDuration()
        {
            // The duration is sent whenever the text is non-blank. Under automatic or manual it is
            // normally empty, because SetStopCriterionDuration clears it.
            if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
            }

            return Maybe<TimeSpan>.Nothing;
        }

        /// <summary>
        /// Checked in a fixed order, so if several flags were set, Automatic wins over Timer, and
        /// Timer over Manual.
        /// </summary>
        private StopCriterionType GetStopCriterionType()
        {
            if (IsAutomaticChecked) return StopCriterionType.Automatic;
            if (IsDurationChecked) return StopCriterionType.Timer;
            if (IsManualChecked) return StopCriterionType.Manual;

            // Reached when no stop criterion is checked, for example after a reset from a model
            // whose type is none of the three.
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.LeakageDifferentialClamp), SingleTestType.LeakageDifferentialClamp);
        }

        public override void ResetProperties()
        {
            FillLowThresholdCurrentFields();
            FillHighThresholdCurrentFields();
            FillStopCriterionFields();
            // Set last on purpose: the checkbox setters run during the fills and may move focus to
            // the high or stop-criterion field. This line restores the low field as the starting
            // focus.
            FocusedElement = LeakageDifferentialClampFocusField.LowThresholdCurrent;
        }

        private void FillLowThresholdCurrentFields()
        {
            // The checkbox is set before the text. Its setter may clear the value, and the value
            // assigned next then overwrites that.
            IsLowThresholdCurrentChecked = leakageDifferentialClamp.LowThresholdCurrent.HasValue;

            if (leakageDifferentialClamp.LowThresholdCurrent.HasValue)
            {
                // The stored ampere value is split into a number and a display unit from the
                // milli-to-base range; the unit is applied before the value.
                var (valueInNanoAmpere, unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(leakageDifferentialClamp.LowThresholdCurrent.Value);
                SelectedLowThresholdCurrentUnit = unit;
                // ToNonScientificString keeps small or large values from showing in exponent form
                // in the text box.
                LowThresholdCurrentValue = valueInNanoAmpere.ToNonScientificString();
            }
            else
            {
                // With no threshold in the model, the field starts empty with amperes preselected.
                SelectedLowThresholdCurrentUnit = Resources.AmpereSymbolUpperCase;
                LowThresholdCurrentValue = string.Empty;
            }

            double minCurrentInA = 0;
            double maxCurrentInA = 40;
            // The range is given in amperes and stored in milliamperes to match the validation
            // conversion: 0 A and 40 A become 0 and 40000.
            ThresholdCurrentMinInmA = minCurrentInA * 1000;
            ThresholdCurrentMaxInmA = maxCurrentInA * 1000;
            // The hint shown to the user is built from the same ampere bounds, so it reads 0 to 40
            // with the ampere symbol.
            ThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, minCurrentInA, maxCurrentInA, Resources.AmpereSymbolUpperCase);
        }

        private void FillHighThresholdCurrentFields()
        {

            // Same order as the low side: the checkbox first, then unit and value. The shared
            // range is not set here, so this relies on FillLowThresholdCurrentFields having run.
            IsHighThresholdCurrentChecked = leakageDifferentialClamp.HighThresholdCurrent.HasValue;

            if (leakageDifferentialClamp.HighThresholdCurrent.HasValue)
            {
                var (valueInNanoAmpere, unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(leakageDifferentialClamp.HighThresholdCurrent.Value);
                SelectedHighThresholdCurrentUnit = unit;
                HighThresholdCurrentValue = valueInNanoAmpere.ToNonScientificString();
            }
            else
            {
                SelectedHighThresholdCurrentUnit = Resources.AmpereSymbolUpperCase;
                HighThresholdCurrentValue = string.Empty;
            }
        }

        private void FillStopCriterionFields()
        {
            // Three independent assignments, each of which may trigger SetStopCriterionDuration. A
            // model type outside these three leaves all three false.
            IsDurationChecked = leakageDifferentialClamp.StopCriterionType == StopCriterionType.Timer;
            IsManualChecked = leakageDifferentialClamp.StopCriterionType == StopCriterionType.Manual;
            IsAutomaticChecked = leakageDifferentialClamp.StopCriterionType == StopCriterionType.Automatic;

            // The duration is filled after the checkboxes, so a duration that the model carries
            // under automatic or manual survives the clearing those setters do.
            if (leakageDifferentialClamp.StopCriterionDuration.HasValue)
            {
                var (time, unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(leakageDifferentialClamp.StopCriterionDuration.Value);
                SelectedStopCriterionUnit = unit;
                StopCriterionDuration = time.ToString();
            }
            else
            {
                StopCriterionDuration = string.Empty;
                // With no duration in the model, minutes is the default unit.
                SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
            }
            StopCriterionDurationMin = leakageDifferentialClamp.StopCriterionDurationMin;
            StopCriterionDurationMax = leakageDifferentialClamp.StopCriterionDurationMax;
            // The bounds hint is built from the values just assigned, so the hint and the
            // validation range cannot disagree.
            StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private void SetLowThresholdCurrentValue()
        {
            // Unchecking empties the text, so a stale value cannot reappear when the box is
            // checked again.
            if (IsLowThresholdCurrentChecked) FocusedElement = LeakageDifferentialClampFocusField.LowThresholdCurrent;
            else LowThresholdCurrentValue = string.Empty;
        }

        private void SetHighThresholdCurrentValue()
        {
            if (IsHighThresholdCurrentChecked) FocusedElement = LeakageDifferentialClampFocusField.HighThresholdCurrent;
            else HighThresholdCurrentValue = string.Empty;
        }

        private void SetStopCriterionDuration()
        {
            // Automatic and manual discard any typed duration. Timer keeps the text and only moves
            // focus to the duration field.
            if (IsAutomaticChecked || IsManualChecked) StopCriterionDuration = string.Empty;

            if (IsDurationChecked) FocusedElement = LeakageDifferentialClampFocusField.StopCriterion;
        }

        public override void UpdateWith(LeakageDifferentialClamp leakageDifferentialClamp)
        {
            // Unlike the constructor, this assigns without a null check. ResetProperties then
            // overwrites every bound field, so any unsaved edits are lost.
            this.leakageDifferentialClamp = leakageDifferentialClamp;
            ResetProperties();
        }
    }
}

/*
 * Backs an editing form for a dielectric ramp single test. It wraps a DielectricRamp model and
 * copies its values into string-typed bindable properties: low and high current limits in
 * milliamperes, starting and nominal voltages, and three durations each split into a whole number
 * and a time unit. ResetProperties loads those fields from the held model along with their allowed
 * ranges and range texts; both the constructor and UpdateWith call it. ToModel first runs
 * Validate, which throws InvalidSingleTestTypeInputException at the first bad field, and only then
 * converts the fields back into a new model, turning mA into A and number-plus-unit into TimeSpan.
 * Every setter raises change notifications only when the value differs, and several also notify a
 * dependent property.
 */
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;
using StringExtensions = Common.Helpers.StringExtensions;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Keeps the form state as strings so raw user input can be held even when it does not parse,
    /// and converts it to numbers only during validation and model building.
    /// </summary>
    public class DielectricRampViewModel : SingleTestViewModel<DielectricRamp>
    {
        /// <summary>
        /// Source of every value loaded by ResetProperties; ToModel never writes back into it but
        /// returns a fresh DielectricRamp built from the current fields.
        /// </summary>
        private DielectricRamp dielectricRamp;

        /// <summary>
        /// Identifies which input should hold focus; the checkbox setters and ResetProperties
        /// assign it.
        /// </summary>
        public enum DielectricRampFocusField
        {
            None = 0,
            LowIntensity,
            HighIntensity,
            NominalVoltage,
            StartingVoltage
        }

        /// <summary>
        /// The base receives an empty string as its third argument; the model is required and is
        /// loaded into the fields immediately.
        /// </summary>
        public DielectricRampViewModel(
            string title,
            string iconFileName,
            DielectricRamp dielectricRamp)
            : base(title, iconFileName, string.Empty)
        {
            // Rejecting null here matters because ResetProperties dereferences the model on its
            // first line.
            this.dielectricRamp = dielectricRamp ?? throw new ArgumentNullException(nameof(dielectricRamp));
            // Without this call every field would start at its default (null strings, zero
            // limits), and validation against zero ranges would fail.
            ResetProperties();
        }

        /// <summary>
        /// Localized label texts for the view, read from Resources on each access so they follow
        /// the current resource culture.
        /// </summary>
        public string CurrentText => Resources.Current;
        public string LimitsText => Resources.Limits;
        public string IUpperCaseText => Resources.CurrentSymbolUpperCase;

        /// <summary>
        /// ToUpper uses the current culture, so the upper-cased labels depend on the UI language.
        /// </summary>
        public string LowUpperCaseText => Resources.Low.ToUpper();
        public string HighUpperCaseText => Resources.High.ToUpper();

        public string AndLowerCaseText => Resources.AndLowerCase;

        public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;

        public string NominalTestVoltageText => Resources.NominalVoltage;
        public string StartingVoltageText => Resources.StartingVoltage;

        public string VoltSymbolUpperCaseText => Resources.VoltSymbolUpperCase;
        public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;

        public string NominalAbbrevationUpperCaseText => Resources.NominalAbbrevation.ToUpper();
        public string StartingAbbrevationUpperCaseText => Resources.StartingAbbrevation.ToUpper();

        public string TestDurationsText => Resources.TestsDurations;
        public string DurationSymbolUpperCaseText => Resources.DurationSymbolUpperCase;

        public string RampUpUpperCaseText => Resources.Ramp_up.ToUpper();
        public string RampDownUpperCaseText => Resources.Ramp_down.ToUpper();
        public string TestUpperCaseText => Resources.Test.ToUpper();

        /// <summary>
        /// Filled once per reset from TimeFormatProvider; the private setter raises no change
        /// notification, so the list is in place before any binding reads it after construction.
        /// </summary>
        public IEnumerable<string> TimeUnits { get; private set; }

        private DielectricRampFocusField _focusedElement;
        /// <summary>
        /// Assigned by the intensity checkboxes and by ResetProperties, which sets it last so the
        /// low-intensity field wins.
        /// </summary>
        public DielectricRampFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                // Each setter in this class compares before assigning, so writing the same value
                // again raises no PropertyChanged and triggers no side effects.
                if (_focusedElement != value)
                {
                    _focusedElement = value;
                    OnPropertyChanged(nameof(FocusedElement));
                }
            }
        }

        private string _intensityThresholdsText;
        /// <summary>
        /// Display text for the allowed current range, built by SetIntensityThresholdsText from the
        /// mA limits below.
        /// </summary>
        public string IntensityThresholdsText
        {
            get => _intensityThresholdsText;
            set
            {
                if (_intensityThresholdsText != value)
                {
                    _intensityThresholdsText = value;
                    OnPropertyChanged(nameof(IntensityThresholdsText));
                }
            }
        }

        /// <summary>
        /// Lower bound in mA that both intensity values are checked against; it is the model's
        /// ampere threshold multiplied by 1000.
        /// </summary>
        private double _intensityThresholdMinInmA;
        public double IntensityThresholdMinInmA
        {
            get => _intensityThresholdMinInmA;
            set
            {
                if (_intensityThresholdMinInmA != value)
                {
                    _intensityThresholdMinInmA = value;
                    OnPropertyChanged(nameof(IntensityThresholdMinInmA));
                }
            }
        }

        private double _intensityThresholdMaxInmA;
        public double IntensityThresholdMaxInmA
        {
            get => _intensityThresholdMaxInmA;
            set
            {
                if (_intensityThresholdMaxInmA != value)
                {
                    _intensityThresholdMaxInmA = value;
                    OnPropertyChanged(nameof(IntensityThresholdMaxInmA));
                }
            }
        }

        private bool _isLowIntensityChecked;
        /// <summary>
        /// Turning this on moves focus to the low-intensity box; turning it off clears the typed
        /// value, so an unchecked limit never keeps stale text.
        /// </summary>
        public bool IsLowIntensityChecked
        {
            get => _isLowIntensityChecked;
            set
            {
                if (_isLowIntensityChecked != value)
                {
                    _isLowIntensityChecked = value;
                    OnPropertyChanged(nameof(IsLowIntensityChecked));
                    // Runs after the notification so listeners already see the new checkbox state
                    // when the focus or value change follows.
                    SetLowIntensityValue();
                }
            }
        }

        /// <summary>
        /// Only this path clears the value; checking the box again leaves it empty rather than
        /// restoring the previous text.
        /// </summary>
        private void SetLowIntensityValue()
        {
            if (IsLowIntensityChecked)
                FocusedElement = DielectricRampFocusField.LowIntensity;
            else
                LowIntensityValueInmA = string.Empty;
        }

        private string _lowIntensityValueInmA;
        /// <summary>
        /// Holds the low limit as typed, in mA; it is parsed only by validation and by
        /// GetLowIntensityValueInA.
        /// </summary>
        public string LowIntensityValueInmA
        {
            get => _lowIntensityValueInmA;
            set
            {
                if (_lowIntensityValueInmA != value)
                {
                    _lowIntensityValueInmA = value;
                    OnPropertyChanged(nameof(LowIntensityValueInmA));
                }
            }
        }

        private bool _isHighIntensityChecked;
        /// <summary>
        /// Mirrors IsLowIntensityChecked for the high limit, moving focus to the high field or
        /// clearing its value.
        /// </summary>
        public bool IsHighIntensityChecked
        {
            get => _isHighIntensityChecked;
            set
            {
                if (_isHighIntensityChecked != value)
                {
                    _isHighIntensityChecked = value;
                    OnPropertyChanged(nameof(IsHighIntensityChecked));
                    SetHighIntensityValue();
                }
            }
        }

        private void SetHighIntensityValue()
        {
            if (IsHighIntensityChecked)
                FocusedElement = DielectricRampFocusField.HighIntensity;
            else
                HighIntensityValueInmA = string.Empty;
        }

        private string _highIntensityValueInmA;
        /// <summary>
        /// Holds the high limit as typed, in mA.
        /// </summary>
        public string HighIntensityValueInmA
        {
            get => _highIntensityValueInmA;
            set
            {
                if (_highIntensityValueInmA != value)
                {
                    _highIntensityValueInmA = value;
                    OnPropertyChanged(nameof(HighIntensityValueInmA));
                    // Also re-notifies the low value, so anything bound to the low field is
                    // re-read whenever the high limit changes, since the two are compared with
                    // each other.
                    OnPropertyChanged(nameof(LowIntensityValueInmA));
                }
            }
        }

        private string _nominalVoltageThresholdsText;
        public string NominalVoltageThresholdsText
        {
            get => _nominalVoltageThresholdsText;
            set
            {
                if (_nominalVoltageThresholdsText != value)
                {
                    _nominalVoltageThresholdsText = value;
                    OnPropertyChanged(nameof(NominalVoltageThresholdsText));
                }
            }
        }

        private int _nominalVoltageThresholdMin;
        /// <summary>
        /// Integer range bounds for the nominal voltage, copied from the model by
        /// SetNominalVoltageThresholdsText.
        /// </summary>
        public int NominalVoltageThresholdMin
        {
            get => _nominalVoltageThresholdMin;
            set
            {
                if (_nominalVoltageThresholdMin != value)
                {
                    _nominalVoltageThresholdMin = value;
                    OnPropertyChanged(nameof(NominalVoltageThresholdMin));
                }
            }
        }

        private int _nominalVoltageThresholdMax;
        public int NominalVoltageThresholdMax
        {
            get => _nominalVoltageThresholdMax;
            set
            {
                if (_nominalVoltageThresholdMax != value)
                {
                    _nominalVoltageThresholdMax = value;
                    OnPropertyChanged(nameof(NominalVoltageThresholdMax));
                }
            }
        }

        private string _nominalVoltageValue;
        /// <summary>
        /// Nominal voltage as typed; it must parse as a positive integer within its range and be at
        /// least the starting voltage.
        /// </summary>
        public string NominalVoltageValue
        {
            get => _nominalVoltageValue;
            set
            {
                if (_nominalVoltageValue != value)
                {
                    _nominalVoltageValue = value;
                    OnPropertyChanged(nameof(NominalVoltageValue));
                    // Re-notifies the starting voltage because its relation to the nominal value
                    // is checked and may change with this edit.
                    OnPropertyChanged(nameof(StartingVoltageValue));
                }
            }
        }

        private string _startingVoltageThresholdsText;
        public string StartingVoltageThresholdsText
        {
            get => _startingVoltageThresholdsText;
            set
            {
                if (_startingVoltageThresholdsText != value)
                {
                    _startingVoltageThresholdsText = value;
                    OnPropertyChanged(nameof(StartingVoltageThresholdsText));
                }
            }
        }

        private int _startingVoltageThresholdMin;
        public int StartingVoltageThresholdMin
        {
            get => _startingVoltageThresholdMin;
            set
            {
                if (_startingVoltageThresholdMin != value)
                {
                    _startingVoltageThresholdMin = value;
                    OnPropertyChanged(nameof(StartingVoltageThresholdMin));
                }
            }
        }

        private int _startingVoltageThresholdMax;
        public int StartingVoltageThresholdMax
        {
            get => _startingVoltageThresholdMax;
            set
            {
                if (_startingVoltageThresholdMax != value)
                {
                    _startingVoltageThresholdMax = value;
                    OnPropertyChanged(nameof(StartingVoltageThresholdMax));
                }
            }
        }

        private string _startingVoltageValue;
        /// <summary>
        /// Starting voltage as typed; it is checked only against its own range, and its relation to
        /// nominal is checked separately.
        /// </summary>
        public string StartingVoltageValue
        {
            get => _startingVoltageValue;
            set
            {
                if (_startingVoltageValue != value)
                {
                    _startingVoltageValue = value;
                    OnPropertyChanged(nameof(StartingVoltageValue));
                }
            }
        }

        private string _rampUpDuration;
        /// <summary>
        /// Whole-number count of SelectedRampUpUnit units; its meaning depends on the selected
        /// unit, so the same text can stand for different spans.
        /// </summary>
        public string RampUpDuration
        {
            get => _rampUpDuration;
            set
            {
                if (_rampUpDuration != value)
                {
                    _rampUpDuration = value;
                    OnPropertyChanged(nameof(RampUpDuration));
                }
            }
        }

        private string _rampUpThresholdsText;
        public string RampUpThresholdsText
        {
            get => _rampUpThresholdsText;
            set
            {
                if (_rampUpThresholdsText != value)
                {
                    _rampUpThresholdsText = value;
                    OnPropertyChanged(nameof(RampUpThresholdsText));
                }
            }
        }

        private TimeSpan _rampUpDurationMin;
        /// <summary>
        /// Bounds as TimeSpans; the typed number is converted with the selected unit before
        /// comparison, so the bounds do not depend on the unit.
        /// </summary>
        public TimeSpan RampUpDurationMin
        {
            get => _rampUpDurationMin;
            set
            {
                if (_rampUpDurationMin != value)
                {
                    _rampUpDurationMin = value;
                    OnPropertyChanged(nameof(RampUpDurationMin));
                }
            }
        }

        private TimeSpan _rampUpDurationMax;
        public TimeSpan RampUpDurationMax
        {
            get => _rampUpDurationMax;
            set
            {
                if (_rampUpDurationMax != value)
                {
                    _rampUpDurationMax = value;
                    OnPropertyChanged(nameof(RampUpDurationMax));
                }
            }
        }

        private string _selectedRampUpUnit;
        public string SelectedRampUpUnit
        {
            get => _selectedRampUpUnit;
            set
            {
                if (_selectedRampUpUnit != value)
                {
                    _selectedRampUpUnit = value;
                    OnPropertyChanged(nameof(SelectedRampUpUnit));
                    // Changing the unit changes what the typed number means, so the duration is
                    // re-notified.
                    OnPropertyChanged(nameof(RampUpDuration));
                }
            }
        }

        private string _rampDownDuration;
        public string RampDownDuration
        {
            get => _rampDownDuration;
            set
            {
                if (_rampDownDuration != value)
                {
                    _rampDownDuration = value;
                    OnPropertyChanged(nameof(RampDownDuration));
                }
            }
        }

        private string _rampDownThresholdsText;
        public string RampDownThresholdsText
        {
            get => _rampDownThresholdsText;
            set
            {
                if (_rampDownThresholdsText != value)
                {
                    _rampDownThresholdsText = value;
                    OnPropertyChanged(nameof(RampDownThresholdsText));
                }
            }
        }

        private TimeSpan _rampDownDurationMin;
        public TimeSpan RampDownDurationMin
        {
            get => _rampDownDurationMin;
            set
            {
                if (_rampDownDurationMin != value)
                {
                    _rampDownDurationMin = value;
                    OnPropertyChanged(nameof(RampDownDurationMin));
                }
            }
        }

        private TimeSpan _rampDownDurationMax;
        public TimeSpan RampDownDurationMax
        {
            get => _rampDownDurationMax;
            set
            {
                if (_rampDownDurationMax != value)
                {
                    _rampDownDurationMax = value;
                    OnPropertyChanged(nameof(RampDownDurationMax));
                }
            }
        }

        private string _selectedRampDownUnit;
        /// <summary>
        /// Same pattern as SelectedRampUpUnit: a unit change re-notifies RampDownDuration.
        /// </summary>
        public string SelectedRampDownUnit
        {
            get => _selectedRampDownUnit;
            set
            {
                if (_selectedRampDownUnit != value)
                {
                    _selectedRampDownUnit = value;
                    OnPropertyChanged(nameof(SelectedRampDownUnit));
                    OnPropertyChanged(nameof(RampDownDuration));
                }
            }
        }

        private string _testDuration;
        public string TestDuration
        {
            get => _testDuration;
            set
            {
                if (_testDuration != value)
                {
                    _testDuration = value;
                    OnPropertyChanged(nameof(TestDuration));
                }
            }
        }

        private string _testThresholdsText;
        public string TestThresholdsText
        {
            get => _testThresholdsText;
            set
            {
                if (_testThresholdsText != value)
                {
                    _testThresholdsText = value;
                    OnPropertyChanged(nameof(TestThresholdsText));
                }
            }
        }

        private TimeSpan _testDurationMin;
        public TimeSpan TestDurationMin
        {
            get => _testDurationMin;
            set
            {
                if (_testDurationMin != value)
                {
                    _testDurationMin = value;
                    OnPropertyChanged(nameof(TestDurationMin));
                }
            }
        }

        private TimeSpan _testDurationMax;
        public TimeSpan TestDurationMax
        {
            get => _testDurationMax;
            set
            {
                if (_testDurationMax != value)
                {
                    _testDurationMax = value;
                    OnPropertyChanged(nameof(TestDurationMax));
                }
            }
        }

        private string _selectedTestUnit;
        /// <summary>
        /// Same pattern as SelectedRampUpUnit: a unit change re-notifies TestDuration.
        /// </summary>
        public string SelectedTestUnit
        {
            get => _selectedTestUnit;
            set
            {
                if (_selectedTestUnit != value)
                {
                    _selectedTestUnit = value;
                    OnPropertyChanged(nameof(SelectedTestUnit));
                    OnPropertyChanged(nameof(TestDuration));
                }
            }
        }

        /// <summary>
        /// Throws InvalidSingleTestTypeInputException instead of returning a model when any field
        /// is invalid; callers get either a fully checked model or the exception, never a partial
        /// one.
        /// </summary>
        public override DielectricRamp ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateLowIntensityValueInmA();
            ValidateHighIntensityValueInmA();
            ValidateHighValueGreaterThanLow();
            ValidateStartingVoltageValue();
            ValidateNominalVoltageValue();
            ValidateNominalVoltageGreaterThanOrEqualToStartingVoltage();
            ValidateRampUpDuration();
            ValidateRampDownDuration();
            ValidateTestDuration();
        }

        /// <summary>
        /// An unchecked low limit is skipped entirely, whatever text it holds.
        /// </summary>
        private void ValidateLowIntensityValueInmA()
        {
            if (IsLowIntensityChecked && LowIntensityValueInmAIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.LowLimitIntensity,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        /// <summary>
        /// Fails when the text is not a positive double or lies outside the mA thresholds; both
        /// checks use the same string, so no conversion happens here.
        /// </summary>
        private bool LowIntensityValueInmAIsInvalid()
        {
            return
                FieldValidator.InputIsNotAPositiveDouble(LowIntensityValueInmA)
                || FieldValidator.InputIsDoubleAndOutOfRange(LowIntensityValueInmA, IntensityThresholdMinInmA, IntensityThresholdMaxInmA);
        }

        private void ValidateHighIntensityValueInmA()
        {
            if (IsHighIntensityChecked && HighIntensityValueInmAIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.HighLimitIntensity,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        private bool HighIntensityValueInmAIsInvalid()
        {
            return
                FieldValidator.InputIsNotAPositiveDouble(HighIntensityValueInmA)
                || FieldValidator.InputIsDoubleAndOutOfRange(HighIntensityValueInmA, IntensityThresholdMinInmA, IntensityThresholdMaxInmA);
        }

        /// <summary>
        /// Runs only when both limits are enabled and rejects equality too: low 5 and high 5
        /// throws, low 4 and high 5 passes.
        /// </summary>
        private void ValidateHighValueGreaterThanLow()
        {
            if (IsLowIntensityChecked
                && IsHighIntensityChecked
                && LowIntensityValueInmA.ToDouble() >= HighIntensityValueInmA.ToDouble())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
                    Resources.HighLimitIntensity,
                    Resources.LowLimitIntensity,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        private void ValidateStartingVoltageValue()
        {
            if (StartingVoltageValueIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.StartingVoltage,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        /// <summary>
        /// Starting voltage must be a positive integer within StartingVoltageThresholdMin..Max; it
        /// is always validated, since there is no checkbox for it.
        /// </summary>
        private bool StartingVoltageValueIsInvalid()
        {
            return
                FieldValidator.InputIsNotAPositiveInteger(StartingVoltageValue)
                || FieldValidator.InputIsIntegerAndOutOfRange(StartingVoltageValue, StartingVoltageThresholdMin, StartingVoltageThresholdMax);
        }

        private void ValidateNominalVoltageValue()
        {
            if (NominalVoltageValueIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.NominalVoltage,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        private bool NominalVoltageValueIsInvalid()
        {
            return
                FieldValidator.InputIsNotAPositiveInteger(NominalVoltageValue)
                || FieldValidator.InputIsIntegerAndOutOfRange(NominalVoltageValue, NominalVoltageThresholdMin, NominalVoltageThresholdMax);
        }

        /// <summary>
        /// Equal values are allowed: starting 1000 and nominal 1000 passes, starting 1200 and
        /// nominal 1000 throws.
        /// </summary>
        private void ValidateNominalVoltageGreaterThanOrEqualToStartingVoltage()
        {
            if (StartingVoltageValue.ToInt() > NominalVoltageValue.ToInt())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldXGreaterThanOrEqualToFieldYInSingleTest,
                    Resources.NominalVoltage,
                    Resources.StartingVoltage,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        private void ValidateRampUpDuration()
        {
            if (RampUpDurationIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.RampUpDuration,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        /// <summary>
        /// The empty check comes first, and the positive-integer check second, so
        /// RampUpDuration.ToInt below only parses text that has already passed validation.
        /// </summary>
        private bool RampUpDurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(RampUpDuration))
                return true;

            if (FieldValidator.InputIsNotAPositiveInteger(RampUpDuration))
                return true;

            // Converts the count with the currently selected unit, so the range check is done in
            // real time rather than in raw numbers.
            return FieldValidator.TimeSpanIsOutOfRange(
                TimeFormatProvider.GetTimeSpanFromIntAndUnit(RampUpDuration.ToInt(), SelectedRampUpUnit),
                RampUpDurationMin,
                RampUpDurationMax);
        }

        private void ValidateRampDownDuration()
        {
            if (RampDownDurationIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.RampDownDuration,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        /// <summary>
        /// Same three steps as RampUpDurationIsInvalid, using the ramp-down fields and unit.
        /// </summary>
        private bool RampDownDurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(RampDownDuration))
                return true;

            if (FieldValidator.InputIsNotAPositiveInteger(RampDownDuration))
                return true;

            return FieldValidator.TimeSpanIsOutOfRange(
                TimeFormatProvider.GetTimeSpanFromIntAndUnit(RampDownDuration.ToInt(), SelectedRampDownUnit),
                RampDownDurationMin,
                RampDownDurationMax);
        }

        private void ValidateTestDuration()
        {
            if (TestDurationIsInvalid())
                throw new InvalidSingleTestTypeInputException(string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.TestDuration,
                    Resources.DielectricRamp),
                    SingleTestType.DielectricRamp);
        }

        /// <summary>
        /// Same three steps as RampUpDurationIsInvalid, using the test fields and unit.
        /// </summary>
        private bool TestDurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(TestDuration))
                return true;

            if (FieldValidator.InputIsNotAPositiveInteger(TestDuration))
                return true;

            return FieldValidator.TimeSpanIsOutOfRange(
                TimeFormatProvider.GetTimeSpanFromIntAndUnit(TestDuration.ToInt(), SelectedTestUnit),
                TestDurationMin,
                TestDurationMax);
        }

        /// <summary>
        /// Argument order follows the DielectricRamp constructor: limits, starting then nominal
        /// voltage, then the ramp-up, ramp-down and test durations.
        /// </summary>
        private DielectricRamp GetModelFromProperties()
        {
            return new DielectricRamp(
                GetLowIntensityValueInA(),
                GetHighIntensityValueInA(),
                GetStartingVoltageValue(),
                GetNominalVoltageValue(),
                GetRampUpDuration(),
                GetRampDownDuration(),
                GetTestDuration());
        }

        /// <summary>
        /// An unchecked box yields Nothing, so the model records that the limit is absent rather
        /// than zero.
        /// </summary>
        private Maybe<double> GetLowIntensityValueInA()
        {
            if (!IsLowIntensityChecked)
                return Maybe<double>.Nothing;

            // Converts mA to A: "250" becomes 0.25.
            return Maybe<double>.From(LowIntensityValueInmA.ToDouble() / 1000);
        }

        private Maybe<double> GetHighIntensityValueInA()
        {
            if (!IsHighIntensityChecked)
                return Maybe<double>.Nothing;

            return Maybe<double>.From(HighIntensityValueInmA.ToDouble() / 1000);
        }

        /// <summary>
        /// Relies on Validate having run first; ToModel guarantees this order.
        /// </summary>
        private int GetStartingVoltageValue()
        {
            return StartingVoltageValue.ToInt();
        }

        private int GetNominalVoltageValue()
        {
            return NominalVoltageValue.ToInt();
        }

        /// <summary>
        /// Uses the same conversion as RampUpDurationIsInvalid, so the span that passed validation
        /// is the span stored in the model.
        /// </summary>
        private TimeSpan GetRampUpDuration()
        {
            return TimeFormatProvider.GetTimeSpanFromIntAndUnit(
                RampUpDuration.ToInt(),
                SelectedRampUpUnit);
        }

        private TimeSpan GetRampDownDuration()
        {
            return TimeFormatProvider.GetTimeSpanFromIntAndUnit(
                RampDownDuration.ToInt(),
                SelectedRampDownUnit);
        }

        private TimeSpan GetTestDuration()
        {
            return TimeFormatProvider.GetTimeSpanFromIntAndUnit(
                TestDuration.ToInt(),
                SelectedTestUnit);
        }

        /// <summary>
        /// Reloads every field from the held model, so unsaved edits are discarded. The order
        /// matters: each checkbox is set before its value, because turning a checkbox off clears
        /// its value.
        /// </summary>
        public override void ResetProperties()
        {
            // Setting true also moves focus; that focus is overwritten at the end of this method.
            IsLowIntensityChecked = dielectricRamp.LowIntensity.HasValue;
            LowIntensityValueInmA = GetLowIntensityValueInmA();

            IsHighIntensityChecked = dielectricRamp.HighIntensity.HasValue;
            HighIntensityValueInmA = GetHighIntensityValueInmA();

            // Voltages are stored as ints on the model and shown as their default string form.
            StartingVoltageValue = dielectricRamp.StartingVoltage.ToString();
            NominalVoltageValue = dielectricRamp.NominalVoltage.ToString();

            // Each duration is split into a count and a unit and gets its bounds and range text at
            // the same time.
            FillRampUpDurationFromTimeSpan();
            FillRampDownDurationFromTimeSpan();
            FillTestDurationFromTimeSpan();

            // Assigned before the threshold texts, so the unit list exists by the time
            // ResetProperties returns.
            TimeUnits = TimeFormatProvider.GetTimeUnits();
            // Runs after the values are loaded, so the value re-notifications raised inside it
            // refer to the new values.
            ResetThresholdsTexts();
            // Set last so it overrides the HighIntensity focus that checking the high box may have
            // set above.
            FocusedElement = DielectricRampFocusField.LowIntensity;
        }

        /// <summary>
        /// Converts the model's amperes to mA text: a stored 0.005 becomes "5"; an absent limit
        /// becomes an empty string, matching the cleared state of an unchecked box.
        /// </summary>
        private string GetLowIntensityValueInmA()
        {
            if (dielectricRamp.LowIntensity.HasValue)
                return (dielectricRamp.LowIntensity.Value.ToNonScientificString().ToDouble() * 1000).ToString();

            return string.Empty;
        }

        /// <summary>
        /// Same A to mA conversion as GetLowIntensityValueInmA, applied to the high limit.
        /// </summary>
        private string GetHighIntensityValueInmA()
        {
            if (dielectricRamp.HighIntensity.HasValue)
                return (dielectricRamp.HighIntensity.Value.ToNonScientificString().ToDouble() * 1000).ToString();

            return string.Empty;
        }

        /// <summary>
        /// Loads one duration from the model as a count and a unit taken from TimeFormatProvider.
        /// </summary>
        private void FillRampUpDurationFromTimeSpan()
        {
            (int timeSize, string timeUnit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(dielectricRamp.RampUpDuration);

            // The unit is set before the count because the unit setter re-notifies RampUpDuration;
            // assigning the count afterwards ensures the final notification carries the new text.
            SelectedRampUpUnit = timeUnit;
            RampUpDuration = timeSize.ToString();

            // Bounds come straight from the model as TimeSpans, and the range text is built from
            // these copies.
            RampUpDurationMin = dielectricRamp.RampUpDurationMin;
            RampUpDurationMax = dielectricRamp.RampUpDurationMax;
            RampUpThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(RampUpDurationMin, RampUpDurationMax);
        }

        /// <summary>
        /// Same steps as FillRampUpDurationFromTimeSpan, applied to the ramp-down fields.
        /// </summary>
        private void FillRampDownDurationFromTimeSpan()
        {
            (int timeSize, string timeUnit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(dielectricRamp.RampDownDuration);

            SelectedRampDownUnit = timeUnit;
            RampDownDuration = timeSize.ToString();

            RampDownDurationMin = dielectricRamp.RampDownDurationMin;
            RampDownDurationMax = dielectricRamp.RampDownDurationMax;
            RampDownThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(RampDownDurationMin, RampDownDurationMax);
        }

        /// <summary>
        /// Same steps as FillRampUpDurationFromTimeSpan, applied to the test fields.
        /// </summary>
        private void FillTestDurationFromTimeSpan()
        {
            (int testSize, string timeUnit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(dielectricRamp.TestDuration);

            SelectedTestUnit = timeUnit;
            TestDuration = testSize.ToString();

            TestDurationMin = dielectricRamp.TestDurationMin;
            TestDurationMax = dielectricRamp.TestDurationMax;
            TestThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(TestDurationMin, TestDurationMax);
        }

        /// <summary>
        /// Refreshes the current and voltage limits; the duration limits are handled by the Fill
        /// methods instead.
        /// </summary>
        private void ResetThresholdsTexts()
        {
            SetIntensityThresholdsText();
            SetStartingVoltageThresholdsText();
            SetNominalVoltageThresholdsText();
        }

        /// <summary>
        /// The model keeps thresholds in amperes while the form works in mA, so both are multiplied
        /// by 1000 (0.001 A becomes 1, 0.1 A becomes 100). The same mA values are formatted into
        /// the range text with the mA abbreviation.
        /// </summary>
        private void SetIntensityThresholdsText()
        {
            //milliampere
            IntensityThresholdMinInmA = dielectricRamp.IntensityThresholdMin * 1000;
            IntensityThresholdMaxInmA = dielectricRamp.IntensityThresholdMax * 1000;

            IntensityThresholdsText = string.Format(
                Resources.BetweenXandYWithUnitAndBrackets,
                IntensityThresholdMinInmA,
                IntensityThresholdMaxInmA,
                Resources.MilliAmpereAbbreviation);

            // Both intensity values are re-notified so their bindings are read again against the
            // new limits, even though the values themselves did not change.
            OnPropertyChanged(nameof(LowIntensityValueInmA));
            OnPropertyChanged(nameof(HighIntensityValueInmA));
        }

        /// <summary>
        /// Copies the starting-voltage bounds and formats the volt range text.
        /// </summary>
        private void SetStartingVoltageThresholdsText()
        {
            StartingVoltageThresholdMin = dielectricRamp.StartingVoltageThresholdMin;
            StartingVoltageThresholdMax = dielectricRamp.StartingVoltageThresholdMax;

            StartingVoltageThresholdsText = string.Format(
                Resources.BetweenXandYWithUnit,
                StartingVoltageThresholdMin,
                StartingVoltageThresholdMax,
                Resources.VoltSymbolUpperCase);

            OnPropertyChanged(nameof(StartingVoltageThresholdsText));
            // The explicit notifications fire even when the text is unchanged, so the value's
            // bindings are refreshed on every reset.
            OnPropertyChanged(nameof(StartingVoltageValue));
        }

        /// <summary>
        /// The text is built from the model's values directly; these equal the properties just
        /// assigned, so the result is the same.
        /// </summary>
        private void SetNominalVoltageThresholdsText()
        {
            NominalVoltageThresholdMin = dielectricRamp.NominalVoltageThresholdMin;
            NominalVoltageThresholdMax = dielectricRamp.NominalVoltageThresholdMax;

            NominalVoltageThresholdsText = string.Format(
                Resources.BetweenXandYWithUnit,
                dielectricRamp.NominalVoltageThresholdMin,
                dielectricRamp.NominalVoltageThresholdMax,
                Resources.VoltSymbolUpperCase);

            OnPropertyChanged(nameof(NominalVoltageThresholdsText));
            // Re-notifies the nominal value so its binding is read again against the new bounds.
            OnPropertyChanged(nameof(NominalVoltageValue));
        }

        /// <summary>
        /// Replaces the held model and reloads all fields, discarding any edits not yet turned into
        /// a model by ToModel.
        /// </summary>
        public override void UpdateWith(DielectricRamp dielectricRamp)
        {
            this.dielectricRamp = dielectricRamp;
            ResetProperties();
        }
    }
}

/*
 * Edits an insulation socket single test by copying a model's nominal voltage, its optional low
 * and high resistance limits and its stop criterion into bindable flags and strings, then building
 * a new model from them. ResetProperties fills everything from the held model; the constructor and
 * UpdateWith both call it. Setters raise change notifications, and some also have side effects:
 * voltage flags recompute the allowed resistance range, and check flags either clear a value or
 * move the focus. ToModel validates first and throws InvalidSingleTestTypeInputException on the
 * first bad field. Only after that does it build the model, with resistances in ohms and the
 * duration as a TimeSpan.
 */
using System;
using System.Collections.Generic;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using Common;
using Common.Helpers;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// The view model only reads the held model, both to fill its fields and to query the
    /// resistance range for a voltage. ToModel returns a separate new instance rather than editing
    /// the held one.
    /// </summary>
    public class InsulationSocketViewModel : SingleTestViewModel<InsulationSocket>
    {
        /// <summary>
        /// Source of the initial values, the duration limits and the per-voltage resistance range.
        /// UpdateWith replaces it, and every later ResetProperties call reads from the current
        /// instance.
        /// </summary>
        private InsulationSocket insulationSocket;

        /// <summary>
        /// Field the view should focus. The check-flag side effects change it, and ResetProperties
        /// sets it last.
        /// </summary>
        private InsulationSocketFocusField _focusedElement;
        /// <summary>
        /// Text showing the allowed resistance range for the selected voltage. It is empty while no
        /// voltage flag is set.
        /// </summary>
        private string _resistanceThresholdsText;
        /// <summary>
        /// Range bounds in ohms, matching the units that GetResistanceInOhmFromDoubleAndUnit
        /// returns in validation. These are left at their previous values when no voltage is
        /// selected.
        /// </summary>
        private double _resistanceThresholdMin;
        private double _resistanceThresholdMax;

        /// <summary>
        /// Radio-style voltage flags. When several are true, GetNominalVoltage picks the first in
        /// the order 100, 250, 500, 1000, and it throws when none is true.
        /// </summary>
        private bool _is100VSelected;
        private bool _is250VSelected;
        private bool _is500VSelected;
        private bool _is1000VSelected;

        private bool _isLowResistanceChecked;
        /// <summary>
        /// Low limit as typed text in SelectedLowResistanceUnit, not in ohms. It is an empty string
        /// when the limit is unchecked.
        /// </summary>
        private string _lowResistanceValue;
        private string _selectedLowResistanceUnit;

        private bool _isHighResistanceChecked;
        private string _highResistanceValue;
        private string _selectedHighResistanceUnit;

        /// <summary>
        /// Duration as integer text in SelectedStopCriterionUnit. It is cleared whenever Automatic
        /// or Manual becomes checked.
        /// </summary>
        private string _stopCriterionDuration;
        private string _stopCriterionThresholdsText;
        /// <summary>
        /// Duration limits copied from the model by FillStopCriterionFromTimeSpan and used only by
        /// the range check in StopCriterionDurationIsInvalid.
        /// </summary>
        private TimeSpan _stopCriterionDurationMin;
        private TimeSpan _stopCriterionDurationMax;
        private string _selectedStopCriterionUnit;

        /// <summary>
        /// Stop criterion flags. GetStopCriterionType takes Automatic, then Duration, then Manual,
        /// and throws when none is set.
        /// </summary>
        private bool _isAutomaticChecked;
        private bool _isDurationChecked;
        private bool _isManualChecked;

        /// <summary>
        /// A null model throws at once. ResetProperties must follow the assignment, because it
        /// reads the model's values.
        /// </summary>
        public InsulationSocketViewModel(string title, string iconFileName, InsulationSocket insulationSocket) : base(title, iconFileName, "")
        {
            this.insulationSocket = insulationSocket ?? throw new ArgumentNullException(nameof(insulationSocket));
            ResetProperties();
        }

        public string InsulationResistanceText { get => Resources.InsulationResistance; }
        public string LimitsText { get => Resources.Limits; }
        public string RUpperCaseText { get => Resources.ResistanceSymbolUpperCase; }
        public string LowUpperCaseText { get => Resources.Low.ToUpper(); }
        public string HighUpperCaseText { get => Resources.High.ToUpper(); }
        public string AndLowerCaseText { get => Resources.AndLowerCase; }
        public string OhmSymbolText { get => Resources.OhmSymbol; }
        public string NominalTestVoltageText { get => Resources.NominalVoltage; }
        public string VoltageSymbolUpperCaseText { get => Resources.VoltageSymbolUpperCase; }
        public string NominalAbbrevationUpperCaseText { get => Resources.NominalAbbrevation.ToUpper(); }
        public string U100VText { get => NominalVoltageStringProvider.ToResourceString(NominalVoltage._100V); }
        public string U250VText { get => NominalVoltageStringProvider.ToResourceString(NominalVoltage._250V); }
        public string U500VText { get => NominalVoltageStringProvider.ToResourceString(NominalVoltage._500V); }
        public string U1000VText { get => NominalVoltageStringProvider.ToResourceString(NominalVoltage._1000V); }
        public string StopCriterionText { get => Resources.StopCriterion; }
        public string AutomaticText { get => Resources.Automatic; }
        public string DurationText { get => Resources.Duration; }
        public string ManualText { get => Resources.Manual; }
        /// <summary>
        /// Assigned only in ResetProperties, and the private setter raises no change notification.
        /// </summary>
        public IEnumerable<string> TimeUnits { get; private set; }
        public IEnumerable<string> ResistanceUnits { get; private set; }

        public InsulationSocketFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                // Every setter in this class follows this guard, so assigning the current value
                // raises no notification and skips any side effect after it.
                if (_focusedElement != value)
                {
                    _focusedElement = value;
                    OnPropertyChanged(nameof(FocusedElement));
                }
            }
        }

        public string ResistanceThresholdsText
        {
            get => _resistanceThresholdsText;
            set
            {
                if (_resistanceThresholdsText != value)
                {
                    _resistanceThresholdsText = value;
                    OnPropertyChanged(nameof(ResistanceThresholdsText));
                }
            }
        }

        public double ResistanceThresholdMin
        {
            get => _resistanceThresholdMin;
            set
            {
                if (_resistanceThresholdMin != value)
                {
                    _resistanceThresholdMin = value;
                    OnPropertyChanged(nameof(ResistanceThresholdMin));
                }
            }
        }

        public double ResistanceThresholdMax
        {
            get => _resistanceThresholdMax;
            set
            {
                if (_resistanceThresholdMax != value)
                {
                    _resistanceThresholdMax = value;
                    OnPropertyChanged(nameof(ResistanceThresholdMax));
                }
            }
        }

        /// <summary>
        /// Each change to a voltage flag, including a change to false, recomputes the resistance
        /// range and its text. During ResetProperties the flags are set one by one: going from 100
        /// V to 1000 V, clearing 100 V first leaves no voltage selected and empties the text, and
        /// setting 1000 V then fills it again.
        /// </summary>
        public bool Is100VSelected
        {
            get => _is100VSelected;
            set
            {
                if (_is100VSelected != value)
                {
                    _is100VSelected = value;
                    OnPropertyChanged(nameof(Is100VSelected));
                    ResetThresholdsTexts();
                }
            }
        }

        public bool Is250VSelected
        {
            get => _is250VSelected;
            set
            {
                if (_is250VSelected != value)
                {
                    _is250VSelected = value;
                    OnPropertyChanged(nameof(Is250VSelected));
                    ResetThresholdsTexts();
                }
            }
        }

        public bool Is500VSelected
        {
            get => _is500VSelected;
            set
            {
                if (_is500VSelected != value)
                {
                    _is500VSelected = value;
                    OnPropertyChanged(nameof(Is500VSelected));
                    ResetThresholdsTexts();
                }
            }
        }

        public bool Is1000VSelected
        {
            get => _is1000VSelected;
            set
            {
                if (_is1000VSelected != value)
                {
                    _is1000VSelected = value;
                    OnPropertyChanged(nameof(Is1000VSelected));
                    ResetThresholdsTexts();
                }
            }
        }

        /// <summary>
        /// Checking moves the focus to the low field, and unchecking clears its text, through
        /// SetLowResistanceValue.
        /// </summary>
        public bool IsLowResistanceChecked
        {
            get => _isLowResistanceChecked;
            set
            {
                if (_isLowResistanceChecked != value)
                {
                    _isLowResistanceChecked = value;
                    OnPropertyChanged(nameof(IsLowResistanceChecked));
                    SetLowResistanceValue();
                }
            }
        }

        public string LowResistanceValue
        {
            get => _lowResistanceValue;
            set
            {
                if (_lowResistanceValue != value)
                {
                    _lowResistanceValue = value;
                    OnPropertyChanged(nameof(LowResistanceValue));
                }
            }
        }

        /// <summary>
        /// Also re-announces LowResistanceValue, so bindings on the value refresh when only its
        /// unit changes. The ohm value used in validation depends on both.
        /// </summary>
        public string SelectedLowResistanceUnit
        {
            get => _selectedLowResistanceUnit;
            set
            {
                if (_selectedLowResistanceUnit != value)
                {
                    _selectedLowResistanceUnit = value;
                    OnPropertyChanged(nameof(SelectedLowResistanceUnit));
                    OnPropertyChanged(nameof(LowResistanceValue));
                }
            }
        }

        public bool IsHighResistanceChecked
        {
            get => _isHighResistanceChecked;
            set
            {
                if (_isHighResistanceChecked != value)
                {
                    _isHighResistanceChecked = value;
                    OnPropertyChanged(nameof(IsHighResistanceChecked));
                    SetHighResistanceValue();
                }
            }
        }

        /// <summary>
        /// Setting the high value also re-announces the low value. The two are compared in
        /// ValidateHighValueGreaterThanLow.
        /// </summary>
        public string HighResistanceValue
        {
            get => _highResistanceValue;
            set
            {
                if (_highResistanceValue != value)
                {
                    _highResistanceValue = value;
                    OnPropertyChanged(nameof(HighResistanceValue));
                    OnPropertyChanged(nameof(LowResistanceValue));
                }
            }
        }

        /// <summary>
        /// A unit change alters the high value in ohms, so both limit values are re-announced.
        /// </summary>
        public string SelectedHighResistanceUnit
        {
            get => _selectedHighResistanceUnit;
            set
            {
                if (_selectedHighResistanceUnit != value)
                {
                    _selectedHighResistanceUnit = value;
                    OnPropertyChanged(nameof(SelectedHighResistanceUnit));
                    OnPropertyChanged(nameof(HighResistanceValue));
                    OnPropertyChanged(nameof(LowResistanceValue));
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

        /// <summary>
        /// Lower bound for the duration check, copied from the model.
        /// </summary>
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
        /// Re-announces StopCriterionDuration, because the same number means a different TimeSpan
        /// under another unit.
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
        /// Any change to one of the three stop criterion flags, true or false, runs
        /// SetStopCriterionDuration.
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
        /// Validation runs first, so building the model only ever sees parseable resistance and
        /// duration text where those fields are checked. Callers must be ready for
        /// InvalidSingleTestTypeInputException.
        /// </summary>
        public override InsulationSocket ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }

        /// <summary>
        /// The order matters. Each limit is checked on its own before the two are compared, so the
        /// comparison only parses text already proven numeric. The first failure throws, so the
        /// user sees one message at a time. Voltage and stop type are checked later, inside
        /// GetModelFromProperties.
        /// </summary>
        private void Validate()
        {
            ValidateLowResistanceValue();
            ValidateHighResistanceValue();
            ValidateHighValueGreaterThanLow();
            ValidateStopCriterionDuration();
        }

        private void ValidateLowResistanceValue()
        {
            if (IsLowResistanceChecked && LowResistanceValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitResistance, Resources.InsulationSocket),
                    SingleTestType.InsulationSocket
                );
            }
        }

        private bool LowResistanceValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(LowResistanceValue))
            {
                return true;
            }

            return FieldValidator.IsOutOfRange(
                ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(LowResistanceValue.ToDouble(), SelectedLowResistanceUnit),
                ResistanceThresholdMin,
                ResistanceThresholdMax
            );
        }

        private void ValidateHighResistanceValue()
        {
            if (IsHighResistanceChecked && HighResistanceValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitResistance, Resources.InsulationSocket),
                    SingleTestType.InsulationSocket
                );
            }
        }

        /// <summary>
        /// Same rules as the low limit, and both limits share one allowed range.
        /// </summary>
        private bool HighResistanceValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(HighResistanceValue))
            {
                return true;
            }

            return FieldValidator.IsOutOfRange(
                ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(HighResistanceValue.ToDouble(), SelectedHighResistanceUnit),
                ResistanceThresholdMin,
                ResistanceThresholdMax
            );
        }

        /// <summary>
        /// Only applies when both limits are checked, and equal values are rejected. For example,
        /// 500 kΩ against 0.5 MΩ gives the same ohm value, and the method throws.
        /// </summary>
        private void ValidateHighValueGreaterThanLow()
        {
            if (IsLowResistanceChecked && IsHighResistanceChecked)
            {
                double lowResistanceValueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(LowResistanceValue.ToDouble(), SelectedLowResistanceUnit);
                double highResistanceValueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(HighResistanceValue.ToDouble(), SelectedHighResistanceUnit);
                if (lowResistanceValueInOhm >= highResistanceValueInOhm)
                {
                    throw new InvalidSingleTestTypeInputException(
                        string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitResistance, Resources.LowLimitResistance, Resources.InsulationSocket),
                        SingleTestType.InsulationSocket
                    );
                }
            }
        }

        private void ValidateStopCriterionDuration()
        {
            if (IsDurationChecked && StopCriterionDurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.InsulationSocket),
                    SingleTestType.InsulationSocket
                );
            }
        }

        /// <summary>
        /// Checked in this order: blank, not a positive integer, then outside
        /// StopCriterionDurationMin..Max once converted to a TimeSpan with the selected unit.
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

            return FieldValidator.TimeSpanIsOutOfRange(
                TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit),
                StopCriterionDurationMin,
                StopCriterionDurationMax
            );
        }

        /// <summary>
        /// GetNominalVoltage and GetStopCriterionType throw when no flag of their group is set.
        /// That makes them the validation for the voltage and the stop type.
        /// </summary>
        private InsulationSocket GetModelFromProperties()
        {
            Maybe<double> lowResistanceValue = GetLowResistanceValue();
            Maybe<double> highResistanceValue = GetHighResistanceValue();
            NominalVoltage nominalVoltage = GetNominalVoltage();
            Maybe<TimeSpan> stopCriterionDuration = GetStopCriterionDuration();
            StopCriterionType stopCriterionType = GetStopCriterionType();

            return new InsulationSocket(lowResistanceValue, highResistanceValue, nominalVoltage, stopCriterionType, stopCriterionDuration);
        }

        /// <summary>
        /// Yields Nothing when the limit is unchecked, whatever text remains, and otherwise yields
        /// the value converted to ohms.
        /// </summary>
        private Maybe<double> GetLowResistanceValue()
        {
            if (IsLowResistanceChecked)
            {
                return Maybe<double>.From(
                    ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(LowResistanceValue.ToDouble(), SelectedLowResistanceUnit)
                );
            }
            return Maybe<double>.Nothing;
        }

        private Maybe<double> GetHighResistanceValue()
        {
            if (IsHighResistanceChecked)
            {
                return Maybe<double>.From(
                    ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(HighResistanceValue.ToDouble(), SelectedHighResistanceUnit)
                );
            }
            return Maybe<double>.Nothing;
        }

        private NominalVoltage GetNominalVoltage()
        {
            if (Is100VSelected) { return NominalVoltage._100V; }
            if (Is250VSelected) { return NominalVoltage._250V; }
            if (Is500VSelected) { return NominalVoltage._500V; }
            if (Is1000VSelected) { return NominalVoltage._1000V; }
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalVoltage, Resources.InsulationSocket),
                SingleTestType.InsulationSocket
            );
        }

        /// <summary>
        /// Whether a duration is passed depends on the text, not on IsDurationChecked. Checking
        /// Automatic or Manual clears it, but FillStopCriterionFromTimeSpan refills it from the
        /// model after setting the flags.
        /// </summary>
        private Maybe<TimeSpan> GetStopCriterionDuration()
        {
            if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return Maybe<TimeSpan>.From(
                    TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit)
                );
            }
            return Maybe<TimeSpan>.Nothing;
        }

        /// <summary>
        /// Timer in the model corresponds to the Duration flag in this view model.
        /// </summary>
        private StopCriterionType GetStopCriterionType()
        {
            if (IsAutomaticChecked) { return StopCriterionType.Automatic; }
            if (IsDurationChecked) { return StopCriterionType.Timer; }
            if (IsManualChecked) { return StopCriterionType.Manual; }
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.InsulationSocket),
                SingleTestType.InsulationSocket
            );
        }

        /// <summary>
        /// Voltage flags come first so the resistance range exists before the limit fields are
        /// filled. Filling the fields checks flags that move the focus to the low field, the high
        /// field and then the stop criterion. The last line resets the focus to the low field. Any
        /// unsaved edits are overwritten.
        /// </summary>
        public override void ResetProperties()
        {
            Is100VSelected = insulationSocket.NominalVoltage == NominalVoltage._100V;
            Is250VSelected = insulationSocket.NominalVoltage == NominalVoltage._250V;
            Is500VSelected = insulationSocket.NominalVoltage == NominalVoltage._500V;
            Is1000VSelected = insulationSocket.NominalVoltage == NominalVoltage._1000V;

            FillLowResistanceFields();
            FillHighResistanceFields();
            FillStopCriterionFromTimeSpan();

            TimeUnits = TimeFormatProvider.GetTimeUnits();
            ResistanceUnits = ResistanceUnitProvider.GetUnitsFromKiloToGiga();

            FocusedElement = InsulationSocketFocusField.LowResistance;
        }

        /// <summary>
        /// The check flag is set before the value. When the model has no limit, unchecking clears
        /// the text anyway, and the unit defaults to mega-ohm. A stored value is split into a
        /// number and a kilo-to-giga unit, then written without scientific notation.
        /// </summary>
        private void FillLowResistanceFields()
        {
            IsLowResistanceChecked = insulationSocket.LowResistance.HasValue;
            if (insulationSocket.LowResistance.HasValue)
            {
                (double resistanceInUnit, string unit) = ResistanceUnitProvider.GetDoubleAndUnitInKiloToGiga(insulationSocket.LowResistance.Value);
                SelectedLowResistanceUnit = unit;
                LowResistanceValue = resistanceInUnit.ToNonScientificString();
            }
            else
            {
                SelectedLowResistanceUnit = Resources.MegaOhmAbbreviation;
                LowResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// Mirrors FillLowResistanceFields for the high limit, with the same mega-ohm default.
        /// </summary>
        private void FillHighResistanceFields()
        {
            IsHighResistanceChecked = insulationSocket.HighResistance.HasValue;
            if (insulationSocket.HighResistance.HasValue)
            {
                (double resistanceInUnit, string unit) = ResistanceUnitProvider.GetDoubleAndUnitInKiloToGiga(insulationSocket.HighResistance.Value);
                SelectedHighResistanceUnit = unit;
                HighResistanceValue = resistanceInUnit.ToNonScientificString();
            }
            else
            {
                SelectedHighResistanceUnit = Resources.MegaOhmAbbreviation;
                HighResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// Runs after IsLowResistanceChecked changes. Unchecking discards the typed text, so
        /// re-checking starts from an empty field.
        /// </summary>
        private void SetLowResistanceValue()
        {
            if (IsLowResistanceChecked)
            {
                FocusedElement = InsulationSocketFocusField.LowResistance;
            }
            else
            {
                LowResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// Runs after IsHighResistanceChecked changes, with the same behaviour as the low side.
        /// </summary>
        private void SetHighResistanceValue()
        {
            if (IsHighResistanceChecked)
            {
                FocusedElement = InsulationSocketFocusField.HighResistance;
            }
            else
            {
                HighResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// The two tests are independent rather than if/else. Checking Automatic or Manual clears
        /// the duration text, and checking Duration moves the focus to it. Clearing a flag does
        /// neither while the others stay false.
        /// </summary>
        private void SetStopCriterionDuration()
        {
            if (IsAutomaticChecked || IsManualChecked)
            {
                StopCriterionDuration = string.Empty;
            }

            if (IsDurationChecked)
            {
                FocusedElement = InsulationSocketFocusField.StopCriterion;
            }
        }

        /// <summary>
        /// The flags are set before the duration text because setting Automatic or Manual clears
        /// that text. The model's stored duration would otherwise be wiped. With no stored duration
        /// the field is empty and the unit defaults to minutes.
        /// </summary>
        private void FillStopCriterionFromTimeSpan()
        {
            IsDurationChecked = insulationSocket.StopCriterionType == StopCriterionType.Timer;
            IsManualChecked = insulationSocket.StopCriterionType == StopCriterionType.Manual;
            IsAutomaticChecked = insulationSocket.StopCriterionType == StopCriterionType.Automatic;

            if (insulationSocket.StopCriterionDuration.HasValue)
            {
                (int unitValue, string unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(insulationSocket.StopCriterionDuration.Value);
                SelectedStopCriterionUnit = unit;
                StopCriterionDuration = unitValue.ToString();
            }
            else
            {
                StopCriterionDuration = string.Empty;
                SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
            }

            StopCriterionDurationMin = insulationSocket.StopCriterionDurationMin;
            StopCriterionDurationMax = insulationSocket.StopCriterionDurationMax;
            // The message is built from the model's limits, which no setter here changes
            // afterwards.
            StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private void ResetThresholdsTexts()
        {
            SetResistanceThresholdsText();
        }

        /// <summary>
        /// Both bounds come from the held model for the currently selected voltage. When no voltage
        /// is selected both are Nothing and only the text is emptied. The value notifications make
        /// limit bindings re-read against the new range.
        /// </summary>
        private void SetResistanceThresholdsText()
        {
            Maybe<double> resistanceThresholdMin = GetResistanceThresholdMin();
            Maybe<double> resistanceThresholdMax = GetResistanceThresholdMax();
            if (resistanceThresholdMin.HasValue && resistanceThresholdMax.HasValue)
            {
                ResistanceThresholdMin = resistanceThresholdMin.Value;
                ResistanceThresholdMax = resistanceThresholdMax.Value;
                var maxThresholdInMegaOhms = ResistanceThresholdMax.ToStringWithMetricSuffix();
                // The minimum is formatted as a plain double, while the maximum goes through
                // ToStringWithMetricSuffix.
                ResistanceThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBracketsWithoutSpace, ResistanceThresholdMin, maxThresholdInMegaOhms, Resources.OhmSymbol);
            }
            else
            {
                ResistanceThresholdsText = string.Empty;
            }
            OnPropertyChanged(nameof(LowResistanceValue));
            OnPropertyChanged(nameof(HighResistanceValue));
        }

        /// <summary>
        /// GetNominalVoltage signals "no voltage selected" by throwing. This catch turns that into
        /// Nothing so a transient state during ResetProperties is not an error.
        /// </summary>
        private Maybe<double> GetResistanceThresholdMin()
        {
            try
            {
                NominalVoltage nominalVoltage = GetNominalVoltage();
                return Maybe<double>.From(insulationSocket.GetResistanceThresholdMinFor(nominalVoltage));
            }
            catch (InvalidSingleTestTypeInputException)
            {
                return Maybe<double>.Nothing;
            }
        }

        private Maybe<double> GetResistanceThresholdMax()
        {
            try
            {
                NominalVoltage nominalVoltage = GetNominalVoltage();
                return Maybe<double>.From(insulationSocket.GetResistanceThresholdMaxFor(nominalVoltage));
            }
            catch (InvalidSingleTestTypeInputException)
            {
                return Maybe<double>.Nothing;
            }
        }

        /// <summary>
        /// Swaps the source model and refills every field from it, discarding unsaved edits and
        /// resetting the focus.
        /// </summary>
        public override void UpdateWith(InsulationSocket insulationSocket)
        {
            this.insulationSocket = insulationSocket;
            ResetProperties();
        }

        /// <summary>
        /// Values the view maps to input controls. Except None, each one is assigned by the
        /// check-flag handlers or by ResetProperties.
        /// </summary>
        public enum InsulationSocketFocusField
        {
            None,
            LowResistance,
            HighResistance,
            StopCriterion
        }
    }
}

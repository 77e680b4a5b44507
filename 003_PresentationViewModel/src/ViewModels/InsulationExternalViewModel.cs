/*
 * Lets the UI edit one external insulation test and turns the edits back into a model. The
 * constructor and UpdateWith copy an InsulationExternal model into bindable text and flag
 * properties through ResetProperties, and ToModel validates those properties and then builds a new
 * model from them. Changing any of the four voltage flags recomputes the allowed resistance range
 * from the stored model. The limit checkboxes and stop-mode flags clear their text or move
 * FocusedElement as they change. Resistances are held in ohms in the model, and as a number plus a
 * unit in the properties.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public class InsulationExternalViewModel : SingleTestViewModel<InsulationExternal>
    {
        /// <summary>
        /// Source of every reset and of the per-voltage resistance range; UpdateWith replaces it.
        /// </summary>
        private InsulationExternal insulationExternal;
        private InsulationExternalFocusField _focusedElement;

        /// <summary>
        /// The allowed ohm range and its display text for the selected voltage.
        /// SetResistanceThresholdsText refreshes them, and both resistance limits are checked
        /// against this range.
        /// </summary>
        private string _resistanceThresholdsText;
        private double _resistanceThresholdMin;
        private double _resistanceThresholdMax;

        /// <summary>
        /// Treated as a radio group: GetNominalVoltage takes the first true flag in 100, 250, 500,
        /// 1000 order.
        /// </summary>
        private bool _is100VSelected, _is250VSelected, _is500VSelected, _is1000VSelected;

        private bool _isLowResistanceChecked;
        private string _lowResistanceValue;
        private string _selectedLowResistanceUnit;

        private bool _isHighResistanceChecked;
        private string _highResistanceValue;
        private string _selectedHighResistanceUnit;

        private string _stopCriterionDuration;
        private string _stopCriterionThresholdsText;
        /// <summary>
        /// The allowed stop duration range, copied from the model on each reset and used to check a
        /// timer duration.
        /// </summary>
        private TimeSpan _stopCriterionDurationMin, _stopCriterionDurationMax;
        private string _selectedStopCriterionUnit;
        private bool _isAutomaticChecked;
        private bool _isDurationChecked;
        private bool _isManualChecked;

        /// <summary>
        /// Tells the view which text input should take focus.
        /// </summary>
        public enum InsulationExternalFocusField
        {
            None,
            LowResistance,
            HighResistance,
            StopCriterion
        }

        /// <summary>
        /// Rejects a null model, then fills every property from it. All flags start false, so for a
        /// model at one of the four voltages only that voltage's flag changes, and the range is
        /// computed once for it.
        /// </summary>
        public InsulationExternalViewModel(string title, string iconFileName, InsulationExternal insulationExternal) : base(title, iconFileName, "")
        {
            this.insulationExternal = insulationExternal ?? throw new ArgumentNullException(nameof(insulationExternal));
            ResetProperties();
        }

        public string InsulationResistanceText => Resources.InsulationResistance;
        public string LimitsText => Resources.Limits;
        public string RUpperCaseText => Resources.ResistanceSymbolUpperCase;
        public string LowUpperCaseText => Resources.Low.ToUpper();
        public string HighUpperCaseText => Resources.High.ToUpper();
        public string AndLowerCaseText => Resources.AndLowerCase;
        public string OhmSymbolText => Resources.OhmSymbol;
        public string NominalTestVoltageText => Resources.NominalVoltage;
        public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;
        public string NominalAbbrevationUpperCaseText => Resources.NominalAbbrevation.ToUpper();
        // use of nominal voltage string provider, not resources
        public string U100VText => NominalVoltageStringProvider.ToResourceString(NominalVoltage._100V);
        public string U250VText => NominalVoltageStringProvider.ToResourceString(NominalVoltage._250V);
        public string U500VText => NominalVoltageStringProvider.ToResourceString(NominalVoltage._500V);
        public string U1000VText => NominalVoltageStringProvider.ToResourceString(NominalVoltage._1000V);
        public string StopCriterionText => Resources.StopCriterion;
        public string AutomaticText => Resources.Automatic;
        public string DurationText => Resources.Duration;
        public string ManualText => Resources.Manual;
        /// <summary>
        /// Both lists are assigned inside ResetProperties, so they are set by the time the
        /// constructor returns.
        /// </summary>
        public IEnumerable<string> TimeUnits { get; private set; }
        public IEnumerable<string> ResistanceUnits { get; private set; }
        /// <summary>
        /// Checking a limit box or the duration option moves focus to that field, and each
        /// ResetProperties ends with focus on LowResistance.
        /// </summary>
        public InsulationExternalFocusField FocusedElement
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
        /// Any change, on or off, recomputes the resistance range. Turning this off before another
        /// voltage is on leaves none selected, which empties ResistanceThresholdsText until a
        /// voltage is chosen again.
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
        /// <summary>
        /// Holds the raw text as typed. Only validation and ToModel parse it and convert it to ohms
        /// with SelectedLowResistanceUnit.
        /// </summary>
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
        public string SelectedLowResistanceUnit
        {
            get => _selectedLowResistanceUnit;
            set
            {
                if (_selectedLowResistanceUnit != value)
                {
                    _selectedLowResistanceUnit = value;
                    OnPropertyChanged(nameof(SelectedLowResistanceUnit));
                    // The value's meaning in ohms depends on the unit, so its notification is
                    // raised again and anything bound to it re-reads it.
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
        public string HighResistanceValue
        {
            get => _highResistanceValue;
            set
            {
                if (_highResistanceValue != value)
                {
                    _highResistanceValue = value;
                    OnPropertyChanged(nameof(HighResistanceValue));
                    // Also raised for the low value, because the high-above-low rule ties the two
                    // fields together.
                    OnPropertyChanged(nameof(LowResistanceValue));
                }
            }
        }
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
                    // A new high unit changes the high value in ohms, and through the ordering
                    // rule it can also change whether the low value is acceptable.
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
        public string SelectedStopCriterionUnit
        {
            get => _selectedStopCriterionUnit;
            set
            {
                if (_selectedStopCriterionUnit != value)
                {
                    _selectedStopCriterionUnit = value;
                    OnPropertyChanged(nameof(SelectedStopCriterionUnit));
                    // The duration's length depends on its unit, so the duration notification is
                    // repeated here.
                    OnPropertyChanged(nameof(StopCriterionDuration));
                }
            }
        }
        public bool IsAutomaticChecked
        {
            get => _isAutomaticChecked;
            set
            {
                if (_isAutomaticChecked != value)
                {
                    _isAutomaticChecked = value;
                    OnPropertyChanged(nameof(IsAutomaticChecked));
                    // Each of the three stop-mode setters runs the same follow-up, whichever flag
                    // changed.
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
        /// Validation runs first, so the checked resistance fields and a timer duration are known
        /// to parse before GetModelFromProperties converts them. The nominal voltage and stop type
        /// are checked only while the model is built, and a missing choice there also throws.
        /// </summary>
        public override InsulationExternal ToModel()
        {
            Validate();

            return GetModelFromProperties();
        }

        /// <summary>
        /// Order matters: the comparison in step three parses both values, and that is only sure to
        /// work after both single-field checks have passed. The first failure throws and skips the
        /// remaining checks.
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
                    string.Format(Resources.InvalidFieldInSingleTest,
                                  Resources.LowLimitResistance, Resources.InsulationExternal),
                    SingleTestType.InsulationExternal);
            }
        }

        /// <summary>
        /// Returns true for text that is not a positive number. Otherwise it converts the value to
        /// ohms with the chosen unit and tests it against the range for the current voltage.
        /// </summary>
        private bool LowResistanceValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(LowResistanceValue))
            {
                return true;
            }

            return FieldValidator.IsOutOfRange(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(LowResistanceValue.ToDouble(), SelectedLowResistanceUnit), ResistanceThresholdMin, ResistanceThresholdMax);
        }

        private void ValidateHighResistanceValue()
        {
            if (IsHighResistanceChecked && HighResistanceValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                                  Resources.HighLimitResistance, Resources.InsulationExternal),
                    SingleTestType.InsulationExternal);
            }
        }

        /// <summary>
        /// Same rule as the low limit, applied to the high text and its own unit.
        /// </summary>
        private bool HighResistanceValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(HighResistanceValue))
            {
                return true;
            }

            return FieldValidator.IsOutOfRange(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(HighResistanceValue.ToDouble(), SelectedHighResistanceUnit), ResistanceThresholdMin, ResistanceThresholdMax);
        }

        /// <summary>
        /// Runs only when both limits are enabled. Both values are compared in ohms, so the fields
        /// may use different units. Equal values also fail because the test is &gt;=; for example,
        /// the same number with the same unit in both fields throws.
        /// </summary>
        private void ValidateHighValueGreaterThanLow()
        {
            if (IsLowResistanceChecked && IsHighResistanceChecked)
            {
                double lowValueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(LowResistanceValue.ToDouble(), SelectedLowResistanceUnit);
                double highValueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(HighResistanceValue.ToDouble(), SelectedHighResistanceUnit);

                if (lowValueInOhm >= highValueInOhm)
                {
                    throw new InvalidSingleTestTypeInputException(
                        string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
                                      Resources.HighLimitResistance, Resources.LowLimitResistance,
                                      Resources.InsulationExternal),
                        SingleTestType.InsulationExternal);
                }
            }
        }

        /// <summary>
        /// The duration is checked only when the timer option is on; in the other modes the text is
        /// not checked here.
        /// </summary>
        private void ValidateStopCriterionDuration()
        {
            if (IsDurationChecked && StopCriterionDurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                                  Resources.StopCriterion, Resources.InsulationExternal),
                    SingleTestType.InsulationExternal);
            }
        }

        /// <summary>
        /// The blank check runs before the integer check, so empty text fails at once. A valid
        /// number is turned into a TimeSpan with the selected unit and compared with the model's
        /// minimum and maximum.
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

            return FieldValidator.TimeSpanIsOutOfRange(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit), StopCriterionDurationMin, StopCriterionDurationMax);
        }

        /// <summary>
        /// Reads every field again. GetNominalVoltage and GetStopCriterionType can still throw here
        /// when no option in their group is selected.
        /// </summary>
        private InsulationExternal GetModelFromProperties()
        {
            var lowResistance = GetLowResistanceValue();
            var highResistance = GetHighResistanceValue();
            var nominalVoltage = GetNominalVoltage();
            var stopCriterionDuration = GetStopCriterionDuration();

            return new InsulationExternal(lowResistance, highResistance, nominalVoltage, GetStopCriterionType(), stopCriterionDuration);
        }

        /// <summary>
        /// An unchecked limit becomes Nothing, whatever text the field holds; a checked one is
        /// stored in ohms.
        /// </summary>
        private Maybe<double> GetLowResistanceValue()
        {
            if (IsLowResistanceChecked)
            {
                return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(LowResistanceValue.ToDouble(), SelectedLowResistanceUnit));
            }
            return Maybe<double>.Nothing;
        }

        private Maybe<double> GetHighResistanceValue()
        {
            if (IsHighResistanceChecked)
            {
                return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(HighResistanceValue.ToDouble(), SelectedHighResistanceUnit));
            }
            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// The first true flag wins. With none true it throws, which GetResistanceThresholdMin and
        /// GetResistanceThresholdMax catch and treat as "no range".
        /// </summary>
        private NominalVoltage GetNominalVoltage()
        {
            if (Is100VSelected)
            {
                return NominalVoltage._100V;
            }
            if (Is250VSelected)
            {
                return NominalVoltage._250V;
            }
            if (Is500VSelected)
            {
                return NominalVoltage._500V;
            }
            if (Is1000VSelected)
            {
                return NominalVoltage._1000V;
            }

            throw new InvalidSingleTestTypeInputException(
            string.Format(Resources.InvalidFieldInSingleTest,
                          Resources.NominalVoltage, Resources.InsulationExternal),
            SingleTestType.InsulationExternal);
        }

        /// <summary>
        /// Depends only on the text and not on the chosen stop type, so non-blank text is passed on
        /// even when Automatic or Manual is selected.
        /// </summary>
        private Maybe<TimeSpan> GetStopCriterionDuration()
        {
            if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
            }
            return Maybe<TimeSpan>.Nothing;
        }

        /// <summary>
        /// Checked in Automatic, Duration, Manual order; the Duration option maps to
        /// StopCriterionType.Timer. When none is set, the error names the duration field.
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

            throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest,
                                  Resources.Duration, Resources.InsulationExternal),
                    SingleTestType.InsulationExternal);
        }

        /// <summary>
        /// The voltage flags are set first, which recomputes the range. When one voltage is
        /// switched to another, the old flag turning false briefly leaves none selected and clears
        /// the range text, and the new flag then restores it. If the voltage is unchanged, no flag
        /// changes and the range is not recomputed. Focus is set last, so it overrides the focus
        /// moves that checkbox setters make while fields are filled.
        /// </summary>
        public override void ResetProperties()
        {
            Is100VSelected = insulationExternal.NominalVoltage == NominalVoltage._100V;
            Is250VSelected = insulationExternal.NominalVoltage == NominalVoltage._250V;
            Is500VSelected = insulationExternal.NominalVoltage == NominalVoltage._500V;
            Is1000VSelected = insulationExternal.NominalVoltage == NominalVoltage._1000V;

            FillLowResistanceFields();
            FillHighResistanceFields();
            FillStopCriterionFromTimeSpan();
            TimeUnits = TimeFormatProvider.GetTimeUnits();
            ResistanceUnits = ResistanceUnitProvider.GetUnitsFromKiloToGiga();

            FocusedElement = InsulationExternalFocusField.LowResistance;
        }

        private void FillLowResistanceFields()
        {
            // The flag is set before the text. Unchecking empties the text through
            // SetLowResistanceValue, and the fill below then writes the model's value, or empty
            // text, over it.
            IsLowResistanceChecked = insulationExternal.LowResistance.HasValue;

            if (insulationExternal.LowResistance.HasValue)
            {
                (double LowResistance, string Unit) resistanceWithAppropriateUnit =
                    ResistanceUnitProvider.GetDoubleAndUnitInKiloToGiga(insulationExternal.LowResistance.Value);

                SelectedLowResistanceUnit = resistanceWithAppropriateUnit.Unit;
                LowResistanceValue = resistanceWithAppropriateUnit.LowResistance.ToNonScientificString();
            }
            else
            {
                // With no stored limit, the unit defaults to the mega-ohm abbreviation and the
                // field starts empty.
                SelectedLowResistanceUnit = Resources.MegaOhmAbbreviation;
                LowResistanceValue = string.Empty;
            }
        }

        private void FillHighResistanceFields()
        {
            // Same order as the low field: the flag first, then the unit and the text.
            IsHighResistanceChecked = insulationExternal.HighResistance.HasValue;

            if (insulationExternal.HighResistance.HasValue)
            {
                (double HighResistance, string Unit) resistanceWithAppropriateUnit =
                    ResistanceUnitProvider.GetDoubleAndUnitInKiloToGiga(insulationExternal.HighResistance.Value);

                SelectedHighResistanceUnit = resistanceWithAppropriateUnit.Unit;
                HighResistanceValue = resistanceWithAppropriateUnit.HighResistance.ToNonScientificString();
            }
            else
            {
                SelectedHighResistanceUnit = Resources.MegaOhmAbbreviation;
                HighResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// Checking moves focus to the field. Unchecking empties it, which matches ToModel ignoring
        /// an unchecked limit.
        /// </summary>
        private void SetLowResistanceValue()
        {
            if (IsLowResistanceChecked)
            {
                FocusedElement = InsulationExternalFocusField.LowResistance;
            }
            else
            {
                LowResistanceValue = string.Empty;
            }
        }

        private void SetHighResistanceValue()
        {
            if (IsHighResistanceChecked)
            {
                FocusedElement = InsulationExternalFocusField.HighResistance;
            }
            else
            {
                HighResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// Any call while Automatic or Manual is true empties the duration, even when the Duration
        /// flag is the one that changed. If all three flags are false, the text is left as it is.
        /// </summary>
        private void SetStopCriterionDuration()
        {
            if (IsAutomaticChecked || IsManualChecked)
            {
                StopCriterionDuration = string.Empty;
            }
            
            if (IsDurationChecked)
            {
                FocusedElement = InsulationExternalFocusField.StopCriterion;
            }
        }

        private void FillStopCriterionFromTimeSpan()
        {
            // Set in Timer, Manual, Automatic order. The Manual or Automatic setter empties the
            // duration, and the code below refills it, so a model with a stored duration keeps it
            // whatever its stop type.
            IsDurationChecked = insulationExternal.StopCriterionType == StopCriterionType.Timer;
            IsManualChecked = insulationExternal.StopCriterionType == StopCriterionType.Manual;
            IsAutomaticChecked = insulationExternal.StopCriterionType == StopCriterionType.Automatic;

            if (insulationExternal.StopCriterionDuration.HasValue)
            {
                (int duration, string unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(insulationExternal.StopCriterionDuration.Value);

                SelectedStopCriterionUnit = unit;
                StopCriterionDuration = duration.ToString();
            }
            else
            {
                StopCriterionDuration = string.Empty;
                SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
            }

            StopCriterionDurationMin = insulationExternal.StopCriterionDurationMin;
            StopCriterionDurationMax = insulationExternal.StopCriterionDurationMax;
            // The duration range always comes from the model on reset, while the resistance range
            // follows the voltage flags.
            StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private void ResetThresholdsTexts()
        {
            SetResistanceThresholdsText();
        }

        /// <summary>
        /// With no voltage selected, only the text is cleared, and ResistanceThresholdMin and
        /// ResistanceThresholdMax keep their previous values. The minimum is formatted as a plain
        /// number and the maximum with a metric suffix. Both value notifications are raised at the
        /// end, because the same text can pass or fail against a new range.
        /// </summary>
        private void SetResistanceThresholdsText()
        {
            Maybe<double> maybeMininum = GetResistanceThresholdMin();
            Maybe<double> maybeMaximum = GetResistanceThresholdMax();
            if (maybeMininum.HasValue && maybeMaximum.HasValue)
            {
                ResistanceThresholdMin = maybeMininum.Value;
                ResistanceThresholdMax = maybeMaximum.Value;

                string maximum = ResistanceThresholdMax.ToStringWithMetricSuffix();
                ResistanceThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBracketsWithoutSpace,
                                                         ResistanceThresholdMin, maximum, Resources.OhmSymbol);
            }
            else
            {
                ResistanceThresholdsText = string.Empty;
            }
            
            OnPropertyChanged(nameof(LowResistanceValue));
            OnPropertyChanged(nameof(HighResistanceValue));
        }

        /// <summary>
        /// Turns the no-voltage exception from GetNominalVoltage into Nothing, so a voltage flag
        /// turning off does not throw from its setter.
        /// </summary>
        private Maybe<double> GetResistanceThresholdMin()
        {
            try
            {
                NominalVoltage nominalVoltage = GetNominalVoltage();
                return Maybe<double>.From(insulationExternal.GetResistanceThresholdMinFor(nominalVoltage));
            }
            catch (InvalidSingleTestTypeInputException)
            {
                return Maybe<double>.Nothing;
            }
        }

        /// <summary>
        /// Same pattern as the minimum, read from the model's maximum for the voltage.
        /// </summary>
        private Maybe<double> GetResistanceThresholdMax()
        {
            try
            {
                NominalVoltage nominalVoltage = GetNominalVoltage();
                return Maybe<double>.From(insulationExternal.GetResistanceThresholdMaxFor(nominalVoltage));
            }
            catch (InvalidSingleTestTypeInputException)
            {
                return Maybe<double>.Nothing;
            }
        }

        /// <summary>
        /// Callers must pass a non-null model, since ResetProperties reads it at once. The whole
        /// form, focus included, is then rebuilt from the new model.
        /// </summary>
        public override void UpdateWith(InsulationExternal insulationExternal)
        {
            this.insulationExternal = insulationExternal;
            ResetProperties();
        }
    }
}

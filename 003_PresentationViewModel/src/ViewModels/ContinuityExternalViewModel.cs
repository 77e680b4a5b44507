/*
 * Backs the editor for an external continuity test. It turns a ContinuityExternal model into
 * bindable flags and strings, and turns the edited state back into a new model. ResetProperties
 * copies the held model into the properties. Each property setter raises a change notification and
 * then runs a follow-up step: it clears dependent text, moves focus, shows or hides a section, or
 * recomputes the resistance ranges for the selected nominal current. ToModel validates the entered
 * strings against those ranges, throws InvalidSingleTestTypeInputException at the first bad field,
 * and otherwise builds a fresh model from the flags. Because setters cascade into one another, the
 * order of assignments in ResetProperties and its helpers decides the final state.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Resources = Presentation.ViewModel.Languages.Resources;
using Common;
using Common.Helpers;
using Domain.Models;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Each radio group is held as one bool property per option rather than a single enum value.
    /// Every method that reads a group takes the first true flag in declaration order and ignores
    /// any later ones.
    /// </summary>
    public class ContinuityExternalViewModel : SingleTestViewModel<ContinuityExternal>
    {
        /// <summary>
        /// Names the input that should receive focus. Checking a field moves focus to it, and
        /// ResetProperties always ends on LowResistance.
        /// </summary>
        public enum ContinuityExternalFocusField
        {
            None,
            LowResistance,
            HighResistance,
            CompensationResistance,
            StopCriterion
        }

        /// <summary>
        /// Source of the initial values, of the resistance and compensation limits for each nominal
        /// current, and of the stop criterion duration limits. ResetProperties and the threshold
        /// getters read it, and UpdateWith replaces it.
        /// </summary>
        private ContinuityExternal continuityExternal;

        private ContinuityExternalFocusField _focusedElement;

        /// <summary>
        /// Range text and numeric bounds for the low and high resistance entries.
        /// SetResistanceThresholdsText recomputes them each time a nominal current flag changes.
        /// </summary>
        private string _resistanceThresholdValuesText;
        private double _resistanceThresholdMin;
        private double _resistanceThresholdMax;
        /// <summary>
        /// Range text and bounds for the compensation resistance entry, computed the same way by
        /// SetCompensationResistanceThresholdsText.
        /// </summary>
        private string _compensationResistanceThresholdsText;
        private double _compensationResistanceThresholdMin;
        private double _compensationResistanceThresholdMax;
        /// <summary>
        /// One flag per nominal current. ResetProperties sets each flag by comparing it with the
        /// model's current, so only the matching flag ends up true.
        /// </summary>
        private bool _is100mASelected;
        private bool _is200mASelected;
        private bool _is10ASelected;
        private bool _is25ASelected;
        private bool _isLowResistanceChecked;
        /// <summary>
        /// Entered resistance values are kept as raw strings. They are parsed only during
        /// validation and in the Get...Value methods, and only when their checkbox is ticked.
        /// </summary>
        private string _lowResistanceValue;
        private bool _isHighResistanceChecked;
        private string _highResistanceValue;
        private bool _isCompensationResistanceVisible;
        private bool _isCompensationResistanceChecked;
        private string _compensationResistanceValue;
        /// <summary>
        /// Whole-number count of the unit held in _selectedStopCriterionUnit. It stays empty while
        /// the manual stop criterion is chosen.
        /// </summary>
        private string _stopCriterionDuration;
        private bool _isDurationChecked;
        private bool _isManualChecked;
        private string _stopCriterionThresholdsText;
        /// <summary>
        /// Limits copied from the model, against which the duration count and unit are
        /// range-checked.
        /// </summary>
        private TimeSpan _stopCriterionDurationMin;
        private TimeSpan _stopCriterionDurationMax;
        private bool _isTwoWiresChecked;
        private bool _isFourWiresChecked;
        private string _selectedStopCriterionUnit;
        /// <summary>
        /// True only while 10 A and four wires are both selected, as decided in SetWiresSection.
        /// </summary>
        private bool _wiresSectionIsVisible;
        private bool _isWiresSectionChecked;
        /// <summary>
        /// One flag per wire cross-section size. They only matter while _isWiresSectionChecked is
        /// true.
        /// </summary>
        private bool _isWiresSection0_5mmSelected;
        private bool _isWiresSection0_75mmSelected;
        private bool _isWiresSection1mmSelected;
        private bool _isWiresSection1_5mmSelected;
        private bool _isWiresSection2_5mmSelected;
        private bool _isWiresSection4mmSelected;
        private bool _isWiresSection6mmAndUpSelected;

        public string ResistanceThresholdsText => Resources.Resistance_Thresholds;

        /// <summary>
        /// Labels built from a fixed number and a localized unit abbreviation. They are read-only
        /// and never raise change notifications.
        /// </summary>
        public string _100mAText => $"100 {Resources.MilliAmpereAbbreviation}";

        public string _200mAText => $"200 {Resources.MilliAmpereAbbreviation}";

        public string _10AText => $"10 {Resources.AmpereSymbolUpperCase}";

        public string _25AText => $"25 {Resources.AmpereSymbolUpperCase}";

        public string LimitsText => Resources.Limits;

        public string RUpperCaseText => Resources.ResistanceSymbolUpperCase;

        /// <summary>
        /// ToUpper without arguments applies the current culture's casing rules to the localized
        /// word.
        /// </summary>
        public string LowUpperCaseText => Resources.Low.ToUpper();

        public string HighUpperCaseText => Resources.High.ToUpper();

        public string AndLowerCaseText => Resources.AndLowerCase;

        public string OhmSymbolText => Resources.OhmSymbol;

        public string CompensationResistanceText => Resources.CompensationResistance;

        public string StopCriterionText => Resources.StopCriterion;

        public string MeasurementModeText => Resources.MeasurementMode;

        public string TwoWiresText => Resources.TwoWires;

        public string FourWiresText => Resources.FourWires;

        /// <summary>
        /// Size labels come from WiresSectionProvider, which formats the same WiresSection values
        /// that GetSelectedWiresSection returns.
        /// </summary>
        public string _0_5mmSquareText => WiresSectionProvider.ToResourceString(WiresSection._0_5mm);

        public string _0_75mmSquareText => WiresSectionProvider.ToResourceString(WiresSection._0_75mm);

        public string _1mmSquareText => WiresSectionProvider.ToResourceString(WiresSection._1mm);

        public string _1_5mmSquareText => WiresSectionProvider.ToResourceString(WiresSection._1_5mm);

        public string _2_5mmSquareText => WiresSectionProvider.ToResourceString(WiresSection._2_5mm);

        public string _4mmSquareText => WiresSectionProvider.ToResourceString(WiresSection._4mm);

        public string _6mmSquareAndUpText => WiresSectionProvider.ToResourceString(WiresSection._6mmAndUp);

        public string DeltaUText => Resources.DeltaU;

        public string WiresSectionText => Resources.WiresSection;

        public string DurationText => Resources.Duration;

        public string ManualText => Resources.Manual;

        /// <summary>
        /// Filled from TimeFormatProvider on every ResetProperties call. The private setter raises
        /// no change notification.
        /// </summary>
        public IEnumerable<string> TimeUnits { get; private set; }

        /// <summary>
        /// Every setter below follows one pattern: compare, store, raise OnPropertyChanged with its
        /// own name, then run any follow-up step. Assigning the value it already holds skips the
        /// notification and the follow-up alike.
        /// </summary>
        public ContinuityExternalFocusField FocusedElement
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
        /// Text shown next to the resistance entries, such as a range between the two bounds with
        /// the ohm symbol. It is empty when no current is selected.
        /// </summary>
        public string ResistanceThresholdValuesText
        {
            get => _resistanceThresholdValuesText;
            set
            {
                if (_resistanceThresholdValuesText != value)
                {
                    _resistanceThresholdValuesText = value;
                    OnPropertyChanged(nameof(ResistanceThresholdValuesText));
                }
            }
        }

        /// <summary>
        /// Lower bound used by LowResistanceValueIsInvalid and HighResistanceValueIsInvalid.
        /// SetResistanceThresholdsText only assigns it when both bounds exist, so with no current
        /// selected it keeps its previous value.
        /// </summary>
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
        /// Range text for the compensation entry. It is empty when no nominal current flag is true.
        /// </summary>
        public string CompensationResistanceThresholdsText
        {
            get => _compensationResistanceThresholdsText;
            set
            {
                if (_compensationResistanceThresholdsText != value)
                {
                    _compensationResistanceThresholdsText = value;
                    OnPropertyChanged(nameof(CompensationResistanceThresholdsText));
                }
            }
        }

        /// <summary>
        /// Bounds used by CompensationResistanceValueIsInvalid, assigned only when a current is
        /// selected.
        /// </summary>
        public double CompensationResistanceThresholdMin
        {
            get => _compensationResistanceThresholdMin;
            set
            {
                if (_compensationResistanceThresholdMin != value)
                {
                    _compensationResistanceThresholdMin = value;
                    OnPropertyChanged(nameof(CompensationResistanceThresholdMin));
                }
            }
        }

        public double CompensationResistanceThresholdMax
        {
            get => _compensationResistanceThresholdMax;
            set
            {
                if (_compensationResistanceThresholdMax != value)
                {
                    _compensationResistanceThresholdMax = value;
                    OnPropertyChanged(nameof(CompensationResistanceThresholdMax));
                }
            }
        }

        public bool Is100mASelected
        {
            get => _is100mASelected;
            set
            {
                if (_is100mASelected != value)
                {
                    _is100mASelected = value;
                    OnPropertyChanged(nameof(Is100mASelected));
                    // Any change of a current flag, whether to true or to false, recomputes both
                    // ranges. Switching from 100 mA to 10 A therefore recomputes twice: first with
                    // nothing selected, which empties the texts, and then for 10 A.
                    ResetThresholdsTexts();
                }
            }
        }

        public bool Is200mASelected
        {
            get => _is200mASelected;
            set
            {
                if (_is200mASelected != value)
                {
                    _is200mASelected = value;
                    OnPropertyChanged(nameof(Is200mASelected));
                    ResetThresholdsTexts();
                }
            }
        }

        public bool Is10ASelected
        {
            get => _is10ASelected;
            set
            {
                if (_is10ASelected != value)
                {
                    _is10ASelected = value;
                    OnPropertyChanged(nameof(Is10ASelected));
                    ResetThresholdsTexts();
                    // Only the 10 A flag also re-evaluates the wire section, which needs 10 A
                    // together with four wires.
                    SetWiresSection();
                }
            }
        }

        public bool Is25ASelected
        {
            get => _is25ASelected;
            set
            {
                if (_is25ASelected != value)
                {
                    _is25ASelected = value;
                    OnPropertyChanged(nameof(Is25ASelected));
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
                    // Checking moves focus to the entry. Unchecking empties its text, so
                    // GetLowResistanceValue and validation skip it.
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

        public bool IsHighResistanceChecked
        {
            get => _isHighResistanceChecked;
            set
            {
                if (_isHighResistanceChecked != value)
                {
                    _isHighResistanceChecked = value;
                    OnPropertyChanged(nameof(IsHighResistanceChecked));
                    // Same check-to-focus and uncheck-to-clear step as for the low resistance.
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
                    // Also notifies LowResistanceValue, because ValidateHighValueGreaterThanLow
                    // compares the two values.
                    OnPropertyChanged(nameof(LowResistanceValue));
                }
            }
        }

        public bool IsCompensationResistanceVisible
        {
            get => _isCompensationResistanceVisible;
            set
            {
                if (_isCompensationResistanceVisible != value)
                {
                    _isCompensationResistanceVisible = value;
                    OnPropertyChanged(nameof(IsCompensationResistanceVisible));
                    // Visibility changes rerun the clear-or-focus step. That step looks at the
                    // checked flag, not at visibility, so hiding the field alone leaves its value
                    // in place.
                    SetCompensationResistanceValue();
                }
            }
        }

        public bool IsCompensationResistanceChecked
        {
            get => _isCompensationResistanceChecked;
            set
            {
                if (_isCompensationResistanceChecked != value)
                {
                    _isCompensationResistanceChecked = value;
                    OnPropertyChanged(nameof(IsCompensationResistanceChecked));
                    // Checking focuses the compensation entry. Unchecking empties it, and
                    // GetCompensationResistanceValue then returns Nothing.
                    SetCompensationResistanceValue();
                }
            }
        }

        public string CompensationResistanceValue
        {
            get => _compensationResistanceValue;
            set
            {
                if (_compensationResistanceValue != value)
                {
                    _compensationResistanceValue = value;
                    OnPropertyChanged(nameof(CompensationResistanceValue));
                }
            }
        }

        /// <summary>
        /// Raw text of the duration count. StopCriterionDurationIsInvalid checks it only when
        /// IsDurationChecked is true.
        /// </summary>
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

        public bool IsDurationChecked
        {
            get => _isDurationChecked;
            set
            {
                if (_isDurationChecked != value)
                {
                    _isDurationChecked = value;
                    OnPropertyChanged(nameof(IsDurationChecked));
                    // Both stop-criterion flags run the same step. A true Manual flag empties the
                    // duration text, and a true Duration flag moves focus to it.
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
        /// Message built by TimeFormatProvider from the duration limits, set in
        /// FillStopCriterionFromTimeSpan.
        /// </summary>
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
        /// Duration limits copied from the model on every reset and compared with the entered count
        /// converted to a TimeSpan.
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

        public bool IsTwoWiresChecked
        {
            get => _isTwoWiresChecked;
            set
            {
                if (_isTwoWiresChecked != value)
                {
                    _isTwoWiresChecked = value;
                    OnPropertyChanged(nameof(IsTwoWiresChecked));
                    // Turning two wires on only shows the compensation field. It never hides it,
                    // and turning two wires off has no further effect.
                    EnableCompensationResistance();
                }
            }
        }

        public bool IsFourWiresChecked
        {
            get => _isFourWiresChecked;
            set
            {
                if (_isFourWiresChecked != value)
                {
                    _isFourWiresChecked = value;
                    OnPropertyChanged(nameof(IsFourWiresChecked));
                    // Turning four wires on or off re-evaluates the wire section. Turning it on
                    // also unchecks and hides compensation resistance, and the unchecking empties
                    // the compensation value.
                    SetWiresSection();
                    DisableCompensationResistance();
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
                    // Also notifies StopCriterionDuration, because the same count means a
                    // different TimeSpan under another unit.
                    OnPropertyChanged(nameof(StopCriterionDuration));
                }
            }
        }

        public bool WiresSectionIsVisible
        {
            get => _wiresSectionIsVisible;
            set
            {
                if (_wiresSectionIsVisible != value)
                {
                    _wiresSectionIsVisible = value;
                    OnPropertyChanged(nameof(WiresSectionIsVisible));
                }
            }
        }

        public bool IsWiresSectionChecked
        {
            get => _isWiresSectionChecked;
            set
            {
                if (_isWiresSectionChecked != value)
                {
                    _isWiresSectionChecked = value;
                    OnPropertyChanged(nameof(IsWiresSectionChecked));
                    // Checking preselects 0.5 mm. Unchecking clears every size flag.
                    ResetWiresSectionSelection();
                }
            }
        }

        /// <summary>
        /// The size setters do not clear one another. GetSelectedWiresSection picks the first true
        /// flag, counting upward from 0.5 mm.
        /// </summary>
        public bool IsWiresSection0_5mmSelected
        {
            get => _isWiresSection0_5mmSelected;
            set
            {
                if (_isWiresSection0_5mmSelected != value)
                {
                    _isWiresSection0_5mmSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection0_5mmSelected));
                }
            }
        }

        public bool IsWiresSection0_75mmSelected
        {
            get => _isWiresSection0_75mmSelected;
            set
            {
                if (_isWiresSection0_75mmSelected != value)
                {
                    _isWiresSection0_75mmSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection0_75mmSelected));
                }
            }
        }

        public bool IsWiresSection1mmSelected
        {
            get => _isWiresSection1mmSelected;
            set
            {
                if (_isWiresSection1mmSelected != value)
                {
                    _isWiresSection1mmSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection1mmSelected));
                }
            }
        }

        public bool IsWiresSection1_5mmSelected
        {
            get => _isWiresSection1_5mmSelected;
            set
            {
                if (_isWiresSection1_5mmSelected != value)
                {
                    _isWiresSection1_5mmSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection1_5mmSelected));
                }
            }
        }

        public bool IsWiresSection2_5mmSelected
        {
            get => _isWiresSection2_5mmSelected;
            set
            {
                if (_isWiresSection2_5mmSelected != value)
                {
                    _isWiresSection2_5mmSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection2_5mmSelected));
                }
            }
        }

        public bool IsWiresSection4mmSelected
        {
            get => _isWiresSection4mmSelected;
            set
            {
                if (_isWiresSection4mmSelected != value)
                {
                    _isWiresSection4mmSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection4mmSelected));
                }
            }
        }

        public bool IsWiresSection6mmAndUpSelected
        {
            get => _isWiresSection6mmAndUpSelected;
            set
            {
                if (_isWiresSection6mmAndUpSelected != value)
                {
                    _isWiresSection6mmAndUpSelected = value;
                    OnPropertyChanged(nameof(IsWiresSection6mmAndUpSelected));
                }
            }
        }

        public ContinuityExternalViewModel(string title, string iconFileName, ContinuityExternal continuityExternal) : base(title, iconFileName, "")
        {
            // The model is rejected when null because ResetProperties reads it straight away.
            this.continuityExternal = continuityExternal ?? throw new ArgumentNullException(nameof(continuityExternal));

            ResetProperties();
        }

        public override ContinuityExternal ToModel()
        {
            // Validation runs first so that the parsing in the Get...Value methods only meets
            // checked strings that have already passed. Any failure escapes as
            // InvalidSingleTestTypeInputException, and no model is returned.
            Validate();

            return GetModelFromProperties();
        }

        /// <summary>
        /// Checks run in this order and the first failure throws. The low-versus-high comparison
        /// comes after both single-value checks, so both strings are known to parse by then.
        /// </summary>
        private void Validate()
        {
            ValidateLowResistanceValue();
            ValidateHighResistanceValue();
            ValidateHighValueGreaterThanLow();
            ValidateCompensationResistanceValue();
            ValidateStopCriterionDuration();
        }

        private void ValidateLowResistanceValue()
        {
            // An unchecked field is never validated, whatever text it holds.
            if (IsLowResistanceChecked && LowResistanceValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitResistance, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
            }
        }

        private bool LowResistanceValueIsInvalid()
        {
            // Invalid when the text is not a positive double, or when it is a double outside the
            // ResistanceThresholdMin to ResistanceThresholdMax range of the selected current.
            return FieldValidator.InputIsNotAPositiveDouble(LowResistanceValue) || FieldValidator.InputIsDoubleAndOutOfRange(LowResistanceValue, ResistanceThresholdMin, ResistanceThresholdMax);
        }

        private void ValidateHighResistanceValue()
        {
            if (IsHighResistanceChecked && HighResistanceValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitResistance, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
            }
        }

        private bool HighResistanceValueIsInvalid()
        {
            // Same rule as the low value, against the same bounds.
            return FieldValidator.InputIsNotAPositiveDouble(HighResistanceValue) || FieldValidator.InputIsDoubleAndOutOfRange(HighResistanceValue, ResistanceThresholdMin, ResistanceThresholdMax);
        }

        private void ValidateHighValueGreaterThanLow()
        {
            // Equal values fail too. With low "5" and high "5", the comparison 5 >= 5 holds and
            // the method throws. With low "2" and high "5", it passes. The comparison is skipped
            // unless both boxes are checked.
            if (IsLowResistanceChecked && IsHighResistanceChecked && LowResistanceValue.ToDouble() >= HighResistanceValue.ToDouble())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitResistance, Resources.LowLimitResistance, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
            }
        }

        private void ValidateCompensationResistanceValue()
        {
            if (IsCompensationResistanceChecked && CompensationResistanceValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.CompensationResistance, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
            }
        }

        private bool CompensationResistanceValueIsInvalid()
        {
            // Uses the separate compensation bounds for the selected current, not the resistance
            // bounds.
            return FieldValidator.InputIsNotAPositiveDouble(CompensationResistanceValue) || FieldValidator.InputIsDoubleAndOutOfRange(CompensationResistanceValue, CompensationResistanceThresholdMin, CompensationResistanceThresholdMax);
        }

        private void ValidateStopCriterionDuration()
        {
            if (IsDurationChecked && StopCriterionDurationIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
            }
        }

        private bool StopCriterionDurationIsInvalid()
        {
            // A blank duration is invalid only because this method runs solely when Duration is
            // checked.
            if (string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return true;
            }
            // Text must pass as a positive integer before ToInt is called on it below.
            if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration))
            {
                return true;
            }
            // The count and the selected unit together form the TimeSpan. The same count can be
            // accepted under one unit and rejected under another.
            var requestedTime = TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit);

            return FieldValidator.TimeSpanIsOutOfRange(requestedTime, StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private ContinuityExternal GetModelFromProperties()
        {
            // GetSelectedNominalCurrent, GetStopCriterionType and GetWireType throw when their
            // group has no true flag. GetWiresSection throws when the section is checked but no
            // size is chosen.
            return new ContinuityExternal(
                    GetSelectedNominalCurrent(),
                    GetLowResistanceValue(),
                    GetHighResistanceValue(),
                    GetCompensationResistanceValue(),
                    GetStopCriterionDuration(),
                    GetStopCriterionType(),
                    GetWireType(),
                    GetWiresSection()
                );
        }

        private NominalCurrent GetSelectedNominalCurrent()
        {
            // The first true flag wins, in the order 100 mA, 200 mA, 10 A, 25 A. The four
            // threshold getters further down repeat the same order.
            if (Is100mASelected)
            {
                return NominalCurrent._100mA;
            }
            else if (Is200mASelected)
            {
                return NominalCurrent._200mA;
            }
            else if (Is10ASelected)
            {
                return NominalCurrent._10A;
            }
            else if (Is25ASelected)
            {
                return NominalCurrent._25A;
            }

            // Reached only when no current flag is true.
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Resistance_Thresholds, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
        }

        private Maybe<double> GetLowResistanceValue()
        {
            // When unchecked, the text is not parsed at all, so leftover text cannot cause an
            // error here.
            if (!IsLowResistanceChecked)
            {
                return Maybe<double>.Nothing;
            }

            // Safe to parse only because ValidateLowResistanceValue has already passed this text
            // when the box is checked.
            return Maybe<double>.From(LowResistanceValue.ToDouble());
        }

        private Maybe<double> GetHighResistanceValue()
        {
            if (!IsHighResistanceChecked)
            {
                return Maybe<double>.Nothing;
            }

            return Maybe<double>.From(HighResistanceValue.ToDouble());
        }

        private Maybe<double> GetCompensationResistanceValue()
        {
            if (!IsCompensationResistanceChecked)
            {
                return Maybe<double>.Nothing;
            }

            return Maybe<double>.From(CompensationResistanceValue.ToDouble());
        }

        private Maybe<TimeSpan> GetStopCriterionDuration()
        {
            // Keys on the text rather than on IsDurationChecked. Choosing Manual empties the text
            // in SetStopCriterionDuration, so a manual criterion normally arrives here empty and
            // yields Nothing.
            if (string.IsNullOrWhiteSpace(StopCriterionDuration))
            {
                return Maybe<TimeSpan>.Nothing;
            }

            return Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
        }

        private StopCriterionType GetStopCriterionType()
        {
            // Duration maps to Timer and takes precedence if both flags happen to be true.
            if (IsDurationChecked)
            {
                return StopCriterionType.Timer;
            }
            else if (IsManualChecked)
            {
                return StopCriterionType.Manual;
            }

            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
        }

        private WireType GetWireType()
        {
            // Two wires takes precedence if both wire flags are true.
            if (IsTwoWiresChecked)
            {
                return WireType.TwoWires;
            }
            else if (IsFourWiresChecked)
            {
                return WireType.FourWires;
            }

            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.MeasurementMode, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
        }

        private Maybe<WiresSection> GetWiresSection()
        {
            // With the section unchecked, the size flags are ignored and no size goes into the
            // model.
            if (IsWiresSectionChecked)
            {
                return Maybe<WiresSection>.From(GetSelectedWiresSection());
            }

            return Maybe<WiresSection>.Nothing;
        }

        private WiresSection GetSelectedWiresSection()
        {
            if (IsWiresSection0_5mmSelected)
            {
                return WiresSection._0_5mm;
            }
            else if (IsWiresSection0_75mmSelected)
            {
                return WiresSection._0_75mm;
            }
            else if (IsWiresSection1mmSelected)
            {
                return WiresSection._1mm;
            }
            else if (IsWiresSection1_5mmSelected)
            {
                return WiresSection._1_5mm;
            }
            else if (IsWiresSection2_5mmSelected)
            {
                return WiresSection._2_5mm;
            }
            else if (IsWiresSection4mmSelected)
            {
                return WiresSection._4mm;
            }
            else if (IsWiresSection6mmAndUpSelected)
            {
                return WiresSection._6mmAndUp;
            }

            // Reached when the section is checked but every size flag is false.
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.WiresSection, Resources.ContinuityExternal), SingleTestType.ContinuityExternal);
        }

        /// <summary>
        /// Reloads every property from the held model. Each assignment triggers its setter's
        /// follow-up, so order matters. With a 100 mA view and a 10 A model, setting
        /// Is100mASelected to false first empties the range texts. Setting Is10ASelected to true
        /// then computes the 10 A bounds and re-evaluates the wire section.
        /// </summary>
        public override void ResetProperties()
        {
            Is100mASelected = continuityExternal.SelectedNominalCurrent == NominalCurrent._100mA;
            Is200mASelected = continuityExternal.SelectedNominalCurrent == NominalCurrent._200mA;
            Is10ASelected = continuityExternal.SelectedNominalCurrent == NominalCurrent._10A;
            Is25ASelected = continuityExternal.SelectedNominalCurrent == NominalCurrent._25A;

            // The checked flag is set before the value. Unchecking empties the text through
            // SetLowResistanceValue, and the next line then writes the model's value or an empty
            // string, so the text always ends as the model's.
            IsLowResistanceChecked = continuityExternal.LowResistance.HasValue;
            LowResistanceValue = continuityExternal.LowResistance.HasValue ? continuityExternal.LowResistance.Value.ToNonScientificString() : string.Empty;
            IsHighResistanceChecked = continuityExternal.HighResistance.HasValue;
            HighResistanceValue = continuityExternal.HighResistance.HasValue ? continuityExternal.HighResistance.Value.ToNonScientificString() : string.Empty;

            // Compensation is restored before the wire type. If four wires turns on afterwards,
            // DisableCompensationResistance unchecks it again and its value is emptied.
            IsCompensationResistanceChecked = continuityExternal.CompensationResistance.HasValue;
            CompensationResistanceValue = continuityExternal.CompensationResistance.HasValue ? continuityExternal.CompensationResistance.Value.ToNonScientificString() : string.Empty;

            // Two wires is assigned before four wires. In that order, switching from four wires to
            // two runs EnableCompensationResistance first, and the four-wires setter then only
            // re-evaluates the wire section.
            IsTwoWiresChecked = continuityExternal.WireType == WireType.TwoWires;
            IsFourWiresChecked = continuityExternal.WireType == WireType.FourWires;

            FillStopCriterionFromTimeSpan();

            // Runs after the current and wire type assignments. Their SetWiresSection calls may
            // have unchecked the section, so the model's section is the state that remains.
            FillWiresSection();

            TimeUnits = TimeFormatProvider.GetTimeUnits();

            // Set last, so any focus moves made by the setters above end on the low resistance
            // entry.
            FocusedElement = ContinuityExternalFocusField.LowResistance;
        }

        /// <summary>
        /// Follow-up for the low resistance checkbox: focus on check, empty text on uncheck.
        /// </summary>
        private void SetLowResistanceValue()
        {
            if (IsLowResistanceChecked)
            {
                FocusedElement = ContinuityExternalFocusField.LowResistance;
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
                FocusedElement = ContinuityExternalFocusField.HighResistance;
            }
            else
            {
                HighResistanceValue = string.Empty;
            }
        }

        /// <summary>
        /// With 10 A and four wires, the section becomes visible and keeps its checked state. Any
        /// other combination hides it and unchecks it, and the unchecking clears every size flag
        /// through ResetWiresSectionSelection.
        /// </summary>
        private void SetWiresSection()
        {
            WiresSectionIsVisible = Is10ASelected && IsFourWiresChecked;

            if (!Is10ASelected || !IsFourWiresChecked)
            {
                IsWiresSectionChecked = false;
            }
        }

        private void EnableCompensationResistance()
        {
            // Reached from the two-wires setter. It acts only when the flag is now true.
            if (IsTwoWiresChecked)
            {
                IsCompensationResistanceVisible = true;
            }
        }

        private void DisableCompensationResistance()
        {
            // Unchecking before hiding lets the checkbox setter empty the compensation value while
            // the field is still visible.
            if (IsFourWiresChecked)
            {
                IsCompensationResistanceChecked = false;
                IsCompensationResistanceVisible = false;
            }
        }

        /// <summary>
        /// Shared by the checked and visible setters. Only the checked flag decides between
        /// focusing and emptying.
        /// </summary>
        private void SetCompensationResistanceValue()
        {
            if (IsCompensationResistanceChecked)
            {
                FocusedElement = ContinuityExternalFocusField.CompensationResistance;
            }
            else
            {
                CompensationResistanceValue = string.Empty;
            }
        }

        private void SetStopCriterionDuration()
        {
            // The two checks are independent. If both flags are true, the text is emptied and
            // focus still moves to the duration.
            if (IsManualChecked)
            {
                StopCriterionDuration = string.Empty;
            }

            if (IsDurationChecked)
            {
                FocusedElement = ContinuityExternalFocusField.StopCriterion;
            }
        }

        /// <summary>
        /// Fills the stop criterion from the model. A duration in the model becomes a whole count
        /// plus a unit chosen by TimeFormatProvider. No duration means manual mode with minutes as
        /// the default unit.
        /// </summary>
        private void FillStopCriterionFromTimeSpan()
        {
            (int timeSpan, string unit) = (0, "");

            if (continuityExternal.StopCriterionDuration.HasValue)
            {
                // Either flag change may empty the text through SetStopCriterionDuration while
                // Manual is still true. The text is written after both flags, so it ends as the
                // model's value.
                IsDurationChecked = true;
                IsManualChecked = false;
                (timeSpan, unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(continuityExternal.StopCriterionDuration.Value);
                // The unit is set before the count. Its setter also notifies
                // StopCriterionDuration.
                SelectedStopCriterionUnit = unit;
                StopCriterionDuration = timeSpan.ToString();
            }
            else
            {
                IsDurationChecked = false;
                IsManualChecked = true;
                StopCriterionDuration = string.Empty;
                // Minutes become the preselected unit for when the user later switches to
                // Duration.
                SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
            }

            // The limits are refreshed on every reset, whichever branch ran, so a swapped model
            // brings its own range and message.
            StopCriterionDurationMin = continuityExternal.StopCriterionDurationMin;
            StopCriterionDurationMax = continuityExternal.StopCriterionDurationMax;
            StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
        }

        private void FillWiresSection()
        {
            if (continuityExternal.WiresSection.HasValue)
            {
                // Checking first makes ResetWiresSectionSelection set 0.5 mm to true. The
                // assignments below then overwrite every flag, so for a 2.5 mm model the 0.5 mm
                // flag goes back to false and only 2.5 mm stays true.
                IsWiresSectionChecked = true;

                WiresSection wiresSection = continuityExternal.WiresSection.Value;
                IsWiresSection0_5mmSelected = wiresSection == WiresSection._0_5mm;
                IsWiresSection0_75mmSelected = wiresSection == WiresSection._0_75mm;
                IsWiresSection1mmSelected = wiresSection == WiresSection._1mm;
                IsWiresSection1_5mmSelected = wiresSection == WiresSection._1_5mm;
                IsWiresSection2_5mmSelected = wiresSection == WiresSection._2_5mm;
                IsWiresSection4mmSelected = wiresSection == WiresSection._4mm;
                IsWiresSection6mmAndUpSelected = wiresSection == WiresSection._6mmAndUp;
            }
            else
            {
                // Unchecking already clears the sizes when the flag actually changes. The explicit
                // clears also cover the case where it was already false and no follow-up ran.
                IsWiresSectionChecked = false;
                IsWiresSection0_5mmSelected = false;
                IsWiresSection0_75mmSelected = false;
                IsWiresSection1mmSelected = false;
                IsWiresSection1_5mmSelected = false;
                IsWiresSection2_5mmSelected = false;
                IsWiresSection4mmSelected = false;
                IsWiresSection6mmAndUpSelected = false;
            }
        }

        /// <summary>
        /// Called by every nominal current setter. The resistance and compensation ranges are
        /// always recomputed together.
        /// </summary>
        private void ResetThresholdsTexts()
        {
            SetResistanceThresholdsText();
            SetCompensationResistanceThresholdsText();
        }

        private void SetResistanceThresholdsText()
        {
            Maybe<double> thresholdMin = GetResistanceThresholdMin();
            Maybe<double> thresholdMax = GetResistanceThresholdMax();

            // Both bounds exist only when some current flag is true. Otherwise only the text is
            // emptied, and the numeric bounds keep their last values.
            if (thresholdMin.HasValue && thresholdMax.HasValue)
            {
                ResistanceThresholdMin = thresholdMin.Value;
                ResistanceThresholdMax = thresholdMax.Value;
                ResistanceThresholdValuesText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, ResistanceThresholdMin, ResistanceThresholdMax, Resources.OhmSymbol);
            }
            else
            {
                ResistanceThresholdValuesText = string.Empty;
            }

            // These notifications fire even when no value changed, so anything bound to the label
            // or the two entries hears of the new range.
            OnPropertyChanged(nameof(ResistanceThresholdsText));
            OnPropertyChanged(nameof(LowResistanceValue));
            OnPropertyChanged(nameof(HighResistanceValue));
        }

        /// <summary>
        /// Maps the first true current flag to its NominalCurrent and asks the model for that
        /// current's lower resistance limit. With no flag set, it returns Nothing.
        /// </summary>
        private Maybe<double> GetResistanceThresholdMin()
        {
            NominalCurrent nominalCurrent;

            if (Is100mASelected)
            {
                nominalCurrent = NominalCurrent._100mA;
            }
            else if (Is200mASelected)
            {
                nominalCurrent = NominalCurrent._200mA;
            }
            else if (Is10ASelected)
            {
                nominalCurrent = NominalCurrent._10A;
            }
            else if (Is25ASelected)
            {
                nominalCurrent = NominalCurrent._25A;
            }
            else
            {
                return Maybe<double>.Nothing;
            }

            return Maybe<double>.From(continuityExternal.GetResistanceThresholdMinFor(nominalCurrent));
        }

        /// <summary>
        /// Upper-limit counterpart of GetResistanceThresholdMin, using the same flag order.
        /// </summary>
        private Maybe<double> GetResistanceThresholdMax()
        {
            NominalCurrent nominalCurrent;

            if (Is100mASelected)
            {
                nominalCurrent = NominalCurrent._100mA;
            }
            else if (Is200mASelected)
            {
                nominalCurrent = NominalCurrent._200mA;
            }
            else if (Is10ASelected)
            {
                nominalCurrent = NominalCurrent._10A;
            }
            else if (Is25ASelected)
            {
                nominalCurrent = NominalCurrent._25A;
            }
            else
            {
                return Maybe<double>.Nothing;
            }

            return Maybe<double>.From(continuityExternal.GetResistanceThresholdMaxFor(nominalCurrent));
        }

        private void SetCompensationResistanceThresholdsText()
        {
            Maybe<double> thresholdMin = GetCompensationResistanceThresholdMin();
            Maybe<double> thresholdMax = GetCompensationResistanceThresholdMax();

            if (thresholdMin.HasValue && thresholdMax.HasValue)
            {
                CompensationResistanceThresholdMin = thresholdMin.Value;
                CompensationResistanceThresholdMax = thresholdMax.Value;
                // Uses a different format resource from the resistance range, again with min, max
                // and the ohm symbol as arguments.
                CompensationResistanceThresholdsText = string.Format(Resources.BetweenXandYWithUnit, CompensationResistanceThresholdMin, CompensationResistanceThresholdMax, Resources.OhmSymbol);
            }
            else
            {
                CompensationResistanceThresholdsText = string.Empty;
            }

            // Notifies the compensation entry after its range may have moved.
            OnPropertyChanged(nameof(CompensationResistanceThresholdsText));
            OnPropertyChanged(nameof(CompensationResistanceValue));
        }

        /// <summary>
        /// Same flag-to-current mapping as the resistance getters, reading the model's compensation
        /// lower limit instead.
        /// </summary>
        private Maybe<double> GetCompensationResistanceThresholdMin()
        {
            NominalCurrent nominalCurrent;

            if (Is100mASelected)
            {
                nominalCurrent = NominalCurrent._100mA;
            }
            else if (Is200mASelected)
            {
                nominalCurrent = NominalCurrent._200mA;
            }
            else if (Is10ASelected)
            {
                nominalCurrent = NominalCurrent._10A;
            }
            else if (Is25ASelected)
            {
                nominalCurrent = NominalCurrent._25A;
            }
            else
            {
                return Maybe<double>.Nothing;
            }

            return Maybe<double>.From(continuityExternal.GetCompensationResistanceThresholdMinFor(nominalCurrent));
        }

        /// <summary>
        /// Compensation upper limit for the first true current flag, or Nothing when none is set.
        /// </summary>
        private Maybe<double> GetCompensationResistanceThresholdMax()
        {
            NominalCurrent nominalCurrent;

            if (Is100mASelected)
            {
                nominalCurrent = NominalCurrent._100mA;
            }
            else if (Is200mASelected)
            {
                nominalCurrent = NominalCurrent._200mA;
            }
            else if (Is10ASelected)
            {
                nominalCurrent = NominalCurrent._10A;
            }
            else if (Is25ASelected)
            {
                nominalCurrent = NominalCurrent._25A;
            }
            else
            {
                return Maybe<double>.Nothing;
            }

            return Maybe<double>.From(continuityExternal.GetCompensationResistanceThresholdMaxFor(nominalCurrent));
        }

        private void ResetWiresSectionSelection()
        {
            // Checking preselects the smallest size so that GetSelectedWiresSection has a choice.
            // The other flags are left as they are.
            if (IsWiresSectionChecked)
            {
                IsWiresSection0_5mmSelected = true;
            }
            else
            {
                IsWiresSection0_5mmSelected = false;
                IsWiresSection0_75mmSelected = false;
                IsWiresSection1mmSelected = false;
                IsWiresSection1_5mmSelected = false;
                IsWiresSection2_5mmSelected = false;
                IsWiresSection4mmSelected = false;
                IsWiresSection6mmAndUpSelected = false;
            }
        }

        /// <summary>
        /// Swaps the source model and reloads every property, including thresholds, time units and
        /// focus, exactly as the constructor does.
        /// </summary>
        public override void UpdateWith(ContinuityExternal continuityExternal)
        {
            this.continuityExternal = continuityExternal;
            ResetProperties();
        }
    }
}

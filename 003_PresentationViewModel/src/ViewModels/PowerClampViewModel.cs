/*
 * Backs a screen that edits the settings of a power clamp single test: the electrical network,
 * optional low and high limits for current, apparent power and active power, and a stop criterion.
 * The constructor and UpdateWith load a PowerClamp model through ResetProperties. ResetProperties
 * splits each stored base-unit value into display text plus a unit, and loads the allowed ranges.
 * The bound properties then hold the user's edits, and some setters fire follow-up steps that
 * clear fields, move focus or reload the power ranges. ToModel first runs every validation, which
 * throws on the first bad field. Only then does it convert the text back to base units and build a
 * new PowerClamp.
 */
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using System;
using System.Collections.Generic;


namespace Presentation.ViewModel.ViewModels;
/// <summary>
/// Edits one PowerClamp, held in the powerClamp field. Range bounds are kept in milliamperes, watts
/// and volt-amperes, while the editable values stay as text next to a chosen unit until ToModel
/// converts them.
/// </summary>
public class PowerClampViewModel : SingleTestViewModel<PowerClamp>
{
    /// <summary>
    /// A null model is rejected at once. Every later fill step reads from powerClamp, so
    /// ResetProperties has to run after the assignment.
    /// </summary>
    public PowerClampViewModel(string title, string iconFileName, PowerClamp powerClamp, string information = "") : base(title, iconFileName, information)
    {
        this.powerClamp = powerClamp ?? throw new ArgumentNullException(nameof(powerClamp));
        ResetProperties();
    }


    // Labels Like XLAT
    public string ThresholdsText => Languages.Resources.Thresholds;
    /// <summary>
    /// Localized captions for the view, read from the resources on each get, so a change of
    /// resource culture shows up the next time the binding reads them.
    /// </summary>
    public string ActivePowerText => Languages.Resources.ActivePower;
    public string ApparentPowerText => Languages.Resources.ApparentPower;
    public string CurrentText => Languages.Resources.Current;
    public string CurrentDifferentialText => Languages.Resources.DifferentialCurrent;
    public string LimitsText => Languages.Resources.Limits;
    public string WUpperCaseText => Languages.Resources.PowerSymbolUpperCase;
    public string VAUpperCaseText => Languages.Resources.VoltAmpereSymbolUpperCase;
    public string IUpperCaseText => Languages.Resources.CurrentSymbolUpperCase;
    public string CurrentDifferentialAbbreviationText => Languages.Resources.CurrentDifferentialAbbreviation;
    public string ActivePowerAbbreviationText => Languages.Resources.ActivePowerAbbreviation;
    public string ApparentPowerAbbreviationText => Languages.Resources.ApparentPowerAbbreviation;
    public string MilliAmpereAbbreviationText => Languages.Resources.MilliAmpereAbbreviation;
    public string AmpereSymbolText => Languages.Resources.AmpereSymbolUpperCase;
    /// <summary>
    /// ToUpper without arguments uses the current culture's casing rules.
    /// </summary>
    public string LowUpperCaseText => Languages.Resources.Low.ToUpper();
    public string HighUpperCaseText => Languages.Resources.High.ToUpper();
    public string AndLowerCaseText => Languages.Resources.AndLowerCase;
    public string StopCriterionText => Languages.Resources.StopCriterion;
    public string AutomaticText => Languages.Resources.Automatic;
    public string DurationText => Languages.Resources.Duration;
    public string ManualText => Languages.Resources.Manual;
    public string ElectricalNetworkText => Languages.Resources.ElectricalNetwork;
    public string SinglePhaseText => Languages.Resources.SinglePhase;
    public string ThreePhaseText => Languages.Resources.ThreePhase;


    // Lists
    public IEnumerable<string> TimeUnits => TimeFormatProvider.GetTimeUnits();
    /// <summary>
    /// Unit lists for the unit pickers, built anew from the unit providers on every get. The
    /// selected unit strings are expected to be entries of these lists, because the conversions in
    /// validation and in ToModel take the unit text as given.
    /// </summary>
    public IEnumerable<string> PowerWattUnits => PowerUnitProvider.GetWattUnits();
    public IEnumerable<string> PowerVoltAmpereUnits => PowerUnitProvider.GetVoltAmpereUnits();
    public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromMilliToBase();


    // Focus control
    public enum PowerClampFocusField
    {
        None,
        ApparentPowerThresholdLow,
        ApparentPowerThresholdHigh,
        ActivePowerThresholdLow,
        ActivePowerThresholdHigh,
        CurrentLimitLow,
        CurrentLimitHigh,
        StopCriterion
    }
    /// <summary>
    /// Starts on the low apparent power field. ResetProperties puts focus back here after loading,
    /// because the fill steps can move it through the checkbox setters.
    /// </summary>
    private PowerClampFocusField _focusedElement = PowerClampFocusField.ApparentPowerThresholdLow;
    /// <summary>
    /// Raises a change notification only when the value really changes, so setting the same field
    /// twice does not notify the view again.
    /// </summary>
    public PowerClampFocusField FocusedElement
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


    // Internal data
    private string _ApparentPowerThresholdsText = string.Empty;
    /// <summary>
    /// Caption texts that show each allowed range to the user. They are rebuilt whenever the bounds
    /// are reloaded.
    /// </summary>
    private string _ActivePowerThresholdsText = string.Empty;
    private string _CurrentLimitThresholdsText = string.Empty;
    /// <summary>
    /// Current bounds, kept in milliamperes. FillCurrentLimitLowFields sets them, and the low and
    /// high current limits share them.
    /// </summary>
    private double _CurrentLimitMinInmA;
    private double _CurrentLimitMaxInmA;
    /// <summary>
    /// Active power bounds in watts and apparent power bounds in volt-amperes. Both depend on the
    /// selected electrical network.
    /// </summary>
    private double _ActivePowerThresholdMinInW;
    private double _ActivePowerThresholdMaxInW;
    private double _ApparentPowerThresholdMinInVA;
    private double _ApparentPowerThresholdMaxInVA;
    /// <summary>
    /// Each limit is a triple: a checkbox that turns it on, raw text typed by the user, and the
    /// unit that text is read in. The text is only parsed during validation and in ToModel, and
    /// only while its checkbox is checked.
    /// </summary>
    private bool _isCurrentLimitLowChecked = false;
    private string _CurrentLimitLowValue = string.Empty;
    private string _selectedCurrentLimitLowUnit = string.Empty;
    private bool _isCurrentLimitHighChecked = false;
    private string _CurrentLimitHighValue = string.Empty;
    private string _selectedCurrentLimitHighUnit = string.Empty;
    private bool _isApparentPowerThresholdLowChecked = false;
    private string _ApparentPowerThresholdLowValue = string.Empty;
    private string _selectedApparentPowerThresholdLowUnit = string.Empty;
    private bool _isApparentPowerThresholdHighChecked = false;
    private string _ApparentPowerThresholdHighValue = string.Empty;
    private string _selectedApparentPowerThresholdHighUnit = string.Empty;
    private bool _isActivePowerThresholdLowChecked = false;
    private string _ActivePowerThresholdLowValue = string.Empty;
    private string _selectedActivePowerThresholdLowUnit = string.Empty;
    private bool _isActivePowerThresholdHighChecked = false;
    private string _ActivePowerThresholdHighValue = string.Empty;
    private string _selectedActivePowerThresholdHighUnit = string.Empty;
    /// <summary>
    /// Raw text of the stop duration. It is read as an integer count of SelectedStopCriterionUnit.
    /// </summary>
    private string _stopCriterionDuration = string.Empty;
    private string _stopCriterionThresholdsText = string.Empty;
    /// <summary>
    /// Zero until FillStopCriterionFields copies the model's duration bounds in.
    /// </summary>
    private TimeSpan _stopCriterionDurationMin = new TimeSpan(0, 0, 0, 0);
    private TimeSpan _stopCriterionDurationMax = new TimeSpan(0, 0, 0, 0);
    private string _selectedStopCriterionUnit = string.Empty;
    /// <summary>
    /// Three flags for the stop criterion choice. GetStopCriterionType reads them in the order
    /// Automatic, Duration, Manual, so if more than one is set, the first in that order wins.
    /// </summary>
    private bool _isAutomaticChecked = false;
    private bool _isDurationChecked = false;
    private bool _isManualChecked = false;
    /// <summary>
    /// Single phase is on and three phase is off by default. FillElectricalNetwork overwrites both
    /// from the model during construction.
    /// </summary>
    private bool _isSinglePhaseSelected = true;
    private bool _isThreePhaseSelected = false;


    // Bindings
    public string ApparentPowerThresholdsText
    {
        // Every property from here on uses the same pattern: store the value and notify only when
        // it differs from the current one. Some setters add follow-up steps after notifying.
        get => _ApparentPowerThresholdsText;
        set
        {
            if (_ApparentPowerThresholdsText != value)
            {
                _ApparentPowerThresholdsText = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdsText));
            }
        }
    }
    public string ActivePowerThresholdsText
    {
        get => _ActivePowerThresholdsText;
        set
        {
            if (_ActivePowerThresholdsText != value)
            {
                _ActivePowerThresholdsText = value;
                OnPropertyChanged(nameof(ActivePowerThresholdsText));
            }
        }
    }
    public string CurrentLimitThresholdsText
    {
        get => _CurrentLimitThresholdsText;
        set
        {
            if (_CurrentLimitThresholdsText != value)
            {
                _CurrentLimitThresholdsText = value;
                OnPropertyChanged(nameof(CurrentLimitThresholdsText));
            }
        }
    }
    public double CurrentLimitMinInmA
    {
        get => _CurrentLimitMinInmA;
        set
        {

            // The bound is compared with exact double equality, so only an identical value skips
            // the notification.
            if (_CurrentLimitMinInmA != value)
            {
                _CurrentLimitMinInmA = value;
                OnPropertyChanged(nameof(CurrentLimitMinInmA));
            }
        }
    }
    public double CurrentLimitMaxInmA
    {
        get => _CurrentLimitMaxInmA;
        set
        {
            if (_CurrentLimitMaxInmA != value)
            {
                _CurrentLimitMaxInmA = value;
                OnPropertyChanged(nameof(CurrentLimitMaxInmA));
            }
        }
    }
    public double ActivePowerThresholdMinInW
    {
        get => _ActivePowerThresholdMinInW;
        set
        {
            if (_ActivePowerThresholdMinInW != value)
            {
                _ActivePowerThresholdMinInW = value;
                OnPropertyChanged(nameof(ActivePowerThresholdMinInW));
            }
        }
    }
    public double ActivePowerThresholdMaxInW
    {
        get => _ActivePowerThresholdMaxInW;
        set
        {
            if (_ActivePowerThresholdMaxInW != value)
            {
                _ActivePowerThresholdMaxInW = value;
                OnPropertyChanged(nameof(ActivePowerThresholdMaxInW));
            }
        }
    }
    public double ApparentPowerThresholdMinInVA
    {
        get => _ApparentPowerThresholdMinInVA;
        set
        {
            if (_ApparentPowerThresholdMinInVA != value)
            {
                _ApparentPowerThresholdMinInVA = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdMinInVA));
            }
        }
    }
    public double ApparentPowerThresholdMaxInVA
    {
        get => _ApparentPowerThresholdMaxInVA;
        set
        {
            if (_ApparentPowerThresholdMaxInVA != value)
            {
                _ApparentPowerThresholdMaxInVA = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdMaxInVA));
            }
        }
    }
    public bool IsCurrentLimitLowChecked
    {
        get => _isCurrentLimitLowChecked;
        set
        {
            if (_isCurrentLimitLowChecked != value)
            {
                _isCurrentLimitLowChecked = value;
                OnPropertyChanged(nameof(IsCurrentLimitLowChecked));
                // Runs after the notification. Checking the box moves focus to the low current
                // field, and unchecking it clears the text, so an unchecked limit never keeps
                // stale input.
                SetCurrentLimitLowValue();
            }
        }
    }
    public string CurrentLimitLowValue
    {
        get => _CurrentLimitLowValue;
        set
        {
            if (_CurrentLimitLowValue != value)
            {
                _CurrentLimitLowValue = value;
                OnPropertyChanged(nameof(CurrentLimitLowValue));
            }
        }
    }
    public string SelectedCurrentLimitLowUnit
    {
        get => _selectedCurrentLimitLowUnit;
        set
        {
            if (_selectedCurrentLimitLowUnit != value)
            {
                _selectedCurrentLimitLowUnit = value;
                OnPropertyChanged(nameof(SelectedCurrentLimitLowUnit));
                // The value text is re-announced because the same text now means a different
                // quantity in the new unit.
                OnPropertyChanged(nameof(CurrentLimitLowValue));
            }
        }
    }
    public bool IsCurrentLimitHighChecked
    {
        get => _isCurrentLimitHighChecked;
        set
        {
            if (_isCurrentLimitHighChecked != value)
            {
                _isCurrentLimitHighChecked = value;
                OnPropertyChanged(nameof(IsCurrentLimitHighChecked));
                SetCurrentLimitHighValue();
            }
        }
    }
    public string CurrentLimitHighValue
    {
        get => _CurrentLimitHighValue;
        set
        {
            if (_CurrentLimitHighValue != value)
            {
                _CurrentLimitHighValue = value;
                OnPropertyChanged(nameof(CurrentLimitHighValue));
                // A change to the high value also re-announces the low value. Anything bound to
                // the low field, such as a view-side check against the high one, then reads it
                // again.
                OnPropertyChanged(nameof(CurrentLimitLowValue));
            }
        }
    }
    public string SelectedCurrentLimitHighUnit
    {
        get => _selectedCurrentLimitHighUnit;
        set
        {
            if (_selectedCurrentLimitHighUnit != value)
            {
                _selectedCurrentLimitHighUnit = value;
                OnPropertyChanged(nameof(SelectedCurrentLimitHighUnit));
                OnPropertyChanged(nameof(CurrentLimitHighValue));
                // Changing the high unit changes what the high value means, so both the high value
                // and the low value are re-announced.
                OnPropertyChanged(nameof(CurrentLimitLowValue));
            }
        }
    }
    public bool IsApparentPowerThresholdLowChecked
    {
        get => _isApparentPowerThresholdLowChecked;
        set
        {
            if (_isApparentPowerThresholdLowChecked != value)
            {
                _isApparentPowerThresholdLowChecked = value;
                OnPropertyChanged(nameof(IsApparentPowerThresholdLowChecked));
                // Same follow-up as the current checkboxes: checking focuses the low apparent
                // power field, and unchecking clears its text.
                SetApparentPowerThresholdLowValue();
            }
        }
    }
    public string ApparentPowerThresholdLowValue
    {
        get => _ApparentPowerThresholdLowValue;
        set
        {
            if (_ApparentPowerThresholdLowValue != value)
            {
                _ApparentPowerThresholdLowValue = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdLowValue));
            }
        }
    }
    public string SelectedApparentPowerThresholdLowUnit
    {
        get => _selectedApparentPowerThresholdLowUnit;
        set
        {
            if (_selectedApparentPowerThresholdLowUnit != value)
            {
                _selectedApparentPowerThresholdLowUnit = value;
                OnPropertyChanged(nameof(SelectedApparentPowerThresholdLowUnit));
                // A unit change re-announces the value that the unit applies to.
                OnPropertyChanged(nameof(ApparentPowerThresholdLowValue));
            }
        }
    }
    public bool IsApparentPowerThresholdHighChecked
    {
        get => _isApparentPowerThresholdHighChecked;
        set
        {
            if (_isApparentPowerThresholdHighChecked != value)
            {
                _isApparentPowerThresholdHighChecked = value;
                OnPropertyChanged(nameof(IsApparentPowerThresholdHighChecked));
                SetApparentPowerThresholdHighValue();
            }
        }
    }
    public string ApparentPowerThresholdHighValue
    {
        get => _ApparentPowerThresholdHighValue;
        set
        {
            if (_ApparentPowerThresholdHighValue != value)
            {
                _ApparentPowerThresholdHighValue = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdHighValue));
                // Re-announces the low apparent value whenever the high one changes, the same as
                // for current.
                OnPropertyChanged(nameof(ApparentPowerThresholdLowValue));
            }
        }
    }
    public string SelectedApparentPowerThresholdHighUnit
    {
        get => _selectedApparentPowerThresholdHighUnit;
        set
        {
            if (_selectedApparentPowerThresholdHighUnit != value)
            {
                _selectedApparentPowerThresholdHighUnit = value;
                OnPropertyChanged(nameof(SelectedApparentPowerThresholdHighUnit));
                OnPropertyChanged(nameof(ApparentPowerThresholdHighValue));
                OnPropertyChanged(nameof(ApparentPowerThresholdLowValue));
            }
        }
    }
    public bool IsActivePowerThresholdLowChecked
    {
        get => _isActivePowerThresholdLowChecked;
        set
        {
            if (_isActivePowerThresholdLowChecked != value)
            {
                _isActivePowerThresholdLowChecked = value;
                OnPropertyChanged(nameof(IsActivePowerThresholdLowChecked));
                // Checking focuses the low active power field, and unchecking clears its text.
                SetActivePowerThresholdLowValue();
            }
        }
    }
    public string ActivePowerThresholdLowValue
    {
        get => _ActivePowerThresholdLowValue;
        set
        {
            if (_ActivePowerThresholdLowValue != value)
            {
                _ActivePowerThresholdLowValue = value;
                OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
            }
        }
    }
    public string SelectedActivePowerThresholdLowUnit
    {
        get => _selectedActivePowerThresholdLowUnit;
        set
        {
            if (_selectedActivePowerThresholdLowUnit != value)
            {
                _selectedActivePowerThresholdLowUnit = value;
                OnPropertyChanged(nameof(SelectedActivePowerThresholdLowUnit));
                OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
            }
        }
    }
    public bool IsActivePowerThresholdHighChecked
    {
        get => _isActivePowerThresholdHighChecked;
        set
        {
            if (_isActivePowerThresholdHighChecked != value)
            {
                _isActivePowerThresholdHighChecked = value;
                OnPropertyChanged(nameof(IsActivePowerThresholdHighChecked));
                SetActivePowerThresholdHighValue();
            }
        }
    }
    public string ActivePowerThresholdHighValue
    {
        get => _ActivePowerThresholdHighValue;
        set
        {
            if (_ActivePowerThresholdHighValue != value)
            {
                _ActivePowerThresholdHighValue = value;
                OnPropertyChanged(nameof(ActivePowerThresholdHighValue));
                // Re-announces the low active value whenever the high one changes.
                OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
            }
        }
    }
    public string SelectedActivePowerThresholdHighUnit
    {
        get => _selectedActivePowerThresholdHighUnit;
        set
        {
            if (_selectedActivePowerThresholdHighUnit != value)
            {
                _selectedActivePowerThresholdHighUnit = value;
                OnPropertyChanged(nameof(SelectedActivePowerThresholdHighUnit));
                OnPropertyChanged(nameof(ActivePowerThresholdHighValue));
                OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
            }
        }
    }
    /// <summary>
    /// Holds text, not a TimeSpan. Parsing happens in StopCriterionDurationIsInvalid and in
    /// GetStopCriterionDuration.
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
                // The duration text is re-announced because it now counts a different time unit.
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
                // All three stop flags call SetStopCriterionDuration after any change, including a
                // change to false. That step blanks the duration text while Automatic or Manual is
                // set.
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
    public bool IsSinglePhaseSelected
    {
        get => _isSinglePhaseSelected;
        set
        {
            if (_isSinglePhaseSelected != value)
            {
                _isSinglePhaseSelected = value;
                OnPropertyChanged(nameof(IsSinglePhaseSelected));
                // Each phase flag reloads the power ranges by itself. While a radio pair is being
                // switched, SetPowerThresholds may run once with both flags false, which only
                // rebuilds the captions from the current bounds.
                SetPowerThresholds();
            }
        }
    }
    public bool IsThreePhaseSelected
    {
        get => _isThreePhaseSelected;
        set
        {
            if (_isThreePhaseSelected != value)
            {
                _isThreePhaseSelected = value;
                OnPropertyChanged(nameof(IsThreePhaseSelected));
                SetPowerThresholds();
            }
        }
    }


    // Private
    private PowerClamp powerClamp;


    // Methods for XVM
    public override PowerClamp ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }
    private void Validate()
    {
        // Runs the checks in a fixed order and stops at the first exception. Each comparison check
        // comes after the checks of both its fields, so it only parses text that has already
        // passed as a positive number within range.
        ValidateApparentPowerThresholdLowValue();
        ValidateApparentPowerThresholdHighValue();
        ValidateApparentPowerThresholdHighValueGreaterThanLow();
        ValidateActivePowerThresholdLowValue();
        ValidateActivePowerThresholdHighValue();
        ValidateActivePowerThresholdHighValueGreaterThanLow();
        ValidateCurrentLimitLowValue();
        ValidateCurrentLimitHighValue();
        ValidateCurrentLimitHighValueGreaterThanLow();
        ValidateStopCriterionDuration();
    }
    private void ValidateCurrentLimitLowValue()
    {
        // An unchecked limit is never validated, whatever text it holds.
        if (IsCurrentLimitLowChecked && CurrentLimitLowValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.LowLimitCurrent, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool CurrentLimitLowValueIsInvalid()
    {
        // Input that fails InputIsNotAPositiveDouble is rejected before any parsing. Only then is
        // the value converted to milliamperes and tested against the shared bounds. With the
        // bounds from FillCurrentLimitLowFields, 0 to 40000 mA, an entry of 45 in the ampere unit
        // lands outside the range.
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitLowValue)) { return true; }
        return FieldValidator.IsOutOfRange(
                   CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitLowValue.ToDouble(), SelectedCurrentLimitLowUnit),
                   CurrentLimitMinInmA,
                   CurrentLimitMaxInmA);
    }
    private void ValidateCurrentLimitHighValue()
    {
        // Same as the low limit check, but with the high limit's own text and unit against the
        // same shared bounds.
        if (IsCurrentLimitHighChecked && CurrentLimitHighValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.HighLimitCurrent, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool CurrentLimitHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitHighValue)) { return true; }
        return FieldValidator.IsOutOfRange(
                   CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitHighValue.ToDouble(), SelectedCurrentLimitHighUnit),
                   CurrentLimitMinInmA,
                   CurrentLimitMaxInmA);
    }
    private void ValidateCurrentLimitHighValueGreaterThanLow()
    {
        // Runs only when both limits are on. An unchecked side is skipped entirely, so a lone
        // limit is never compared.
        if (IsCurrentLimitLowChecked && IsCurrentLimitHighChecked)
        {
            double low = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitLowValue.ToDouble(), SelectedCurrentLimitLowUnit);
            double high = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitHighValue.ToDouble(), SelectedCurrentLimitHighUnit);
            // Both sides are first brought to the same scale, so the units may differ. Equal
            // values also fail: a low of 500 mA and a high of 0.5 A convert to the same number and
            // are rejected.
            if (low >= high)
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Languages.Resources.HighLimitCurrent, Languages.Resources.LowLimitCurrent, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
            }
        }
    }
    private void ValidateApparentPowerThresholdLowValue()
    {
        // Checked only when enabled. The bounds come from the currently selected electrical
        // network through SetPowerThresholds or the fill step.
        if (IsApparentPowerThresholdLowChecked && ApparentPowerThresholdLowValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.LowLimitApparentPower, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool ApparentPowerThresholdLowValueIsInvalid()
    {
        // Rejects text that is not a positive number, then compares the value in volt-amperes with
        // ApparentPowerThresholdMinInVA and ApparentPowerThresholdMaxInVA.
        if (FieldValidator.InputIsNotAPositiveDouble(ApparentPowerThresholdLowValue)) { return true; }
        return FieldValidator.IsOutOfRange(
                   PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdLowValue.ToDouble(), SelectedApparentPowerThresholdLowUnit),
                   ApparentPowerThresholdMinInVA,
                   ApparentPowerThresholdMaxInVA);
    }
    private void ValidateApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked && ApparentPowerThresholdHighValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.HighLimitApparentPower, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool ApparentPowerThresholdHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ApparentPowerThresholdHighValue)) { return true; }
        return FieldValidator.IsOutOfRange(
                   PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdHighValue.ToDouble(), SelectedApparentPowerThresholdHighUnit),
                   ApparentPowerThresholdMinInVA,
                   ApparentPowerThresholdMaxInVA);
    }
    private void ValidateApparentPowerThresholdHighValueGreaterThanLow()
    {
        // Same rule as for current: the high value must be strictly greater than the low, and this
        // is compared only when both are checked.
        if (IsApparentPowerThresholdLowChecked && IsApparentPowerThresholdHighChecked)
        {
            double low = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdLowValue.ToDouble(), SelectedApparentPowerThresholdLowUnit);
            double high = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdHighValue.ToDouble(), SelectedApparentPowerThresholdHighUnit);
            if (low >= high)
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Languages.Resources.HighLimitApparentPower, Languages.Resources.LowLimitApparentPower, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
            }
        }
    }
    private void ValidateActivePowerThresholdLowValue()
    {
        // Checked only when enabled, against the watt bounds of the selected network.
        if (IsActivePowerThresholdLowChecked && ActivePowerThresholdLowValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.LowLimitActivePower, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool ActivePowerThresholdLowValueIsInvalid()
    {
        // Rejects text that is not a positive number, then compares the value converted to watts
        // with the active power bounds.
        if (FieldValidator.InputIsNotAPositiveDouble(ActivePowerThresholdLowValue)) { return true; }
        return FieldValidator.IsOutOfRange(
                   PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdLowValue.ToDouble(), SelectedActivePowerThresholdLowUnit),
                   ActivePowerThresholdMinInW,
                   ActivePowerThresholdMaxInW);
    }
    private void ValidateActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked && ActivePowerThresholdHighValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.HighLimitActivePower, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool ActivePowerThresholdHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ActivePowerThresholdHighValue)) { return true; }
        return FieldValidator.IsOutOfRange(
                   PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdHighValue.ToDouble(), SelectedActivePowerThresholdHighUnit),
                   ActivePowerThresholdMinInW,
                   ActivePowerThresholdMaxInW);
    }
    private void ValidateActivePowerThresholdHighValueGreaterThanLow()
    {
        // Strict comparison in watts after converting each side from its own unit, so equal values
        // are rejected.
        if (IsActivePowerThresholdLowChecked && IsActivePowerThresholdHighChecked)
        {
            double low = PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdLowValue.ToDouble(), SelectedActivePowerThresholdLowUnit);
            double high = PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdHighValue.ToDouble(), SelectedActivePowerThresholdHighUnit);
            if (low >= high)
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Languages.Resources.HighLimitActivePower, Languages.Resources.LowLimitActivePower, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
            }
        }
    }
    private void ValidateStopCriterionDuration()
    {
        // The duration is validated only when the Duration option is selected. With Automatic or
        // Manual it is ignored.
        if (IsDurationChecked && StopCriterionDurationIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                    string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.StopCriterion, Languages.Resources.PowerClamp),
                    SingleTestType.PowerClamp);
        }
    }
    private bool StopCriterionDurationIsInvalid()
    {
        // Blank text fails before the integer check, so an empty field under a timed stop is an
        // error rather than "no duration". Only a positive integer is then turned into a TimeSpan
        // in the chosen unit and compared with the model's duration bounds.
        if (string.IsNullOrWhiteSpace(StopCriterionDuration)) { return true; }
        if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration)) { return true; }
        return FieldValidator.TimeSpanIsOutOfRange(
                   TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit),
                   StopCriterionDurationMin,
                   StopCriterionDurationMax);
    }
    private PowerClamp GetModelFromProperties()
    {
        // Each getter returns Nothing for a disabled limit, so the model only receives values
        // whose checkbox is on. GetElectricalNetwork and GetStopCriterionType throw when no option
        // in their group is set.
        ElectricalNetwork electricalNetwork = GetElectricalNetwork();
        Maybe<double> currentLimitLowInA = GetCurrentLimitLowValueInA();
        Maybe<double> currentLimitHighInA = GetCurrentLimitHighValueInA();
        Maybe<double> apparentPowerThresholdLowInVA = GetApparentPowerThresholdLowValue();
        Maybe<double> apparentPowerThresholdHighInVA = GetApparentPowerThresholdHighValue();
        Maybe<double> activePowerThresholdLowInW = GetActivePowerThresholdLowValue();
        Maybe<double> activePowerThresholdHighInW = GetActivePowerThresholdHighValue();
        StopCriterionType stopCriterionType = GetStopCriterionType();
        Maybe<TimeSpan> stopCriterionDuration = GetStopCriterionDuration();
        // The constructor takes active power before apparent power, the reverse of the order of
        // the locals above, so the arguments must stay in this order.
        return new PowerClamp(
            electricalNetwork,
            currentLimitLowInA,
            currentLimitHighInA,
            activePowerThresholdLowInW,
            activePowerThresholdHighInW,
            apparentPowerThresholdLowInVA,
            apparentPowerThresholdHighInVA,
            stopCriterionType,
            stopCriterionDuration);
    }
    private ElectricalNetwork GetElectricalNetwork()
    {
        // Single phase is tested first, so it wins if both flags are somehow true. If neither is
        // set, the network field is reported as invalid.
        if (IsSinglePhaseSelected) { return ElectricalNetwork.SinglePhase; }
        if (IsThreePhaseSelected) { return ElectricalNetwork.ThreePhase; }
        throw new InvalidSingleTestTypeInputException(
                string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.ElectricalNetwork, Languages.Resources.PowerClamp),
                SingleTestType.PowerClamp);
    }
    private Maybe<double> GetCurrentLimitLowValueInA()
    {
        if (IsCurrentLimitLowChecked)
        {
            // Converts from the chosen unit to amperes, the unit the model stores. Validation
            // works in milliamperes instead, but only for the range check.
            double currentLimitLowInA = CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(CurrentLimitLowValue.ToDouble(), SelectedCurrentLimitLowUnit);
            return Maybe<double>.From(currentLimitLowInA);
        }
        return Maybe<double>.Nothing;
    }
    private Maybe<double> GetCurrentLimitHighValueInA()
    {
        if (IsCurrentLimitHighChecked)
        {
            double currentLimitHighInA = CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(CurrentLimitHighValue.ToDouble(), SelectedCurrentLimitHighUnit);
            return Maybe<double>.From(currentLimitHighInA);
        }
        return Maybe<double>.Nothing;
    }
    private Maybe<double> GetApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked)
        {
            double apparentPowerThresholdLowInVA = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdLowValue.ToDouble(), SelectedApparentPowerThresholdLowUnit);
            // Converts the entered value to volt-amperes for the model.
            return Maybe<double>.From(apparentPowerThresholdLowInVA);
        }
        return Maybe<double>.Nothing;
    }
    private Maybe<double> GetApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked)
        {
            double apparentPowerThresholdHighInVA = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdHighValue.ToDouble(), SelectedApparentPowerThresholdHighUnit);
            return Maybe<double>.From(apparentPowerThresholdHighInVA);
        }
        return Maybe<double>.Nothing;
    }
    private Maybe<double> GetActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked)
        {
            // Converts the entered value to watts for the model.
            double activePowerThresholdLowInW = PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdLowValue.ToDouble(), SelectedActivePowerThresholdLowUnit);
            return Maybe<double>.From(activePowerThresholdLowInW);
        }
        return Maybe<double>.Nothing;
    }
    private Maybe<double> GetActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked)
        {
            double activePowerThresholdHighInW = PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdHighValue.ToDouble(), SelectedActivePowerThresholdHighUnit);
            return Maybe<double>.From(activePowerThresholdHighInW);
        }
        return Maybe<double>.Nothing;
    }
    private Maybe<TimeSpan> GetStopCriterionDuration()
    {
        // Depends only on whether the text is blank, not on the selected stop type. Setting
        // Automatic or Manual blanks the text through SetStopCriterionDuration, which is what
        // normally leaves this empty for those types.
        if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
        {
            return Maybe<TimeSpan>.From(
                    TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
        }
        return Maybe<TimeSpan>.Nothing;
    }
    private StopCriterionType GetStopCriterionType()
    {
        // The Duration checkbox maps to StopCriterionType.Timer. If no flag is set, the error
        // names the Duration field.
        if (IsAutomaticChecked) { return StopCriterionType.Automatic; }
        if (IsDurationChecked) { return StopCriterionType.Timer; }
        if (IsManualChecked) { return StopCriterionType.Manual; }
        throw new InvalidSingleTestTypeInputException(
                string.Format(Languages.Resources.InvalidFieldInSingleTest, Languages.Resources.Duration, Languages.Resources.PowerClamp),
                SingleTestType.PowerClamp);
    }
    public override void ResetProperties()
    {
        // Loads every group from powerClamp. The network comes first, so the power fill steps and
        // any SetPowerThresholds triggered during loading see the model's network flags.
        FillElectricalNetwork();
        FillCurrentLimitLowFields();
        FillCurrentLimitHighFields();
        FillApparentPowerThresholdLowFields();
        FillApparentPowerThresholdHighFields();
        FillActivePowerThresholdLowFields();
        FillActivePowerThresholdHighFields();
        FillStopCriterionFields();
        // Resets focus last, because checking boxes during the fill steps moves focus to whichever
        // limit was enabled last.
        FocusedElement = PowerClampFocusField.ApparentPowerThresholdLow;
    }
    private void FillElectricalNetwork()
    {
        // Two separate assignments. Each one that changes triggers SetPowerThresholds on its own,
        // and the later power fill steps reload the same bounds from the model's network anyway.
        IsSinglePhaseSelected = powerClamp.ElectricalNetwork == ElectricalNetwork.SinglePhase;
        IsThreePhaseSelected = powerClamp.ElectricalNetwork == ElectricalNetwork.ThreePhase;
    }
    private void FillCurrentLimitLowFields()
    {
        // The flag is set before the text. If the flag turns false, its setter clears the text,
        // and the assignments below then write the model's value or an empty string, so nothing is
        // lost.
        IsCurrentLimitLowChecked = powerClamp.CurrentLimitLow.HasValue;
        if (powerClamp.CurrentLimitLow.HasValue)
        {
            // The stored value is in amperes. The provider returns a value scaled to a unit
            // between milli and base, and the number is written without exponent notation so it
            // can be edited and parsed again.
            var (currentInUnit, unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(powerClamp.CurrentLimitLow.Value);
            SelectedCurrentLimitLowUnit = unit;
            CurrentLimitLowValue = currentInUnit.ToNonScientificString();
        }
        else
        {
            SelectedCurrentLimitLowUnit = Languages.Resources.AmpereSymbolUpperCase;
            CurrentLimitLowValue = string.Empty;
        }
        // Fixed range of 0 to 40 A, stored as 0 and 40000 mA, because the validators compare
        // milliamperes. The caption is formatted with the ampere figures 0 and 40 and the ampere
        // symbol. The high limit loads no bounds of its own and reuses these.
        double currentLimitMinInA = 0;
        double currentLimitMaxInA = 40;
        CurrentLimitMinInmA = currentLimitMinInA * 1000;
        CurrentLimitMaxInmA = currentLimitMaxInA * 1000;
        CurrentLimitThresholdsText = string.Format(
            Languages.Resources.BetweenXandYWithUnitAndBrackets,
            currentLimitMinInA, currentLimitMaxInA, Languages.Resources.AmpereSymbolUpperCase);
    }
    private void FillCurrentLimitHighFields()
    {
        // Same as the low current limit, but without loading bounds, since the high limit shares
        // the ones set just before.
        IsCurrentLimitHighChecked = powerClamp.CurrentLimitHigh.HasValue;
        if (powerClamp.CurrentLimitHigh.HasValue)
        {
            var (currentInUnit, unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(powerClamp.CurrentLimitHigh.Value);
            SelectedCurrentLimitHighUnit = unit;
            CurrentLimitHighValue = currentInUnit.ToNonScientificString();
        }
        else
        {
            SelectedCurrentLimitHighUnit = Languages.Resources.AmpereSymbolUpperCase;
            CurrentLimitHighValue = string.Empty;
        }
    }
    private void FillApparentPowerThresholdLowFields()
    {
        // Flag first, then text, for the same reason as the current fields. A disabled limit
        // defaults to the kilovolt-ampere unit.
        IsApparentPowerThresholdLowChecked = powerClamp.ApparentPowerThresholdLowInVA.HasValue;
        if (powerClamp.ApparentPowerThresholdLowInVA.HasValue)
        {
            var (valueInUnit, unit) = PowerUnitProvider.GetDoubleAndUnitInVoltAmpereToKiloVA(powerClamp.ApparentPowerThresholdLowInVA.Value);
            SelectedApparentPowerThresholdLowUnit = unit;
            ApparentPowerThresholdLowValue = valueInUnit.ToNonScientificString();
        }
        else
        {
            SelectedApparentPowerThresholdLowUnit = Languages.Resources.KiloVoltAmpereAbbreviation;
            ApparentPowerThresholdLowValue = string.Empty;
        }
        // Bounds come from the model for the model's own network, not from the view-model's phase
        // flags.
        ApparentPowerThresholdMinInVA = powerClamp.GetApparentPowerThresholdMinInVA(powerClamp.ElectricalNetwork);
        ApparentPowerThresholdMaxInVA = powerClamp.GetApparentPowerThresholdMaxInVA(powerClamp.ElectricalNetwork);
        // The caption shows kilovolt-amperes, so the bounds are divided by 1000. For example, a
        // maximum of 3000 VA appears as 3.
        double minUnit = ApparentPowerThresholdMinInVA / 1000;
        double maxUnit = ApparentPowerThresholdMaxInVA / 1000;
        ApparentPowerThresholdsText = string.Format(Languages.Resources.BetweenXandYWithUnitAndBrackets, minUnit, maxUnit, Languages.Resources.KiloVoltAmpereAbbreviation);
    }
    private void FillApparentPowerThresholdHighFields()
    {
        IsApparentPowerThresholdHighChecked = powerClamp.ApparentPowerThresholdHighInVA.HasValue;
        if (powerClamp.ApparentPowerThresholdHighInVA.HasValue)
        {
            var (valueInUnit, unit) = PowerUnitProvider.GetDoubleAndUnitInVoltAmpereToKiloVA(powerClamp.ApparentPowerThresholdHighInVA.Value);
            SelectedApparentPowerThresholdHighUnit = unit;
            ApparentPowerThresholdHighValue = valueInUnit.ToNonScientificString();
        }
        else
        {
            SelectedApparentPowerThresholdHighUnit = Languages.Resources.KiloVoltAmpereAbbreviation;
            ApparentPowerThresholdHighValue = string.Empty;
        }
    }
    private void FillActivePowerThresholdLowFields()
    {
        // Mirrors the apparent power fill with watts. A disabled limit defaults to the kilowatt
        // unit.
        IsActivePowerThresholdLowChecked = powerClamp.ActivePowerThresholdLowInW.HasValue;
        if (powerClamp.ActivePowerThresholdLowInW.HasValue)
        {
            var (valueInUnit, unit) = PowerUnitProvider.GetDoubleAndUnitInWattToKiloW(powerClamp.ActivePowerThresholdLowInW.Value);
            SelectedActivePowerThresholdLowUnit = unit;
            ActivePowerThresholdLowValue = valueInUnit.ToNonScientificString();
        }
        else
        {
            SelectedActivePowerThresholdLowUnit = Languages.Resources.KiloWattAbbreviation;
            ActivePowerThresholdLowValue = string.Empty;
        }
        // Watt bounds for the model's network. The caption divides them by 1000 to show kilowatts.
        ActivePowerThresholdMinInW = powerClamp.GetActivePowerThresholdMinInW(powerClamp.ElectricalNetwork);
        ActivePowerThresholdMaxInW = powerClamp.GetActivePowerThresholdMaxInW(powerClamp.ElectricalNetwork);
        double minUnit = ActivePowerThresholdMinInW / 1000;
        double maxUnit = ActivePowerThresholdMaxInW / 1000;
        ActivePowerThresholdsText = string.Format(Languages.Resources.BetweenXandYWithUnitAndBrackets, minUnit, maxUnit, Languages.Resources.KiloWattAbbreviation);
    }
    private void FillActivePowerThresholdHighFields()
    {
        // High active limit: flag, then value and unit. The bounds were already loaded by the low
        // active fill step.
        IsActivePowerThresholdHighChecked = powerClamp.ActivePowerThresholdHighInW.HasValue;
        if (powerClamp.ActivePowerThresholdHighInW.HasValue)
        {
            var (valueInUnit, unit) = PowerUnitProvider.GetDoubleAndUnitInWattToKiloW(powerClamp.ActivePowerThresholdHighInW.Value);
            SelectedActivePowerThresholdHighUnit = unit;
            ActivePowerThresholdHighValue = valueInUnit.ToNonScientificString();
        }
        else
        {
            SelectedActivePowerThresholdHighUnit = Languages.Resources.KiloWattAbbreviation;
            ActivePowerThresholdHighValue = string.Empty;
        }
    }
    private void FillStopCriterionFields()
    {
        // Timer is applied first and Automatic last. Each setter blanks the duration text when
        // Automatic or Manual ends up set, and the duration is written only after all three flags,
        // so the model's stored duration survives this step.
        IsDurationChecked = powerClamp.StopCriterionType == StopCriterionType.Timer;
        IsManualChecked = powerClamp.StopCriterionType == StopCriterionType.Manual;
        IsAutomaticChecked = powerClamp.StopCriterionType == StopCriterionType.Automatic;
        // A stored duration is split into an integer count and a time unit. Without one, the field
        // is blank and minutes are preselected.
        if (powerClamp.StopCriterionDuration.HasValue)
        {
            var (valueInUnit, unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(powerClamp.StopCriterionDuration.Value);
            SelectedStopCriterionUnit = unit;
            StopCriterionDuration = valueInUnit.ToString();
        }
        else
        {
            StopCriterionDuration = string.Empty;
            SelectedStopCriterionUnit = Languages.Resources.MinutesAbbreviation;
        }
        // Duration bounds are copied from the model before the caption is built from them.
        StopCriterionDurationMin = powerClamp.StopCriterionDurationMin;
        StopCriterionDurationMax = powerClamp.StopCriterionDurationMax;
        StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
    }
    private void SetCurrentLimitLowValue()
    {
        // Shared follow-up of the low current checkbox: focus moves to its field when enabled, and
        // the text is wiped when disabled.
        if (IsCurrentLimitLowChecked) { FocusedElement = PowerClampFocusField.CurrentLimitLow; }
        else { CurrentLimitLowValue = string.Empty; }
    }
    private void SetCurrentLimitHighValue()
    {
        // Same follow-up for the high current checkbox.
        if (IsCurrentLimitHighChecked) { FocusedElement = PowerClampFocusField.CurrentLimitHigh; }
        else { CurrentLimitHighValue = string.Empty; }
    }
    private void SetApparentPowerThresholdLowValue()
    {
        // Same follow-up for the low apparent power checkbox.
        if (IsApparentPowerThresholdLowChecked) { FocusedElement = PowerClampFocusField.ApparentPowerThresholdLow; }
        else { ApparentPowerThresholdLowValue = string.Empty; }
    }
    private void SetApparentPowerThresholdHighValue()
    {
        // Same follow-up for the high apparent power checkbox.
        if (IsApparentPowerThresholdHighChecked) { FocusedElement = PowerClampFocusField.ApparentPowerThresholdHigh; }
        else { ApparentPowerThresholdHighValue = string.Empty; }
    }
    private void SetActivePowerThresholdLowValue()
    {
        // Same follow-up for the low active power checkbox.
        if (IsActivePowerThresholdLowChecked) { FocusedElement = PowerClampFocusField.ActivePowerThresholdLow; }
        else { ActivePowerThresholdLowValue = string.Empty; }
    }
    private void SetActivePowerThresholdHighValue()
    {
        // Same follow-up for the high active power checkbox.
        if (IsActivePowerThresholdHighChecked) { FocusedElement = PowerClampFocusField.ActivePowerThresholdHigh; }
        else { ActivePowerThresholdHighValue = string.Empty; }
    }
    private void SetStopCriterionDuration()
    {
        // The two checks are independent. Any stop flag change blanks the duration while Automatic
        // or Manual is set, and focus moves to the duration field whenever Duration is set, even
        // when the flag that just changed was another one.
        if (IsAutomaticChecked || IsManualChecked) { StopCriterionDuration = string.Empty; }
        if (IsDurationChecked) { FocusedElement = PowerClampFocusField.StopCriterion; }
    }
    private void SetPowerThresholds()
    {
        // Single phase is checked first. If neither flag is set, which can happen in the middle of
        // switching, the bounds stay as they were and only the captions are rebuilt.
        if (IsSinglePhaseSelected)
        {
            ApparentPowerThresholdMinInVA = powerClamp.GetApparentPowerThresholdMinInVA(ElectricalNetwork.SinglePhase);
            ApparentPowerThresholdMaxInVA = powerClamp.GetApparentPowerThresholdMaxInVA(ElectricalNetwork.SinglePhase);
            ActivePowerThresholdMinInW = powerClamp.GetActivePowerThresholdMinInW(ElectricalNetwork.SinglePhase);
            ActivePowerThresholdMaxInW = powerClamp.GetActivePowerThresholdMaxInW(ElectricalNetwork.SinglePhase);
        }
        else if (IsThreePhaseSelected)
        {
            ApparentPowerThresholdMinInVA = powerClamp.GetApparentPowerThresholdMinInVA(ElectricalNetwork.ThreePhase);
            ApparentPowerThresholdMaxInVA = powerClamp.GetApparentPowerThresholdMaxInVA(ElectricalNetwork.ThreePhase);
            ActivePowerThresholdMinInW = powerClamp.GetActivePowerThresholdMinInW(ElectricalNetwork.ThreePhase);
            ActivePowerThresholdMaxInW = powerClamp.GetActivePowerThresholdMaxInW(ElectricalNetwork.ThreePhase);
        }
        // Captions show kilounits: volt-ampere and watt bounds are divided by 1000 before
        // formatting.
        double apparentMinUnit = ApparentPowerThresholdMinInVA / 1000;
        double apparentMaxUnit = ApparentPowerThresholdMaxInVA / 1000;
        ApparentPowerThresholdsText = string.Format(Languages.Resources.BetweenXandYWithUnitAndBrackets, apparentMinUnit, apparentMaxUnit, Languages.Resources.KiloVoltAmpereAbbreviation);
        double activeMinUnit = ActivePowerThresholdMinInW / 1000;
        double activeMaxUnit = ActivePowerThresholdMaxInW / 1000;
        ActivePowerThresholdsText = string.Format(Languages.Resources.BetweenXandYWithUnitAndBrackets, activeMinUnit, activeMaxUnit, Languages.Resources.KiloWattAbbreviation);
        // The four power values are re-announced without changing their text, so anything that
        // checks them against the new ranges reads them again.
        OnPropertyChanged(nameof(ApparentPowerThresholdLowValue));
        OnPropertyChanged(nameof(ApparentPowerThresholdHighValue));
        OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
        OnPropertyChanged(nameof(ActivePowerThresholdHighValue));
    }
    public override void UpdateWith(PowerClamp powerClamp)
    {
        // Replaces the edited model and reloads every field from it, throwing away any unsaved
        // edits. The constructor follows the same path.
        this.powerClamp = powerClamp;
        ResetProperties();
    }
}

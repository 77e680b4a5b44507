/*
 * Lets a user edit the settings of a power socket single test: optional low and high limits for
 * current, apparent power and active power, each typed as text with its own unit, plus a stop
 * criterion that is automatic, timed or manual. ResetProperties copies a PowerSocket model into
 * these bindable properties, turning stored amperes, volt-amperes, watts and TimeSpans into
 * number-and-unit pairs and setting the accepted ranges. ToModel runs the validations in a fixed
 * order, throwing InvalidSingleTestTypeInputException at the first bad field, then converts the
 * texts back into base units and builds a new PowerSocket. UpdateWith swaps the source model and
 * repeats the reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels;

/// <summary>
/// Generic over PowerSocket so the base class's ToModel, ResetProperties and UpdateWith overrides
/// work with this model type; the editable state lives in the fields below, and the model field is
/// read only by the Fill methods that ResetProperties calls.
/// </summary>
public class PowerSocketViewModel : SingleTestViewModel<PowerSocket>
{
    #region Fields

    /// <summary>
    /// Source model that the Fill methods read from; UpdateWith replaces it. ToModel never writes
    /// to it and returns a newly built PowerSocket instead.
    /// </summary>
    private PowerSocket powerSocket;
    /// <summary>
    /// Input the view should focus; the limit and duration setters move it when an option is
    /// ticked, and every ResetProperties ends by setting it to the apparent power low field.
    /// </summary>
    private PowerSocketFocusField _focusedElement;
    /// <summary>
    /// Range hints shown to the user, built by string.Format from
    /// Resources.BetweenXandYWithUnitAndBrackets with a minimum, a maximum and a unit during each
    /// reset.
    /// </summary>
    private string _apparentPowerThresholdsText;
    private string _activePowerThresholdsText;
    private string _currentLimitThresholdsText;

    /// <summary>
    /// Accepted current range in milliamperes, 0 to 16000, set in FillCurrentLimitLowFields and
    /// shared by the low and high current checks; validation converts the typed value to mA before
    /// comparing it against these bounds.
    /// </summary>
    private double _currentLimitMinInmA;
    private double _currentLimitMaxInmA;
    private double _activePowerThresholdMinInW;
    private double _activePowerThresholdMaxInW;
    /// <summary>
    /// Power ranges are kept in base units, VA and W, while the hint texts built from them show
    /// kilo units.
    /// </summary>
    private double _apparentPowerThresholdMinInVA;
    private double _apparentPowerThresholdMaxInVA;

    // Current Limit Low
    private bool _isCurrentLimitLowChecked;
    private string _currentLimitLowValue;
    /// <summary>
    /// Unit chosen for the matching value; the text is read in this unit, so 500 with mA and 0.5
    /// with A both reach the range check as 500 mA.
    /// </summary>
    private string _selectedCurrentLimitLowUnit;

    // Current Limit High
    private bool _isCurrentLimitHighChecked;
    private string _currentLimitHighValue;
    private string _selectedCurrentLimitHighUnit;

    // Apparent Power Threshold Low
    private bool _isApparentPowerThresholdLowChecked;
    private string _apparentPowerThresholdLowValue;
    private string _selectedApparentPowerThresholdLowUnit;

    // Apparent Power Threshold High
    private bool _isApparentPowerThresholdHighChecked;
    private string _apparentPowerThresholdHighValue;
    private string _selectedApparentPowerThresholdHighUnit;

    // Active Power Threshold Low
    private bool _isActivePowerThresholdLowChecked;
    private string _activePowerThresholdLowValue;
    private string _selectedActivePowerThresholdLowUnit;

    // Active Power Threshold High
    private bool _isActivePowerThresholdHighChecked;
    private string _activePowerThresholdHighValue;
    private string _selectedActivePowerThresholdHighUnit;

    // Stop Criterion
    private string? _stopCriterionDuration;
    private string? _stopCriterionThresholdsText;
    /// <summary>
    /// Accepted duration bounds are copied from the model on each reset rather than fixed in this
    /// class like the power and current ranges.
    /// </summary>
    private TimeSpan _stopCriterionDurationMin;
    private TimeSpan _stopCriterionDurationMax;
    private string _selectedStopCriterionUnit;
    /// <summary>
    /// Three flags for the stop criterion; GetStopCriterionType reads them in the order automatic,
    /// duration, manual, and ToModel fails when none of them is set.
    /// </summary>
    private bool _isAutomaticChecked;
    private bool _isDurationChecked;
    private bool _isManualChecked;

    #endregion

    #region Constructor

    /// <summary>
    /// Needs a model at once because ResetProperties reads its fields straight away to fill every
    /// input, unit and range.
    /// </summary>
    public PowerSocketViewModel(
        string title,
        string iconFileName,
        PowerSocket powerSocket,
        string information = "")
        : base(title, iconFileName, information)
    {
        this.powerSocket = powerSocket ?? throw new ArgumentNullException(nameof(powerSocket));
        // Fills every value, unit, range and hint text from the model before the view binds, and
        // leaves focus on the apparent power low field.
        ResetProperties();
    }

    #endregion

    #region Texts

    /// <summary>
    /// Label texts are read from Resources on every get rather than cached in fields.
    /// </summary>
    public string ThresholdsText => Resources.Thresholds;
    public string ActivePowerText => Resources.ActivePower;
    public string ApparentPowerText => Resources.ApparentPower;
    public string CurrentText => Resources.Current;
    public string CurrentDifferentialText => Resources.DifferentialCurrent;
    public string LimitsText => Resources.Limits;
    public string WUpperCaseText => Resources.PowerSymbolUpperCase;
    public string VAUpperCaseText => Resources.VoltAmpereSymbolUpperCase;
    public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
    public string CurrentDifferentialAbbreviationText => Resources.CurrentDifferentialAbbreviation;
    public string ActivePowerAbbreviationText => Resources.ActivePowerAbbreviation;
    public string ApparentPowerAbbreviationText => Resources.ApparentPowerAbbreviation;
    public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;
    public string AmpereSymbolText => Resources.AmpereSymbolUpperCase;

    /// <summary>
    /// Low and High are upper-cased with ToUpper, which applies the current culture's casing rules.
    /// </summary>
    public string LowUpperCaseText => Resources.Low.ToUpper();
    public string HighUpperCaseText => Resources.High.ToUpper();
    public string AndLowerCaseText => Resources.AndLowerCase;
    public string StopCriterionText => Resources.StopCriterion;
    public string AutomaticText => Resources.Automatic;
    public string DurationText => Resources.Duration;
    public string ManualText => Resources.Manual;

    #endregion

    #region Units

    /// <summary>
    /// Unit lists for the pickers, fetched from the providers on every get; the selected unit
    /// strings elsewhere are passed to conversion methods of the same providers.
    /// </summary>
    public IEnumerable<string> TimeUnits => TimeFormatProvider.GetTimeUnits();
    public IEnumerable<string> PowerWattUnits => PowerUnitProvider.GetWattUnits();
    public IEnumerable<string> PowerVoltAmpereUnits => PowerUnitProvider.GetVoltAmpereUnits();
    /// <summary>
    /// Current units come from the same provider that the current Fill methods use to split a
    /// stored ampere value into a number and a unit.
    /// </summary>
    public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromMilliToBase();

    #endregion

    #region Properties

    /// <summary>
    /// Setters in this region compare with the stored value first and raise PropertyChanged only on
    /// a real change, which also keeps the Set helpers from running again when the same value is
    /// assigned twice.
    /// </summary>
    public PowerSocketFocusField FocusedElement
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

    public string ApparentPowerThresholdsText
    {
        get => _apparentPowerThresholdsText;
        set
        {
            if (_apparentPowerThresholdsText != value)
            {
                _apparentPowerThresholdsText = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdsText));
            }
        }
    }

    public string ActivePowerThresholdsText
    {
        get => _activePowerThresholdsText;
        set
        {
            if (_activePowerThresholdsText != value)
            {
                _activePowerThresholdsText = value;
                OnPropertyChanged(nameof(ActivePowerThresholdsText));
            }
        }
    }

    public string CurrentLimitThresholdsText
    {
        get => _currentLimitThresholdsText;
        set
        {
            if (_currentLimitThresholdsText != value)
            {
                _currentLimitThresholdsText = value;
                OnPropertyChanged(nameof(CurrentLimitThresholdsText));
            }
        }
    }

    /// <summary>
    /// Range bounds are public so the view can read them; within this class they are assigned only
    /// by the Fill methods during a reset.
    /// </summary>
    public double CurrentLimitMinInmA
    {
        get => _currentLimitMinInmA;
        set
        {
            if (_currentLimitMinInmA != value)
            {
                _currentLimitMinInmA = value;
                OnPropertyChanged(nameof(CurrentLimitMinInmA));
            }
        }
    }

    public double CurrentLimitMaxInmA
    {
        get => _currentLimitMaxInmA;
        set
        {
            if (_currentLimitMaxInmA != value)
            {
                _currentLimitMaxInmA = value;
                OnPropertyChanged(nameof(CurrentLimitMaxInmA));
            }
        }
    }

    public double ActivePowerThresholdMinInW
    {
        get => _activePowerThresholdMinInW;
        set
        {
            if (_activePowerThresholdMinInW != value)
            {
                _activePowerThresholdMinInW = value;
                OnPropertyChanged(nameof(ActivePowerThresholdMinInW));
            }
        }
    }

    public double ActivePowerThresholdMaxInW
    {
        get => _activePowerThresholdMaxInW;
        set
        {
            if (_activePowerThresholdMaxInW != value)
            {
                _activePowerThresholdMaxInW = value;
                OnPropertyChanged(nameof(ActivePowerThresholdMaxInW));
            }
        }
    }

    public double ApparentPowerThresholdMinInVA
    {
        get => _apparentPowerThresholdMinInVA;
        set
        {
            if (_apparentPowerThresholdMinInVA != value)
            {
                _apparentPowerThresholdMinInVA = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdMinInVA));
            }
        }
    }

    public double ApparentPowerThresholdMaxInVA
    {
        get => _apparentPowerThresholdMaxInVA;
        set
        {
            if (_apparentPowerThresholdMaxInVA != value)
            {
                _apparentPowerThresholdMaxInVA = value;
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
                // Ticking focuses the low current input; unticking empties its text, so a disabled
                // limit never keeps an old value.
                SetCurrentLimitLowValue();
            }
        }
    }

    public string CurrentLimitLowValue
    {
        get => _currentLimitLowValue;
        set
        {
            if (_currentLimitLowValue != value)
            {
                _currentLimitLowValue = value;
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
                // A unit change also re-announces the value, so bindings on CurrentLimitLowValue
                // re-read it although its text is unchanged.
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
        get => _currentLimitHighValue;
        set
        {
            if (_currentLimitHighValue != value)
            {
                _currentLimitHighValue = value;
                OnPropertyChanged(nameof(CurrentLimitHighValue));
                // Changing the high value raises a notification for the low value too, so anything
                // bound to the low field is refreshed together with the high one.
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
                // Notifies both values: the high text is now read in a new unit, and the low field
                // is refreshed just as when the high value itself changes.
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
                // Same pattern as the current limits: ticking focuses the apparent power low
                // input, unticking clears its text.
                SetApparentPowerThresholdLowValue();
            }
        }
    }

    public string ApparentPowerThresholdLowValue
    {
        get => _apparentPowerThresholdLowValue;
        set
        {
            if (_apparentPowerThresholdLowValue != value)
            {
                _apparentPowerThresholdLowValue = value;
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
                // Re-announces the low value so bindings read it again under the new unit.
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
        get => _apparentPowerThresholdHighValue;
        set
        {
            if (_apparentPowerThresholdHighValue != value)
            {
                _apparentPowerThresholdHighValue = value;
                OnPropertyChanged(nameof(ApparentPowerThresholdHighValue));
                // The low value is notified as well, matching the current and active power high
                // setters.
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
                // Refreshes the high value in its new unit and the low value alongside it.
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
                // Ticking focuses the active power low input, unticking clears its text.
                SetActivePowerThresholdLowValue();
            }
        }
    }

    public string ActivePowerThresholdLowValue
    {
        get => _activePowerThresholdLowValue;
        set
        {
            if (_activePowerThresholdLowValue != value)
            {
                _activePowerThresholdLowValue = value;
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
                // Re-announces the low value so bindings read it again under the new unit.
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
        get => _activePowerThresholdHighValue;
        set
        {
            if (_activePowerThresholdHighValue != value)
            {
                _activePowerThresholdHighValue = value;
                OnPropertyChanged(nameof(ActivePowerThresholdHighValue));
                // The low value is notified too, so both active power fields refresh when the high
                // one changes.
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
                // Refreshes the high value in its new unit and the low value alongside it.
                OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
            }
        }
    }

    /// <summary>
    /// Text of the stop duration; SetStopCriterionDuration empties it whenever automatic or manual
    /// is checked after one of the three flags changes.
    /// </summary>
    public string? StopCriterionDuration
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

    public string? StopCriterionThresholdsText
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
    /// Bounds copied from the model; StopCriterionDurationIsInvalid compares the parsed TimeSpan
    /// against them and the hint text is built from them.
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

    public string SelectedStopCriterionUnit
    {
        get => _selectedStopCriterionUnit;
        set
        {
            if (_selectedStopCriterionUnit != value)
            {
                _selectedStopCriterionUnit = value;
                OnPropertyChanged(nameof(SelectedStopCriterionUnit));
                // A unit change re-announces the duration text, which is now read in the new unit.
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
                // Each of the three stop criterion flags calls SetStopCriterionDuration after
                // changing, whether it was switched on or off.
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
    /// Identifies which input should take focus; the setters and ResetProperties assign the limit
    /// and stop criterion members.
    /// </summary>
    public enum PowerSocketFocusField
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

    #endregion

    #region Methods to implement

    /// <summary>
    /// Validation runs before conversion because GetModelFromProperties parses the texts without
    /// checking them, so a bad field is reported as InvalidSingleTestTypeInputException before any
    /// text is converted.
    /// </summary>
    public override PowerSocket ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }

    /// <summary>
    /// Checks run in the order apparent power, active power, current, then stop criterion, and stop
    /// at the first throw, so one call reports one error. For each quantity the single-field checks
    /// come before the high-above-low check, so that check only parses texts that have already
    /// passed as positive numbers.
    /// </summary>
    private void Validate()
    {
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

    /// <summary>
    /// An unchecked limit is skipped entirely, so an empty or unparsable text in a disabled field
    /// never blocks ToModel.
    /// </summary>
    private void ValidateCurrentLimitLowValue()
    {
        if (IsCurrentLimitLowChecked && CurrentLimitLowValueIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.LowLimitCurrent,
                    Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    /// <summary>
    /// Invalid when the text is not a positive number or, once converted to mA with the selected
    /// unit, lies outside CurrentLimitMinInmA to CurrentLimitMaxInmA. Example: 20 with A becomes
    /// 20000 mA, above the 16000 mA maximum, so the field is invalid.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private bool CurrentLimitLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitLowValue))
            return true;

        return FieldValidator.IsOutOfRange(
            CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(
                CurrentLimitLowValue.ToDouble(),
                SelectedCurrentLimitLowUnit),
            CurrentLimitMinInmA,
            CurrentLimitMaxInmA);
    }

    /// <summary>
    /// Same check for the high current limit, using the same shared mA range as the low limit.
    /// </summary>
    private void ValidateCurrentLimitHighValue()
    {
        if (IsCurrentLimitHighChecked && CurrentLimitHighValueIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.HighLimitCurrent,
                    Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    [ExcludeFromCodeCoverage]
    private bool CurrentLimitHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitHighValue))
            return true;

        return FieldValidator.IsOutOfRange(
            CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(
                CurrentLimitHighValue.ToDouble(),
                SelectedCurrentLimitHighUnit),
            CurrentLimitMinInmA,
            CurrentLimitMaxInmA);
    }

    /// <summary>
    /// Runs only when both current limits are enabled. Both sides are converted to mA so differing
    /// units compare correctly, and equal values also fail: low 500 mA and high 0.5 A both become
    /// 500 mA and throw.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ValidateCurrentLimitHighValueGreaterThanLow()
    {
        if (IsCurrentLimitLowChecked && IsCurrentLimitHighChecked)
        {
            var lowCurrentLimit = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(
                CurrentLimitLowValue.ToDouble(),
                SelectedCurrentLimitLowUnit);
            var highCurrentLimit = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(
                CurrentLimitHighValue.ToDouble(),
                SelectedCurrentLimitHighUnit);
            if (lowCurrentLimit >= highCurrentLimit)
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
                        Resources.HighLimitCurrent,
                        Resources.LowLimitCurrent,
                        Resources.PowerSocket),
                    SingleTestType.PowerSocket);
        }
    }

    /// <summary>
    /// Apparent power checks mirror the current ones but convert to VA and use the 0 to 7000 VA
    /// range.
    /// </summary>
    private void ValidateApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked && ApparentPowerThresholdLowValueIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.LowLimitApparentPower,
                    Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    [ExcludeFromCodeCoverage]
    private bool ApparentPowerThresholdLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ApparentPowerThresholdLowValue))
            return true;

        // Example: 8 with kVA becomes 8000 VA, above the 7000 VA maximum, so the field is invalid.
        return FieldValidator.IsOutOfRange(
            PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(
                ApparentPowerThresholdLowValue.ToDouble(),
                SelectedApparentPowerThresholdLowUnit),
            ApparentPowerThresholdMinInVA,
            ApparentPowerThresholdMaxInVA);
    }

    private void ValidateApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked && ApparentPowerThresholdHighValueIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.HighLimitApparentPower,
                    Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    [ExcludeFromCodeCoverage]
    private bool ApparentPowerThresholdHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ApparentPowerThresholdHighValue))
            return true;

        return FieldValidator.IsOutOfRange(
            PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(
                ApparentPowerThresholdHighValue.ToDouble(),
                SelectedApparentPowerThresholdHighUnit),
            ApparentPowerThresholdMinInVA,
            ApparentPowerThresholdMaxInVA);
    }

    /// <summary>
    /// Runs only when both apparent power thresholds are enabled, comparing them after converting
    /// each to VA.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ValidateApparentPowerThresholdHighValueGreaterThanLow()
    {
        if (IsApparentPowerThresholdLowChecked && IsApparentPowerThresholdHighChecked)
        {
            var lowApparentPowerThreshold = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(
                ApparentPowerThresholdLowValue.ToDouble(),
                SelectedApparentPowerThresholdLowUnit);
            var highApparentPowerThreshold = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(
                ApparentPowerThresholdHighValue.ToDouble(),
                SelectedApparentPowerThresholdHighUnit);
            // The high threshold must be strictly larger in VA; 1 kVA against 1000 VA is rejected
            // as not greater.
            if (lowApparentPowerThreshold >= highApparentPowerThreshold)
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
                        Resources.HighLimitApparentPower,
                        Resources.LowLimitApparentPower,
                        Resources.PowerSocket),
                    SingleTestType.PowerSocket);
        }
    }

    /// <summary>
    /// Active power checks follow the same steps in watts, against the 0 to 7000 W range.
    /// </summary>
    private void ValidateActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked && ActivePowerThresholdLowValueIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.LowLimitActivePower,
                    Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    [ExcludeFromCodeCoverage]
    private bool ActivePowerThresholdLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ActivePowerThresholdLowValue))
            return true;

        // Example: 3.5 with kW becomes 3500 W, inside the range, so only the positive-number test
        // could reject it.
        return FieldValidator.IsOutOfRange(
            PowerUnitProvider.GetWattFromDoubleAndUnit(
                ActivePowerThresholdLowValue.ToDouble(), 
                SelectedActivePowerThresholdLowUnit),
            ActivePowerThresholdMinInW,
            ActivePowerThresholdMaxInW);
    }

    private void ValidateActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked && ActivePowerThresholdHighValueIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.HighLimitActivePower,
                    Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    [ExcludeFromCodeCoverage]
    private bool ActivePowerThresholdHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ActivePowerThresholdHighValue))
            return true;

        return FieldValidator.IsOutOfRange(
            PowerUnitProvider.GetWattFromDoubleAndUnit(
                ActivePowerThresholdHighValue.ToDouble(),
                SelectedActivePowerThresholdHighUnit),
            ActivePowerThresholdMinInW,
            ActivePowerThresholdMaxInW);
    }

    /// <summary>
    /// Both active power thresholds must be enabled; they are compared in watts and equal values
    /// throw.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private void ValidateActivePowerThresholdHighValueGreaterThanLow()
    {
        if (IsActivePowerThresholdLowChecked && IsActivePowerThresholdHighChecked)
        {
            var lowActivePowerThreshold = PowerUnitProvider.GetWattFromDoubleAndUnit(
                ActivePowerThresholdLowValue.ToDouble(),
                SelectedActivePowerThresholdLowUnit);
            var highActivePowerThreshold = PowerUnitProvider.GetWattFromDoubleAndUnit(
                ActivePowerThresholdHighValue.ToDouble(),
                SelectedActivePowerThresholdHighUnit);
            if (lowActivePowerThreshold >= highActivePowerThreshold)
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
                        Resources.HighLimitActivePower,
                        Resources.LowLimitActivePower,
                        Resources.PowerSocket),
                    SingleTestType.PowerSocket);
        }
    }

    /// <summary>
    /// Only the duration option needs a valid number; with automatic or manual selected the text is
    /// not checked here.
    /// </summary>
    private void ValidateStopCriterionDuration()
    {
        if (IsDurationChecked && StopCriterionDurationIsInvalid())
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.PowerSocket),
                SingleTestType.PowerSocket);
    }

    /// <summary>
    /// Rejects blank text first, then anything that is not a positive integer, so decimals are
    /// refused, and last converts the number and unit into a TimeSpan and checks it against the
    /// model's bounds.
    /// </summary>
    [ExcludeFromCodeCoverage]
    private bool StopCriterionDurationIsInvalid()
    {
        if (string.IsNullOrWhiteSpace(StopCriterionDuration))
            return true;

        if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration))
            return true;

        // Comparing TimeSpans means the same duration typed in different units gets the same
        // verdict.
        return FieldValidator.TimeSpanIsOutOfRange(
            TimeFormatProvider.GetTimeSpanFromIntAndUnit(
                StopCriterionDuration.ToInt(),
                SelectedStopCriterionUnit),
            StopCriterionDurationMin,
            StopCriterionDurationMax);
    }

    /// <summary>
    /// Converts each enabled field into the model's base units and each disabled one into Maybe
    /// Nothing. Current goes to amperes here although validation used milliamperes, so 500 mA is
    /// stored as 0.5.
    /// </summary>
    private PowerSocket GetModelFromProperties()
    {
        var currentLimitLowInA = GetCurrentLimitLowValueInA();
        var currentLimitHighInA = GetCurrentLimitHighValueInA();
        var apparentPowerThresholdLowInVA = GetApparentPowerThresholdLowValue();
        var apparentPowerThresholdHighInVA = GetApparentPowerThresholdHighValue();

        // Arguments follow the PowerSocket constructor order: current low and high, active power
        // low and high, apparent power low and high, stop criterion type, then duration; the
        // apparent power values were computed above but are passed after the active ones.
        return new PowerSocket(currentLimitLowInA,
            currentLimitHighInA,
            GetActivePowerThresholdLowValue(),
            GetActivePowerThresholdHighValue(),
            apparentPowerThresholdLowInVA,
            apparentPowerThresholdHighInVA,
            GetStopCriterionType(),
            GetStopCriterionDuration());
    }

    /// <summary>
    /// Returns Nothing when unchecked, otherwise the text read in its selected unit and expressed
    /// in amperes.
    /// </summary>
    private Maybe<double> GetCurrentLimitLowValueInA()
    {
        if (IsCurrentLimitLowChecked)
        {
            return Maybe<double>.From(
                CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(
                    CurrentLimitLowValue.ToDouble(),
                    SelectedCurrentLimitLowUnit));
        }

        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetCurrentLimitHighValueInA()
    {
        if (IsCurrentLimitHighChecked)
        {
            return Maybe<double>.From(
                CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(
                    CurrentLimitHighValue.ToDouble(),
                    SelectedCurrentLimitHighUnit));
        }

        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Returns the threshold in VA, for example 2.5 with kVA gives 2500, or Nothing when the box is
    /// unchecked.
    /// </summary>
    private Maybe<double> GetApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked)
        {
            return Maybe<double>.From(
                PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(
                    ApparentPowerThresholdLowValue.ToDouble(),
                    SelectedApparentPowerThresholdLowUnit));
        }

        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked)
        {
            return Maybe<double>.From(
                PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(
                    ApparentPowerThresholdHighValue.ToDouble(),
                    SelectedApparentPowerThresholdHighUnit));
        }

        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Same as the apparent power getters but yields watts, or Nothing when the box is unchecked.
    /// </summary>
    private Maybe<double> GetActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked)
        {
            return Maybe<double>.From(
                PowerUnitProvider.GetWattFromDoubleAndUnit(
                    ActivePowerThresholdLowValue.ToDouble(),
                    SelectedActivePowerThresholdLowUnit));
        }

        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked)
        {
            return Maybe<double>.From(
                PowerUnitProvider.GetWattFromDoubleAndUnit(
                    ActivePowerThresholdHighValue.ToDouble(),
                    SelectedActivePowerThresholdHighUnit));
        }

        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Keyed on the text rather than on the chosen criterion: any non-blank duration is sent, even
    /// with automatic or manual selected, and a blank one becomes Nothing. SetStopCriterionDuration
    /// empties the text when automatic or manual is checked.
    /// </summary>
    private Maybe<TimeSpan> GetStopCriterionDuration() => !string.IsNullOrWhiteSpace(StopCriterionDuration)
        ? Maybe<TimeSpan>.From(
            TimeFormatProvider.GetTimeSpanFromIntAndUnit(
                StopCriterionDuration.ToInt(),
                SelectedStopCriterionUnit))
        : Maybe<TimeSpan>.Nothing;

    /// <summary>
    /// The first set flag wins in the order automatic, duration (sent as Timer), manual, so if
    /// several are true only the earliest counts. With none set it throws, naming the duration
    /// field in the message.
    /// </summary>
    private StopCriterionType GetStopCriterionType()
    {
        if (IsAutomaticChecked)
            return StopCriterionType.Automatic;

        if (IsDurationChecked)
            return StopCriterionType.Timer;

        if (IsManualChecked)
            return StopCriterionType.Manual;

        throw new InvalidSingleTestTypeInputException(
            string.Format(
                Resources.InvalidFieldInSingleTest,
                Resources.Duration,
                Resources.PowerSocket),
            SingleTestType.PowerSocket);
    }

    /// <summary>
    /// Each Fill method may move FocusedElement when it ticks a box, so focus is set last to land
    /// on the apparent power low input. Each quantity's range is set in its Low fill method, so the
    /// High validations also depend on a full reset having run.
    /// </summary>
    public override void ResetProperties()
    {
        FillCurrentLimitLowFields();
        FillCurrentLimitHighFields();
        FillApparentPowerThresholdLowFields();
        FillApparentPowerThresholdHighFields();
        FillActivePowerThresholdLowFields();
        FillActivePowerThresholdHighFields();
        FillStopCriterionFields();

        FocusedElement = PowerSocketFocusField.ApparentPowerThresholdLow;
    }

    private void FillCurrentLimitLowFields()
    {
        // The flag is set first, so the unchecked case clears the text through
        // SetCurrentLimitLowValue; the branch below then writes the value and unit either way.
        IsCurrentLimitLowChecked = powerSocket.CurrentLimitLow.HasValue;
        if (powerSocket.CurrentLimitLow.HasValue)
        {
            // Splits the stored ampere value into a number and a unit picked by
            // CurrentUnitProvider; ToNonScientificString keeps exponent notation out of the text
            // the user edits.
            var (currentLimitLow, currentLimitLowUnit) =
                CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(powerSocket.CurrentLimitLow.Value);
            SelectedCurrentLimitLowUnit = currentLimitLowUnit;
            CurrentLimitLowValue = currentLimitLow.ToNonScientificString();
        }
        else
        {
            // With no stored limit the text is empty and the unit defaults to amperes.
            SelectedCurrentLimitLowUnit = Resources.AmpereSymbolUpperCase;
            CurrentLimitLowValue = string.Empty;
        }

        // The range is written in amperes and scaled by 1000 for the mA fields, giving 0 mA and
        // 16000 mA, while the hint text uses the ampere numbers 0 and 16 directly.
        const double currentLimitMinInA = 0;
        const double currentLimitMaxInA = 16;
        CurrentLimitMinInmA = currentLimitMinInA * 1000;
        CurrentLimitMaxInmA = currentLimitMaxInA * 1000;

        CurrentLimitThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, currentLimitMinInA, currentLimitMaxInA, Resources.AmpereSymbolUpperCase);
    }

    /// <summary>
    /// No range is set here; the high current check uses the bounds set by
    /// FillCurrentLimitLowFields.
    /// </summary>
    private void FillCurrentLimitHighFields()
    {
        IsCurrentLimitHighChecked = powerSocket.CurrentLimitHigh.HasValue;
        if (powerSocket.CurrentLimitHigh.HasValue)
        {
            var (currentLimitHigh, currentLimitHighUnit) =
                CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(powerSocket.CurrentLimitHigh.Value);
            SelectedCurrentLimitHighUnit = currentLimitHighUnit;
            CurrentLimitHighValue = currentLimitHigh.ToNonScientificString();
        }
        else
        {
            SelectedCurrentLimitHighUnit = Resources.AmpereSymbolUpperCase;
            CurrentLimitHighValue = string.Empty;
        }
    }

    /// <summary>
    /// Same steps as the current fill, with the stored value in VA split into a number and a unit
    /// up to kVA.
    /// </summary>
    private void FillApparentPowerThresholdLowFields()
    {
        IsApparentPowerThresholdLowChecked =
            powerSocket.ApparentPowerThresholdLowInVA.HasValue;
        if (powerSocket.ApparentPowerThresholdLowInVA.HasValue)
        {
            var (apparentPowerThresholdLow, apparentPowerThresholdLowUnit) =
                PowerUnitProvider.GetDoubleAndUnitInVoltAmpereToKiloVA(powerSocket.ApparentPowerThresholdLowInVA.Value);
            SelectedApparentPowerThresholdLowUnit = apparentPowerThresholdLowUnit;
            ApparentPowerThresholdLowValue = apparentPowerThresholdLow.ToNonScientificString();
        }
        else
        {
            // With no stored threshold the text is empty and the unit defaults to kVA.
            SelectedApparentPowerThresholdLowUnit = Resources.KiloVoltAmpereAbbreviation;
            ApparentPowerThresholdLowValue = string.Empty;
        }

        // Bounds are held in VA; dividing by 1000 turns 0 and 7000 into 0 and 7 for the kVA hint
        // text.
        ApparentPowerThresholdMinInVA = 0;
        ApparentPowerThresholdMaxInVA = 7000;

        var apparentPowerMin = ApparentPowerThresholdMinInVA / 1000;
        var apparentPowerMax = ApparentPowerThresholdMaxInVA / 1000;
        ApparentPowerThresholdsText =
            string.Format(Resources.BetweenXandYWithUnitAndBrackets, apparentPowerMin, apparentPowerMax, Resources.KiloVoltAmpereAbbreviation);
    }

    /// <summary>
    /// No range is set here; the high apparent power check reuses the bounds from
    /// FillApparentPowerThresholdLowFields.
    /// </summary>
    private void FillApparentPowerThresholdHighFields()
    {
        IsApparentPowerThresholdHighChecked =
            powerSocket.ApparentPowerThresholdHighInVA.HasValue;
        if (powerSocket.ApparentPowerThresholdHighInVA.HasValue)
        {
            var (apparentPowerThresholdHigh, apparentPowerThresholdHighUnit) =
                PowerUnitProvider.GetDoubleAndUnitInVoltAmpereToKiloVA(powerSocket.ApparentPowerThresholdHighInVA
                    .Value);
            SelectedApparentPowerThresholdHighUnit = apparentPowerThresholdHighUnit;
            ApparentPowerThresholdHighValue = apparentPowerThresholdHigh.ToNonScientificString();
        }
        else
        {
            SelectedApparentPowerThresholdHighUnit = Resources.KiloVoltAmpereAbbreviation;
            ApparentPowerThresholdHighValue = string.Empty;
        }
    }

    /// <summary>
    /// Same steps for active power, splitting the stored watts into a number and a unit up to kW.
    /// </summary>
    private void FillActivePowerThresholdLowFields()
    {
        IsActivePowerThresholdLowChecked = powerSocket.ActivePowerThresholdLowInW.HasValue;
        if (powerSocket.ActivePowerThresholdLowInW.HasValue)
        {
            var (activePowerThresholdLow, activePowerThresholdLowUnit) =
                PowerUnitProvider.GetDoubleAndUnitInWattToKiloW(powerSocket.ActivePowerThresholdLowInW.Value);
            SelectedActivePowerThresholdLowUnit = activePowerThresholdLowUnit;
            ActivePowerThresholdLowValue = activePowerThresholdLow.ToNonScientificString();
        }
        else
        {
            // With no stored threshold the text is empty and the unit defaults to kW.
            SelectedActivePowerThresholdLowUnit = Resources.KiloWattAbbreviation;
            ActivePowerThresholdLowValue = string.Empty;
        }

        // Bounds are held in W; dividing by 1000 gives 0 and 7 for the kW hint text.
        ActivePowerThresholdMinInW = 0;
        ActivePowerThresholdMaxInW = 7000;

        var activePowerMin = ActivePowerThresholdMinInW / 1000;
        var activePowerMax = ActivePowerThresholdMaxInW / 1000;
        ActivePowerThresholdsText =
            string.Format(Resources.BetweenXandYWithUnitAndBrackets, activePowerMin, activePowerMax, Resources.KiloWattAbbreviation);
    }

    /// <summary>
    /// No range is set here; the high active power check reuses the bounds from
    /// FillActivePowerThresholdLowFields.
    /// </summary>
    private void FillActivePowerThresholdHighFields()
    {
        IsActivePowerThresholdHighChecked = powerSocket.ActivePowerThresholdHighInW.HasValue;
        if (powerSocket.ActivePowerThresholdHighInW.HasValue)
        {
            var (activePowerThresholdHigh, activePowerThresholdHighUnit) =
                PowerUnitProvider.GetDoubleAndUnitInWattToKiloW(powerSocket.ActivePowerThresholdHighInW.Value);
            SelectedActivePowerThresholdHighUnit = activePowerThresholdHighUnit;
            ActivePowerThresholdHighValue = activePowerThresholdHigh.ToNonScientificString();
        }
        else
        {
            SelectedActivePowerThresholdHighUnit = Resources.KiloWattAbbreviation;
            ActivePowerThresholdHighValue = string.Empty;
        }
    }

    /// <summary>
    /// The flags are set before the duration text because each flag setter calls
    /// SetStopCriterionDuration, which empties the duration when automatic or manual is checked;
    /// writing the text afterwards keeps the stored duration.
    /// </summary>
    private void FillStopCriterionFields()
    {
        // Duration is set first, so during UpdateWith a flag from the previous model can still be
        // true for a moment; the duration text is rewritten below in any case.
        IsDurationChecked = powerSocket.StopCriterionType == StopCriterionType.Timer;
        IsManualChecked = powerSocket.StopCriterionType == StopCriterionType.Manual;
        IsAutomaticChecked = powerSocket.StopCriterionType == StopCriterionType.Automatic;
        // A stored duration is split into an integer and a unit, and the integer is shown as plain
        // text.
        if (powerSocket.StopCriterionDuration.HasValue)
        {
            var (duration, unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(powerSocket.StopCriterionDuration.Value);
            SelectedStopCriterionUnit = unit;
            StopCriterionDuration = duration.ToString();
        }
        else
        {
            // Without a stored duration the text is empty and the unit defaults to minutes.
            StopCriterionDuration = string.Empty;
            SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
        }

        // Bounds come from the model and feed both StopCriterionDurationIsInvalid and the hint
        // text below.
        StopCriterionDurationMin = powerSocket.StopCriterionDurationMin;
        StopCriterionDurationMax = powerSocket.StopCriterionDurationMax;

        StopCriterionThresholdsText =
            TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
    }

    /// <summary>
    /// Empties the text through the property setter, so the view is notified of the cleared value
    /// as well.
    /// </summary>
    private void SetCurrentLimitLowValue()
    {
        if (IsCurrentLimitLowChecked)
            FocusedElement = PowerSocketFocusField.CurrentLimitLow;
        else
            CurrentLimitLowValue = string.Empty;
    }

    /// <summary>
    /// Same as the low current helper, for the high current input.
    /// </summary>
    private void SetCurrentLimitHighValue()
    {
        if (IsCurrentLimitHighChecked)
            FocusedElement = PowerSocketFocusField.CurrentLimitHigh;
        else
            CurrentLimitHighValue = string.Empty;
    }

    /// <summary>
    /// Focuses or clears the apparent power low input depending on its checkbox.
    /// </summary>
    private void SetApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked)
            FocusedElement = PowerSocketFocusField.ApparentPowerThresholdLow;
        else
            ApparentPowerThresholdLowValue = string.Empty;
    }

    private void SetApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked)
            FocusedElement = PowerSocketFocusField.ApparentPowerThresholdHigh;
        else
            ApparentPowerThresholdHighValue = string.Empty;
    }

    private void SetActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked)
            FocusedElement = PowerSocketFocusField.ActivePowerThresholdLow;
        else
            ActivePowerThresholdLowValue = string.Empty;
    }

    private void SetActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked)
            FocusedElement = PowerSocketFocusField.ActivePowerThresholdHigh;
        else
            ActivePowerThresholdHighValue = string.Empty;
    }

    /// <summary>
    /// Runs on every change of any of the three flags. Automatic or manual empties the duration
    /// text, and duration moves focus to the duration input; the two tests are independent, so with
    /// duration and another flag true at once the text is cleared and focus still moves.
    /// </summary>
    private void SetStopCriterionDuration()
    {
        if (IsAutomaticChecked || IsManualChecked)
        {
            StopCriterionDuration = string.Empty;
        }

        if (IsDurationChecked)
        {
            FocusedElement = PowerSocketFocusField.StopCriterion;
        }
    }

    /// <summary>
    /// Replaces the source model and refills every property from it, so edits not yet sent through
    /// ToModel are lost.
    /// </summary>
    public override void UpdateWith(PowerSocket powerSocket)
    {
        this.powerSocket = powerSocket;
        ResetProperties();
    }

    #endregion
}

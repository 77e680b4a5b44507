/*
 * Backs an editing form for a power-and-leakage single test: it copies a PowerAndLeakage model
 * into bindable text, checkbox and radio properties, lets the user edit them, and builds a new
 * model from them. ResetProperties runs from the constructor and from UpdateWith; it fills every
 * field from the stored model and sets the allowed ranges and the hint texts that show them.
 * Checkbox and radio setters have side effects: unchecking a limit empties its text, checking it
 * moves FocusedElement, and the LN inversion choice switches the delay on or off. ToModel first
 * runs Validate, which throws InvalidSingleTestTypeInputException at the first bad field. It then
 * converts each checked field through the unit helpers and wraps optional values in Maybe.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels;
/// <summary>
/// Overrides ToModel, ResetProperties and UpdateWith from SingleTestViewModel. Every public setter
/// compares the new value with the stored one and raises a change notification only when they
/// differ. Any side effect attached to a setter therefore fires only on a real change, never on a
/// repeat assignment of the same value.
/// </summary>
public class PowerAndLeakageViewModel : SingleTestViewModel<PowerAndLeakage>
{
    /// <summary>
    /// The model the form is filled from; the Fill methods read only this object, and UpdateWith
    /// replaces it before refilling. ToModel never writes to it; it constructs a new
    /// PowerAndLeakage instead.
    /// </summary>
    private PowerAndLeakage powerAndLeakage;
    /// <summary>
    /// The input the view should focus. It holds None, the first enum member and so the default,
    /// until the setters or ResetProperties assign a field.
    /// </summary>
    private PowerAndLeakageFocusField _focusedElement;

    /// <summary>
    /// Hint strings that show the allowed range of each input group; the Low fill methods rewrite
    /// them on each ResetProperties.
    /// </summary>
    private string _ApparentPowerThresholdsText;
    private string _ActivePowerThresholdsText;
    private string _CurrentLimitThresholdsText;
    private string _CurrentLimitDiffThresholdsText;

    /// <summary>
    /// Allowed ranges used by validation. Current and differential current are kept in
    /// milliamperes, active power in watts and apparent power in volt-amperes, whatever unit the
    /// user picked. The low and high inputs of a group share one range.
    /// </summary>
    private double _CurrentLimitMinInmA;
    private double _CurrentLimitMaxInmA;
    private double _CurrentLimitDiffMinInmA;
    private double _CurrentLimitDiffMaxInmA;
    private double _ActivePowerThresholdMinInW;
    private double _ActivePowerThresholdMaxInW;
    private double _ApparentPowerThresholdMinInVA;
    private double _ApparentPowerThresholdMaxInVA;

    /// <summary>
    /// Each limit is a triple: a checkbox flag, the raw text as typed, and the unit chosen for it.
    /// The text is parsed only during validation and model building, so it may hold anything while
    /// the user edits.
    /// </summary>
    private bool _isCurrentLimitLowChecked;
    private string _CurrentLimitLowValue;
    private string _selectedCurrentLimitLowUnit;

    private bool _isCurrentLimitHighChecked;
    private string _CurrentLimitHighValue;
    private string _selectedCurrentLimitHighUnit;

    /// <summary>
    /// Differential-current limits have no unit selector; their text is always read as
    /// milliamperes.
    /// </summary>
    private bool _isCurrentLimitDiffLowChecked;
    private string _CurrentLimitDiffLowValueInmA;
    private bool _isCurrentLimitDiffHighChecked;
    private string _CurrentLimitDiffHighValueInmA;

    private bool _isApparentPowerThresholdLowChecked;
    private string _ApparentPowerThresholdLowValue;
    private string _selectedApparentPowerThresholdLowUnit;

    private bool _isApparentPowerThresholdHighChecked;
    private string _ApparentPowerThresholdHighValue;
    private string _selectedApparentPowerThresholdHighUnit;

    private bool _isActivePowerThresholdLowChecked;
    private string _ActivePowerThresholdLowValue;
    private string _selectedActivePowerThresholdLowUnit;

    private bool _isActivePowerThresholdHighChecked;
    private string _ActivePowerThresholdHighValue;
    private string _selectedActivePowerThresholdHighUnit;

    /// <summary>
    /// The stop-criterion duration is raw integer text counted in SelectedStopCriterionUnit; its
    /// TimeSpan bounds come from the model, not from constants.
    /// </summary>
    private string _stopCriterionDuration;
    private string _stopCriterionThresholdsText;
    private TimeSpan _stopCriterionDurationMin;
    private TimeSpan _stopCriterionDurationMax;
    private string _selectedStopCriterionUnit;

    /// <summary>
    /// Three flags for the stop criterion; GetStopCriterionType checks them in the order Automatic,
    /// Duration, Manual and takes the first one that is set.
    /// </summary>
    private bool _isAutomaticChecked;
    private bool _isDurationChecked;
    private bool _isManualChecked;
    /// <summary>
    /// Delay state. Within this class the flag is set only by SetDelayEnable, so it follows the LN
    /// inversion choice. The text holds seconds, and the bounds come from the model.
    /// </summary>
    private bool _isDelayEnabled;
    private string _delayInSeconds;
    private string _delayThresholdsText;
    private TimeSpan _delayMin;
    private TimeSpan _delayMax;
    /// <summary>
    /// Radio flags for the leakage weighting standard, read in order by GetStandard; none of their
    /// setters clears the other two flags.
    /// </summary>
    private bool _isUnweightedSelected;
    private bool _isWeightedPerceptionSelected;
    private bool _isWeightedLetGoSelected;
    /// <summary>
    /// Radio pair for LN inversion; both setters call SetDelayEnable after notifying.
    /// </summary>
    private bool _isLNInversionEnabledSelected;
    private bool _isLNInversionDisabledSelected;
    /// <summary>
    /// A null model is rejected with ArgumentNullException before anything is filled.
    /// ResetProperties then gives every bound property, range and hint a value before construction
    /// ends.
    /// </summary>
    public PowerAndLeakageViewModel(string title, string iconFileName, PowerAndLeakage powerAndLeakage, string information = "")
        : base(title, iconFileName, information)
    {
        this.powerAndLeakage = powerAndLeakage ?? throw new ArgumentNullException(nameof(powerAndLeakage));
        ResetProperties();
    }

    // Text properties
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
    /// ToUpper uses the current culture. Like every text property here, the resource is read again
    /// on each get, so the strings follow whichever culture is current when the view reads them.
    /// </summary>
    public string LowUpperCaseText => Resources.Low.ToUpper();
    public string HighUpperCaseText => Resources.High.ToUpper();
    public string AndLowerCaseText => Resources.AndLowerCase;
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
    public string DelayText => Resources.Delay;
    public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
    public string SecondsText => Resources.Seconds;
    /// <summary>
    /// Unit lists for the selectors; each get calls the provider again instead of caching a list.
    /// </summary>
    public IEnumerable<string> TimeUnits => TimeFormatProvider.GetTimeUnits();
    public IEnumerable<string> PowerWattUnits => PowerUnitProvider.GetWattUnits();
    public IEnumerable<string> PowerVoltAmpereUnits => PowerUnitProvider.GetVoltAmpereUnits();
    public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromMilliToBase();

    /// <summary>
    /// Set by the Set...Value helpers when a field is switched on, and by ResetProperties at the
    /// end of filling. Assigning the value it already holds raises no notification.
    /// </summary>
    public PowerAndLeakageFocusField FocusedElement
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

    public string CurrentLimitDiffThresholdsText
    {
        get => _CurrentLimitDiffThresholdsText;
        set
        {
            if (_CurrentLimitDiffThresholdsText != value)
            {
                _CurrentLimitDiffThresholdsText = value;
                OnPropertyChanged(nameof(CurrentLimitDiffThresholdsText));
            }
        }
    }

    /// <summary>
    /// The bounds are public with notification so a view can bind to them.
    /// FillCurrentLimitLowFields writes them, and both the low and high validations read them.
    /// </summary>
    public double CurrentLimitMinInmA
    {
        get => _CurrentLimitMinInmA;
        set
        {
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

    public double CurrentLimitDiffMinInmA
    {
        get => _CurrentLimitDiffMinInmA;
        set
        {
            if (_CurrentLimitDiffMinInmA != value)
            {
                _CurrentLimitDiffMinInmA = value;
                OnPropertyChanged(nameof(CurrentLimitDiffMinInmA));
            }
        }
    }

    public double CurrentLimitDiffMaxInmA
    {
        get => _CurrentLimitDiffMaxInmA;
        set
        {
            if (_CurrentLimitDiffMaxInmA != value)
            {
                _CurrentLimitDiffMaxInmA = value;
                OnPropertyChanged(nameof(CurrentLimitDiffMaxInmA));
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

    /// <summary>
    /// After notifying, SetCurrentLimitLowValue moves focus to the input when the box is checked,
    /// or empties the text when it is unchecked. An unchecked limit therefore carries no stale text
    /// into a later check.
    /// </summary>
    public bool IsCurrentLimitLowChecked
    {
        get => _isCurrentLimitLowChecked;
        set
        {
            if (_isCurrentLimitLowChecked != value)
            {
                _isCurrentLimitLowChecked = value;
                OnPropertyChanged(nameof(IsCurrentLimitLowChecked));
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

    /// <summary>
    /// Also raises a change for CurrentLimitLowValue, but the text is not rescaled. If 5 is typed
    /// and the unit is switched, the text stays 5 and is read in the new unit; the extra
    /// notification only makes bindings re-read it.
    /// </summary>
    public string SelectedCurrentLimitLowUnit
    {
        get => _selectedCurrentLimitLowUnit;
        set
        {
            if (_selectedCurrentLimitLowUnit != value)
            {
                _selectedCurrentLimitLowUnit = value;
                OnPropertyChanged(nameof(SelectedCurrentLimitLowUnit));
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

    /// <summary>
    /// Changing the high text also notifies CurrentLimitLowValue, so bindings on the low input are
    /// re-read whenever the bound above it moves.
    /// </summary>
    public string CurrentLimitHighValue
    {
        get => _CurrentLimitHighValue;
        set
        {
            if (_CurrentLimitHighValue != value)
            {
                _CurrentLimitHighValue = value;
                OnPropertyChanged(nameof(CurrentLimitHighValue));
                OnPropertyChanged(nameof(CurrentLimitLowValue));
            }
        }
    }

    /// <summary>
    /// Notifies both values: the high text is now read in a new unit, and the low one is re-read
    /// because the low-versus-high comparison depends on the high value's unit.
    /// </summary>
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
                OnPropertyChanged(nameof(CurrentLimitLowValue));
            }
        }
    }

    public bool IsCurrentLimitDiffLowChecked
    {
        get => _isCurrentLimitDiffLowChecked;
        set
        {
            if (_isCurrentLimitDiffLowChecked != value)
            {
                _isCurrentLimitDiffLowChecked = value;
                OnPropertyChanged(nameof(IsCurrentLimitDiffLowChecked));
                SetCurrentLimitDiffLowValue();
            }
        }
    }

    /// <summary>
    /// Raw milliampere text; no unit conversion ever applies to it.
    /// </summary>
    public string CurrentLimitDiffLowValueInmA
    {
        get => _CurrentLimitDiffLowValueInmA;
        set
        {
            if (_CurrentLimitDiffLowValueInmA != value)
            {
                _CurrentLimitDiffLowValueInmA = value;
                OnPropertyChanged(nameof(CurrentLimitDiffLowValueInmA));
            }
        }
    }

    public bool IsCurrentLimitDiffHighChecked
    {
        get => _isCurrentLimitDiffHighChecked;
        set
        {
            if (_isCurrentLimitDiffHighChecked != value)
            {
                _isCurrentLimitDiffHighChecked = value;
                OnPropertyChanged(nameof(IsCurrentLimitDiffHighChecked));
                SetCurrentLimitDiffHighValue();
            }
        }
    }

    /// <summary>
    /// Changing the high differential text also notifies the low one, matching the other limit
    /// pairs.
    /// </summary>
    public string CurrentLimitDiffHighValueInmA
    {
        get => _CurrentLimitDiffHighValueInmA;
        set
        {
            if (_CurrentLimitDiffHighValueInmA != value)
            {
                _CurrentLimitDiffHighValueInmA = value;
                OnPropertyChanged(nameof(CurrentLimitDiffHighValueInmA));
                OnPropertyChanged(nameof(CurrentLimitDiffLowValueInmA));
            }
        }
    }

    /// <summary>
    /// Same pattern as the current limits: unchecking empties ApparentPowerThresholdLowValue, and
    /// checking focuses it.
    /// </summary>
    public bool IsApparentPowerThresholdLowChecked
    {
        get => _isApparentPowerThresholdLowChecked;
        set
        {
            if (_isApparentPowerThresholdLowChecked != value)
            {
                _isApparentPowerThresholdLowChecked = value;
                OnPropertyChanged(nameof(IsApparentPowerThresholdLowChecked));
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

    /// <summary>
    /// Switching units does not rescale the text; the same digits are read in the newly selected
    /// unit from then on.
    /// </summary>
    public string SelectedApparentPowerThresholdLowUnit
    {
        get => _selectedApparentPowerThresholdLowUnit;
        set
        {
            if (_selectedApparentPowerThresholdLowUnit != value)
            {
                _selectedApparentPowerThresholdLowUnit = value;
                OnPropertyChanged(nameof(SelectedApparentPowerThresholdLowUnit));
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
                OnPropertyChanged(nameof(ApparentPowerThresholdLowValue));
            }
        }
    }

    /// <summary>
    /// Notifies the high and low values, because the low-versus-high check converts both texts with
    /// their own units.
    /// </summary>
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

    /// <summary>
    /// Same checkbox pattern for active power; SetActivePowerThresholdLowValue either focuses the
    /// input or empties it.
    /// </summary>
    public bool IsActivePowerThresholdLowChecked
    {
        get => _isActivePowerThresholdLowChecked;
        set
        {
            if (_isActivePowerThresholdLowChecked != value)
            {
                _isActivePowerThresholdLowChecked = value;
                OnPropertyChanged(nameof(IsActivePowerThresholdLowChecked));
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
                OnPropertyChanged(nameof(ActivePowerThresholdLowValue));
            }
        }
    }

    /// <summary>
    /// Notifies both active-power values, for the same reason as the apparent-power high unit.
    /// </summary>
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
    /// Integer text. SetStopCriterionDuration empties it when Automatic or Manual becomes checked.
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

    /// <summary>
    /// TimeSpan bounds compared by FieldValidator.TimeSpanIsOutOfRange; FillStopCriterionFields
    /// builds the hint text from them.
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
    /// Notifies StopCriterionDuration as well; the number is not rescaled, so 5 read in minutes
    /// becomes 5 in the new unit.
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
    /// Each of the three stop-criterion setters calls SetStopCriterionDuration, which looks at all
    /// three flags as they stand at that moment. When one radio clears before another is set, that
    /// intermediate call sees no flag set and does nothing.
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
    /// Decides whether ValidateDelay and GetDelay look at DelayInSeconds at all.
    /// </summary>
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
    /// Seconds as decimal text; for example, 1.5 becomes TimeSpan.FromSeconds(1.5) in GetDelay.
    /// </summary>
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
    /// The delay bounds come from the model and feed both DelayThresholdsText and the range check
    /// in DelayIsInvalid.
    /// </summary>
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
    /// Plain flag with no side effects; GetStandard resolves which standard applies.
    /// </summary>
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

    /// <summary>
    /// SetDelayEnable runs after the notification. Choosing enabled turns on the delay and focuses
    /// it; choosing disabled turns it off and empties its text.
    /// </summary>
    public bool IsLNInversionEnabledSelected
    {
        get => _isLNInversionEnabledSelected;
        set
        {
            if (_isLNInversionEnabledSelected != value)
            {
                _isLNInversionEnabledSelected = value;
                OnPropertyChanged(nameof(IsLNInversionEnabledSelected));
                SetDelayEnable();
            }
        }
    }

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
    /// Validation runs before any parsing for the model, so each checked field that reaches the
    /// converters has already passed the number and range checks. On failure the exception
    /// propagates to the caller and no model is built.
    /// </summary>
    public override PowerAndLeakage ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure throws, so the message names only the
    /// first bad field in this order. In each group the separate low and high checks come before
    /// the high-greater-than-low check. That comparison therefore parses only text that was already
    /// accepted as a positive number.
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
        ValidateCurrentLimitDiffLowValue();
        ValidateCurrentLimitDiffHighValue();
        ValidateCurrentLimitDiffHighValueGreaterThanLow();
        ValidateDelay();
        ValidateStopCriterionDuration();
    }

    /// <summary>
    /// An unchecked limit is skipped entirely, so its text, usually empty after
    /// SetCurrentLimitLowValue, is never parsed.
    /// </summary>
    private void ValidateCurrentLimitLowValue()
    {
        if (IsCurrentLimitLowChecked && CurrentLimitLowValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitCurrent, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    private bool CurrentLimitLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitLowValue))
            return true;

        double CurrentLimitLowValueConvertedToA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitLowValue.ToDouble(), SelectedCurrentLimitLowUnit);

        return FieldValidator.IsOutOfRange(CurrentLimitLowValueConvertedToA, CurrentLimitMinInmA, CurrentLimitMaxInmA);
    }

    private void ValidateCurrentLimitHighValue()
    {
        if (IsCurrentLimitHighChecked && CurrentLimitHighValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitCurrent, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    private bool CurrentLimitHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitHighValue))
            return true;

        double CurrentLimitHighValueConvertedToA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitHighValue.ToDouble(), SelectedCurrentLimitHighUnit);

        return FieldValidator.IsOutOfRange(CurrentLimitHighValueConvertedToA, CurrentLimitMinInmA, CurrentLimitMaxInmA);
    }

    /// <summary>
    /// Both sides go through the same conversion, each with its own unit, so they compare in one
    /// unit. Because the test is &gt;=, equal values also fail: a low of 2 and a high of 2 in the
    /// same unit throws.
    /// </summary>
    private void ValidateCurrentLimitHighValueGreaterThanLow()
    {
        if (IsCurrentLimitLowChecked && IsCurrentLimitHighChecked)
        {
            double CurrentLimitLowValueConvertedToA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitLowValue.ToDouble(), SelectedCurrentLimitLowUnit);
            double CurrenLimitHighValueConvertedToA = CurrentUnitProvider.GetCurrentInMilliAmpereFromDoubleAndUnit(CurrentLimitHighValue.ToDouble(), SelectedCurrentLimitHighUnit);

            if (CurrentLimitLowValueConvertedToA >= CurrenLimitHighValueConvertedToA)
            {
                string message = string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitCurrent, Resources.LowLimitCurrent, Resources.PowerAndLeakage);
                throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
            }
        }
    }

    private void ValidateCurrentLimitDiffLowValue()
    {
        if (IsCurrentLimitDiffLowChecked && CurrentLimitDiffLowValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitDifferentialCurrent, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    /// <summary>
    /// The differential text is already in milliamperes, so it is parsed and range-checked against
    /// 0 to 50 directly, with no conversion.
    /// </summary>
    private bool CurrentLimitDiffLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitDiffLowValueInmA))
            return true;

        return FieldValidator.IsOutOfRange(CurrentLimitDiffLowValueInmA.ToDouble(), CurrentLimitDiffMinInmA, CurrentLimitDiffMaxInmA);
    }

    private void ValidateCurrentLimitDiffHighValue()
    {
        if (IsCurrentLimitDiffHighChecked && CurrentLimitDiffHighValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitDifferentialCurrent, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    private bool CurrentLimitDiffHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(CurrentLimitDiffHighValueInmA))
            return true;

        return FieldValidator.IsOutOfRange(CurrentLimitDiffHighValueInmA.ToDouble(), CurrentLimitDiffMinInmA, CurrentLimitDiffMaxInmA);
    }

    /// <summary>
    /// Compares the raw milliampere numbers. For example, low 10 and high 10 throw since 10 &gt;=
    /// 10, while low 10 and high 10.5 pass.
    /// </summary>
    private void ValidateCurrentLimitDiffHighValueGreaterThanLow()
    {
        if (IsCurrentLimitDiffLowChecked && IsCurrentLimitDiffHighChecked)
        {
            double CurrentLimitDiffLowValue = CurrentLimitDiffLowValueInmA.ToDouble();
            double CurrenLimitDiffConvertedToA = CurrentLimitDiffHighValueInmA.ToDouble();

            if (CurrentLimitDiffLowValue >= CurrenLimitDiffConvertedToA)
            {
                string message = string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitDifferentialCurrent, Resources.LowLimitDifferentialCurrent, Resources.PowerAndLeakage);
                throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
            }
        }
    }

    private void ValidateApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked && ApparentPowerThresholdLowValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitApparentPower, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    /// <summary>
    /// The text is converted to volt-amperes with the selected unit before the range test, so the 0
    /// to 7000 VA bound applies whichever unit the user chose.
    /// </summary>
    private bool ApparentPowerThresholdLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ApparentPowerThresholdLowValue))
            return true;

        double ApparentPowerThresholdLowInVA = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdLowValue.ToDouble(), SelectedApparentPowerThresholdLowUnit);

        return FieldValidator.IsOutOfRange(ApparentPowerThresholdLowInVA, ApparentPowerThresholdMinInVA, ApparentPowerThresholdMaxInVA);
    }

    private void ValidateApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked && ApparentPowerThresholdHighValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitApparentPower, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    private bool ApparentPowerThresholdHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ApparentPowerThresholdHighValue))
            return true;

        double ApparentPowerThresholdHighInVA = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdHighValue.ToDouble(), SelectedApparentPowerThresholdHighUnit);

        return FieldValidator.IsOutOfRange(ApparentPowerThresholdHighInVA, ApparentPowerThresholdMinInVA, ApparentPowerThresholdMaxInVA);
    }

    /// <summary>
    /// The locals shadow the properties of the same name, so this. is needed to reach the text;
    /// both texts are converted to volt-amperes before comparing.
    /// </summary>
    private void ValidateApparentPowerThresholdHighValueGreaterThanLow()
    {
        if (IsApparentPowerThresholdLowChecked && IsApparentPowerThresholdHighChecked)
        {
            double ApparentPowerThresholdLowValue = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(this.ApparentPowerThresholdLowValue.ToDouble(), SelectedApparentPowerThresholdLowUnit);
            double ApparentPowerThresholdHighValue = PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(this.ApparentPowerThresholdHighValue.ToDouble(), SelectedApparentPowerThresholdHighUnit);

            if (ApparentPowerThresholdLowValue >= ApparentPowerThresholdHighValue)
            {
                string message = string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitApparentPower, Resources.LowLimitApparentPower, Resources.PowerAndLeakage);
                throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
            }
        }
    }

    private void ValidateActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked && ActivePowerThresholdLowValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitActivePower, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    /// <summary>
    /// Same scheme in watts: the text is converted with the selected unit, then checked against 0
    /// to 7000.
    /// </summary>
    private bool ActivePowerThresholdLowValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ActivePowerThresholdLowValue))
            return true;

        double ActivePowerThresholdLowInW = PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdLowValue.ToDouble(), SelectedActivePowerThresholdLowUnit);

        return FieldValidator.IsOutOfRange(ActivePowerThresholdLowInW, ActivePowerThresholdMinInW, ActivePowerThresholdMaxInW);
    }

    private void ValidateActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked && ActivePowerThresholdHighValueIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitActivePower, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    private bool ActivePowerThresholdHighValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ActivePowerThresholdHighValue))
            return true;

        double ActivePowerThresholdHighInW = PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdHighValue.ToDouble(), SelectedActivePowerThresholdHighUnit);

        return FieldValidator.IsOutOfRange(ActivePowerThresholdHighInW, ActivePowerThresholdMinInW, ActivePowerThresholdMaxInW);
    }

    /// <summary>
    /// Both active-power texts are converted to watts with their own units, and equal values fail
    /// just as in the other groups.
    /// </summary>
    private void ValidateActivePowerThresholdHighValueGreaterThanLow()
    {
        if (IsActivePowerThresholdLowChecked && IsActivePowerThresholdHighChecked)
        {
            double ActivePowerThresholdLowValue = PowerUnitProvider.GetWattFromDoubleAndUnit(this.ActivePowerThresholdLowValue.ToDouble(), SelectedActivePowerThresholdLowUnit);
            double ActivePowerThresholdHighValue = PowerUnitProvider.GetWattFromDoubleAndUnit(this.ActivePowerThresholdHighValue.ToDouble(), SelectedActivePowerThresholdHighUnit);

            if (ActivePowerThresholdLowValue >= ActivePowerThresholdHighValue)
            {
                string message = string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitActivePower, Resources.LowLimitActivePower, Resources.PowerAndLeakage);
                throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
            }
        }
    }

    /// <summary>
    /// Only the Duration choice demands a valid duration; with Automatic or Manual checked this
    /// check is skipped.
    /// </summary>
    private void ValidateStopCriterionDuration()
    {
        if (IsDurationChecked && StopCriterionDurationIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    /// <summary>
    /// Empty or whitespace text is rejected first, then the text must be a positive integer. Only
    /// then is it scaled by the selected unit into a TimeSpan and checked against the model's
    /// bounds.
    /// </summary>
    private bool StopCriterionDurationIsInvalid()
    {
        if (string.IsNullOrWhiteSpace(StopCriterionDuration))
            return true;

        if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration))
            return true;

        TimeSpan DurationInSeconds = TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit);

        return FieldValidator.TimeSpanIsOutOfRange(DurationInSeconds, StopCriterionDurationMin, StopCriterionDurationMax);
    }

    /// <summary>
    /// The delay is checked only while enabled, which in turn follows the LN inversion choice.
    /// </summary>
    private void ValidateDelay()
    {
        if (IsDelayEnabled && DelayIsInvalid())
        {
            string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.Delay, Resources.PowerAndLeakage);
            throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
        }
    }

    /// <summary>
    /// Unlike the duration, the delay accepts decimals and is always read as seconds; for example,
    /// 0.5 becomes a half-second TimeSpan before the bounds check.
    /// </summary>
    private bool DelayIsInvalid()
    {
        if (string.IsNullOrWhiteSpace(DelayInSeconds))
            return true;

        if (FieldValidator.InputIsNotAPositiveDouble(DelayInSeconds))
            return true;

        TimeSpan delayInSeconds = TimeSpan.FromSeconds(DelayInSeconds.ToDouble());

        return FieldValidator.TimeSpanIsOutOfRange(delayInSeconds, DelayMin, DelayMax);
    }

    /// <summary>
    /// Assumes Validate has passed. The constructor arguments are positional, so their order here
    /// decides which value lands in which model slot. GetStopCriterionType, GetStandard and
    /// GetLN_Inversion can still throw if no radio of their group is set.
    /// </summary>
    private PowerAndLeakage GetModelFromProperties()
    {
        var CurrentLimitLowValueInA = GetCurrentLimitLowValueInA();
        var CurrentLimitHighValueInA = GetCurrentLimitHighValueInA();
        var CurrentLimitDiffLowValueInA = GetCurrentLimitDiffLowValueInA();
        var CurrentLimitDiffHighValueInA = GetCurrentLimitDiffHighValueInA();
        var ApparentPowerThresholdLowValue = GetApparentPowerThresholdLowValue();
        var ApparentPowerThresholdHighValue = GetApparentPowerThresholdHighValue();

        return new PowerAndLeakage(
            CurrentLimitLowValueInA,
            CurrentLimitHighValueInA,
            CurrentLimitDiffLowValueInA,
            CurrentLimitDiffHighValueInA,
            GetActivePowerThresholdLowValue(),
            GetActivePowerThresholdHighValue(),
            ApparentPowerThresholdLowValue,
            ApparentPowerThresholdHighValue,
            GetStopCriterionType(),
            GetStopCriterionDuration(),
            GetDelay(),
            GetStandard(),
            GetLN_Inversion()
        );
    }

    /// <summary>
    /// An unchecked limit becomes Maybe.Nothing rather than a number, so the model can tell an
    /// absent limit from a zero one. A checked limit is converted with the ampere helper here,
    /// whereas validation used the milliampere helper.
    /// </summary>
    private Maybe<double> GetCurrentLimitLowValueInA()
    {
        if (IsCurrentLimitLowChecked)
            return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(CurrentLimitLowValue.ToDouble(), SelectedCurrentLimitLowUnit));
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetCurrentLimitHighValueInA()
    {
        if (IsCurrentLimitHighChecked)
            return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(CurrentLimitHighValue.ToDouble(), SelectedCurrentLimitHighUnit));
        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// The differential text is in milliamperes, and dividing by 1000 gives amperes; for example,
    /// 12.5 becomes 0.0125.
    /// </summary>
    private Maybe<double> GetCurrentLimitDiffLowValueInA()
    {
        if (IsCurrentLimitDiffLowChecked)
            return Maybe<double>.From(CurrentLimitDiffLowValueInmA.ToDouble() / 1000.0);
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetCurrentLimitDiffHighValueInA()
    {
        if (IsCurrentLimitDiffHighChecked)
            return Maybe<double>.From(CurrentLimitDiffHighValueInmA.ToDouble() / 1000.0);
        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// A checked apparent-power limit is converted to volt-amperes with its selected unit, the same
    /// conversion validation used.
    /// </summary>
    private Maybe<double> GetApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked)
            return Maybe<double>.From(PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdLowValue.ToDouble(), SelectedApparentPowerThresholdLowUnit));
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked)
            return Maybe<double>.From(PowerUnitProvider.GetVoltAmpereFromDoubleAndUnit(ApparentPowerThresholdHighValue.ToDouble(), SelectedApparentPowerThresholdHighUnit));
        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// A checked active-power limit is converted to watts with its selected unit, matching the
    /// validation path.
    /// </summary>
    private Maybe<double> GetActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked)
            return Maybe<double>.From(PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdLowValue.ToDouble(), SelectedActivePowerThresholdLowUnit));
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked)
            return Maybe<double>.From(PowerUnitProvider.GetWattFromDoubleAndUnit(ActivePowerThresholdHighValue.ToDouble(), SelectedActivePowerThresholdHighUnit));
        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// The result depends only on whether the text is non-empty, not on which stop criterion is
    /// checked. Checking Automatic or Manual empties the text through SetStopCriterionDuration,
    /// after which this returns Nothing.
    /// </summary>
    private Maybe<TimeSpan> GetStopCriterionDuration()
    {
        if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
            return Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
        return Maybe<TimeSpan>.Nothing;
    }

    /// <summary>
    /// The first checked flag wins, in the order Automatic, Timer, Manual. With none checked, the
    /// same exception type as Validate is thrown, naming the duration field.
    /// </summary>
    private StopCriterionType GetStopCriterionType()
    {
        if (IsAutomaticChecked)
            return StopCriterionType.Automatic;
        if (IsDurationChecked)
            return StopCriterionType.Timer;
        if (IsManualChecked)
            return StopCriterionType.Manual;

        string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.PowerAndLeakage);
        throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
    }

    /// <summary>
    /// Both the delay flag and non-empty text are required, so a delay typed while the delay is
    /// disabled yields Nothing.
    /// </summary>
    private Maybe<TimeSpan> GetDelay()
    {
        if (IsDelayEnabled && !string.IsNullOrWhiteSpace(DelayInSeconds))
            return Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DelayInSeconds.ToDouble()));
        return Maybe<TimeSpan>.Nothing;
    }

    /// <summary>
    /// The first selected flag wins; with none selected it throws, naming the contact current
    /// standard.
    /// </summary>
    private TouchLeakageStandard GetStandard()
    {
        if (IsUnweightedSelected)
            return TouchLeakageStandard.Unweighted;
        if (IsWeightedPerceptionSelected)
            return TouchLeakageStandard.WeightedPerception;
        if (IsWeightedLetGoSelected)
            return TouchLeakageStandard.WeightedLetGo;

        string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.ContactCurrentEN60990, Resources.PowerAndLeakage);
        throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
    }

    /// <summary>
    /// Enabled takes precedence if both flags are set; with neither set it throws, naming the LN
    /// inversion field.
    /// </summary>
    private bool GetLN_Inversion()
    {
        if (IsLNInversionEnabledSelected)
            return true;
        if (IsLNInversionDisabledSelected)
            return false;

        string message = string.Format(Resources.InvalidFieldInSingleTest, Resources.LN_Inversion, Resources.PowerAndLeakage);
        throw new InvalidSingleTestTypeInputException(message, SingleTestType.PowerAndLeakage);
    }

    #region Fill
    /// <summary>
    /// Each Fill call sets checkbox and radio properties whose setters may empty texts, move focus
    /// or switch the delay. FillDelay runs before FillLN_Inversion, so when the Disabled flag
    /// switches on, SetDelayEnable empties the delay text that was just filled from the model. The
    /// current, differential, apparent and active ranges are written only by the Low fill methods
    /// and are shared with the High inputs.
    /// </summary>
    public override void ResetProperties()
    {
        FillCurrentLimitLowFields();
        FillCurrentLimitHighFields();
        FillCurrentLimitDiffLowFields();
        FillCurrentLimitDiffHighFields();
        FillApparentPowerThresholdLowFields();
        FillApparentPowerThresholdHighFields();
        FillActivePowerThresholdLowFields();
        FillActivePowerThresholdHighFields();
        FillStopCriterionFields();
        FillDelay();
        FillStandard();
        FillLN_Inversion();

        // Assigned last so it overrides any focus chosen by the setter side effects during
        // filling.
        FocusedElement = PowerAndLeakageFocusField.ApparentPowerThresholdLow;
    }

    /// <summary>
    /// The flag is set before the text, so any emptying done by SetCurrentLimitLowValue happens
    /// first and the model's value written afterwards survives. Stored amperes are split by the
    /// helper into a number and a unit for display. An absent limit shows empty text with amperes
    /// as the unit.
    /// </summary>
    private void FillCurrentLimitLowFields()
    {
        IsCurrentLimitLowChecked = powerAndLeakage.CurrentLimitLow.HasValue;

        if (powerAndLeakage.CurrentLimitLow.HasValue)
        {
            var (value, unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(powerAndLeakage.CurrentLimitLow.Value);
            SelectedCurrentLimitLowUnit = unit;
            CurrentLimitLowValue = value.ToNonScientificString();
        }
        else
        {
            SelectedCurrentLimitLowUnit = Resources.AmpereSymbolUpperCase;
            CurrentLimitLowValue = string.Empty;
        }

        // The range is written in amperes, 0 to 16, and stored times 1000 as 0 to 16000 mA; the
        // hint shows the ampere figures with the ampere symbol.
        double AMinInA = 0;
        double AMaxInA = 16;
        CurrentLimitMinInmA = AMinInA * 1000;
        CurrentLimitMaxInmA = AMaxInA * 1000;

        CurrentLimitThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, AMinInA, AMaxInA, Resources.AmpereSymbolUpperCase);
    }

    /// <summary>
    /// Sets no range; the high input is validated against the bounds written by
    /// FillCurrentLimitLowFields.
    /// </summary>
    private void FillCurrentLimitHighFields()
    {
        IsCurrentLimitHighChecked = powerAndLeakage.CurrentLimitHigh.HasValue;

        if (powerAndLeakage.CurrentLimitHigh.HasValue)
        {
            var (value, unit) = CurrentUnitProvider.GetDoubleAndUnitInMilliToBaseFromAmpere(powerAndLeakage.CurrentLimitHigh.Value);
            SelectedCurrentLimitHighUnit = unit;
            CurrentLimitHighValue = value.ToNonScientificString();
        }
        else
        {
            SelectedCurrentLimitHighUnit = Resources.AmpereSymbolUpperCase;
            CurrentLimitHighValue = string.Empty;
        }
    }

    private void FillCurrentLimitDiffLowFields()
    {
        IsCurrentLimitDiffLowChecked = powerAndLeakage.CurrentLimitDiffLow.HasValue;

        if (powerAndLeakage.CurrentLimitDiffLow.HasValue)
        {
            // The stored amperes times 1000 give the milliampere text; for example, 0.0125 A
            // becomes 12.5.
            double ValueInmA = powerAndLeakage.CurrentLimitDiffLow.Value * 1000;
            CurrentLimitDiffLowValueInmA = ValueInmA.ToNonScientificString();
        }
        else
        {
            CurrentLimitDiffLowValueInmA = string.Empty;
        }

        // 50.0 / 1000.0 gives 0.05 A, which times 1000 is 50 mA. The hint is built from the
        // milliampere bounds, so it reads 0 to 50 with the mA abbreviation.
        double AMinInA = 0;
        double AMaxInA = 50.0 / 1000.0;
        CurrentLimitDiffMinInmA = AMinInA * 1000;
        CurrentLimitDiffMaxInmA = AMaxInA * 1000;

        CurrentLimitDiffThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, CurrentLimitDiffMinInmA, CurrentLimitDiffMaxInmA, Resources.MilliAmpereAbbreviation);
    }

    /// <summary>
    /// Sets no range; the high differential input shares the 0 to 50 mA bounds set just before.
    /// </summary>
    private void FillCurrentLimitDiffHighFields()
    {
        IsCurrentLimitDiffHighChecked = powerAndLeakage.CurrentLimitDiffHigh.HasValue;

        if (powerAndLeakage.CurrentLimitDiffHigh.HasValue)
        {
            double ValueInmA = powerAndLeakage.CurrentLimitDiffHigh.Value * 1000;
            CurrentLimitDiffHighValueInmA = ValueInmA.ToNonScientificString();
        }
        else
        {
            CurrentLimitDiffHighValueInmA = string.Empty;
        }
    }

    /// <summary>
    /// Stored volt-amperes are split by the helper into a number and a unit for display. An absent
    /// threshold shows empty text with the kVA unit.
    /// </summary>
    private void FillApparentPowerThresholdLowFields()
    {
        IsApparentPowerThresholdLowChecked = powerAndLeakage.ApparentPowerThresholdLowInVA.HasValue;

        if (powerAndLeakage.ApparentPowerThresholdLowInVA.HasValue)
        {
            var (value, unit) = PowerUnitProvider.GetDoubleAndUnitInVoltAmpereToKiloVA(powerAndLeakage.ApparentPowerThresholdLowInVA.Value);
            SelectedApparentPowerThresholdLowUnit = unit;
            ApparentPowerThresholdLowValue = value.ToNonScientificString();
        }
        else
        {
            SelectedApparentPowerThresholdLowUnit = Resources.KiloVoltAmpereAbbreviation;
            ApparentPowerThresholdLowValue = string.Empty;
        }

        // The bounds are kept in volt-amperes, 0 to 7000, and divided by 1000 for the hint, so it
        // reads 0 to 7 with the kVA abbreviation.
        ApparentPowerThresholdMinInVA = 0;
        ApparentPowerThresholdMaxInVA = 7000;

        double VAMinInKVA = ApparentPowerThresholdMinInVA / 1000;
        double VAMaxInKVA = ApparentPowerThresholdMaxInVA / 1000;

        ApparentPowerThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, VAMinInKVA, VAMaxInKVA, Resources.KiloVoltAmpereAbbreviation);
    }

    private void FillApparentPowerThresholdHighFields()
    {
        IsApparentPowerThresholdHighChecked = powerAndLeakage.ApparentPowerThresholdHighInVA.HasValue;

        if (powerAndLeakage.ApparentPowerThresholdHighInVA.HasValue)
        {
            var (value, unit) = PowerUnitProvider.GetDoubleAndUnitInVoltAmpereToKiloVA(powerAndLeakage.ApparentPowerThresholdHighInVA.Value);
            SelectedApparentPowerThresholdHighUnit = unit;
            ApparentPowerThresholdHighValue = value.ToNonScientificString();
        }
        else
        {
            SelectedApparentPowerThresholdHighUnit = Resources.KiloVoltAmpereAbbreviation;
            ApparentPowerThresholdHighValue = string.Empty;
        }
    }

    /// <summary>
    /// Stored watts are split by the helper into a number and a unit for display. An absent
    /// threshold shows empty text with the kW unit.
    /// </summary>
    private void FillActivePowerThresholdLowFields()
    {
        IsActivePowerThresholdLowChecked = powerAndLeakage.ActivePowerThresholdLowInW.HasValue;

        if (powerAndLeakage.ActivePowerThresholdLowInW.HasValue)
        {
            var (value, unit) = PowerUnitProvider.GetDoubleAndUnitInWattToKiloW(powerAndLeakage.ActivePowerThresholdLowInW.Value);
            SelectedActivePowerThresholdLowUnit = unit;
            ActivePowerThresholdLowValue = value.ToNonScientificString();
        }
        else
        {
            SelectedActivePowerThresholdLowUnit = Resources.KiloWattAbbreviation;
            ActivePowerThresholdLowValue = string.Empty;
        }

        // The bounds are kept in watts, 0 to 7000, and divided by 1000 for the hint, so it reads 0
        // to 7 kW.
        ActivePowerThresholdMinInW = 0;
        ActivePowerThresholdMaxInW = 7000;

        double WminInKW = ActivePowerThresholdMinInW / 1000;
        double WmaxInKW = ActivePowerThresholdMaxInW / 1000;

        ActivePowerThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, WminInKW, WmaxInKW, Resources.KiloWattAbbreviation);
    }

    private void FillActivePowerThresholdHighFields()
    {
        IsActivePowerThresholdHighChecked = powerAndLeakage.ActivePowerThresholdHighInW.HasValue;

        if (powerAndLeakage.ActivePowerThresholdHighInW.HasValue)
        {
            var (value, unit) = PowerUnitProvider.GetDoubleAndUnitInWattToKiloW(powerAndLeakage.ActivePowerThresholdHighInW.Value);
            SelectedActivePowerThresholdHighUnit = unit;
            ActivePowerThresholdHighValue = value.ToNonScientificString();
        }
        else
        {
            SelectedActivePowerThresholdHighUnit = Resources.KiloWattAbbreviation;
            ActivePowerThresholdHighValue = string.Empty;
        }
    }

    /// <summary>
    /// Each flag is set from the model's stop criterion type, and each setter calls
    /// SetStopCriterionDuration, which may empty the duration text or focus it. The duration is
    /// written after all three flags, so the model's duration is not emptied by them. An absent
    /// duration defaults to minutes with empty text.
    /// </summary>
    private void FillStopCriterionFields()
    {
        IsDurationChecked = (powerAndLeakage.StopCriterionType == StopCriterionType.Timer);
        IsManualChecked = (powerAndLeakage.StopCriterionType == StopCriterionType.Manual);
        IsAutomaticChecked = (powerAndLeakage.StopCriterionType == StopCriterionType.Automatic);

        if (powerAndLeakage.StopCriterionDuration.HasValue)
        {
            var (value, unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(powerAndLeakage.StopCriterionDuration.Value);
            SelectedStopCriterionUnit = unit;
            StopCriterionDuration = value.ToString();
        }
        else
        {
            StopCriterionDuration = string.Empty;
            SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
        }

        // The bounds come from the model rather than from constants, unlike the power and current
        // ranges.
        StopCriterionDurationMin = powerAndLeakage.StopCriterionDurationMin;
        StopCriterionDurationMax = powerAndLeakage.StopCriterionDurationMax;
        StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
    }

    /// <summary>
    /// Writes only the text and the bounds. Whether the delay is enabled is decided afterwards by
    /// FillLN_Inversion through SetDelayEnable; a stored 2.5 s appears as 2.5.
    /// </summary>
    private void FillDelay()
    {
        if (powerAndLeakage.Delay.HasValue)
        {
            double value = powerAndLeakage.Delay.Value.TotalSeconds;
            DelayInSeconds = value.ToNonScientificString();
        }
        else
        {
            DelayInSeconds = string.Empty;
        }

        DelayMin = powerAndLeakage.DelayMin;
        DelayMax = powerAndLeakage.DelayMax;
        DelayThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(DelayMin, DelayMax);
    }

    /// <summary>
    /// All three flags are written from one enum value, so at most one ends up true. If the model
    /// holds none of the three standards, all stay false and GetStandard later throws.
    /// </summary>
    private void FillStandard()
    {
        IsUnweightedSelected = powerAndLeakage.Standard == TouchLeakageStandard.Unweighted;
        IsWeightedPerceptionSelected = powerAndLeakage.Standard == TouchLeakageStandard.WeightedPerception;
        IsWeightedLetGoSelected = powerAndLeakage.Standard == TouchLeakageStandard.WeightedLetGo;
    }

    /// <summary>
    /// Enabled is written first. When it switches on, SetDelayEnable enables and focuses the delay;
    /// when Disabled switches on, SetDelayEnable disables the delay and empties its text.
    /// </summary>
    private void FillLN_Inversion()
    {
        IsLNInversionEnabledSelected = powerAndLeakage.LN_Inversion;
        IsLNInversionDisabledSelected = !powerAndLeakage.LN_Inversion;
    }

    /// <summary>
    /// Runs from the checkbox setter only after the flag has changed. Checking focuses the input,
    /// and unchecking empties it so an old value is not kept.
    /// </summary>
    private void SetCurrentLimitLowValue()
    {
        if (IsCurrentLimitLowChecked)
            FocusedElement = PowerAndLeakageFocusField.CurrentLimitLow;
        else
            CurrentLimitLowValue = string.Empty;
    }

    /// <summary>
    /// Same rule for the high current limit: focus on check, empty text on uncheck.
    /// </summary>
    private void SetCurrentLimitHighValue()
    {
        if (IsCurrentLimitHighChecked)
            FocusedElement = PowerAndLeakageFocusField.CurrentLimitHigh;
        else
            CurrentLimitHighValue = string.Empty;
    }

    /// <summary>
    /// Same rule for the differential low limit; the emptied text is the milliampere string.
    /// </summary>
    private void SetCurrentLimitDiffLowValue()
    {
        if (IsCurrentLimitDiffLowChecked)
            FocusedElement = PowerAndLeakageFocusField.CurrentLimitDiffLow;
        else
            CurrentLimitDiffLowValueInmA = string.Empty;
    }

    private void SetCurrentLimitDiffHighValue()
    {
        if (IsCurrentLimitDiffHighChecked)
            FocusedElement = PowerAndLeakageFocusField.CurrentLimitDiffHigh;
        else
            CurrentLimitDiffHighValueInmA = string.Empty;
    }

    /// <summary>
    /// Same rule for the apparent-power low threshold; the selected unit is left untouched when the
    /// text is emptied.
    /// </summary>
    private void SetApparentPowerThresholdLowValue()
    {
        if (IsApparentPowerThresholdLowChecked)
            FocusedElement = PowerAndLeakageFocusField.ApparentPowerThresholdLow;
        else
            ApparentPowerThresholdLowValue = string.Empty;
    }

    private void SetApparentPowerThresholdHighValue()
    {
        if (IsApparentPowerThresholdHighChecked)
            FocusedElement = PowerAndLeakageFocusField.ApparentPowerThresholdHigh;
        else
            ApparentPowerThresholdHighValue = string.Empty;
    }

    /// <summary>
    /// Same rule for the active-power low threshold; the unit selection survives unchecking.
    /// </summary>
    private void SetActivePowerThresholdLowValue()
    {
        if (IsActivePowerThresholdLowChecked)
            FocusedElement = PowerAndLeakageFocusField.ActivePowerThresholdLow;
        else
            ActivePowerThresholdLowValue = string.Empty;
    }

    private void SetActivePowerThresholdHighValue()
    {
        if (IsActivePowerThresholdHighChecked)
            FocusedElement = PowerAndLeakageFocusField.ActivePowerThresholdHigh;
        else
            ActivePowerThresholdHighValue = string.Empty;
    }

    /// <summary>
    /// The two ifs are independent and act on the flags as they stand. Automatic or Manual empties
    /// the duration text, Duration moves focus to it, and with no flag set nothing happens.
    /// </summary>
    private void SetStopCriterionDuration()
    {
        if (IsAutomaticChecked || IsManualChecked)
        {
            StopCriterionDuration = string.Empty;
        }

        if (IsDurationChecked)
        {
            FocusedElement = PowerAndLeakageFocusField.StopCriterion;

        }
    }
    /// <summary>
    /// Acts only when one of the two flags is true; with both false, as when one radio clears
    /// before the other is set, it changes nothing. If both are true, the enabled branch wins.
    /// </summary>
    private void SetDelayEnable()
    {
        if (IsLNInversionEnabledSelected)
        {
            IsDelayEnabled = true;
            FocusedElement = PowerAndLeakageFocusField.Delay;
        }
        else if (IsLNInversionDisabledSelected)
        {
            IsDelayEnabled = false;
            DelayInSeconds = string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// Identifies the input the view should focus. None is the default member and is never assigned
    /// in this class.
    /// </summary>
    public enum PowerAndLeakageFocusField
    {
        None,
        ApparentPowerThresholdLow,
        ApparentPowerThresholdHigh,
        ActivePowerThresholdLow,
        ActivePowerThresholdHigh,
        CurrentLimitLow,
        CurrentLimitHigh,
        CurrentLimitDiffLow,
        CurrentLimitDiffHigh,
        Delay,
        StopCriterion
    }

    /// <summary>
    /// Swaps in a new model and refills everything. Setter side effects fire only for flags whose
    /// value differs from the previous model's, and ResetProperties ends by focusing the
    /// apparent-power low input.
    /// </summary>
    public override void UpdateWith(PowerAndLeakage powerAndLeakage)
    {
        this.powerAndLeakage = powerAndLeakage;
        ResetProperties();
    }
}

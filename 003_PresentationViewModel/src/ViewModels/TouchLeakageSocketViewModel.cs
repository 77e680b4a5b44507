/*
 * Lets a user edit the settings of a touch-leakage-socket single test. It holds one domain model,
 * spreads it into bindable text, checkbox and radio properties through ResetProperties, and builds
 * a new model from those properties in ToModel once validation passes. Setters raise change
 * notifications only when the value differs, and several run side effects: unchecking a limit
 * clears its text, checking one moves FocusedElement, and the LN inversion radios enable or
 * disable the delay. Currents are edited in milliamperes but stored in amperes. Validation throws
 * InvalidSingleTestTypeInputException that names the first field found invalid.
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
/// View model for one touch-leakage-socket test, built on SingleTestViewModel and overriding its
/// ToModel, ResetProperties and UpdateWith members; the view reads and writes only the public
/// properties, and the model is rebuilt from them on demand.
/// </summary>
public class TouchLeakageSocketViewModel : SingleTestViewModel<TouchLeakageSocket>
{
    /// <summary>
    /// Source model that ResetProperties reads from; this class never changes it, and ToModel
    /// returns a new instance instead, so edits stay in the properties until converted.
    /// </summary>
    private TouchLeakageSocket touchLeakageSocket;

    /// <summary>
    /// Which input the view should focus; the Set* helpers change it when a checkbox or the
    /// Duration radio is checked, and ResetProperties sets it last.
    /// </summary>
    private TouchLeakageSocketFocusField _focusedElement;
    /// <summary>
    /// Range hint strings built in the Fill methods from the min and max values and the milliampere
    /// abbreviation.
    /// </summary>
    private string _ACThresholdsText;
    private string _DCThresholdsText;
    private string _maxCurrentThresholdsText;
    /// <summary>
    /// Bounds in milliamperes used by the IsOutOfRange checks; the Fill methods set them to 0 and
    /// 30 rather than reading them from the model.
    /// </summary>
    private double _ACThresholdCurrentMinInmA;
    private double _ACThresholdCurrentMaxInmA;
    private double _DCThresholdCurrentMinInmA;
    private double _DCThresholdCurrentMaxInmA;
    private double _maxThresholdCurrentMinInmA;
    private double _maxThresholdCurrentMaxInmA;
    private bool _isACThresholdCurrentChecked;
    /// <summary>
    /// Raw user text in milliamperes; it is parsed only in validation and in the Get*InA methods,
    /// so it may hold anything until ToModel runs.
    /// </summary>
    private string _ACThresholdCurrentValueInmA;
    private bool _isDCThresholdCurrentChecked;
    private string _DCThresholdCurrentValueInmA;
    private bool _isMaxThresholdCurrentChecked;
    private string _maxThresholdCurrentValueInmA;
    /// <summary>
    /// Integer text read together with SelectedStopCriterionUnit; the pair is turned into a
    /// TimeSpan only when validated or converted.
    /// </summary>
    private string _stopCriterionDuration;
    private string _stopCriterionThresholdsText;
    /// <summary>
    /// Bounds copied from the model in FillStopCriterionFields and used by
    /// StopCriterionDurationIsInvalid.
    /// </summary>
    private TimeSpan _stopCriterionDurationMin;
    private TimeSpan _stopCriterionDurationMax;
    private string _selectedStopCriterionUnit;
    private bool _isAutomaticChecked;
    private bool _isDurationChecked;
    private bool _isManualChecked;
    /// <summary>
    /// Whether the delay controls may be used; it is driven only by SetDelayEnable from the LN
    /// inversion radios, not by the delay checkbox.
    /// </summary>
    private bool _isDelayEnabled;
    private bool _isDelayChecked;
    /// <summary>
    /// Delay text in seconds; unlike the stop duration it may be fractional because it is checked
    /// as a positive double.
    /// </summary>
    private string _delayInSeconds;
    private string _delayThresholdsText;
    private TimeSpan _delayMin;
    private TimeSpan _delayMax;
    /// <summary>
    /// Radio flags for the standard; GetStandard takes the first true one in declaration order and
    /// throws if none is true.
    /// </summary>
    private bool _isUnweightedSelected;
    private bool _isWeightedPerceptionSelected;
    private bool _isWeightedLetGoSelected;
    private bool _isWeightedForHighFrequencySelected;
    private bool _isWeldingCiruitSelected;
    /// <summary>
    /// Enabled/Disabled pairs for each fault option; the Fill methods set them as complements, and
    /// the Get methods throw if both are false.
    /// </summary>
    private bool _isPE_FaultEnabledSelected;
    private bool _isPE_FaultDisabledSelected;
    private bool _isNeutralFaultEnabledSelected;
    private bool _isNeutralFaultDisabledSelected;
    private bool _isLNInversionEnabledSelected;
    private bool _isLNInversionDisabledSelected;

    /// <summary>
    /// Requires a non-null model and fills every property from it right away, so the view model is
    /// usable as soon as it is built.
    /// </summary>
    public TouchLeakageSocketViewModel(string title, string iconFileName, TouchLeakageSocket touchLeakageSocket,
        string information = "") : base(title, iconFileName, information)
    {
        // Checked here because every Fill method reads members of this field immediately
        // afterwards.
        this.touchLeakageSocket = touchLeakageSocket ?? throw new ArgumentNullException(nameof(touchLeakageSocket));
        ResetProperties();
    }

    public string CurrentLimitsText => Resources.CurrentLimits;
    public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
    public string ACHighText => Resources.AC_High;
    public string DCHighText => Resources.DC_High;
    public string PeakHighText => Resources.PEAK_High;
    public string StopCriterionText => Resources.StopCriterion;
    public string AutomaticText => Resources.Automatic;
    public string DurationText => Resources.Duration;
    public string ManualText => Resources.Manual;
    public string PE_FaultText => Resources.PE_Fault;
    public string NeutralFaultText => Resources.NeutralFault;
    public string LN_InversionText => Resources.LN_Inversion;
    public string EnabledText => Resources.Enabled;
    public string DisabledText => Resources.Disabled;
    public string ContactCurrentEN60990Text => Resources.ContactCurrentEN60990;
    public string UnweightedText => Resources.Unweighted;
    public string WeightedPerceptionText => Resources.WeightedPerception;
    public string WeightedLetGoText => Resources.WeightedLetGo;
    public string WeightedForHighFrequencyText => Resources.WeightedForHighFrequency;
    public string WeldingCircuitText => Resources.WeldingCircuit;
    public string DelayText => Resources.Delay;
    public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
    public string SecondsText => Resources.Seconds;
    /// <summary>
    /// Replaced on each ResetProperties with the list from TimeFormatProvider; it has no change
    /// notification.
    /// </summary>
    public IEnumerable<string> TimeUnits { get; private set; }

    public TouchLeakageSocketFocusField FocusedElement
    {
        get => _focusedElement;
        set
        {
            // The equality guard in every setter avoids redundant notifications and keeps side
            // effects such as clearing text or moving focus from running when the same value is
            // assigned again.
            if (_focusedElement != value)
            {
                _focusedElement = value;
                OnPropertyChanged(nameof(FocusedElement));
            }
        }
    }

    public string ACThresholdsText
    {
        get => _ACThresholdsText;
        set
        {
            if (_ACThresholdsText != value)
            {
                _ACThresholdsText = value;
                OnPropertyChanged(nameof(ACThresholdsText));
            }
        }
    }

    public string DCThresholdsText
    {
        get => _DCThresholdsText;
        set
        {
            if (_DCThresholdsText != value)
            {
                _DCThresholdsText = value;
                OnPropertyChanged(nameof(DCThresholdsText));
            }
        }
    }

    public string MaxCurrentThresholdsText
    {
        get => _maxCurrentThresholdsText;
        set
        {
            if (_maxCurrentThresholdsText != value)
            {
                _maxCurrentThresholdsText = value;
                OnPropertyChanged(nameof(MaxCurrentThresholdsText));
            }
        }
    }

    public double ACThresholdCurrentMinInmA
    {
        get => _ACThresholdCurrentMinInmA;
        set
        {
            if (_ACThresholdCurrentMinInmA != value)
            {
                _ACThresholdCurrentMinInmA = value;
                OnPropertyChanged(nameof(ACThresholdCurrentMinInmA));
            }
        }
    }

    public double ACThresholdCurrentMaxInmA
    {
        get => _ACThresholdCurrentMaxInmA;
        set
        {
            if (_ACThresholdCurrentMaxInmA != value)
            {
                _ACThresholdCurrentMaxInmA = value;
                OnPropertyChanged(nameof(ACThresholdCurrentMaxInmA));
            }
        }
    }

    public double DCThresholdCurrentMinInmA
    {
        get => _DCThresholdCurrentMinInmA;
        set
        {
            if (_DCThresholdCurrentMinInmA != value)
            {
                _DCThresholdCurrentMinInmA = value;
                OnPropertyChanged(nameof(DCThresholdCurrentMinInmA));
            }
        }
    }

    public double DCThresholdCurrentMaxInmA
    {
        get => _DCThresholdCurrentMaxInmA;
        set
        {
            if (_DCThresholdCurrentMaxInmA != value)
            {
                _DCThresholdCurrentMaxInmA = value;
                OnPropertyChanged(nameof(DCThresholdCurrentMaxInmA));
            }
        }
    }

    public double MaxThresholdCurrentMinInmA
    {
        get => _maxThresholdCurrentMinInmA;
        set
        {
            if (_maxThresholdCurrentMinInmA != value)
            {
                _maxThresholdCurrentMinInmA = value;
                OnPropertyChanged(nameof(MaxThresholdCurrentMinInmA));
            }
        }
    }

    public double MaxThresholdCurrentMaxInmA
    {
        get => _maxThresholdCurrentMaxInmA;
        set
        {
            if (_maxThresholdCurrentMaxInmA != value)
            {
                _maxThresholdCurrentMaxInmA = value;
                OnPropertyChanged(nameof(MaxThresholdCurrentMaxInmA));
            }
        }
    }

    public bool IsACThresholdCurrentChecked
    {
        get => _isACThresholdCurrentChecked;
        set
        {
            if (_isACThresholdCurrentChecked != value)
            {
                _isACThresholdCurrentChecked = value;
                OnPropertyChanged(nameof(IsACThresholdCurrentChecked));
                // Runs after the notification: checking moves focus to the AC field, unchecking
                // empties its text so no stale value survives.
                SetACThresholdCurrentValue();
            }
        }
    }

    public string ACThresholdCurrentValueInmA
    {
        get => _ACThresholdCurrentValueInmA;
        set
        {
            if (_ACThresholdCurrentValueInmA != value)
            {
                _ACThresholdCurrentValueInmA = value;
                OnPropertyChanged(nameof(ACThresholdCurrentValueInmA));
            }
        }
    }

    public bool IsDCThresholdCurrentChecked
    {
        get => _isDCThresholdCurrentChecked;
        set
        {
            if (_isDCThresholdCurrentChecked != value)
            {
                _isDCThresholdCurrentChecked = value;
                OnPropertyChanged(nameof(IsDCThresholdCurrentChecked));
                SetDCThresholdCurrentValue();
            }
        }
    }

    public string DCThresholdCurrentValueInmA
    {
        get => _DCThresholdCurrentValueInmA;
        set
        {
            if (_DCThresholdCurrentValueInmA != value)
            {
                _DCThresholdCurrentValueInmA = value;
                OnPropertyChanged(nameof(DCThresholdCurrentValueInmA));
                // Besides its own name this setter also raises a change for
                // ACThresholdCurrentValueInmA, so bindings on the AC field re-read it whenever the
                // DC text changes.
                OnPropertyChanged(nameof(ACThresholdCurrentValueInmA));
            }
        }
    }

    public bool IsMaxThresholdCurrentChecked
    {
        get => _isMaxThresholdCurrentChecked;
        set
        {
            if (_isMaxThresholdCurrentChecked != value)
            {
                _isMaxThresholdCurrentChecked = value;
                OnPropertyChanged(nameof(IsMaxThresholdCurrentChecked));
                SetMaxThresholdCurrentValue();
            }
        }
    }

    public string MaxThresholdCurrentValueInmA
    {
        get => _maxThresholdCurrentValueInmA;
        set
        {
            if (_maxThresholdCurrentValueInmA != value)
            {
                _maxThresholdCurrentValueInmA = value;
                OnPropertyChanged(nameof(MaxThresholdCurrentValueInmA));
                // Also raises a change for ACThresholdCurrentValueInmA in addition to its own
                // name, as the DC setter does.
                OnPropertyChanged(nameof(ACThresholdCurrentValueInmA));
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
                // The number text itself is not converted when the unit changes; notifying
                // StopCriterionDuration only makes bindings re-read it, since its meaning depends
                // on the unit.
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
                // Each of the three stop-criterion radios calls SetStopCriterionDuration on
                // change, so clearing and focusing happen whichever radio the view flips first.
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
    /// Only raises a notification; the delay fields are turned off through SetDelayEnable, not
    /// here.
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

    public bool IsDelayChecked
    {
        get => _isDelayChecked;
        set
        {
            if (_isDelayChecked != value)
            {
                _isDelayChecked = value;
                OnPropertyChanged(nameof(IsDelayChecked));
                // Checking moves focus to the delay input; unchecking clears DelayInSeconds.
                SetDelay();
            }
        }
    }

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

    public bool IsWeldingCiruitSelected
    {
        get => _isWeldingCiruitSelected;
        set
        {
            if (_isWeldingCiruitSelected != value)
            {
                _isWeldingCiruitSelected = value;
                OnPropertyChanged(nameof(IsWeldingCiruitSelected));
            }
        }
    }

    public bool IsPE_FaultEnabledSelected
    {
        get => _isPE_FaultEnabledSelected;
        set
        {
            if (_isPE_FaultEnabledSelected != value)
            {
                _isPE_FaultEnabledSelected = value;
                OnPropertyChanged(nameof(IsPE_FaultEnabledSelected));
            }
        }
    }

    public bool IsPE_FaultDisabledSelected
    {
        get => _isPE_FaultDisabledSelected;
        set
        {
            if (_isPE_FaultDisabledSelected != value)
            {
                _isPE_FaultDisabledSelected = value;
                OnPropertyChanged(nameof(IsPE_FaultDisabledSelected));
            }
        }
    }

    public bool IsNeutralFaultEnabledSelected
    {
        get => _isNeutralFaultEnabledSelected;
        set
        {
            if (_isNeutralFaultEnabledSelected != value)
            {
                _isNeutralFaultEnabledSelected = value;
                OnPropertyChanged(nameof(IsNeutralFaultEnabledSelected));
            }
        }
    }

    public bool IsNeutralFaultDisabledSelected
    {
        get => _isNeutralFaultDisabledSelected;
        set
        {
            if (_isNeutralFaultDisabledSelected != value)
            {
                _isNeutralFaultDisabledSelected = value;
                OnPropertyChanged(nameof(IsNeutralFaultDisabledSelected));
            }
        }
    }

    public bool IsLNInversionEnabledSelected
    {
        get => _isLNInversionEnabledSelected;
        set
        {
            if (_isLNInversionEnabledSelected != value)
            {
                _isLNInversionEnabledSelected = value;
                OnPropertyChanged(nameof(IsLNInversionEnabledSelected));
                // Both LN radios call SetDelayEnable, so the delay availability follows whichever
                // one changed last.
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


    public override TouchLeakageSocket ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }


    /// <summary>
    /// Checks run in a fixed order (AC, DC, max, delay, stop criterion) and the first failure
    /// throws, so the user sees one field at a time.
    /// </summary>
    private void Validate()
    {
        ValidateACThresholdCurrentValue();
        ValidateDCThresholdCurrentValue();
        ValidateMaxThresholdCurrentValue();
        ValidateDelay();
        ValidateStopCriterionDuration();
    }

    private void ValidateACThresholdCurrentValue()
    {
        // An unchecked limit is not validated at all; its text is cleared on uncheck and
        // GetACThresholdCurrentValueInA ignores it.
        if (IsACThresholdCurrentChecked && ACThresholdCurrentValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(
                Resources.InvalidFieldInSingleTest, Resources.CurrentLimitAC, Resources.TouchLeakageSocket),
                SingleTestType.TouchLeakageSocket);
        }
    }

    private bool ACThresholdCurrentValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ACThresholdCurrentValueInmA))
        {
            return true;
        }

        return FieldValidator.IsOutOfRange(ACThresholdCurrentValueInmA.ToDouble(), ACThresholdCurrentMinInmA,
            ACThresholdCurrentMaxInmA);
    }

    private void ValidateDCThresholdCurrentValue()
    {
        // Same rule as the AC limit, but the exception names the DC current limit.
        if (IsDCThresholdCurrentChecked && DCThresholdCurrentValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(
                Resources.InvalidFieldInSingleTest, Resources.CurrentLimitDC, Resources.TouchLeakageSocket),
                SingleTestType.TouchLeakageSocket);
        }
    }

    private bool DCThresholdCurrentValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(DCThresholdCurrentValueInmA))
        {
            return true;
        }

        return FieldValidator.IsOutOfRange(DCThresholdCurrentValueInmA.ToDouble(), DCThresholdCurrentMinInmA,
            DCThresholdCurrentMaxInmA);
    }

    private void ValidateMaxThresholdCurrentValue()
    {
        // Same rule for the peak limit; the exception uses the CurrentLimitPeak label.
        if (IsMaxThresholdCurrentChecked && MaxThresholdCurrentValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(
                Resources.InvalidFieldInSingleTest, Resources.CurrentLimitPeak, Resources.TouchLeakageSocket),
                SingleTestType.TouchLeakageSocket);
        }
    }

    private bool MaxThresholdCurrentValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(MaxThresholdCurrentValueInmA))
        {
            return true;
        }

        return FieldValidator.IsOutOfRange(MaxThresholdCurrentValueInmA.ToDouble(), MaxThresholdCurrentMinInmA,
            MaxThresholdCurrentMaxInmA);
    }

    private void ValidateStopCriterionDuration()
    {
        // Only the Duration radio requires a duration; Automatic and Manual skip this check
        // entirely.
        if (IsDurationChecked && StopCriterionDurationIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(
                Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.TouchLeakageSocket),
                SingleTestType.TouchLeakageSocket);
        }
    }

    private bool StopCriterionDurationIsInvalid()
    {
        // Three steps: blank text fails, then anything that is not a positive integer fails, and
        // only then is the integer joined with the selected unit string into a TimeSpan and
        // checked against the model's min and max.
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
            StopCriterionDurationMin, StopCriterionDurationMax);
    }

    private void ValidateDelay()
    {
        // Skipped when the delay checkbox is off, which SetDelayEnable forces when LN inversion is
        // disabled.
        if (IsDelayChecked && DelayIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(
                Resources.InvalidFieldInSingleTest, Resources.Delay, Resources.TouchLeakageSocket),
                SingleTestType.TouchLeakageSocket);
        }
    }

    private bool DelayIsInvalid()
    {
        // Fractional seconds are accepted, e.g. "1.5" passes the format check and becomes
        // TimeSpan.FromSeconds(1.5), which is then compared with DelayMin and DelayMax.
        if (string.IsNullOrWhiteSpace(DelayInSeconds))
        {
            return true;
        }

        if (FieldValidator.InputIsNotAPositiveDouble(DelayInSeconds))
        {
            return true;
        }

        return FieldValidator.TimeSpanIsOutOfRange(TimeSpan.FromSeconds(DelayInSeconds.ToDouble()), DelayMin, DelayMax);
    }

    /// <summary>
    /// The argument order must match the TouchLeakageSocket constructor: three limits in amperes,
    /// stop type, duration, delay, standard, then the three fault flags; the radio getters throw if
    /// their group has nothing selected.
    /// </summary>
    private TouchLeakageSocket GetModelFromProperties()
    {
        return new TouchLeakageSocket(
            GetACThresholdCurrentValueInA(), GetDCThresholdCurrentValueInA(),
            GetMaxThresholdCurrentValueInA(),
            GetStopCriterionType(), GetStopCriterionDuration(),
            GetDelay(),
            GetStandard(),
            GetPE_Fault(),
            GetNeutralFault(),
            GetLN_Inversion());
    }

    private Maybe<double> GetACThresholdCurrentValueInA()
    {
        if (IsACThresholdCurrentChecked)
        {
            // Converts milliamperes to amperes, e.g. "12.5" becomes 0.0125;
            // FillACThresholdCurrentFields multiplies by 1000 so a value round-trips between model
            // and text.
            return Maybe<double>.From(ACThresholdCurrentValueInmA.ToDouble() / 1000);
        }

        // An unchecked limit becomes Nothing rather than zero, so the model can tell "no limit"
        // from a limit of 0.
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetDCThresholdCurrentValueInA()
    {
        if (IsDCThresholdCurrentChecked)
        {
            return Maybe<double>.From(DCThresholdCurrentValueInmA.ToDouble() / 1000);
        }

        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetMaxThresholdCurrentValueInA()
    {
        if (IsMaxThresholdCurrentChecked)
        {
            return Maybe<double>.From(MaxThresholdCurrentValueInmA.ToDouble() / 1000);
        }

        return Maybe<double>.Nothing;
    }

    private Maybe<TimeSpan> GetStopCriterionDuration()
    {
        // Unlike the current getters this does not look at IsDurationChecked; it returns a value
        // whenever the text is non-blank, and SetStopCriterionDuration is what empties the text
        // when Automatic or Manual is checked.
        if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
        {
            return Maybe<TimeSpan>.From(
                TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));
        }

        return Maybe<TimeSpan>.Nothing;
    }

    private StopCriterionType GetStopCriterionType()
    {
        // Radios are tested in the order Automatic, Duration, Manual and the first checked wins;
        // the Duration radio maps to StopCriterionType.Timer.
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

        // Reached only when no stop-criterion radio is checked; the message uses the Duration
        // label.
        throw new InvalidSingleTestTypeInputException(string.Format(
            Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.TouchLeakageSocket),
            SingleTestType.TouchLeakageSocket);
    }

    private Maybe<TimeSpan> GetDelay()
    {
        // Needs both the checkbox and non-blank text; either missing yields Nothing.
        if (IsDelayChecked && !string.IsNullOrWhiteSpace(DelayInSeconds))
        {
            return Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DelayInSeconds.ToDouble()));
        }

        return Maybe<TimeSpan>.Nothing;
    }

    private TouchLeakageStandard GetStandard()
    {
        // Order of the checks sets precedence if more than one flag is true; with none selected
        // the exception below uses the EN 60990 contact-current label.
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

        if (IsWeldingCiruitSelected)
        {
            return TouchLeakageStandard.WeldingCircuit;
        }

        throw new InvalidSingleTestTypeInputException(string.Format(
            Resources.InvalidFieldInSingleTest, Resources.ContactCurrentEN60990, Resources.TouchLeakageSocket),
            SingleTestType.TouchLeakageSocket);
    }

    /// <summary>
    /// Enabled is tested before Disabled; with neither selected the exception names the PE fault
    /// field.
    /// </summary>
    private bool GetPE_Fault()
    {
        if (IsPE_FaultEnabledSelected)
        {
            return true;
        }

        if (IsPE_FaultDisabledSelected)
        {
            return false;
        }

        throw new InvalidSingleTestTypeInputException(string.Format(
                                                          Resources.InvalidFieldInSingleTest, Resources.PE_Fault, Resources.TouchLeakageSocket),
            SingleTestType.TouchLeakageSocket);
    }

    /// <summary>
    /// Same pattern as GetPE_Fault for the neutral fault pair.
    /// </summary>
    private bool GetNeutralFault()
    {
        if (IsNeutralFaultEnabledSelected)
        {
            return true;
        }

        if (IsNeutralFaultDisabledSelected)
        {
            return false;
        }

        throw new InvalidSingleTestTypeInputException(string.Format(
                                                          Resources.InvalidFieldInSingleTest, Resources.NeutralFault, Resources.TouchLeakageSocket),
            SingleTestType.TouchLeakageSocket);
    }

    /// <summary>
    /// Same pattern for LN inversion; this is the pair that also drives IsDelayEnabled.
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

        throw new InvalidSingleTestTypeInputException(string.Format(
                                                          Resources.InvalidFieldInSingleTest, Resources.LN_Inversion, Resources.TouchLeakageSocket),
            SingleTestType.TouchLeakageSocket);
    }

    /// <summary>
    /// Rebuilds every property from the stored model; called by the constructor and UpdateWith, and
    /// it discards any unsaved edits.
    /// </summary>
    public override void ResetProperties()
    {
        FillACThresholdCurrentFields();
        FillDCThresholdCurrentFields();
        FillMaxThresholdCurrentFields();
        FillStopCriterionFields();
        // FillDelay runs before FillLN_Inversion, so if assigning the LN radios changes
        // IsLNInversionDisabledSelected to true, SetDelayEnable unchecks and clears the delay just
        // loaded.
        FillDelay();
        FillStandard();
        FillPE_Fault();
        FillNeutralFault();
        FillLN_Inversion();

        TimeUnits = TimeFormatProvider.GetTimeUnits();
        // Set last so focus ends on the AC field regardless of where the checkbox side effects
        // during the fills moved it.
        FocusedElement = TouchLeakageSocketFocusField.ACThresholdCurrent;
    }

    private void FillACThresholdCurrentFields()
    {
        // The checkbox is assigned before the text; if it changes, SetACThresholdCurrentValue runs
        // first and can only move focus or clear, and the loaded text is written afterwards.
        IsACThresholdCurrentChecked = touchLeakageSocket.ACThresholdCurrent.HasValue;

        if (touchLeakageSocket.ACThresholdCurrent.HasValue)
        {
            // Amperes to milliamperes, e.g. 0.0125 becomes 12.5, then formatted through
            // ToNonScientificString for the text field.
            var valueInmA = touchLeakageSocket.ACThresholdCurrent.Value * 1000;
            ACThresholdCurrentValueInmA = valueInmA.ToNonScientificString();
        }
        else
        {
            ACThresholdCurrentValueInmA = string.Empty;
        }

        // Fixed bounds for this field; the hint text is formatted from these same numbers so the
        // message and the check cannot disagree.
        ACThresholdCurrentMinInmA = 0;
        ACThresholdCurrentMaxInmA = 30;
        ACThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, ACThresholdCurrentMinInmA,
            ACThresholdCurrentMaxInmA, Resources.MilliAmpereAbbreviation);
    }

    private void FillDCThresholdCurrentFields()
    {
        // Same fill order as the AC limit: checkbox, then text, then fixed 0–30 mA bounds and the
        // hint.
        IsDCThresholdCurrentChecked = touchLeakageSocket.DCThresholdCurrent.HasValue;

        if (touchLeakageSocket.DCThresholdCurrent.HasValue)
        {
            var valueInmA = touchLeakageSocket.DCThresholdCurrent.Value * 1000;
            DCThresholdCurrentValueInmA = valueInmA.ToNonScientificString();
        }
        else
        {
            DCThresholdCurrentValueInmA = string.Empty;
        }

        DCThresholdCurrentMinInmA = 0;
        DCThresholdCurrentMaxInmA = 30;
        DCThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, DCThresholdCurrentMinInmA,
            DCThresholdCurrentMaxInmA, Resources.MilliAmpereAbbreviation);
    }

    private void FillMaxThresholdCurrentFields()
    {
        // Same pattern for the peak limit, written to MaxCurrentThresholdsText.
        IsMaxThresholdCurrentChecked = touchLeakageSocket.MaxThresholdCurrent.HasValue;

        if (touchLeakageSocket.MaxThresholdCurrent.HasValue)
        {
            var valueInmA = touchLeakageSocket.MaxThresholdCurrent.Value * 1000;
            MaxThresholdCurrentValueInmA = valueInmA.ToNonScientificString();
        }
        else
        {
            MaxThresholdCurrentValueInmA = string.Empty;
        }

        MaxThresholdCurrentMinInmA = 0;
        MaxThresholdCurrentMaxInmA = 30;
        MaxCurrentThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, MaxThresholdCurrentMinInmA,
            MaxThresholdCurrentMaxInmA, Resources.MilliAmpereAbbreviation);
    }

    private void FillStopCriterionFields()
    {
        // Each assignment that changes a radio runs SetStopCriterionDuration, which may clear
        // StopCriterionDuration, so the duration text is loaded after the radios to keep the
        // model's value.
        IsDurationChecked = touchLeakageSocket.StopCriterionType == StopCriterionType.Timer;
        IsManualChecked = touchLeakageSocket.StopCriterionType == StopCriterionType.Manual;
        IsAutomaticChecked = touchLeakageSocket.StopCriterionType == StopCriterionType.Automatic;

        if (touchLeakageSocket.StopCriterionDuration.HasValue)
        {
            // Splits the stored TimeSpan into an integer and a unit string; the unit is set before
            // the text so the text notification fires with the matching unit already in place.
            var (value, unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(touchLeakageSocket.StopCriterionDuration.Value);
            SelectedStopCriterionUnit = unit;
            StopCriterionDuration = value.ToString();
        }
        else
        {
            StopCriterionDuration = string.Empty;
            // With no stored duration the unit falls back to the minutes abbreviation and the text
            // stays empty.
            SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
        }

        // Unlike the current limits, these bounds come from the model, and the hint text is built
        // from them through TimeFormatProvider.
        StopCriterionDurationMin = touchLeakageSocket.StopCriterionDurationMin;
        StopCriterionDurationMax = touchLeakageSocket.StopCriterionDurationMax;
        StopCriterionThresholdsText =
            TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
    }

    private void FillDelay()
    {
        // Checkbox before text for the same reason as the limits: unchecking clears DelayInSeconds
        // through SetDelay, so the loaded text must be written afterwards.
        IsDelayChecked = touchLeakageSocket.Delay.HasValue;

        if (touchLeakageSocket.Delay.HasValue)
        {
            // Stored as TotalSeconds, e.g. a 1.5 s delay becomes "1.5", matching the seconds
            // parsing in GetDelay.
            var totalSeconds = touchLeakageSocket.Delay.Value.TotalSeconds;
            DelayInSeconds = totalSeconds.ToNonScientificString();
        }
        else
        {
            DelayInSeconds = string.Empty;
        }

        // Delay bounds come from the model and feed both DelayIsInvalid and the hint text.
        DelayMin = touchLeakageSocket.DelayMin;
        DelayMax = touchLeakageSocket.DelayMax;
        DelayThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(DelayMin, DelayMax);
    }


    private void FillStandard()
    {
        // Each flag compares against the single Standard value, so at most one becomes true.
        IsUnweightedSelected = touchLeakageSocket.Standard == TouchLeakageStandard.Unweighted;
        IsWeightedPerceptionSelected = touchLeakageSocket.Standard == TouchLeakageStandard.WeightedPerception;
        IsWeightedLetGoSelected = touchLeakageSocket.Standard == TouchLeakageStandard.WeightedLetGo;
        IsWeightedForHighFrequencySelected =
            touchLeakageSocket.Standard == TouchLeakageStandard.WeightedForHighFrequency;
        IsWeldingCiruitSelected = touchLeakageSocket.Standard == TouchLeakageStandard.WeldingCircuit;
    }

    private void FillPE_Fault()
    {
        // Assigned as complements so exactly one of the pair is true once both lines have run.
        IsPE_FaultEnabledSelected = touchLeakageSocket.PE_Fault;
        IsPE_FaultDisabledSelected = !touchLeakageSocket.PE_Fault;
    }

    private void FillNeutralFault()
    {
        IsNeutralFaultEnabledSelected = touchLeakageSocket.NeutralFault;
        IsNeutralFaultDisabledSelected = !touchLeakageSocket.NeutralFault;
    }

    private void FillLN_Inversion()
    {
        // Each assignment that changes a value runs SetDelayEnable, so the delay availability is
        // recomputed as part of the fill.
        IsLNInversionEnabledSelected = touchLeakageSocket.LN_Inversion;
        IsLNInversionDisabledSelected = !touchLeakageSocket.LN_Inversion;
    }

    /// <summary>
    /// Called only from the checkbox setter when the value changed; checking focuses the field,
    /// unchecking clears it.
    /// </summary>
    private void SetACThresholdCurrentValue()
    {
        if (IsACThresholdCurrentChecked)
        {
            FocusedElement = TouchLeakageSocketFocusField.ACThresholdCurrent;
            return;
        }

        ACThresholdCurrentValueInmA = string.Empty;
    }

    private void SetDCThresholdCurrentValue()
    {
        if (IsDCThresholdCurrentChecked)
        {
            FocusedElement = TouchLeakageSocketFocusField.DCThresholdCurrent;
            return;
        }

        DCThresholdCurrentValueInmA = string.Empty;
    }

    private void SetMaxThresholdCurrentValue()
    {
        if (IsMaxThresholdCurrentChecked)
        {
            FocusedElement = TouchLeakageSocketFocusField.MaxThresholdCurrent;
            return;
        }

        MaxThresholdCurrentValueInmA = string.Empty;
    }

    private void SetStopCriterionDuration()
    {
        // Not an else-chain: during a radio switch two flags can be true at once, so clearing and
        // focusing are decided separately.
        if (IsAutomaticChecked || IsManualChecked)
        {
            StopCriterionDuration = string.Empty;
        }

        if (IsDurationChecked)
        {
            FocusedElement = TouchLeakageSocketFocusField.StopCriterion;
        }
    }

    private void SetDelay()
    {
        // Checking only moves focus; the text is kept, and unchecking empties it so GetDelay and
        // validation see nothing.
        if (IsDelayChecked)
        {
            FocusedElement = TouchLeakageSocketFocusField.Delay;
            return;
        }

        DelayInSeconds = string.Empty;
    }

    private void SetDelayEnable()
    {
        // Enabled wins if both flags are true; if neither is true IsDelayEnabled is left
        // unchanged.
        if (IsLNInversionEnabledSelected)
        {
            IsDelayEnabled = true;
            return;
        }

        if (IsLNInversionDisabledSelected)
        {
            IsDelayEnabled = false;
            // Unchecking runs SetDelay, which already empties DelayInSeconds; the explicit clear
            // below also covers the case where the checkbox was already off.
            IsDelayChecked = false;
            DelayInSeconds = string.Empty;
        }
    }

    /// <summary>
    /// Swaps in another model and re-fills every property, replacing whatever the user had edited.
    /// </summary>
    public override void UpdateWith(TouchLeakageSocket touchLeakageSocket)
    {
        this.touchLeakageSocket = touchLeakageSocket;
        ResetProperties();
    }

    /// <summary>
    /// Values used by FocusedElement; the Set* helpers and ResetProperties each pick one to tell
    /// the view which input to focus.
    /// </summary>
    public enum TouchLeakageSocketFocusField
    {
        None,
        ACThresholdCurrent,
        DCThresholdCurrent,
        MaxThresholdCurrent,
        Delay,
        StopCriterion
    }
}

/*
 * Backs an edit form for a touch leakage tripod single test. It copies a domain model into
 * bindable text and checkbox properties, lets the user edit them, and builds a new model from
 * them. ResetProperties, run by the constructor and by UpdateWith, fills every field from the
 * stored model: amperes become milliampere text, and a duration becomes a number plus a unit.
 * ToModel first runs Validate, which throws InvalidSingleTestTypeInputException at the first
 * enabled field that fails, and only then builds the model. Checkbox setters cascade: unchecking
 * clears the paired value text, and checking moves FocusedElement to that field.
 */
using Common;
using Common.Helpers;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using Domain.Models.SingleTests;

namespace Presentation.ViewModel.ViewModels;

/// <summary>
/// Every settable property below stores a value and raises PropertyChanged only when it differs
/// from the current one. Assigning an equal value, for example during a reset, therefore fires no
/// event and skips the cascading logic in the checkbox setters.
/// </summary>
public class TouchLeakageTripodViewModel
    : SingleTestViewModel<Domain.Models.SingleTests.TouchLeakageTripod>
{
    /* fields */

    private TouchLeakageTripod touchLeakageTripod;

    /* properties */

    public string CurrentLimitsText
        => Resources.CurrentLimits;
    /// <summary>
    /// The label properties have no backing field; each get reads the Resources member again, and
    /// no PropertyChanged is ever raised for them.
    /// </summary>
    public string IUpperCaseText
        => Resources.CurrentSymbolUpperCase;

    public string ACHighText
        => Resources.AC_High;

    public string DCHighText
        => Resources.DC_High;

    public string PeakHighText
        => Resources.PEAK_High;

    public string StopCriterionText
        => Resources.StopCriterion;

    public string AutomaticText
        => Resources.Automatic;

    public string DurationText
        => Resources.Duration;

    public string ManualText
        => Resources.Manual;

    public string ContactCurrentEN60990Text
        => Resources.ContactCurrentEN60990;

    public string UnweightedText
        => Resources.Unweighted;

    public string WeightedPerceptionText
        => Resources.WeightedPerception;

    public string WeightedLetGoText
        => Resources.WeightedLetGo;

    public string WeightedForHighFrequencyText
        => Resources.WeightedForHighFrequency;

    public string WeldingCircuitText
        => Resources.WeldingCircuit;

    /// <summary>
    /// ResetProperties fills this from TimeFormatProvider. The private setter raises no
    /// PropertyChanged, so bindings are not told when a later reset replaces the list.
    /// </summary>
    public IEnumerable<string> TimeUnits { get; private set; } = default!;

    private TouchLeakageTripodFocusField _focusedElement;

    /// <summary>
    /// The view can use this to put focus on a field the user just enabled. A reset always leaves
    /// it on ACThresholdCurrent.
    /// </summary>
    public TouchLeakageTripodFocusField FocusedElement
    {
        get => _focusedElement;
        set
        {
            if (_focusedElement != value)
            {
                _focusedElement = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Hint text showing the allowed AC range, built on each reset from the AC min and max bounds.
    /// </summary>
    private string _ACThresholdsText = default!;

    public string ACThresholdsText
    {
        get => _ACThresholdsText;
        set
        {
            if (_ACThresholdsText != value)
            {
                _ACThresholdsText = value;
                OnPropertyChanged();
            }
        }
    }

    private string _DCThresholdsText = default!;

    public string DCThresholdsText
    {
        get => _DCThresholdsText;
        set
        {
            if (_DCThresholdsText != value)
            {
                _DCThresholdsText = value;
                OnPropertyChanged();
            }
        }
    }

    private string _maxCurrentThresholdsText = default!;

    public string MaxCurrentThresholdsText
    {
        get => _maxCurrentThresholdsText;
        set
        {
            if (_maxCurrentThresholdsText != value)
            {
                _maxCurrentThresholdsText = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Bounds in milliamperes used by ACThresholdCurrentValueIsInvalid;
    /// FillACThresholdCurrentFields sets them to 0 and 30 on every reset, whatever the model holds.
    /// </summary>
    private double _ACThresholdCurrentMinInmA = default!;

    public double ACThresholdCurrentMinInmA
    {
        get => _ACThresholdCurrentMinInmA;
        set
        {
            if (_ACThresholdCurrentMinInmA != value)
            {
                _ACThresholdCurrentMinInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private double _ACThresholdCurrentMaxInmA = default!;

    public double ACThresholdCurrentMaxInmA
    {
        get => _ACThresholdCurrentMaxInmA;
        set
        {
            if (_ACThresholdCurrentMaxInmA != value)
            {
                _ACThresholdCurrentMaxInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private double _DCThresholdCurrentMinInmA = default!;

    public double DCThresholdCurrentMinInmA
    {
        get => _DCThresholdCurrentMinInmA;
        set
        {
            if (_DCThresholdCurrentMinInmA != value)
            {
                _DCThresholdCurrentMinInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private double _DCThresholdCurrentMaxInmA = default!;

    public double DCThresholdCurrentMaxInmA
    {
        get => _DCThresholdCurrentMaxInmA;
        set
        {
            if (_DCThresholdCurrentMaxInmA != value)
            {
                _DCThresholdCurrentMaxInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private double _maxThresholdCurrentMinInmA = default!;

    public double MaxThresholdCurrentMinInmA
    {
        get => _maxThresholdCurrentMinInmA;
        set
        {
            if (_maxThresholdCurrentMinInmA != value)
            {
                _maxThresholdCurrentMinInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private double _maxThresholdCurrentMaxInmA = default!;

    public double MaxThresholdCurrentMaxInmA
    {
        get => _maxThresholdCurrentMaxInmA;
        set
        {
            if (_maxThresholdCurrentMaxInmA != value)
            {
                _maxThresholdCurrentMaxInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isACThresholdCurrentChecked;

    /// <summary>
    /// After notifying, the setter runs SetACThresholdCurrentValue, which empties the value text
    /// when unchecked or focuses the field when checked.
    /// </summary>
    public bool IsACThresholdCurrentChecked
    {
        get => _isACThresholdCurrentChecked;
        set
        {
            if (_isACThresholdCurrentChecked != value)
            {
                _isACThresholdCurrentChecked = value;
                OnPropertyChanged();
                SetACThresholdCurrentValue();
            }
        }
    }

    /// <summary>
    /// Raw user text in milliamperes. Any string is accepted here; it is parsed only during
    /// validation and model building.
    /// </summary>
    private string _ACThresholdCurrentValueInmA = default!;

    public string ACThresholdCurrentValueInmA
    {
        get => _ACThresholdCurrentValueInmA;
        set
        {
            if (_ACThresholdCurrentValueInmA != value)
            {
                _ACThresholdCurrentValueInmA = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isDCThresholdCurrentChecked;

    public bool IsDCThresholdCurrentChecked
    {
        get => _isDCThresholdCurrentChecked;
        set
        {
            if (_isDCThresholdCurrentChecked != value)
            {
                _isDCThresholdCurrentChecked = value;
                OnPropertyChanged();
                SetDCThresholdCurrentValue();
            }
        }
    }

    private string _DCThresholdCurrentValueInmA = default!;

    /// <summary>
    /// The setter also raises PropertyChanged for ACThresholdCurrentValueInmA, so bindings on the
    /// AC value re-read it whenever the DC text changes.
    /// </summary>
    public string DCThresholdCurrentValueInmA
    {
        get => _DCThresholdCurrentValueInmA;
        set
        {
            if (_DCThresholdCurrentValueInmA != value)
            {
                _DCThresholdCurrentValueInmA = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ACThresholdCurrentValueInmA));
            }
        }
    }

    private bool _isMaxThresholdCurrentChecked;

    public bool IsMaxThresholdCurrentChecked
    {
        get => _isMaxThresholdCurrentChecked;
        set
        {
            if (_isMaxThresholdCurrentChecked != value)
            {
                _isMaxThresholdCurrentChecked = value;
                OnPropertyChanged();
                SetMaxThresholdCurrentValue();
            }
        }
    }

    private string _maxThresholdCurrentValueInmA = default!;

    /// <summary>
    /// Like the DC setter, this one also raises PropertyChanged for ACThresholdCurrentValueInmA in
    /// addition to its own.
    /// </summary>
    public string MaxThresholdCurrentValueInmA
    {
        get => _maxThresholdCurrentValueInmA;
        set
        {
            if (_maxThresholdCurrentValueInmA != value)
            {
                _maxThresholdCurrentValueInmA = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ACThresholdCurrentValueInmA));
            }
        }
    }

    private string _stopCriterionDuration = default!;

    /// <summary>
    /// A whole number as text. TimeFormatProvider.GetTimeSpanFromIntAndUnit combines it with
    /// SelectedStopCriterionUnit, so the same text means different spans under different units.
    /// </summary>
    public string StopCriterionDuration
    {
        get => _stopCriterionDuration;
        set
        {
            if (_stopCriterionDuration != value)
            {
                _stopCriterionDuration = value;
                OnPropertyChanged();
            }
        }
    }

    private string _stopCriterionThresholdsText = default!;

    public string StopCriterionThresholdsText
    {
        get => _stopCriterionThresholdsText;
        set
        {
            if (_stopCriterionThresholdsText != value)
            {
                _stopCriterionThresholdsText = value;
                OnPropertyChanged();
            }
        }
    }

    private TimeSpan _stopCriterionDurationMin = default!;

    /// <summary>
    /// Unlike the fixed current bounds, the duration bounds are copied from the model on each
    /// reset.
    /// </summary>
    public TimeSpan StopCriterionDurationMin
    {
        get => _stopCriterionDurationMin;
        set
        {
            if (_stopCriterionDurationMin != value)
            {
                _stopCriterionDurationMin = value;
                OnPropertyChanged();
            }
        }
    }

    private TimeSpan _stopCriterionDurationMax = default!;

    public TimeSpan StopCriterionDurationMax
    {
        get => _stopCriterionDurationMax;
        set
        {
            if (_stopCriterionDurationMax != value)
            {
                _stopCriterionDurationMax = value;
                OnPropertyChanged();
            }
        }
    }

    private string _selectedStopCriterionUnit = default!;

    /// <summary>
    /// The setter also raises a change for StopCriterionDuration, because the same number now
    /// stands for a different span.
    /// </summary>
    public string SelectedStopCriterionUnit
    {
        get => _selectedStopCriterionUnit;
        set
        {
            if (_selectedStopCriterionUnit != value)
            {
                _selectedStopCriterionUnit = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(StopCriterionDuration));
            }
        }
    }

    private bool _isAutomaticChecked;

    /// <summary>
    /// The automatic, duration and manual flags each run SetStopCriterionDuration on change. It
    /// empties the duration text for automatic or manual and focuses the field for duration.
    /// </summary>
    public bool IsAutomaticChecked
    {
        get => _isAutomaticChecked;
        set
        {
            if (_isAutomaticChecked != value)
            {
                _isAutomaticChecked = value;
                OnPropertyChanged();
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
                OnPropertyChanged();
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
                OnPropertyChanged();
                SetStopCriterionDuration();
            }
        }
    }

    private bool _isUnweightedSelected;

    /// <summary>
    /// This and the next four flags mirror one TouchLeakageStandard. GetStandard reads them in
    /// declared order and returns the first that is set.
    /// </summary>
    public bool IsUnweightedSelected
    {
        get => _isUnweightedSelected;
        set
        {
            if (_isUnweightedSelected != value)
            {
                _isUnweightedSelected = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isWeightedPerceptionSelected;

    public bool IsWeightedPerceptionSelected
    {
        get => _isWeightedPerceptionSelected;
        set
        {
            if (_isWeightedPerceptionSelected != value)
            {
                _isWeightedPerceptionSelected = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isWeightedLetGoSelected;

    public bool IsWeightedLetGoSelected
    {
        get => _isWeightedLetGoSelected;
        set
        {
            if (_isWeightedLetGoSelected != value)
            {
                _isWeightedLetGoSelected = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isWeightedForHighFrequencySelected;

    public bool IsWeightedForHighFrequencySelected
    {
        get => _isWeightedForHighFrequencySelected;
        set
        {
            if (_isWeightedForHighFrequencySelected != value)
            {
                _isWeightedForHighFrequencySelected = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _isWeldingCiruitSelected;

    public bool IsWeldingCiruitSelected
    {
        get => _isWeldingCiruitSelected;
        set
        {
            if (_isWeldingCiruitSelected != value)
            {
                _isWeldingCiruitSelected = value;
                OnPropertyChanged();
            }
        }
    }

    /* constructors */

    public TouchLeakageTripodViewModel(
        string title,
        string iconFileName,
        TouchLeakageTripod touchLeakageTripod,
        string information = "")
        : base(title, iconFileName, information)
    {
        // A null model is rejected here because ResetProperties, called next, dereferences it
        // immediately.
        this.touchLeakageTripod = touchLeakageTripod
            ?? throw new ArgumentNullException(nameof(touchLeakageTripod));

        // Fills every bindable property from the model so the form opens showing its values.
        ResetProperties();
    }

    /* methods */

    public override TouchLeakageTripod ToModel()
    {
        Validate();

        return GetModelFromProperties();
    }

    /// <summary>
    /// Runs the checks in form order and stops at the first exception, so the message names only
    /// the first bad field. Unchecked fields are skipped.
    /// </summary>
    private void Validate()
    {
        ValidateACThresholdCurrentValue();
        ValidateDCThresholdCurrentValue();
        ValidateMaxThresholdCurrentValue();
        ValidateStopCriterionDuration();
    }

    private void ValidateACThresholdCurrentValue()
    {
        // A disabled limit is not checked at all; it becomes Nothing in the model instead.
        if (IsACThresholdCurrentChecked && ACThresholdCurrentValueIsInvalid())
        {
            // The format string receives the field label and the test name. The exception also
            // carries the test type, so callers can tell which test failed.
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.CurrentLimitAC,
                    Resources.TouchLeakageTripod),
                SingleTestType.TouchLeakageTripod);
        }
    }

    private bool ACThresholdCurrentValueIsInvalid()
    {
        if(FieldValidator.InputIsNotAPositiveDouble(ACThresholdCurrentValueInmA))
            return true;

        // With the bounds 0 and 30 set on reset, text such as "12.5" is tested against that range
        // and "45" falls outside it.
        return FieldValidator.IsOutOfRange(
            ACThresholdCurrentValueInmA.ToDouble(),
            ACThresholdCurrentMinInmA,
            ACThresholdCurrentMaxInmA);
    }

    /// <summary>
    /// Same pattern as the AC check, using the DC flag, text and bounds, and the DC label in the
    /// message.
    /// </summary>
    private void ValidateDCThresholdCurrentValue()
    {
        if (IsDCThresholdCurrentChecked && DCThresholdCurrentValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.CurrentLimitDC,
                    Resources.TouchLeakageTripod),
                SingleTestType.TouchLeakageTripod);
        }
    }

    /// <summary>
    /// Rejects non-positive or non-numeric text first, then tests the parsed value against the DC
    /// bounds.
    /// </summary>
    private bool DCThresholdCurrentValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(DCThresholdCurrentValueInmA))
            return true;

        return FieldValidator.IsOutOfRange(
            DCThresholdCurrentValueInmA.ToDouble(),
            DCThresholdCurrentMinInmA,
            DCThresholdCurrentMaxInmA);
    }

    /// <summary>
    /// Same pattern again for the peak limit, whose message uses the CurrentLimitPeak label.
    /// </summary>
    private void ValidateMaxThresholdCurrentValue()
    {
        if (IsMaxThresholdCurrentChecked && MaxThresholdCurrentValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.CurrentLimitPeak,
                    Resources.TouchLeakageTripod),
                SingleTestType.TouchLeakageTripod);
        }
    }

    /// <summary>
    /// Applies the same two-step check to the max current text and its bounds.
    /// </summary>
    private bool MaxThresholdCurrentValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(MaxThresholdCurrentValueInmA))
            return true;

        return FieldValidator.IsOutOfRange(
            MaxThresholdCurrentValueInmA.ToDouble(),
            MaxThresholdCurrentMinInmA,
            MaxThresholdCurrentMaxInmA);
    }

    private void ValidateStopCriterionDuration()
    {
        // Only the duration option needs a number; with automatic or manual selected, the text is
        // not checked.
        if (IsDurationChecked && StopCriterionDurationIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(
                    Resources.InvalidFieldInSingleTest,
                    Resources.StopCriterion,
                    Resources.TouchLeakageTripod),
                SingleTestType.TouchLeakageTripod);
        }
    }

    private bool StopCriterionDurationIsInvalid()
    {
        // Empty text is invalid when a timer is chosen, although GetStopCriterionDuration would
        // turn it into Nothing.
        if(string.IsNullOrWhiteSpace(StopCriterionDuration))
            return true;

        if(FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration))
            return true;

        // The number and unit are first combined into a TimeSpan, because the bounds come from the
        // model as TimeSpans. For example, 2 in a minute unit is compared as two minutes against
        // StopCriterionDurationMin and StopCriterionDurationMax.
        var numberOfSeconds = TimeFormatProvider
            .GetTimeSpanFromIntAndUnit(
                StopCriterionDuration.ToInt(),
                SelectedStopCriterionUnit);

        return FieldValidator.TimeSpanIsOutOfRange(
            numberOfSeconds,
            StopCriterionDurationMin,
            StopCriterionDurationMax);
    }

    /// <summary>
    /// Each getter turns one group of properties into a model argument. GetStopCriterionType and
    /// GetStandard throw when no option is selected, a case Validate does not cover.
    /// </summary>
    private TouchLeakageTripod GetModelFromProperties()
    {
        var modelForTouchLeakageTripod = new TouchLeakageTripod(
            GetACThresholdCurrentValueInA(),
            GetDCThresholdCurrentValueInA(),
            GetMaxThresholdCurrentValueInA(),
            GetStopCriterionType(),
            GetStopCriterionDuration(),
            GetStandard()
            );

        return modelForTouchLeakageTripod;
    }

    /// <summary>
    /// Converts milliampere text to amperes; "12.5" becomes 0.0125. An unchecked limit becomes
    /// Nothing rather than zero.
    /// </summary>
    private Maybe<double> GetACThresholdCurrentValueInA()
    {
        if (IsACThresholdCurrentChecked)
        {
            var currentInmA = ACThresholdCurrentValueInmA.ToDouble();
            return Maybe<double>.From(currentInmA / 1000);
        }

        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Same conversion for the DC limit: divide by 1000, or return Nothing when unchecked.
    /// </summary>
    private Maybe<double> GetDCThresholdCurrentValueInA()
    {
        if (IsDCThresholdCurrentChecked)
        {
            var currentInmA = DCThresholdCurrentValueInmA.ToDouble();
            return Maybe<double>.From(currentInmA / 1000);
        }

        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Same conversion for the peak limit.
    /// </summary>
    private Maybe<double> GetMaxThresholdCurrentValueInA()
    {
        if (IsMaxThresholdCurrentChecked)
        {
            var currentInmA = MaxThresholdCurrentValueInmA.ToDouble();
            return Maybe<double>.From(currentInmA / 1000);
        }

        return Maybe<double>.Nothing;
    }
    /// <summary>
    /// Unlike the current getters, this ignores the stop criterion flags: any non-blank text yields
    /// a duration. SetStopCriterionDuration empties the text when automatic or manual is chosen, so
    /// in practice only a timer keeps one.
    /// </summary>
    private Maybe<TimeSpan> GetStopCriterionDuration()
    {
        if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
        {
            var durationInNumber = StopCriterionDuration.ToInt();
            var durationInTimeSpan = TimeFormatProvider
                .GetTimeSpanFromIntAndUnit(
                    durationInNumber,
                    SelectedStopCriterionUnit);

            return Maybe<TimeSpan>.From(durationInTimeSpan);
        }

        return Maybe<TimeSpan>.Nothing;
    }

    /// <summary>
    /// Flags are tested in the order automatic, timer, manual, and the first set one wins. With
    /// none set, no type can be built, so it throws using the Duration label.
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
            string.Format(Resources.InvalidFieldInSingleTest,
            Resources.Duration,
            Resources.TouchLeakageTripod),
            SingleTestType.TouchLeakageTripod);
    }

    /// <summary>
    /// Returns the first set standard flag in declared order. With none set, it throws using the
    /// standard's label.
    /// </summary>
    private TouchLeakageStandard GetStandard()
    {
        if(IsUnweightedSelected)
            return TouchLeakageStandard.Unweighted;

        if (IsWeightedPerceptionSelected)
            return TouchLeakageStandard.WeightedPerception;

        if (IsWeightedLetGoSelected)
            return TouchLeakageStandard.WeightedLetGo;

        if (IsWeightedForHighFrequencySelected)
            return TouchLeakageStandard.WeightedForHighFrequency;

        if (IsWeldingCiruitSelected)
            return TouchLeakageStandard.WeldingCircuit;

        throw new InvalidSingleTestTypeInputException(
            string.Format(Resources.InvalidFieldInSingleTest,
            Resources.ContactCurrentEN60990,
            Resources.TouchLeakageTripod),
            SingleTestType.TouchLeakageTripod);
    }

    /// <summary>
    /// Each Fill method sets check flags before values, and those setters may clear text or move
    /// focus. The final FocusedElement assignment therefore overrides whatever focus the cascades
    /// chose.
    /// </summary>
    public override void ResetProperties()
    {
        FillACThresholdCurrentFields();
        FillDCThresholdCurrentFields();
        FillMaxThresholdCurrentFields();
        FillStopCriterionFields();
        FillStandard();

        // The unit list is reassigned without notification; see TimeUnits.
        TimeUnits = TimeFormatProvider.GetTimeUnits();
        FocusedElement = TouchLeakageTripodFocusField.ACThresholdCurrent;
    }

    private void FillACThresholdCurrentFields()
    {
        // The model stores amperes and the form shows milliamperes. For example, 0.025 A becomes
        // 25, written without exponent notation by ToNonScientificString.
        IsACThresholdCurrentChecked = touchLeakageTripod.ACThresholdCurrent.HasValue;

        if (touchLeakageTripod.ACThresholdCurrent.HasValue)
        {
            var currentInmA = touchLeakageTripod.ACThresholdCurrent.Value * 1000;
            ACThresholdCurrentValueInmA = currentInmA.ToNonScientificString();
        }
        else
        {
            ACThresholdCurrentValueInmA = string.Empty;
        }

        // The bounds are fixed here, not read from the model. The hint text below is built from
        // them, so changing them changes both validation and the shown range.
        ACThresholdCurrentMinInmA = 0;
        ACThresholdCurrentMaxInmA = 30;

        ACThresholdsText = string.Format(
            Resources.BetweenXandYWithUnitAndBrackets,
            ACThresholdCurrentMinInmA,
            ACThresholdCurrentMaxInmA,
            Resources.MilliAmpereAbbreviation);
    }

    /// <summary>
    /// Mirrors the AC fill for the DC limit, with the same fixed 0 to 30 milliampere range.
    /// </summary>
    private void FillDCThresholdCurrentFields()
    {
        IsDCThresholdCurrentChecked = touchLeakageTripod.DCThresholdCurrent.HasValue;

        if (touchLeakageTripod.DCThresholdCurrent.HasValue)
        {
            var currentInmA = touchLeakageTripod.DCThresholdCurrent.Value * 1000;
            DCThresholdCurrentValueInmA = currentInmA.ToNonScientificString();
        }
        else
        {
            DCThresholdCurrentValueInmA = string.Empty;
        }

        DCThresholdCurrentMinInmA = 0;
        DCThresholdCurrentMaxInmA = 30;

        DCThresholdsText = string.Format(
            Resources.BetweenXandYWithUnitAndBrackets,
            DCThresholdCurrentMinInmA,
            DCThresholdCurrentMaxInmA,
            Resources.MilliAmpereAbbreviation);
    }

    /// <summary>
    /// Mirrors the AC fill for the peak limit, with the same fixed range.
    /// </summary>
    private void FillMaxThresholdCurrentFields()
    {
        IsMaxThresholdCurrentChecked = touchLeakageTripod.MaxThresholdCurrent.HasValue;

        if (touchLeakageTripod.MaxThresholdCurrent.HasValue)
        {
            var currentInmA = touchLeakageTripod.MaxThresholdCurrent.Value * 1000;
            MaxThresholdCurrentValueInmA = currentInmA.ToNonScientificString();
        }
        else
        {
            MaxThresholdCurrentValueInmA = string.Empty;
        }

        MaxThresholdCurrentMinInmA = 0;
        MaxThresholdCurrentMaxInmA = 30;


        MaxCurrentThresholdsText = string.Format(
            Resources.BetweenXandYWithUnitAndBrackets,
            MaxThresholdCurrentMinInmA,
            MaxThresholdCurrentMaxInmA,
            Resources.MilliAmpereAbbreviation);
    }

    private void FillStopCriterionFields()
    {
        // All three flags are reassigned, so at most one ends up true. Setting automatic or manual
        // to true clears the duration text through SetStopCriterionDuration, which is why the
        // duration is filled only after the flags.
        IsDurationChecked = touchLeakageTripod.StopCriterionType == StopCriterionType.Timer;
        IsManualChecked = touchLeakageTripod.StopCriterionType == StopCriterionType.Manual;
        IsAutomaticChecked = touchLeakageTripod.StopCriterionType == StopCriterionType.Automatic;

        if (touchLeakageTripod.StopCriterionDuration.HasValue)
        {
            var (duration, unit) = TimeFormatProvider
                .GetIntAndUnitFromTimeSpan(
                    touchLeakageTripod
                        .StopCriterionDuration
                        .Value);
            // The unit is set before the number; its setter also re-notifies
            // StopCriterionDuration.
            SelectedStopCriterionUnit = unit;
            StopCriterionDuration = duration.ToString();
        }
        else
        {
            StopCriterionDuration = string.Empty;
            // With no stored duration, the unit defaults to the minutes abbreviation so the unit
            // selector still has a value.
            SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
        }

        StopCriterionDurationMin = touchLeakageTripod.StopCriterionDurationMin;
        StopCriterionDurationMax = touchLeakageTripod.StopCriterionDurationMax;
        // The range hint is built from the bounds just copied, so hint and validation agree.
        StopCriterionThresholdsText = TimeFormatProvider
            .GetTimeThresholdsMessageFrom(
                StopCriterionDurationMin,
                StopCriterionDurationMax);
    }

    private void FillStandard()
    {
        // Each flag is compared separately, so at most one is true. A standard outside these five
        // leaves all false, and GetStandard then throws on save.
        IsUnweightedSelected = touchLeakageTripod.Standard == TouchLeakageStandard.Unweighted;
        IsWeightedPerceptionSelected = touchLeakageTripod.Standard == TouchLeakageStandard.WeightedPerception;
        IsWeightedLetGoSelected = touchLeakageTripod.Standard == TouchLeakageStandard.WeightedLetGo;
        IsWeightedForHighFrequencySelected = touchLeakageTripod.Standard == TouchLeakageStandard.WeightedForHighFrequency;
        IsWeldingCiruitSelected = touchLeakageTripod.Standard == TouchLeakageStandard.WeldingCircuit;
    }

    /// <summary>
    /// Unchecking empties the text, so re-enabling the limit later starts from a blank field
    /// instead of earlier input.
    /// </summary>
    private void SetACThresholdCurrentValue()
    {
        if (IsACThresholdCurrentChecked)
        {
            FocusedElement = TouchLeakageTripodFocusField.ACThresholdCurrent;
        }
        else
        {
            ACThresholdCurrentValueInmA = string.Empty;
        }
    }

    /// <summary>
    /// Same behavior for the DC limit: focus on check, empty text on uncheck.
    /// </summary>
    private void SetDCThresholdCurrentValue()
    {
        if (IsDCThresholdCurrentChecked)
        {
            FocusedElement = TouchLeakageTripodFocusField.DCThresholdCurrent;
        }
        else 
        {
            DCThresholdCurrentValueInmA = string.Empty;
        }
    }

    /// <summary>
    /// Same behavior for the peak limit.
    /// </summary>
    private void SetMaxThresholdCurrentValue()
    {
        if (IsMaxThresholdCurrentChecked)
        {
            FocusedElement = TouchLeakageTripodFocusField.MaxThresholdCurrent;
        }
        else
        {
            MaxThresholdCurrentValueInmA = string.Empty;
        }
    }

    private void SetStopCriterionDuration()
    {
        // These are two separate ifs, not an if-else. Automatic or manual empties the text, and
        // duration keeps it and moves focus.
        if (IsAutomaticChecked || IsManualChecked)
        {
            StopCriterionDuration = string.Empty;
        }

        if (IsDurationChecked)
        {
            FocusedElement = TouchLeakageTripodFocusField.StopCriterion;
        }
    }

    public override void UpdateWith(TouchLeakageTripod touchLeakageTripod)
    {
        // Replaces the source model and refills every property, discarding any unsaved edits in
        // the form.
        this.touchLeakageTripod = touchLeakageTripod;
        ResetProperties();
    }

    /* enums */

    public enum TouchLeakageTripodFocusField
    {
        /// <summary>
        /// Being first, None is the enum's default value, held by the focus field until the reset
        /// in the constructor moves it.
        /// </summary>
        None,
        ACThresholdCurrent,
        DCThresholdCurrent,
        MaxThresholdCurrent,
        StopCriterion
    }
}

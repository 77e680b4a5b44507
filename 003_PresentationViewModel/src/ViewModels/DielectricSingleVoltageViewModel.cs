/*
 * Maps a DielectricSingleVoltage model to editable text and flag properties for a view, and maps
 * them back. ResetProperties copies the model's values in: currents go from amperes to milliampere
 * text, the voltage becomes text, and the stop duration is split into an integer and a unit. It
 * also copies in the allowed ranges and builds their messages. ToModel first runs the field checks
 * in a fixed order, throwing on the first bad field, and then builds a new model with currents
 * converted back to amperes. UpdateWith swaps in another model and reloads everything, and every
 * property setter raises change notification only when the value really differs.
 */
using Common.Helpers;
using Common;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels;

public class DielectricSingleVoltageViewModel : SingleTestViewModel<DielectricSingleVoltage>
{
    /// <summary>
    /// Tells the view which input should take focus. ResetProperties ends on LowIntensity, and
    /// checking either intensity box moves focus to that box's field.
    /// </summary>
    public enum DielectricSingleVoltageFocusField
    {
        None,
        LowIntensity,
        HighIntensity,
        NominalVoltage,
    }

    /// <summary>
    /// Supplies the starting values and every allowed range. The constructor rejects null, and
    /// UpdateWith replaces the model.
    /// </summary>
    private DielectricSingleVoltage dielectricSingleVoltage;

    public string CurrentText => Resources.Current;
    public string LimitsText => Resources.Limits;
    public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
    public string LowUpperCaseText => Resources.Low.ToUpper();
    public string HighUpperCaseText => Resources.High.ToUpper();
    public string AndLowerCaseText => Resources.AndLowerCase;
    public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;
    public string NominalTestVoltageText => Resources.NominalVoltage;
    public string VoltSymbolUpperCaseText => Resources.VoltSymbolUpperCase;
    public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;
    public string NominalAbbrevationUpperCaseText => Resources.NominalAbbrevation.ToUpper();
    public string StopCriterionText => Resources.StopCriterion;
    /// <summary>
    /// Assigned on each reset from TimeFormatProvider; these are the unit choices offered next to
    /// the stop duration.
    /// </summary>
    public IEnumerable<string> TimeUnits { get; private set; }

    private DielectricSingleVoltageFocusField _focusedElement;
    public DielectricSingleVoltageFocusField FocusedElement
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

    private string _intensityThresholdsText;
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
    /// Lower bound for both intensity fields in milliamperes, derived from the model's amperes
    /// times 1000, so 0.005 A becomes 5.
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

    /// <summary>
    /// After notifying, SetLowIntensityValue runs: checking the box focuses the field, and
    /// unchecking it empties the text so no stale value remains.
    /// </summary>
    private bool _isLowIntensityChecked;
    public bool IsLowIntensityChecked
    {
        get => _isLowIntensityChecked;
        set
        {
            if (_isLowIntensityChecked != value)
            {
                _isLowIntensityChecked = value;
                OnPropertyChanged(nameof(IsLowIntensityChecked));
                SetLowIntensityValue();
            }
        }
    }

    /// <summary>
    /// Kept as raw text so bad input survives until ToModel validates it; the field is ignored
    /// while its box is unchecked.
    /// </summary>
    private string _lowIntensityValueInmA;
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

    private string _highIntensityValueInmA;

    public string HighIntensityValueInmA
    {
        get => _highIntensityValueInmA;
        set
        {
            if (_highIntensityValueInmA != value)
            {
                _highIntensityValueInmA = value;
                OnPropertyChanged(nameof(HighIntensityValueInmA));
                // The low field is also notified, so bindings on it re-read whenever the high
                // value changes.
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

    /// <summary>
    /// Volt bounds for the nominal voltage, copied as integers from the model.
    /// </summary>
    private int _nominalVoltageThresholdMin;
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
    public string NominalVoltageValue
    {
        get => _nominalVoltageValue;
        set
        {
            if (_nominalVoltageValue != value)
            {
                _nominalVoltageValue = value;
                OnPropertyChanged(nameof(NominalVoltageValue));
            }
        }
    }

    /// <summary>
    /// Integer text whose meaning depends on SelectedStopCriterionUnit; it becomes a TimeSpan only
    /// when validated or converted.
    /// </summary>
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

    /// <summary>
    /// Allowed duration range as TimeSpan, compared after the number and unit are combined.
    /// </summary>
    private TimeSpan _stopCriterionDurationMin;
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
                // The duration is notified too, because the same number stands for a different
                // TimeSpan under another unit.
                OnPropertyChanged(nameof(StopCriterionDuration));
            }
        }
    }

    public DielectricSingleVoltageViewModel(string title, string iconFileName, DielectricSingleVoltage dielectricSingleVoltage)
        : base(title, iconFileName)
    {
        // A null model fails at once; ResetProperties then fills every field from the model.
        this.dielectricSingleVoltage = dielectricSingleVoltage ?? throw new ArgumentNullException(nameof(dielectricSingleVoltage));
        ResetProperties();
    }

    public override DielectricSingleVoltage ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }

    private void Validate()
    {
        // Each check throws InvalidSingleTestTypeInputException, so only the first bad field is
        // reported. The high-over-low check runs after both single-field checks, so its parses see
        // valid numbers.
        ValidateLowIntensityValueInmA();
        ValidateHighIntensityValueInmA();
        ValidateHighValueGreaterThanLow();
        ValidateNominalVoltageValue();
        ValidateStopCriterionDuration();
    }

    private void ValidateLowIntensityValueInmA()
    {
        // An unchecked low limit is never checked, so empty text is accepted then.
        if (IsLowIntensityChecked && LowIntensityValueInmAIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitIntensity, Resources.DielectricSingleVoltage), SingleTestType.DielectricSingleVoltage);
        }
    }

    /// <summary>
    /// Rejects text that is not a positive double, or whose value falls outside the milliampere
    /// thresholds; with bounds 1 to 20, "25" fails.
    /// </summary>
    private bool LowIntensityValueInmAIsInvalid() =>
        FieldValidator.InputIsNotAPositiveDouble(LowIntensityValueInmA) ||
        FieldValidator.InputIsDoubleAndOutOfRange(LowIntensityValueInmA, IntensityThresholdMinInmA, IntensityThresholdMaxInmA);

    private void ValidateHighIntensityValueInmA()
    {
        if (IsHighIntensityChecked && HighIntensityValueInmAIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitIntensity, Resources.DielectricSingleVoltage), SingleTestType.DielectricSingleVoltage);
        }
    }

    private bool HighIntensityValueInmAIsInvalid() =>
        FieldValidator.InputIsNotAPositiveDouble(HighIntensityValueInmA) ||
        FieldValidator.InputIsDoubleAndOutOfRange(HighIntensityValueInmA, IntensityThresholdMinInmA, IntensityThresholdMaxInmA);

    private void ValidateHighValueGreaterThanLow()
    {
        // Equal limits are rejected too: low "5" and high "5" throw, since the test is >=.
        if (IsLowIntensityChecked && IsHighIntensityChecked && LowIntensityValueInmA.ToDouble() >= HighIntensityValueInmA.ToDouble())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitIntensity, Resources.LowLimitIntensity, Resources.DielectricSingleVoltage), SingleTestType.DielectricSingleVoltage);
        }
    }

    private void ValidateNominalVoltageValue()
    {
        if (NominalVoltageValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalVoltage, Resources.DielectricSingleVoltage), SingleTestType.DielectricSingleVoltage);
        }
    }

    /// <summary>
    /// Same pattern as the intensity checks, but the text must be a positive integer within the
    /// volt bounds.
    /// </summary>
    private bool NominalVoltageValueIsInvalid() =>
        FieldValidator.InputIsNotAPositiveInteger(NominalVoltageValue) ||
        FieldValidator.InputIsIntegerAndOutOfRange(NominalVoltageValue, NominalVoltageThresholdMin, NominalVoltageThresholdMax);

    private void ValidateStopCriterionDuration()
    {
        if (StopCriterionDurationIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.DielectricSingleVoltage), SingleTestType.DielectricSingleVoltage);
        }
    }

    private bool StopCriterionDurationIsInvalid()
    {
        // Blank text is rejected before any parsing is tried.
        if (string.IsNullOrWhiteSpace(StopCriterionDuration)) return true;
        if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration)) return true;
        // The integer and the selected unit together give the real duration, so "2" with a minute
        // unit is compared as two minutes against the bounds.
        TimeSpan timeSpan = TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit);
        return FieldValidator.TimeSpanIsOutOfRange(timeSpan, StopCriterionDurationMin, StopCriterionDurationMax);
    }

    /// <summary>
    /// Relies on Validate having passed, since each getter parses its text directly.
    /// </summary>
    private DielectricSingleVoltage GetModelFromProperties() =>
        new DielectricSingleVoltage(GetLowIntensityValueInA(), GetHighIntensityValueInA(), GetNominalVoltageValue(), GetStopCriterionDuration());

    private Maybe<double> GetLowIntensityValueInA() =>
        IsLowIntensityChecked ? Maybe<double>.From(LowIntensityValueInmA.ToDouble() / 1000) : Maybe<double>.Nothing;

    private Maybe<double> GetHighIntensityValueInA() =>
        IsHighIntensityChecked ? Maybe<double>.From(HighIntensityValueInmA.ToDouble() / 1000) : Maybe<double>.Nothing;

    /// <summary>
    /// Assumes ValidateNominalVoltageValue already confirmed a positive integer.
    /// </summary>
    private int GetNominalVoltageValue() => NominalVoltageValue.ToInt();

    /// <summary>
    /// Uses the same conversion as the validation, so the model gets exactly the duration that
    /// passed the range check.
    /// </summary>
    private TimeSpan GetStopCriterionDuration() => TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit);

    public override void ResetProperties()
    {
        // Each flag follows whether the model has that limit; a missing limit leaves its box
        // unchecked and its text empty.
        IsLowIntensityChecked = dielectricSingleVoltage.LowIntensity.HasValue;
        LowIntensityValueInmA = GetLowIntensityValueInmA();
        IsHighIntensityChecked = dielectricSingleVoltage.HighIntensity.HasValue;
        HighIntensityValueInmA = GetHighIntensityValueInmA();
        NominalVoltageValue = dielectricSingleVoltage.NominalVoltage.ToString();
        FillStopCriterionFromTimeSpan();
        // Unit choices are reloaded each reset; the property raises no change notification.
        TimeUnits = TimeFormatProvider.GetTimeUnits();
        ResetThresholdsTexts();
        // Set last so focus ends on the low field even if checking the high box moved it to
        // HighIntensity.
        FocusedElement = DielectricSingleVoltageFocusField.LowIntensity;
    }

    private string GetLowIntensityValueInmA()
    {
        if (dielectricSingleVoltage.LowIntensity.HasValue)
        {
            // Formats the amperes without exponent notation, parses that back and scales by 1000,
            // so 0.0025 A becomes "2.5".
            return (dielectricSingleVoltage.LowIntensity.Value.ToNonScientificString().ToDouble() * 1000).ToString();
        }

        return string.Empty;
    }

    private string GetHighIntensityValueInmA()
    {
        if (dielectricSingleVoltage.HighIntensity.HasValue)
        {
            return (dielectricSingleVoltage.HighIntensity.Value.ToNonScientificString().ToDouble() * 1000).ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// Called only from the IsLowIntensityChecked setter, after the flag has changed.
    /// </summary>
    private void SetLowIntensityValue()
    {
        if (IsLowIntensityChecked)
        {
            FocusedElement = DielectricSingleVoltageFocusField.LowIntensity;
        }
        else
        {
            LowIntensityValueInmA = string.Empty;
        }
    }

    /// <summary>
    /// Mirror of SetLowIntensityValue for the high limit.
    /// </summary>
    private void SetHighIntensityValue()
    {
        if (IsHighIntensityChecked)
        {
            FocusedElement = DielectricSingleVoltageFocusField.HighIntensity;
        }
        else
        {
            HighIntensityValueInmA = string.Empty;
        }
    }

    /// <summary>
    /// Splits the model's duration into an integer and a unit chosen by TimeFormatProvider. The
    /// unit is assigned before the number, and its setter also notifies the duration.
    /// </summary>
    private void FillStopCriterionFromTimeSpan()
    {
        (int value, string unit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(dielectricSingleVoltage.StopCriterionDuration);
        SelectedStopCriterionUnit = unit;
        StopCriterionDuration = value.ToString();
        StopCriterionDurationMin = dielectricSingleVoltage.StopCriterionDurationMin;
        StopCriterionDurationMax = dielectricSingleVoltage.StopCriterionDurationMax;
        // Built from the properties just set, so the message matches the bounds used by
        // StopCriterionDurationIsInvalid.
        StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
    }

    private void ResetThresholdsTexts()
    {
        // Both ranges come from the current model, so this must run again whenever the model is
        // replaced.
        SetIntensityThresholdsText();
        SetNominalVoltageThresholdsText();
    }

    private void SetIntensityThresholdsText()
    {
        // Bounds are stored in milliamperes, the same unit as the text fields they limit.
        IntensityThresholdMinInmA = dielectricSingleVoltage.IntensityThresholdMin * 1000;
        IntensityThresholdMaxInmA = dielectricSingleVoltage.IntensityThresholdMax * 1000;
        // The resource format gets the minimum, maximum and milliampere abbreviation as its three
        // arguments.
        IntensityThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, IntensityThresholdMinInmA, IntensityThresholdMaxInmA, Resources.MilliAmpereAbbreviation);
        // Both value fields are notified so bindings re-read them against the new range.
        OnPropertyChanged(nameof(LowIntensityValueInmA));
        OnPropertyChanged(nameof(HighIntensityValueInmA));
    }

    private void SetNominalVoltageThresholdsText()
    {
        NominalVoltageThresholdMin = dielectricSingleVoltage.NominalVoltageThresholdMin;
        NominalVoltageThresholdMax = dielectricSingleVoltage.NominalVoltageThresholdMax;
        NominalVoltageThresholdsText = string.Format(Resources.BetweenXandYWithUnit, NominalVoltageThresholdMin, NominalVoltageThresholdMax, Resources.VoltSymbolUpperCase);
        // Raised explicitly, in addition to any notice from the setter, and the voltage field is
        // notified so it is re-read against the new bounds.
        OnPropertyChanged(nameof(NominalVoltageThresholdsText));
        OnPropertyChanged(nameof(NominalVoltageValue));
    }

    /// <summary>
    /// Discards any unsaved edits: the new model replaces the old one and every field, range and
    /// message is reloaded from it.
    /// </summary>
    public override void UpdateWith(DielectricSingleVoltage dielectricSingleVoltage)
    {
        this.dielectricSingleVoltage = dielectricSingleVoltage;
        ResetProperties();
    }
}

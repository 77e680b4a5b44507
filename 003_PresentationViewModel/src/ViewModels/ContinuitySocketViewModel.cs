/*
 * Backs the editor for a continuity socket single test. It copies a ContinuitySocket model into
 * bindable text and flag properties, keeps those properties consistent while the user edits, and
 * builds a new ContinuitySocket from them on request. ResetProperties fills every property from
 * the held model, and UpdateWith swaps the model and repeats that fill. Changing the nominal
 * current recomputes the resistance and compensation limits from the model, and validation later
 * checks against those cached limits. ToModel runs every validation first, throwing
 * InvalidSingleTestTypeInputException on the first failing field, and only then parses the texts
 * into the new model.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels;

public class ContinuitySocketViewModel : SingleTestViewModel<ContinuitySocket>
{
    #region Private Properties

    /// <summary>
    /// Source model. It supplies the initial values in ResetProperties and the per-current limits
    /// in the threshold getters, and UpdateWith replaces it.
    /// </summary>
    private ContinuitySocket continuitySocket;

    private ContinuitySocketFocusField _focusedElement;
    private string _resistanceThresholdValuesText;
    /// <summary>
    /// Limits for the low and high resistance fields, cached whenever a nominal current is
    /// selected. Validation compares against these numbers, and they keep their last values while
    /// no current is selected.
    /// </summary>
    private double _resistanceThresholdMin;
    private double _resistanceThresholdMax;
    private string _compensationResistanceThresholdsText;
    private double _compensationResistanceThresholdMin;
    private double _compensationResistanceThresholdMax;
    /// <summary>
    /// Nominal current flags. Every reader checks them in the order 100 mA, 200 mA, 10 A, and the
    /// first true one is used.
    /// </summary>
    private bool _is100mASelected;
    private bool _is200mASelected;
    private bool _is10ASelected;
    private bool _isLowResistanceChecked;
    private string _lowResistanceValue;
    private bool _isHighResistanceChecked;
    private string _highResistanceValue;
    private bool _isCompensationResistanceChecked;
    private string _compensationResistanceValue;
    /// <summary>
    /// Duration as text, read as a whole number in the unit held by _selectedStopCriterionUnit.
    /// </summary>
    private string _stopCriterionDuration;
    private bool _isDurationChecked;
    private bool _isManualChecked;
    private string _stopCriterionThresholdsText;
    /// <summary>
    /// Allowed duration range copied from the model. StopCriterionDurationIsInvalid checks the
    /// converted TimeSpan against it.
    /// </summary>
    private TimeSpan _stopCriterionDurationMin;
    private TimeSpan _stopCriterionDurationMax;
    private string _selectedStopCriterionUnit;

    #endregion Private Properties

    public ContinuitySocketViewModel(string title, string iconFileName, ContinuitySocket continuitySocket) : base(title, iconFileName, "")
    {
        // Null is rejected here because ResetProperties and every threshold getter dereference the
        // model.
        this.continuitySocket = continuitySocket ?? throw new ArgumentNullException(nameof(continuitySocket));
        // Fills all bindable state from the model before the view model is used.
        ResetProperties();
    }

    #region Language-Dependent Properties

    public string ResistanceThresholdsText => Resources.Resistance_Thresholds;

    /// <summary>
    /// Number followed by the localized milliampere abbreviation, e.g. 100 and the abbreviation
    /// separated by a space.
    /// </summary>
    public string _100mAText => $"{100} {Resources.MilliAmpereAbbreviation}";

    public string _200mAText => $"{200} {Resources.MilliAmpereAbbreviation}";

    public string _10AText => $"{10} {Resources.AmpereSymbolUpperCase}";

    public string LimitsText => Resources.Limits;

    public string RUpperCaseText => Resources.ResistanceSymbolUpperCase;

    /// <summary>
    /// ToUpper uses the current culture, so the casing follows the active locale.
    /// </summary>
    public string LowUpperCaseText => Resources.Low.ToUpper();

    public string HighUpperCaseText => Resources.High.ToUpper();

    public string AndLowerCaseText => Resources.AndLowerCase;

    public string OhmSymbolText => Resources.OhmSymbol;

    public string CompensationResistanceText => Resources.CompensationResistance;

    public string StopCriterionText => Resources.StopCriterion;

    public string DurationText => Resources.Duration;

    public string ManualText => Resources.Manual;

    /// <summary>
    /// Assigned only in ResetProperties, through a private setter that raises no change
    /// notification.
    /// </summary>
    public IEnumerable<string> TimeUnits { get; private set; }

    #endregion Language-Dependent Properties

    #region Properties

    /// <summary>
    /// Input the view should focus. The checkbox setters and ResetProperties write it, and
    /// assigning the current value raises no event.
    /// </summary>
    public ContinuitySocketFocusField FocusedElement
    {
        get { return _focusedElement; }
        set
        {
            if (_focusedElement != value)
            {
                _focusedElement = value;
                OnPropertyChanged(nameof(FocusedElement));
            }
        }
    }

    public string ResistanceThresholdValuesText
    {
        get { return _resistanceThresholdValuesText; }
        set
        {
            if (_resistanceThresholdValuesText != value)
            {
                _resistanceThresholdValuesText = value;
                OnPropertyChanged(nameof(ResistanceThresholdValuesText));
            }
        }
    }

    public double ResistanceThresholdMin
    {
        get { return _resistanceThresholdMin; }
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
        get { return _resistanceThresholdMax; }
        set
        {
            if (_resistanceThresholdMax != value)
            {
                _resistanceThresholdMax = value;
                OnPropertyChanged(nameof(ResistanceThresholdMax));
            }
        }
    }

    public string CompensationResistanceThresholdsText
    {
        get { return _compensationResistanceThresholdsText; }
        set
        {
            if (_compensationResistanceThresholdsText != value)
            {
                _compensationResistanceThresholdsText = value;
                OnPropertyChanged(nameof(CompensationResistanceThresholdsText));
            }
        }
    }

    public double CompensationResistanceThresholdMin
    {
        get { return _compensationResistanceThresholdMin; }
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
        get { return _compensationResistanceThresholdMax; }
        set
        {
            if (_compensationResistanceThresholdMax != value)
            {
                _compensationResistanceThresholdMax = value;
                OnPropertyChanged(nameof(CompensationResistanceThresholdMax));
            }
        }
    }

    /// <summary>
    /// Any real change, on or off, recomputes both threshold texts and the cached limits through
    /// ResetThresholdsTexts. Assigning the same value does nothing.
    /// </summary>
    public bool Is100mASelected
    {
        get { return _is100mASelected; }
        set
        {
            if (_is100mASelected != value)
            {
                _is100mASelected = value;
                OnPropertyChanged(nameof(Is100mASelected));
                ResetThresholdsTexts();
            }
        }
    }

    public bool Is200mASelected
    {
        get { return _is200mASelected; }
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
        get { return _is10ASelected; }
        set
        {
            if (_is10ASelected != value)
            {
                _is10ASelected = value;
                OnPropertyChanged(nameof(Is10ASelected));
                ResetThresholdsTexts();
            }
        }
    }

    /// <summary>
    /// A toggle calls SetLowResistanceValue. Ticking focuses the low field, and unticking clears
    /// its text.
    /// </summary>
    public bool IsLowResistanceChecked
    {
        get { return _isLowResistanceChecked; }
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
        get { return _lowResistanceValue; }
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
        get { return _isHighResistanceChecked; }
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
        get { return _highResistanceValue; }
        set
        {
            if (_highResistanceValue != value)
            {
                _highResistanceValue = value;
                OnPropertyChanged(nameof(HighResistanceValue));
                // Also raises a change for LowResistanceValue, so bindings on the low field
                // re-read it whenever the high value changes. The two values are tied by
                // ValidateHighValueGreaterThanLow.
                OnPropertyChanged(nameof(LowResistanceValue));
            }
        }
    }

    public bool IsCompensationResistanceChecked
    {
        get { return _isCompensationResistanceChecked; }
        set
        {
            if (_isCompensationResistanceChecked != value)
            {
                _isCompensationResistanceChecked = value;
                OnPropertyChanged(nameof(IsCompensationResistanceChecked));
                // Ticking focuses the compensation field, and unticking clears its text.
                SetCompensationResistanceValue();
            }
        }
    }

    public string CompensationResistanceValue
    {
        get { return _compensationResistanceValue; }
        set
        {
            if (_compensationResistanceValue != value)
            {
                _compensationResistanceValue = value;
                OnPropertyChanged(nameof(CompensationResistanceValue));
            }
        }
    }

    public string StopCriterionDuration
    {
        get { return _stopCriterionDuration; }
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
        get { return _isDurationChecked; }
        set
        {
            if (_isDurationChecked != value)
            {
                _isDurationChecked = value;
                OnPropertyChanged(nameof(IsDurationChecked));
                // Both stop-criterion flags route to SetStopCriterionDuration. It empties the
                // duration when Manual is on and focuses the duration field when Duration is on.
                SetStopCriterionDuration();
            }
        }
    }

    public bool IsManualChecked
    {
        get { return _isManualChecked; }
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

    public string StopCriterionThresholdsText
    {
        get { return _stopCriterionThresholdsText; }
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
        get { return _stopCriterionDurationMin; }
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
        get { return _stopCriterionDurationMax; }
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
        get { return _selectedStopCriterionUnit; }
        set
        {
            if (_selectedStopCriterionUnit != value)
            {
                _selectedStopCriterionUnit = value;
                OnPropertyChanged(nameof(SelectedStopCriterionUnit));
                // Raises StopCriterionDuration as well, because the same number stands for a
                // different span under another unit.
                OnPropertyChanged(nameof(StopCriterionDuration));
            }
        }
    }

    #endregion Properties

    public override ContinuitySocket ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }

    /// <summary>
    /// Checks run in a fixed order and the first failure throws, so the exception names only the
    /// first invalid field. The high-versus-low comparison comes after both single-field checks, so
    /// it only parses texts already accepted as numbers.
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
        // An unticked field is skipped entirely, whatever its text holds.
        if (IsLowResistanceChecked && LowResistanceValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitResistance, Resources.ContinuitySocket),
                SingleTestType.ContinuitySocket);
        }
    }

    private bool LowResistanceValueIsInvalid()
    {
        // Invalid if the text is not a positive double, or if it is a double outside the limits
        // cached for the selected current.
        return FieldValidator.InputIsNotAPositiveDouble(LowResistanceValue) ||
               FieldValidator.InputIsDoubleAndOutOfRange(LowResistanceValue, ResistanceThresholdMin, ResistanceThresholdMax);
    }

    private void ValidateHighResistanceValue()
    {
        if (IsHighResistanceChecked && HighResistanceValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitResistance, Resources.ContinuitySocket),
                SingleTestType.ContinuitySocket);
        }
    }

    private bool HighResistanceValueIsInvalid()
    {
        return FieldValidator.InputIsNotAPositiveDouble(HighResistanceValue) ||
               FieldValidator.InputIsDoubleAndOutOfRange(HighResistanceValue, ResistanceThresholdMin, ResistanceThresholdMax);
    }

    private void ValidateHighValueGreaterThanLow()
    {
        // Equal values are rejected as well. Low 5 with high 5 throws, while low 5 with high 5.1
        // passes.
        if (IsLowResistanceChecked && IsHighResistanceChecked && LowResistanceValue.ToDouble() >= HighResistanceValue.ToDouble())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitResistance, Resources.LowLimitResistance, Resources.ContinuitySocket),
                SingleTestType.ContinuitySocket);
        }
    }

    private void ValidateCompensationResistanceValue()
    {
        if (IsCompensationResistanceChecked && CompensationResistanceValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.CompensationResistance, Resources.ContinuitySocket),
                SingleTestType.ContinuitySocket);
        }
    }

    private bool CompensationResistanceValueIsInvalid()
    {
        // Uses the compensation limits rather than the resistance limits, although both come from
        // the same current selection.
        return FieldValidator.InputIsNotAPositiveDouble(CompensationResistanceValue) ||
               FieldValidator.InputIsDoubleAndOutOfRange(CompensationResistanceValue, CompensationResistanceThresholdMin, CompensationResistanceThresholdMax);
    }

    private void ValidateStopCriterionDuration()
    {
        if (IsDurationChecked && StopCriterionDurationIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.ContinuitySocket),
                SingleTestType.ContinuitySocket);
        }
    }

    private bool StopCriterionDurationIsInvalid()
    {
        // Empty or whitespace text fails before any parsing.
        if (string.IsNullOrWhiteSpace(StopCriterionDuration)) return true;

        if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration)) return true;

        // A valid count is turned into a TimeSpan using the selected unit, then range-checked. The
        // same number can therefore pass in one unit and fail in another.
        return FieldValidator.TimeSpanIsOutOfRange(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit),
                                                   StopCriterionDurationMin,
                                                   StopCriterionDurationMax);
    }

    private ContinuitySocket GetModelFromProperties()
    {
        // Each optional value becomes Nothing when its checkbox is off. The current and the
        // stop-criterion type can still throw here.
        return new ContinuitySocket(GetSelectedNominalCurrent(),
                                    GetLowResistanceValue(),
                                    GetHighResistanceValue(),
                                    GetCompensationResistanceValue(),
                                    GetStopCriterionDuration(),
                                    GetStopCriterionType());
    }

    private NominalCurrent GetSelectedNominalCurrent()
    {
        // The first true flag wins. With no flag set, the error reports the resistance-thresholds
        // field as invalid.
        if (Is100mASelected) return NominalCurrent._100mA;
        if (Is200mASelected) return NominalCurrent._200mA;
        if (Is10ASelected) return NominalCurrent._10A;

        throw new InvalidSingleTestTypeInputException(
            string.Format(Resources.InvalidFieldInSingleTest, Resources.Resistance_Thresholds, Resources.ContinuitySocket),
            SingleTestType.ContinuitySocket);
    }

    private Maybe<double> GetLowResistanceValue()
    {
        // The checkbox decides whether a value is present, and the text is parsed only when it is
        // ticked.
        return IsLowResistanceChecked ? Maybe<double>.From(LowResistanceValue.ToDouble()) : Maybe<double>.Nothing;
    }

    private Maybe<double> GetHighResistanceValue()
    {
        return IsHighResistanceChecked ? Maybe<double>.From(HighResistanceValue.ToDouble()) : Maybe<double>.Nothing;
    }

    private Maybe<double> GetCompensationResistanceValue()
    {
        return IsCompensationResistanceChecked ? Maybe<double>.From(CompensationResistanceValue.ToDouble()) : Maybe<double>.Nothing;
    }

    private Maybe<TimeSpan> GetStopCriterionDuration()
    {
        // Presence follows the text, not IsDurationChecked. In Manual mode
        // SetStopCriterionDuration has already emptied the text, which yields Nothing.
        return !string.IsNullOrWhiteSpace(StopCriterionDuration)
            ? Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit))
            : Maybe<TimeSpan>.Nothing;
    }

    private StopCriterionType GetStopCriterionType()
    {
        // Duration takes precedence if both flags are set, and having neither set throws.
        if (IsDurationChecked) return StopCriterionType.Timer;
        if (IsManualChecked) return StopCriterionType.Manual;

        throw new InvalidSingleTestTypeInputException(
            string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.ContinuitySocket),
            SingleTestType.ContinuitySocket);
    }

    public override void ResetProperties()
    {
        // Setters act only on change, so each flag that flips here triggers a threshold
        // recomputation. Example: moving from a 100 mA model to a 200 mA one first clears the
        // texts, because no flag is set, then computes the 200 mA limits.
        Is100mASelected = continuitySocket.SelectedNominalCurrent == NominalCurrent._100mA;
        Is200mASelected = continuitySocket.SelectedNominalCurrent == NominalCurrent._200mA;
        Is10ASelected = continuitySocket.SelectedNominalCurrent == NominalCurrent._10A;

        // Each checkbox is set before its text, so the setter's clearing or focusing runs first
        // and the text assigned afterwards is kept.
        IsLowResistanceChecked = continuitySocket.LowResistance.HasValue;
        LowResistanceValue = continuitySocket.LowResistance.HasValue ? continuitySocket.LowResistance.Value.ToNonScientificString() : string.Empty;

        IsHighResistanceChecked = continuitySocket.HighResistance.HasValue;
        HighResistanceValue = continuitySocket.HighResistance.HasValue ? continuitySocket.HighResistance.Value.ToNonScientificString() : string.Empty;

        IsCompensationResistanceChecked = continuitySocket.CompensationResistance.HasValue;
        CompensationResistanceValue = continuitySocket.CompensationResistance.HasValue ? continuitySocket.CompensationResistance.Value.ToNonScientificString() : string.Empty;

        FillStopCriterionFromTimeSpan();
        // Unit choices for the stop-criterion dropdown, taken from TimeFormatProvider.
        TimeUnits = TimeFormatProvider.GetTimeUnits();

        // Forces focus back to the low field, overriding any focus the checkbox setters chose
        // above.
        FocusedElement = ContinuitySocketFocusField.LowResistance;
    }

    private void SetLowResistanceValue()
    {
        // Unticking clears the text, so a stale value is not shown again when the box is
        // re-ticked.
        if (IsLowResistanceChecked) FocusedElement = ContinuitySocketFocusField.LowResistance;
        else LowResistanceValue = string.Empty;
    }

    private void SetHighResistanceValue()
    {
        if (IsHighResistanceChecked) FocusedElement = ContinuitySocketFocusField.HighResistance;
        else HighResistanceValue = string.Empty;
    }

    private void SetCompensationResistanceValue()
    {
        if (IsCompensationResistanceChecked) FocusedElement = ContinuitySocketFocusField.CompensationResistance;
        else CompensationResistanceValue = string.Empty;
    }

    private void SetStopCriterionDuration()
    {
        // The two checks are independent. Manual clears the text and Duration moves focus, while
        // unticking Duration alone leaves the text unchanged.
        if (IsManualChecked) StopCriterionDuration = string.Empty;
        if (IsDurationChecked) FocusedElement = ContinuitySocketFocusField.StopCriterion;
    }

    private void FillStopCriterionFromTimeSpan()
    {
        if (continuitySocket.StopCriterionDuration.HasValue)
        {
            // Duration is ticked before Manual is unticked, and the text is written last, so
            // neither setter's side effect can wipe it.
            IsDurationChecked = true;
            IsManualChecked = false;
            // TimeFormatProvider splits the model's span into a whole number and a unit string.
            // The unit is set before the number.
            var (intValue, strUnit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(continuitySocket.StopCriterionDuration.Value);
            SelectedStopCriterionUnit = strUnit;
            StopCriterionDuration = intValue.ToString();
        }
        else
        {
            IsDurationChecked = false;
            // Ticking Manual already empties the text through SetStopCriterionDuration. The unit
            // defaults to the localized minutes abbreviation.
            IsManualChecked = true;
            StopCriterionDuration = string.Empty;
            SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
        }
        // The range and its message come from the model in both branches.
        StopCriterionDurationMin = continuitySocket.StopCriterionDurationMin;
        StopCriterionDurationMax = continuitySocket.StopCriterionDurationMax;
        StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
    }

    /// <summary>
    /// Runs on every nominal-current change and refreshes both limit sets together.
    /// </summary>
    private void ResetThresholdsTexts()
    {
        SetResistanceThresholdsText();
        SetCompensationResistanceThresholdsText();
    }

    private void SetResistanceThresholdsText()
    {
        var min = GetResistanceThresholdMin();
        var max = GetResistanceThresholdMax();
        // Limits are cached only when a current is selected. Otherwise only the text is cleared
        // and the previous Min and Max remain.
        if (min.HasValue && max.HasValue)
        {
            ResistanceThresholdMin = min.Value;
            ResistanceThresholdMax = max.Value;
            // Formats min, max and the ohm symbol through a localized bracketed pattern.
            ResistanceThresholdValuesText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, ResistanceThresholdMin, ResistanceThresholdMax, Resources.OhmSymbol);
        }
        else
        {
            ResistanceThresholdValuesText = string.Empty;
        }
        // Notifies the label and both resistance fields so their bindings re-read them against the
        // new limits.
        OnPropertyChanged(nameof(ResistanceThresholdsText));
        OnPropertyChanged(nameof(LowResistanceValue));
        OnPropertyChanged(nameof(HighResistanceValue));
    }

    private Maybe<double> GetResistanceThresholdMin()
    {
        NominalCurrent nominalCurrent;
        // Same first-true order as GetSelectedNominalCurrent. Returns Nothing when no current flag
        // is set.
        if (Is100mASelected) nominalCurrent = NominalCurrent._100mA;
        else if (Is200mASelected) nominalCurrent = NominalCurrent._200mA;
        else if (Is10ASelected) nominalCurrent = NominalCurrent._10A;
        else return Maybe<double>.Nothing;

        return Maybe<double>.From(continuitySocket.GetResistanceThresholdMinFor(nominalCurrent));
    }

    private Maybe<double> GetResistanceThresholdMax()
    {
        NominalCurrent nominalCurrent;
        if (Is100mASelected) nominalCurrent = NominalCurrent._100mA;
        else if (Is200mASelected) nominalCurrent = NominalCurrent._200mA;
        else if (Is10ASelected) nominalCurrent = NominalCurrent._10A;
        else return Maybe<double>.Nothing;

        return Maybe<double>.From(continuitySocket.GetResistanceThresholdMaxFor(nominalCurrent));
    }

    private void SetCompensationResistanceThresholdsText()
    {
        var min = GetCompensationResistanceThresholdMin();
        var max = GetCompensationResistanceThresholdMax();
        if (min.HasValue && max.HasValue)
        {
            CompensationResistanceThresholdMin = min.Value;
            CompensationResistanceThresholdMax = max.Value;
            // Uses the pattern without brackets, unlike the resistance text.
            CompensationResistanceThresholdsText = string.Format(Resources.BetweenXandYWithUnit, CompensationResistanceThresholdMin, CompensationResistanceThresholdMax, Resources.OhmSymbol);
        }
        else
        {
            CompensationResistanceThresholdsText = string.Empty;
        }
        // Raised explicitly even when the text did not change, together with the compensation
        // field.
        OnPropertyChanged(nameof(CompensationResistanceThresholdsText));
        OnPropertyChanged(nameof(CompensationResistanceValue));
    }

    private Maybe<double> GetCompensationResistanceThresholdMin()
    {
        NominalCurrent nominalCurrent;
        if (Is100mASelected) nominalCurrent = NominalCurrent._100mA;
        else if (Is200mASelected) nominalCurrent = NominalCurrent._200mA;
        else if (Is10ASelected) nominalCurrent = NominalCurrent._10A;
        else return Maybe<double>.Nothing;

        return Maybe<double>.From(continuitySocket.GetCompensationResistanceThresholdMinFor(nominalCurrent));
    }

    private Maybe<double> GetCompensationResistanceThresholdMax()
    {
        NominalCurrent nominalCurrent;
        if (Is100mASelected) nominalCurrent = NominalCurrent._100mA;
        else if (Is200mASelected) nominalCurrent = NominalCurrent._200mA;
        else if (Is10ASelected) nominalCurrent = NominalCurrent._10A;
        else return Maybe<double>.Nothing;

        return Maybe<double>.From(continuitySocket.GetCompensationResistanceThresholdMaxFor(nominalCurrent));
    }

    public override void UpdateWith(ContinuitySocket continuitySocket)
    {
        // Replaces the source model and refills every property from it. Flags that keep their
        // value fire no setter side effects.
        this.continuitySocket = continuitySocket;
        ResetProperties();
    }

    /// <summary>
    /// Identifies which input the view should focus. It is set by the checkbox setters and by
    /// ResetProperties.
    /// </summary>
    public enum ContinuitySocketFocusField
    {
        None,
        LowResistance,
        HighResistance,
        CompensationResistance,
        StopCriterion
    }
}

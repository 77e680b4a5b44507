/*
 * Edits a LeakageDifferentialSocket test as bindable text and checkbox fields, then validates the
 * edits and builds a new model from them. The constructor and UpdateWith call ResetProperties,
 * whose Fill methods copy the stored model into the properties. User edits go through property
 * setters, and several of those call Set helpers that clear dependent text, move focus or enable
 * the delay input. ToModel runs Validate and then GetModelFromProperties, and throws on the first
 * invalid field. Currents are shown in milliamperes but stored in amperes, the delay is edited as
 * seconds, and the stop duration is an integer plus a selected time unit.
 */
using Common;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using System;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Common.Helpers;
using Presentation.ViewModel.Languages;
using System.Collections.Generic;

namespace Presentation.ViewModel.ViewModels;

public class LeakageDifferentialSocketViewModel : SingleTestViewModel<LeakageDifferentialSocket>
{
	/// <summary>
	/// Identifies which input the view should focus; the Set helpers and ResetProperties assign it
	/// when an option is switched on or the form is reset.
	/// </summary>
	public enum LeakageDifferentialSocketFocusField
	{
		None,
		LowThresholdCurrent,
		HighThresholdCurrent,
		Delay,
		StopCriterion,
	}

	/// <summary>
	/// The model that the Fill methods read from; UpdateWith replaces it, and ToModel always builds
	/// a new instance instead of changing this one.
	/// </summary>
	LeakageDifferentialSocket leakageDifferentialSocket;

    public LeakageDifferentialSocketViewModel(string title, string iconFileName, LeakageDifferentialSocket leakageDifferentialSocket, string information = "")
        : base(title, iconFileName, information)
    {
		// Rejects a null model here because ResetProperties, called next, reads its members
		// straight away.
		this.leakageDifferentialSocket = leakageDifferentialSocket ?? throw new ArgumentNullException(nameof(leakageDifferentialSocket));

        ResetProperties();
    }

    #region Properties
    /// <summary>
    /// Localized label strings read from Resources on every get; they have no backing field and
    /// raise no change notification.
    /// </summary>
    public string CurrentText => Resources.Current;

    public string LimitsText => Resources.Limits;

    public string IUpperCaseText => Resources.CurrentSymbolUpperCase;

    public string LowUpperCaseText => Resources.Low.ToUpper();

    public string HighUpperCaseText => Resources.High.ToUpper();

    public string AndLowerCaseText => Resources.AndLowerCase;

    public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;

    public string StopCriterionText => Resources.StopCriterion;

    public string AutomaticText => Resources.Automatic;

    public string DurationText => Resources.Duration;

    public string ManualText => Resources.Manual;

    public string LN_InversionText => Resources.LN_Inversion;

    public string EnabledText => Resources.Enabled;

    public string DisabledText => Resources.Disabled;

    public string DelayText => Resources.Delay;

    public string SecondsAbbreviationText => Resources.SecondsAbbreviation;

    public string SecondsText => Resources.Seconds;

    /// <summary>
    /// Assigned once per ResetProperties from TimeFormatProvider; the private setter raises no
    /// change notification.
    /// </summary>
    public IEnumerable<string> TimeUnits { get; private set; }

	/// <summary>
	/// Raises a change notification only on a real change, so assigning the same field again does
	/// not notify the view a second time.
	/// </summary>
	LeakageDifferentialSocketFocusField _focusedElement;
	public LeakageDifferentialSocketFocusField FocusedElement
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

	string _ThresholdsText;
	public string ThresholdsText
	{
		get => _ThresholdsText;
		set
		{
			if (_ThresholdsText != value)
			{
				_ThresholdsText = value;
				OnPropertyChanged(nameof(ThresholdsText));
			}
		}
	}

	/// <summary>
	/// Lower bound of the accepted current range in mA; FillLowThresholdCurrentFields sets it to 0,
	/// and both current validations use it.
	/// </summary>
	double _ThresholdCurrentMinInmA;
	public double ThresholdCurrentMinInmA
	{
		get => _ThresholdCurrentMinInmA;
		set
		{
			if (_ThresholdCurrentMinInmA != value)
			{
				_ThresholdCurrentMinInmA = value;
				OnPropertyChanged(nameof(ThresholdCurrentMinInmA));
			}
		}
	}

	/// <summary>
	/// Upper bound of the accepted current range in mA; FillLowThresholdCurrentFields sets it to 50
	/// for both the low and high validations.
	/// </summary>
	double _ThresholdCurrentMaxInmA;
	public double ThresholdCurrentMaxInmA
	{
		get => _ThresholdCurrentMaxInmA;
		set
		{
			if (_ThresholdCurrentMaxInmA != value)
			{
				_ThresholdCurrentMaxInmA = value;
				OnPropertyChanged(nameof(ThresholdCurrentMaxInmA));
			}
		}
	}

	bool _isLowThresholdCurrentChecked;
	/// <summary>
	/// Checking this moves focus to the low current input, and unchecking it empties the value text
	/// through SetLowThresholdCurrentValue.
	/// </summary>
	public bool IsLowThresholdCurrentChecked
	{
		get => _isLowThresholdCurrentChecked;
		set
		{
			if (_isLowThresholdCurrentChecked != value)
			{
				_isLowThresholdCurrentChecked = value;
				OnPropertyChanged(nameof(IsLowThresholdCurrentChecked));
				SetLowThresholdCurrentValue();
			}
		}
	}

	/// <summary>
	/// Held as raw text in mA, so any input is accepted here; it is parsed and range-checked only
	/// in ValidateLowThresholdCurrentValue.
	/// </summary>
	string _LowThresholdCurrentValueInmA;
	public string LowThresholdCurrentValueInmA
	{
		get => _LowThresholdCurrentValueInmA;
		set
		{
			if (_LowThresholdCurrentValueInmA != value)
			{
				_LowThresholdCurrentValueInmA = value;
				OnPropertyChanged(nameof(LowThresholdCurrentValueInmA));
			}
		}
	}

	bool _isHighThresholdCurrentChecked;
	public bool IsHighThresholdCurrentChecked
	{
		get => _isHighThresholdCurrentChecked;
		set
		{
			if (_isHighThresholdCurrentChecked != value)
			{
				_isHighThresholdCurrentChecked = value;
				OnPropertyChanged(nameof(IsHighThresholdCurrentChecked));
				SetHighThresholdCurrentValue();
			}
		}
	}

	string _HighThresholdCurrentValueInmA;
	public string HighThresholdCurrentValueInmA
	{
		get => _HighThresholdCurrentValueInmA;
		set
		{
			if (_HighThresholdCurrentValueInmA != value)
			{
				_HighThresholdCurrentValueInmA = value;
				OnPropertyChanged(nameof(HighThresholdCurrentValueInmA));
				// Also raises a notification for the low value, so bindings on the low field
				// re-read it whenever the high value changes.
				OnPropertyChanged(nameof(LowThresholdCurrentValueInmA));
			}
		}
	}

	string _stopCriterionDuration;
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

	string _stopCriterionThresholdsText;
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

	TimeSpan _stopCriterionDurationMin;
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

	TimeSpan _stopCriterionDurationMax;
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
	/// Holds a unit string from TimeUnits; changing it also notifies StopCriterionDuration because
	/// the same number stands for a different span under another unit.
	/// </summary>
	string _selectedStopCriterionUnit;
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

	bool _isAutomaticChecked;
	/// <summary>
	/// Automatic, Duration and Manual act as one radio group, and each setter calls
	/// SetStopCriterionDuration so the duration text and focus follow the selection.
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

	bool _isDurationChecked;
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

	bool _isManualChecked;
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

	bool _isDelayEnabled;
	/// <summary>
	/// Driven only by SetDelayEnable from the L-N inversion selection, not by the delay checkbox.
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

	bool _isDelayChecked;
	/// <summary>
	/// Checking this moves focus to the delay input, and unchecking it clears DelayInSeconds
	/// through SetDelay.
	/// </summary>
	public bool IsDelayChecked
	{
		get => _isDelayChecked;
		set
		{
			if (_isDelayChecked != value)
			{
				_isDelayChecked = value;
				OnPropertyChanged(nameof(IsDelayChecked));
				SetDelay();
			}
		}
	}

	string _delayInSeconds;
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

	string _delayThresholdsText;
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

	TimeSpan _delayMin;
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

	TimeSpan _delayMax;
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

	bool _isLNInversionEnabledSelected;
	/// <summary>
	/// The Enabled and Disabled selections are two separate flags, and each setter calls
	/// SetDelayEnable, which enables or disables and clears the delay.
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

	bool _isLNInversionDisabledSelected;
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
	#endregion

	/// <summary>
	/// Throws InvalidSingleTestTypeInputException when any field fails, so a model is built only
	/// from input that passed every check.
	/// </summary>
	public override LeakageDifferentialSocket ToModel()
	{
		Validate();
		return GetModelFromProperties();
	}

	#region Validations
	/// <summary>
	/// The checks run in this order and the first failure throws, so the message names only the
	/// earliest invalid field; the high-greater-than-low check comes after both single checks, so
	/// it parses values that already passed them.
	/// </summary>
	private void Validate()
    {
		ValidateLowThresholdCurrentValue();
		ValidateHighThresholdCurrentValue();
		ValidateHighValueGreaterThanLow();
		ValidateDelay();
		ValidateStopCriterionDuration();
	}

	#region Validate low threshold current
	private void ValidateLowThresholdCurrentValue()
	{
		if (IsLowThresholdCurrentChecked && LowThresholdCurrentValueIsInvalid())
			throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.LowLimitIntensity, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
	}

	/// <summary>
	/// The value must first pass the positive-number check and is then tested against the 0 to 50
	/// mA range; for example, an input of "60" is out of range.
	/// </summary>
	private bool LowThresholdCurrentValueIsInvalid()
	{
		if (FieldValidator.InputIsNotAPositiveDouble(LowThresholdCurrentValueInmA))
			return true;

		return FieldValidator.IsOutOfRange(LowThresholdCurrentValueInmA.ToDouble(), ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA);
	}
	#endregion
	#region Validate high threshold current
	private void ValidateHighThresholdCurrentValue()
	{
		if (IsHighThresholdCurrentChecked && HighThresholdCurrentValueIsInvalid())
			throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitIntensity, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
	}

    private bool HighThresholdCurrentValueIsInvalid()
	{
		if (FieldValidator.InputIsNotAPositiveDouble(HighThresholdCurrentValueInmA))
			return true;

		return FieldValidator.IsOutOfRange(HighThresholdCurrentValueInmA.ToDouble(), ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA);
	}
	#endregion
	#region Validate high threshold value greater than low threshold value
	/// <summary>
	/// Runs only when both limits are checked, and equal values are rejected as well: low "10" with
	/// high "10" throws because 10 &gt;= 10.
	/// </summary>
	private void ValidateHighValueGreaterThanLow()
	{
		if (IsLowThresholdCurrentChecked && IsHighThresholdCurrentChecked)
		{
			var low = LowThresholdCurrentValueInmA.ToDouble();
			var high = HighThresholdCurrentValueInmA.ToDouble();

			if (low >= high)
				throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitIntensity, Resources.LowLimitIntensity, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
		}
	}
	#endregion
	#region Validate stop criterion duration
	private void ValidateStopCriterionDuration()
	{
		if (IsDurationChecked && StopCriterionDurationIsInvalid())
			throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.StopCriterion, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
	}

	/// <summary>
	/// Empty text counts as invalid here because a duration is required when Duration is checked;
	/// otherwise the integer is combined with the selected unit and compared with the model's
	/// duration bounds.
	/// </summary>
	private bool StopCriterionDurationIsInvalid()
	{
		if (string.IsNullOrWhiteSpace(StopCriterionDuration))
			return true;

		if (FieldValidator.InputIsNotAPositiveInteger(StopCriterionDuration))
			return true;

		var timeSpan = TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit);
		return FieldValidator.TimeSpanIsOutOfRange(timeSpan, StopCriterionDurationMin, StopCriterionDurationMax);
	}
	#endregion
	#region Validate delay
	private void ValidateDelay()
	{
		if (IsDelayChecked && DelayIsInvalid())
			throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Delay, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
	}

	/// <summary>
	/// Parses the text as seconds, so "1.5" becomes a 1.5 second TimeSpan, which must lie within
	/// DelayMin and DelayMax.
	/// </summary>
	private bool DelayIsInvalid()
	{
		if (string.IsNullOrWhiteSpace(DelayInSeconds))
			return true;

		if (FieldValidator.InputIsNotAPositiveDouble(DelayInSeconds))
			return true;

		var delay = TimeSpan.FromSeconds(DelayInSeconds.ToDouble());
		return FieldValidator.TimeSpanIsOutOfRange(delay, DelayMin, DelayMax);
	}
	#endregion
	#endregion

	#region GetModelFromProperties
	private LeakageDifferentialSocket GetModelFromProperties()
	{
		return new LeakageDifferentialSocket(
			GetLowThresholdCurrentValueInA(),
			GetHighThresholdCurrentValueInA(),
			GetStopCriterionType(),
			GetStopCriterionDuration(),
			GetDelay(),
			GetLN_Inversion()
		);
	}

	/// <summary>
	/// Converts mA text to amperes by dividing by 1000, so "30" gives 0.03; an unchecked limit
	/// gives Nothing and is not sent to the model.
	/// </summary>
	private Maybe<double> GetLowThresholdCurrentValueInA()
	{
		if (IsLowThresholdCurrentChecked)
			return Maybe<double>.From(LowThresholdCurrentValueInmA.ToDouble() / 1000);

		return Maybe<double>.Nothing;
	}

	private Maybe<double> GetHighThresholdCurrentValueInA()
	{
		if (IsHighThresholdCurrentChecked)
			return Maybe<double>.From(HighThresholdCurrentValueInmA.ToDouble() / 1000);

		return Maybe<double>.Nothing;
	}

	/// <summary>
	/// Returns a duration whenever the text is present, whatever criterion is selected; choosing
	/// Automatic or Manual empties the text through SetStopCriterionDuration.
	/// </summary>
	private Maybe<TimeSpan> GetStopCriterionDuration()
	{
		if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
			return Maybe<TimeSpan>.From(TimeFormatProvider.GetTimeSpanFromIntAndUnit(StopCriterionDuration.ToInt(), SelectedStopCriterionUnit));

		return Maybe<TimeSpan>.Nothing;
	}

	/// <summary>
	/// The checks follow a fixed priority (Automatic, then Timer, then Manual), and the method
	/// throws if none of the three flags is set.
	/// </summary>
	private StopCriterionType GetStopCriterionType()
	{
		if (IsAutomaticChecked)
			return StopCriterionType.Automatic;
		
		if (IsDurationChecked)
			return StopCriterionType.Timer;
		
		if (IsManualChecked)
			return StopCriterionType.Manual;

		throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Duration, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
	}
	
	/// <summary>
	/// Requires both the checkbox and non-empty text, so a checked but empty delay yields Nothing
	/// here; Validate rejects that case before this method is reached.
	/// </summary>
	private Maybe<TimeSpan> GetDelay()
	{
		if (IsDelayChecked && !string.IsNullOrWhiteSpace(DelayInSeconds))
			return Maybe<TimeSpan>.From(TimeSpan.FromSeconds(DelayInSeconds.ToDouble()));
		
		return Maybe<TimeSpan>.Nothing;
	}

	/// <summary>
	/// Throws when neither the Enabled nor the Disabled flag is set, because the model needs an
	/// explicit value.
	/// </summary>
	private bool GetLN_Inversion()
	{
		if (IsLNInversionEnabledSelected)
			return true;
		else if (IsLNInversionDisabledSelected)
			return false;
		
		throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.LN_Inversion, Resources.LeakageDifferentialSocket), SingleTestType.LeakageDifferentialSocket);
	}
	#endregion

	/// <summary>
	/// The Fill calls go through the property setters, so their side effects (clearing text, moving
	/// focus, disabling the delay) run along the way; FocusedElement is set last so those focus
	/// changes do not stick.
	/// </summary>
	public override void ResetProperties()
	{
		FillLowThresholdCurrentFields();
		FillHighThresholdCurrentFields();
		FillStopCriterionFields();
		FillDelay();
		FillLN_Inversion();

		TimeUnits = TimeFormatProvider.GetTimeUnits();
		FocusedElement = LeakageDifferentialSocketFocusField.LowThresholdCurrent;
	}

	private void FillLowThresholdCurrentFields()
	{
		// The checkbox is set before the value, because unchecking it empties the value text;
		// assigning the value afterwards keeps it from being wiped.
		IsLowThresholdCurrentChecked = leakageDifferentialSocket.LowThresholdCurrent.HasValue;
		if (leakageDifferentialSocket.LowThresholdCurrent.HasValue)
		{
			// Model amperes are shown in mA, so 0.03 A becomes 30, formatted without exponent
			// notation for the text box.
			var lowThresholdCurrentInmA = leakageDifferentialSocket.LowThresholdCurrent.Value * 1000;
            LowThresholdCurrentValueInmA = lowThresholdCurrentInmA.ToNonScientificString();
		}
		else
		{
			LowThresholdCurrentValueInmA = string.Empty;
		}

		// The range is fixed here instead of taken from the model, and the same bounds apply to
		// the high limit, which has no range assignment of its own.
		ThresholdCurrentMinInmA = 0;
		ThresholdCurrentMaxInmA = 50;
		ThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, ThresholdCurrentMinInmA, ThresholdCurrentMaxInmA, Resources.MilliAmpereAbbreviation);
	}

	private void FillHighThresholdCurrentFields()
	{
		IsHighThresholdCurrentChecked = leakageDifferentialSocket.HighThresholdCurrent.HasValue;
		if (leakageDifferentialSocket.HighThresholdCurrent.HasValue)
        {
			var highThresholdCurrentInmA = leakageDifferentialSocket.HighThresholdCurrent.Value * 1000;
			HighThresholdCurrentValueInmA = highThresholdCurrentInmA.ToNonScientificString();
		}
        else
        {
            HighThresholdCurrentValueInmA = string.Empty;
		}
	}

	private void FillStopCriterionFields()
	{
		// These three flags are set before the duration text because each setter may empty
		// StopCriterionDuration; filling the text afterwards keeps the model's value.
		IsDurationChecked = leakageDifferentialSocket.StopCriterionType == StopCriterionType.Timer;
		IsManualChecked = leakageDifferentialSocket.StopCriterionType == StopCriterionType.Manual;
		IsAutomaticChecked = leakageDifferentialSocket.StopCriterionType == StopCriterionType.Automatic;

		if (leakageDifferentialSocket.StopCriterionDuration.HasValue)
		{
			// The TimeSpan is split into an integer and a unit; the unit is assigned first so the
			// duration notification that follows matches it.
			var (duration, durationUnit) = TimeFormatProvider.GetIntAndUnitFromTimeSpan(leakageDifferentialSocket.StopCriterionDuration.Value);
			SelectedStopCriterionUnit = durationUnit;
			StopCriterionDuration = duration.ToString();
		}
		else
		{
			StopCriterionDuration = string.Empty;
            // With no stored duration, the unit selector defaults to minutes so the view still
            // shows a selected unit.
            SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
		}
        
        StopCriterionDurationMin = leakageDifferentialSocket.StopCriterionDurationMin;
		StopCriterionDurationMax = leakageDifferentialSocket.StopCriterionDurationMax;
		StopCriterionThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
	}

	private void FillDelay()
	{
		// The checkbox is set before the text for the same reason as the current fields:
		// unchecking empties DelayInSeconds.
		IsDelayChecked = leakageDifferentialSocket.Delay.HasValue;
		if (leakageDifferentialSocket.Delay.HasValue)
        {
			var delayInSeconds = leakageDifferentialSocket.Delay.Value.TotalSeconds;
			DelayInSeconds = delayInSeconds.ToNonScientificString();
		}
        else
        {
			DelayInSeconds = string.Empty;
		}

		DelayMin = leakageDifferentialSocket.DelayMin;
		DelayMax = leakageDifferentialSocket.DelayMax;
		DelayThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(DelayMin, DelayMax);
    }

	/// <summary>
	/// This runs after FillDelay, and selecting Disabled unchecks and empties the delay through
	/// SetDelayEnable, so a stored delay is not shown when L-N inversion is false.
	/// </summary>
	private void FillLN_Inversion()
	{
		IsLNInversionEnabledSelected = leakageDifferentialSocket.LN_Inversion;
        IsLNInversionDisabledSelected = !leakageDifferentialSocket.LN_Inversion;
    }

	private void SetLowThresholdCurrentValue()
    {
        if (IsLowThresholdCurrentChecked)
        {
            FocusedElement = LeakageDifferentialSocketFocusField.LowThresholdCurrent;
        }
		else
		{
            LowThresholdCurrentValueInmA = string.Empty;
        }
    }

	private void SetHighThresholdCurrentValue()
	{
		if (IsHighThresholdCurrentChecked)
		{
			FocusedElement = LeakageDifferentialSocketFocusField.HighThresholdCurrent;
		}
		else
		{
            HighThresholdCurrentValueInmA = string.Empty;
		}
	}

	/// <summary>
	/// Automatic and Manual do not use a duration, so the text is emptied for them; Duration only
	/// moves focus and keeps any text already typed.
	/// </summary>
	private void SetStopCriterionDuration()
    {
        if (IsAutomaticChecked || IsManualChecked)
        {
            StopCriterionDuration = string.Empty;
        }

        if (IsDurationChecked)
        {
            FocusedElement = LeakageDifferentialSocketFocusField.StopCriterion;
        }
    }

	private void SetDelay()
    {
        if (IsDelayChecked)
        {
            FocusedElement = LeakageDifferentialSocketFocusField.Delay;
		}
		else
        {
			DelayInSeconds = string.Empty;
		}
	}

	/// <summary>
	/// If neither flag is set, for example midway through FillLN_Inversion, the delay state is left
	/// as it is.
	/// </summary>
	private void SetDelayEnable()
    {
		if (IsLNInversionEnabledSelected)
		{
			IsDelayEnabled = true;
		}
		else if (IsLNInversionDisabledSelected)
		{
			IsDelayEnabled = false;
			IsDelayChecked = false;
			DelayInSeconds = string.Empty;
		}
    }

	/// <summary>
	/// Replaces the source model and re-fills every field, discarding any unsaved edits in the view
	/// model.
	/// </summary>
	public override void UpdateWith(LeakageDifferentialSocket leakageDifferentialSocket)
	{
		this.leakageDifferentialSocket = leakageDifferentialSocket;
		ResetProperties();
	}
}

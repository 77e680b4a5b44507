/*
 * Holds the editable text and check-box state for a leakage substitution single test, and converts
 * between that state and the domain model. ResetProperties copies the wrapped model into the
 * properties: currents go from amperes to milliampere text, and the stop duration is split into an
 * integer and a unit. ToModel validates the fields in a fixed order, throwing
 * InvalidSingleTestTypeInputException at the first bad one, and then builds a new model with
 * currents back in amperes. Check-box setters clear the related text or move FocusedElement, so a
 * bound view follows the user's choices. UpdateWith swaps the wrapped model and refills every
 * property.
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

public class LeakageSubstitutionViewModel : SingleTestViewModel<LeakageSubstitution>
{
	#region Fields

	/// <summary>
	/// Source of the values that ResetProperties copies into the properties; the constructor
	/// rejects null, and UpdateWith replaces it.
	/// </summary>
	private LeakageSubstitution leakageSubstitution;

	private LeakageSubstitutionFocusField _focusedElement;
	private string _ThresholdsText;
	/// <summary>
	/// Range bounds in milliamperes, fixed at 0 and 50 by FillLowThresholdCurrentFields and used to
	/// check both the low and the high value.
	/// </summary>
	private double _ThresholdCurrentMinInmA;
	private double _ThresholdCurrentMaxInmA;
	private bool _isLowThresholdCurrentChecked;
	/// <summary>
	/// Milliampere value as typed text; it is emptied whenever its check box is cleared.
	/// </summary>
	private string _LowThresholdCurrentValueInmA;
	private bool _isHighThresholdCurrentChecked;
	private string _HighThresholdCurrentValueInmA;

	private string _stopCriterionDuration;
	private string _stopCriterionThresholdsText;
	/// <summary>
	/// Allowed stop duration bounds, copied from the model and compared against the typed integer
	/// after it is converted with the selected unit.
	/// </summary>
	private TimeSpan _stopCriterionDurationMin;
	private TimeSpan _stopCriterionDurationMax;
	/// <summary>
	/// Unit symbol used with StopCriterionDuration in both directions of the TimeSpan conversion;
	/// defaults to the minutes abbreviation when the model has no duration.
	/// </summary>
	private string _selectedStopCriterionUnit;
	private bool _isAutomaticChecked;
	private bool _isDurationChecked;
	private bool _isManualChecked;

	#endregion

	public LeakageSubstitutionViewModel(string title, string iconFileName, LeakageSubstitution leakageSubstitution,
		string information = "")
		: base(title, iconFileName, information)
	{
		this.leakageSubstitution = leakageSubstitution ?? throw new ArgumentNullException(nameof(leakageSubstitution));
		// Runs only after the model field is set, because ResetProperties reads it.
		ResetProperties();
	}

	#region Display Properties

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

	/// <summary>
	/// Assigned in ResetProperties from TimeFormatProvider; it raises no change notification.
	/// </summary>
	public IEnumerable<string> TimeUnits { get; private set; }

	#endregion

	#region Model Properties

	public LeakageSubstitutionFocusField FocusedElement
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

	public bool IsLowThresholdCurrentChecked
	{
		get => _isLowThresholdCurrentChecked;
		set
		{
			if (_isLowThresholdCurrentChecked != value)
			{
				_isLowThresholdCurrentChecked = value;
				OnPropertyChanged(nameof(IsLowThresholdCurrentChecked));
				// Runs only on an actual change: checking moves focus to the low field, and
				// unchecking clears its text.
				SetLowThresholdCurrentValue();
			}
		}
	}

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

	public string HighThresholdCurrentValueInmA
	{
		get => _HighThresholdCurrentValueInmA;
		set
		{
			if (_HighThresholdCurrentValueInmA != value)
			{
				_HighThresholdCurrentValueInmA = value;
				OnPropertyChanged(nameof(HighThresholdCurrentValueInmA));
				// Also notifies LowThresholdCurrentValueInmA, so bindings on the low value re-read
				// it whenever the high value changes.
				OnPropertyChanged(nameof(LowThresholdCurrentValueInmA));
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
				// The duration text is re-announced because its meaning depends on the unit,
				// although the stored string itself is unchanged.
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
				// Each of the three stop-criterion setters calls SetStopCriterionDuration, so the
				// duration text and focus follow the newly checked option.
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

	#endregion

	#region Model properties

	/// <summary>
	/// Validation runs first, so a model is built only from fields that passed; any failure
	/// surfaces as an exception and no model is returned.
	/// </summary>
	public override LeakageSubstitution ToModel()
	{
		Validate();
		return GetModelFromProperties();
	}

	private void Validate()
	{
		ValidateLowThresholdCurrentValue();
		ValidateHighThresholdCurrentValue();
		ValidateHighValueGreaterThanLow();
		ValidateStopCriterionDuration();
	}

	private void ValidateLowThresholdCurrentValue()
	{
		if (IsLowThresholdCurrentChecked && LowThresholdCurrentValueIsInvalid())
		{
			throw new InvalidSingleTestTypeInputException(
				string.Format(Resources.InvalidFieldInSingleTest,
					Resources.LowLimitIntensity,
					Resources.LeakageSubstitution),
				SingleTestType.LeakageSubstitution);
		}
	}

	/// <summary>
	/// Text that FieldValidator does not accept as a positive double fails first; otherwise the
	/// parsed number is range-checked against the 0 and 50 mA bounds.
	/// </summary>
	private bool LowThresholdCurrentValueIsInvalid()
	{
		if (FieldValidator.InputIsNotAPositiveDouble(LowThresholdCurrentValueInmA))
		{
			return true;
		}

		return FieldValidator.IsOutOfRange(LowThresholdCurrentValueInmA.ToDouble(), ThresholdCurrentMinInmA,
			ThresholdCurrentMaxInmA);
	}

	private void ValidateHighThresholdCurrentValue()
	{
		if (IsHighThresholdCurrentChecked && HighThresholdCurrentValueIsInvalid())
		{
			throw new InvalidSingleTestTypeInputException(
				string.Format(Resources.InvalidFieldInSingleTest,
					Resources.HighLimitIntensity,
					Resources.LeakageSubstitution),
				SingleTestType.LeakageSubstitution);
		}
	}

	/// <summary>
	/// Uses the same bounds as the low value, so both limits share the 0 to 50 mA range.
	/// </summary>
	private bool HighThresholdCurrentValueIsInvalid()
	{
		if (FieldValidator.InputIsNotAPositiveDouble(HighThresholdCurrentValueInmA))
		{
			return true;
		}

		return FieldValidator.IsOutOfRange(HighThresholdCurrentValueInmA.ToDouble(), ThresholdCurrentMinInmA,
			ThresholdCurrentMaxInmA);
	}

	private void ValidateHighValueGreaterThanLow()
	{
		if (IsLowThresholdCurrentChecked && IsHighThresholdCurrentChecked)
		{
			var lowValue = LowThresholdCurrentValueInmA.ToDouble();
			var highValue = HighThresholdCurrentValueInmA.ToDouble();

			// Equal values are rejected too: a low limit of 10 and a high limit of 10 throws.
			if (lowValue >= highValue)
			{
				throw new InvalidSingleTestTypeInputException(
					string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest,
						Resources.HighLimitIntensity,
						Resources.LowLimitIntensity,
						Resources.LeakageSubstitution),
					SingleTestType.LeakageSubstitution);
			}
		}
	}

	private void ValidateStopCriterionDuration()
	{
		if (IsDurationChecked && StopCriterionDurationIsInvalid())
		{
			throw new InvalidSingleTestTypeInputException(
				string.Format(Resources.InvalidFieldInSingleTest,
					Resources.StopCriterion,
					Resources.LeakageSubstitution),
				SingleTestType.LeakageSubstitution);
		}
	}

	/// <summary>
	/// Three steps: blank text, then text that is not a positive integer, then the converted
	/// TimeSpan falling outside the min and max from the model.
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

		var stopCriterionDurationIntValue = StopCriterionDuration.ToInt();
		var stopCriterionTimeSpanValue =
			TimeFormatProvider.GetTimeSpanFromIntAndUnit(stopCriterionDurationIntValue, SelectedStopCriterionUnit);
		return FieldValidator.TimeSpanIsOutOfRange(stopCriterionTimeSpanValue, StopCriterionDurationMin,
			StopCriterionDurationMax);
	}

	private LeakageSubstitution GetModelFromProperties()
	{
		return new LeakageSubstitution(
			GetLowThresholdCurrentValueInA(),
			GetHighThresholdCurrentValueInA(),
			GetStopCriterionType(),
			GetStopCriterionDuration());
	}

	/// <summary>
	/// Converts milliamperes to amperes: the text "2.5" gives 0.0025. Returns Nothing when the box
	/// is unchecked, whatever the text holds.
	/// </summary>
	private Maybe<double> GetLowThresholdCurrentValueInA()
	{
		if (IsLowThresholdCurrentChecked)
		{
			return Maybe<double>.From(LowThresholdCurrentValueInmA.ToDouble() / 1000.0);
		}

		return Maybe<double>.Nothing;
	}

	private Maybe<double> GetHighThresholdCurrentValueInA()
	{
		if (IsHighThresholdCurrentChecked)
		{
			return Maybe<double>.From(HighThresholdCurrentValueInmA.ToDouble() / 1000.0);
		}

		return Maybe<double>.Nothing;
	}

	/// <summary>
	/// Returns a duration whenever the text is non-blank, not only when Duration is checked.
	/// Automatic and Manual keep the text empty through SetStopCriterionDuration.
	/// </summary>
	private Maybe<TimeSpan> GetStopCriterionDuration()
	{
		if (!string.IsNullOrWhiteSpace(StopCriterionDuration))
		{
			var stopCriterionDurationIntValue = StopCriterionDuration.ToInt();
			var value =
				TimeFormatProvider.GetTimeSpanFromIntAndUnit(stopCriterionDurationIntValue, SelectedStopCriterionUnit);
			return Maybe<TimeSpan>.From(value);
		}

		return Maybe<TimeSpan>.Nothing;
	}

	/// <summary>
	/// Checks the options in the order Automatic, Duration, Manual, so the first checked one wins.
	/// It throws when none is checked.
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
				Resources.Duration,
				Resources.LeakageSubstitution),
			SingleTestType.LeakageSubstitution);
	}

	#endregion

	/// <summary>
	/// The fill methods set check boxes, which can move focus through their setters. Focus is
	/// therefore reset to the low threshold at the end, after all fills.
	/// </summary>
	public override void ResetProperties()
	{
		FillLowThresholdCurrentFields();
		FillHighThresholdCurrentFields();
		FillStopCriterionFields();

		TimeUnits = TimeFormatProvider.GetTimeUnits();

		FocusedElement = LeakageSubstitutionFocusField.LowThresholdCurrent;
	}

	private void FillLowThresholdCurrentFields()
	{
		// The check state is set before the text, so the text assigned below is not cleared again
		// by the setter's side effect.
		IsLowThresholdCurrentChecked = leakageSubstitution.LowThresholdCurrent.HasValue;

		if (leakageSubstitution.LowThresholdCurrent.HasValue)
		{
			// Amperes to milliamperes: 0.0025 A gives 2.5, written without exponent notation as
			// "2.5".
			var lowThresholdInmA = leakageSubstitution.LowThresholdCurrent.Value * 1000;
			LowThresholdCurrentValueInmA = lowThresholdInmA.ToNonScientificString();
		}
		else
		{
			LowThresholdCurrentValueInmA = string.Empty;
		}

		// These fixed bounds are written here, and ThresholdsText is formatted from them for
		// display.
		ThresholdCurrentMinInmA = 0;
		ThresholdCurrentMaxInmA = 50;
		ThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets,
			ThresholdCurrentMinInmA,
			ThresholdCurrentMaxInmA,
			Resources.MilliAmpereAbbreviation);
	}

	private void FillHighThresholdCurrentFields()
	{
		IsHighThresholdCurrentChecked = leakageSubstitution.HighThresholdCurrent.HasValue;

		if (leakageSubstitution.HighThresholdCurrent.HasValue)
		{
			var highThresholdInmA = leakageSubstitution.HighThresholdCurrent.Value * 1000;
			HighThresholdCurrentValueInmA = highThresholdInmA.ToNonScientificString();
		}
		else
		{
			HighThresholdCurrentValueInmA = string.Empty;
		}
	}

	private void FillStopCriterionFields()
	{
		// Each assignment can trigger SetStopCriterionDuration, which may clear the text. The
		// duration text is written afterwards so the model's value survives.
		IsDurationChecked = leakageSubstitution.StopCriterionType == StopCriterionType.Timer;
		IsManualChecked = leakageSubstitution.StopCriterionType == StopCriterionType.Manual;
		IsAutomaticChecked = leakageSubstitution.StopCriterionType == StopCriterionType.Automatic;

		if (leakageSubstitution.StopCriterionDuration.HasValue)
		{
			// Splits the stored TimeSpan into an integer and a unit symbol, which the validation
			// and GetStopCriterionDuration later convert back with GetTimeSpanFromIntAndUnit.
			var (intValue, baseSymbol) =
				TimeFormatProvider.GetIntAndUnitFromTimeSpan(leakageSubstitution.StopCriterionDuration.Value);
			SelectedStopCriterionUnit = baseSymbol;
			StopCriterionDuration = intValue.ToString();
		}
		else
		{
			StopCriterionDuration = string.Empty;
			SelectedStopCriterionUnit = Resources.MinutesAbbreviation;
		}

		// The bounds come from the model, not from this view model, and also feed the displayed
		// thresholds message.
		StopCriterionDurationMin = leakageSubstitution.StopCriterionDurationMin;
		StopCriterionDurationMax = leakageSubstitution.StopCriterionDurationMax;
		StopCriterionThresholdsText =
			TimeFormatProvider.GetTimeThresholdsMessageFrom(StopCriterionDurationMin, StopCriterionDurationMax);
	}

	private void SetLowThresholdCurrentValue()
	{
		if (IsLowThresholdCurrentChecked)
		{
			FocusedElement = LeakageSubstitutionFocusField.LowThresholdCurrent;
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
			FocusedElement = LeakageSubstitutionFocusField.HighThresholdCurrent;
		}
		else
		{
			HighThresholdCurrentValueInmA = string.Empty;
		}
	}

	private void SetStopCriterionDuration()
	{
		// Automatic and Manual need no duration, so its text is cleared. Choosing Duration instead
		// moves focus to that field and leaves the text as it is.
		if (IsAutomaticChecked || IsManualChecked)
		{
			StopCriterionDuration = string.Empty;
		}

		if (IsDurationChecked)
		{
			FocusedElement = LeakageSubstitutionFocusField.StopCriterion;
		}
	}

	/// <summary>
	/// Replaces the wrapped model and rebuilds every property from it, discarding any unsaved
	/// edits.
	/// </summary>
	public override void UpdateWith(LeakageSubstitution leakageSubstitution)
	{
		this.leakageSubstitution = leakageSubstitution;
		ResetProperties();
	}

	/// <summary>
	/// Targets for FocusedElement; the code in this class never assigns None.
	/// </summary>
	public enum LeakageSubstitutionFocusField
	{
		None,
		LowThresholdCurrent,
		HighThresholdCurrent,
		StopCriterion
	}
}

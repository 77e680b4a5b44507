/*
 * Holds one validated set of settings for a clamp leakage test: an optional low and high threshold
 * current and a stop criterion with an optional duration. The constructor runs range, ordering and
 * duration checks before storing anything. Each failure logs a critical message and throws a
 * DomainException with localized text from Resources. CreateWithDefaults goes through the same
 * constructor, so its values are validated too.
 */
using System;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests;

public record LeakageDirectClamp
{
	private readonly Maybe<double> _LowThresholdCurrent;
	private readonly Maybe<double> _HighThresholdCurrent;
	private readonly StopCriterionType _StopCriterionType;
	private readonly Maybe<TimeSpan> _StopCriterionDuration;
	private const double DefaultLowThresholdCurrent = 0;
	private const double DefaultHighThresholdCurrent = 40;
	/// <summary>
	/// This inclusive range allows values from 0 to 40, and the default high threshold sits exactly
	/// on the upper edge.
	/// </summary>
	public const double ThresholdCurrentMin = 0;
	public const double ThresholdCurrentMax = 40;
	private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
	private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(5);
	private const int DefaultStopCriterionDurationInSeconds = 5;
	private const int StopCriterionDurationMinInSeconds = 3;
	private const int StopCriterionDurationMaxInSeconds = 599;

	public LeakageDirectClamp(
		Maybe<double> lowThresholdCurrentInA,
		Maybe<double> highThresholdCurrentInA,
		StopCriterionType stopCriterionType,
		Maybe<TimeSpan> stopCriterionDuration)
	{
		// All checks run before any field is assigned. The first failure, in the order low range,
		// high range, ordering, duration, stops construction.
		Validate(lowThresholdCurrentInA, highThresholdCurrentInA, stopCriterionType, stopCriterionDuration);
		_LowThresholdCurrent = lowThresholdCurrentInA ?? throw new ArgumentNullException(nameof(lowThresholdCurrentInA));
		_HighThresholdCurrent = highThresholdCurrentInA ?? throw new ArgumentNullException(nameof(highThresholdCurrentInA));
		_StopCriterionType = stopCriterionType;
		_StopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
	}

	private void Validate(Maybe<double> lowThresholdCurrentInA, Maybe<double> highThresholdCurrentInA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
	{
		ValidateLowThresholdCurrent(lowThresholdCurrentInA);
		ValidateHighThresholdCurrent(highThresholdCurrentInA);
		ValidateHighGreaterThanLow(lowThresholdCurrentInA, highThresholdCurrentInA);
		ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
	}

	private void ValidateLowThresholdCurrent(Maybe<double> LowThresholdCurrentInA)
	{
		ValidateWithinRange(LowThresholdCurrentInA, ThresholdCurrentMin, ThresholdCurrentMax, nameof(LowThresholdCurrentInA));
	}

	/// <summary>
	/// An empty value is skipped. Otherwise both ends are inclusive: 40 passes, 40.1 throws, and
	/// -0.1 throws.
	/// </summary>
	private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
	{
		if (value.HasValue)
		{
			if (value.Value < min || value.Value > max)
			{
				Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(LeakageDirectClamp)}. Value must be between {min} and {max}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
			}
		}
	}

		private void ValidateHighThresholdCurrent(Maybe<double> HighThresholdCurrentInA)
	{
		ValidateWithinRange(HighThresholdCurrentInA, ThresholdCurrentMin, ThresholdCurrentMax, nameof(HighThresholdCurrentInA));
	}

		/// <summary>
		/// The comparison uses &lt;=, so equal thresholds such as 10 and 10 are rejected. If either
		/// threshold is empty, no comparison is made.
		/// </summary>
		private static void ValidateHighGreaterThanLow(Maybe<double> lowThresholdCurrentInA, Maybe<double> highThresholdCurrentInA)
	{
		if (highThresholdCurrentInA.HasValue && lowThresholdCurrentInA.HasValue &&
			highThresholdCurrentInA.Value <= lowThresholdCurrentInA.Value)
		{
			Log.Critical($"High threshold current must be greater than low threshold current for {nameof(LeakageDirectClamp)}");
			throw new DomainException(Resources.HighIntensityMustBeGreaterThanLowIntensity);
		}
	}

	/// <summary>
	/// A duration is allowed only when the type is Timer. A Timer with an empty duration is still
	/// accepted.
	/// </summary>
	private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
	{
		if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
		{
			Log.Critical($"Stop criterion duration must be defined only for timer for {nameof(LeakageDirectClamp)}");
			throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
		}

		// These bounds are inclusive, so 3 s and 599 s are accepted while 2 s or 600 s throw.
		TimeSpan minDuration = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
		TimeSpan maxDuration = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

		if (stopCriterionDuration.HasValue)
		{
			if (stopCriterionDuration.Value < minDuration || stopCriterionDuration.Value > maxDuration)
			{
				Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(LeakageDirectClamp)}. Value must be between {minDuration} and {maxDuration}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, minDuration, maxDuration));
			}
		}
	}

	public Maybe<double> LowThresholdCurrent => _LowThresholdCurrent;

	public Maybe<double> HighThresholdCurrent => _HighThresholdCurrent;

	public StopCriterionType StopCriterionType => _StopCriterionType;

	public Maybe<TimeSpan> StopCriterionDuration => _StopCriterionDuration;

	/// <summary>
	/// These are derived from the same constants used in validation, so callers see the bounds that
	/// are actually enforced.
	/// </summary>
	public TimeSpan StopCriterionDurationMin =>
		TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);

	public TimeSpan StopCriterionDurationMax =>
		TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

	/// <summary>
	/// The defaults trace through validation as follows. Low 0 and high 40 are both within 0 to 40,
	/// and 40 &gt; 0. Timer with 5 s lies within 3 to 599 s, so construction succeeds.
	/// </summary>
	public static LeakageDirectClamp CreateWithDefaults()
	{
		var stopCriterionDurationDefault = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
		var lowThresholdCurrent = Maybe<double>.From(DefaultLowThresholdCurrent);
		var highThresholdCurrent = Maybe<double>.From(DefaultHighThresholdCurrent);
		var stopCriterionType = StopCriterionType.Timer;
		var stopCriterionDuration = Maybe<TimeSpan>.From(stopCriterionDurationDefault);

		return new LeakageDirectClamp(
			lowThresholdCurrent,
			highThresholdCurrent,
			stopCriterionType,
			stopCriterionDuration);
	}
}

/*
 * Holds one validated set of settings for a leakage test, made of two optional threshold currents,
 * a stop criterion with an optional duration, and an optional delay tied to an LN inversion flag.
 * The constructor runs every check before it stores anything, so an instance that exists has
 * passed all of them. Each failed check logs a critical message and throws a DomainException whose
 * text comes from Resources. CreateWithDefaults builds a default instance through that same
 * constructor, so the defaults are checked like any other input.
 */
using System;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests;

public record LeakageDifferentialSocket
{
	/// <summary>
	/// Each Maybe field may be empty, and an empty value skips its range check and, for the
	/// thresholds, the high-over-low check too.
	/// </summary>
	private readonly Maybe<double> _LowThresholdCurrent;
	private readonly Maybe<double> _HighThresholdCurrent;
	private readonly StopCriterionType _StopCriterionType;
	private readonly Maybe<TimeSpan> _StopCriterionDuration;
	private readonly Maybe<TimeSpan> _Delay;
	/// <summary>
	/// This flag decides whether _Delay may hold a value, as enforced in ValidateDelay.
	/// </summary>
	private readonly bool _LN_Inversion;
	private const double DefaultLowThresholdCurrent = 0;
	private const double DefaultHighThresholdCurrent = 0.05;
	private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
	private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(5);
	private const int DefaultStopCriterionDurationInSeconds = 5;
	private const int StopCriterionDurationMinInSeconds = 3;
	private const int StopCriterionDurationMaxInSeconds = 599;
	/// <summary>
	/// These are inclusive bounds shared by both thresholds, and they are public so callers can
	/// read the allowed range.
	/// </summary>
	public const double ThresholdCurrentMin = 0.0;
	public const double ThresholdCurrentMax = 0.05;
	/// <summary>
	/// TimeSpan.FromSeconds takes a double, so 0.5 becomes 500 ms.
	/// </summary>
	private const double DelayMinInSeconds = 0.5;
	private const double DelayMaxInSeconds = 5;
	/// <summary>
	/// The default delay must stay empty while DefaultLN_Inversion is false, because ValidateDelay
	/// rejects any delay when inversion is off.
	/// </summary>
	private static readonly Maybe<TimeSpan> DefaultDelay = Maybe<TimeSpan>.Nothing;
	private const bool DefaultLN_Inversion = false;

	public LeakageDifferentialSocket(
		Maybe<double> lowThresholdCurrentInA,
		Maybe<double> highThresholdCurrentInA,
		StopCriterionType stopCriterionType,
		Maybe<TimeSpan> stopCriterionDuration,
		Maybe<TimeSpan> delay,
		bool LN_Inversion)
	{
		// Validation comes before the assignments, so invalid input throws before any field is
		// set.
		Validate(lowThresholdCurrentInA, highThresholdCurrentInA, stopCriterionType, stopCriterionDuration, LN_Inversion, delay);
		_LowThresholdCurrent = lowThresholdCurrentInA ?? throw new ArgumentNullException(nameof(lowThresholdCurrentInA));
		_HighThresholdCurrent = highThresholdCurrentInA ?? throw new ArgumentNullException(nameof(highThresholdCurrentInA));
		_StopCriterionType = stopCriterionType;
		_StopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
		_Delay = delay ?? throw new ArgumentNullException(nameof(delay));
		_LN_Inversion = LN_Inversion;
	}

	/// <summary>
	/// The first failing check wins, in this order: low range, high range, ordering, duration,
	/// delay. For example, low 0.06 with high 0.01 reports the low range error, not the ordering
	/// one.
	/// </summary>
	private void Validate(Maybe<double> lowThresholdCurrentInA, Maybe<double> highThresholdCurrentInA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration, bool LN_Inversion, Maybe<TimeSpan> delay)
	{
		ValidateLowThresholdCurrent(lowThresholdCurrentInA);
		ValidateHighThresholdCurrent(highThresholdCurrentInA);
		ValidateHighGreaterThanLow(lowThresholdCurrentInA, highThresholdCurrentInA);
		ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
		ValidateDelay(LN_Inversion, delay);
	}

	private void ValidateLowThresholdCurrent(Maybe<double> LowThresholdCurrentInA)
	{
		ValidateWithinRange(LowThresholdCurrentInA, ThresholdCurrentMin, ThresholdCurrentMax, nameof(LowThresholdCurrentInA));
	}

	/// <summary>
	/// Both ends are inclusive, so 0.05 passes and 0.0501 fails. An empty value is not checked at
	/// all.
	/// </summary>
	private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
	{
		if (value.HasValue)
		{
			if (value.Value < min || value.Value > max)
			{
				Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(LeakageDifferentialSocket)}. Value must be between {min} and {max}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
			}
		}
	}

	private void ValidateHighThresholdCurrent(Maybe<double> HighThresholdCurrentInA)
	{
		ValidateWithinRange(HighThresholdCurrentInA, ThresholdCurrentMin, ThresholdCurrentMax, nameof(HighThresholdCurrentInA));
	}

		/// <summary>
		/// Equal values are rejected, so low 0.02 with high 0.02 throws. If either side is empty,
		/// no comparison is made.
		/// </summary>
		private static void ValidateHighGreaterThanLow(Maybe<double> lowThresholdCurrentInA, Maybe<double> highThresholdCurrentInA)
	{
		if (highThresholdCurrentInA.HasValue && lowThresholdCurrentInA.HasValue &&
			highThresholdCurrentInA.Value <= lowThresholdCurrentInA.Value)
		{
			Log.Critical($"High threshold current must be greater than low threshold current for {nameof(LeakageDifferentialSocket)}");
			throw new DomainException(Resources.HighIntensityMustBeGreaterThanLowIntensity);
		}
	}

	/// <summary>
	/// The type rule runs first, so a 700 s duration with a non-Timer type reports the type error
	/// rather than the range error. A Timer with no duration passes both checks.
	/// </summary>
	private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
	{
		if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
		{
			Log.Critical($"Stop criterion duration must be defined only for timer for {nameof(LeakageDifferentialSocket)}");
			throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
		}

		// The bounds are inclusive, so 3 s and 599 s are accepted while 2.9 s or 600 s throw.
		TimeSpan minDuration = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
		TimeSpan maxDuration = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

		if (stopCriterionDuration.HasValue)
		{
			if (stopCriterionDuration.Value < minDuration || stopCriterionDuration.Value > maxDuration)
			{
				Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(LeakageDifferentialSocket)}. Value must be between {minDuration} and {maxDuration}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, minDuration, maxDuration));
			}
		}
	}

	/// <summary>
	/// An empty delay passes whether inversion is on or off. A delay with a value needs inversion
	/// on and must lie between 0.5 s and 5 s inclusive.
	/// </summary>
	private void ValidateDelay(bool LN_Inversion, Maybe<TimeSpan> delay)
	{
		if (delay.HasValue && !LN_Inversion)
		{
			Log.Critical($"Delay can be defined only when LN inversion is enabled for {nameof(LeakageDifferentialSocket)}");
			throw new DomainException(Resources.DelayCanBeDefinedOnlyWhenLNInversionIsEnabled);
		}

		TimeSpan minDelay = TimeSpan.FromSeconds(DelayMinInSeconds);
		TimeSpan maxDelay = TimeSpan.FromSeconds(DelayMaxInSeconds);

		if (delay.HasValue)
		{
			if (delay.Value < minDelay || delay.Value > maxDelay)
			{
				Log.Critical($"Invalid delay value: {delay.Value} for {nameof(LeakageDifferentialSocket)}. Value must be between {minDelay} and {maxDelay}.");
				throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, delay.Value, minDelay, maxDelay));
			}
		}
	}

	public Maybe<double> LowThresholdCurrent => _LowThresholdCurrent;

	public Maybe<double> HighThresholdCurrent => _HighThresholdCurrent;

	public StopCriterionType StopCriterionType => _StopCriterionType;

	public Maybe<TimeSpan> StopCriterionDuration => _StopCriterionDuration;

	/// <summary>
	/// These are built from the private constants on every read, so they always match the bounds
	/// used in validation.
	/// </summary>
	public TimeSpan StopCriterionDurationMin =>
		TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);

	public TimeSpan StopCriterionDurationMax =>
		TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

	public Maybe<TimeSpan> Delay => _Delay;

	public TimeSpan DelayMin =>
		TimeSpan.FromSeconds(DelayMinInSeconds);

	public TimeSpan DelayMax =>
		TimeSpan.FromSeconds(DelayMaxInSeconds);

	public bool LN_Inversion => _LN_Inversion;

	/// <summary>
	/// The defaults trace through validation as follows. Low 0 and high 0.05 are both in range, and
	/// 0.05 &gt; 0. Timer with 5 s lies within 3 to 599 s. The delay is empty with inversion off,
	/// so the delay check passes.
	/// </summary>
	public static LeakageDifferentialSocket CreateWithDefaults()
	{
		var stopCriterionDurationDefault = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
		var lowThresholdCurrent = Maybe<double>.From(DefaultLowThresholdCurrent);
		var highThresholdCurrent = Maybe<double>.From(DefaultHighThresholdCurrent);
		var stopCriterionType = StopCriterionType.Timer;
		var stopCriterionDuration = Maybe<TimeSpan>.From(stopCriterionDurationDefault);
		var delay = DefaultDelay;
		var LN_Inversion = DefaultLN_Inversion;

		return new LeakageDifferentialSocket(
			lowThresholdCurrent,
			highThresholdCurrent,
			stopCriterionType,
			stopCriterionDuration,
			delay,
			LN_Inversion);
	}
}

/*
 * Holds the configuration of a power and leakage single test as an immutable record, and refuses
 * to build an instance whose settings break its rules. The constructor first passes every argument
 * to Validate, which calls the per-setting checks in a fixed order; it then null-checks the Maybe
 * arguments and stores them in readonly fields that the public properties expose unchanged.
 * Optional numeric limits are Maybe values: Nothing skips that check, while a present value must
 * lie in its inclusive range and, where paired, the high bound must exceed the low one. A failed
 * check writes a critical log entry and throws a DomainException with a localized message.
 * CreateWithDefaults builds a complete, valid configuration through the same constructor.
 */
using System;
using System.Linq;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;

namespace Domain.Models.SingleTests
{
	/// <summary>
	/// Being a record, two instances compare equal when all their private fields match, because the
	/// compiler-generated equality covers every instance field.
	/// </summary>
	public record PowerAndLeakage
	{
		/// <summary>
		/// Inclusive range, in amperes, that both the low and the high current limit must lie in
		/// when present.
		/// </summary>
		public const double CurrentLimitMin = 0;
		public const double CurrentLimitMax = 16;

		/// <summary>
		/// The default current limits span the whole allowed range, so a default instance sets no
		/// narrower bound than the range allows.
		/// </summary>
		private const double DefaultCurrentLimitLow = 0;
		private const double DefaultCurrentLimitHigh = 16;

		/// <summary>
		/// Inclusive range for the differential current limits, in amperes, so 0.05 is accepted and
		/// 0.051 is rejected.
		/// </summary>
		public const double CurrentLimitDiffMin = 0;
		public const double CurrentLimitDiffMax = 0.05;

		/// <summary>
		/// Default differential limits: the low value is 0.001 rather than 0, and it stays below
		/// the high value so the strict high-over-low check passes.
		/// </summary>
		private const double DefaultCurrentLimitDiffLow = 0.001;
		private const double DefaultCurrentLimitDiffHigh = 0.05;

		/// <summary>
		/// Inclusive active power range in watts; the defaults below use the full range.
		/// </summary>
		public const double ActivePowerThresholdMinInW = 00;
		public const double ActivePowerThresholdMaxInW = 7000;

		private const double DefaultActivePowerThresholdLowInW = 0;
		private const double DefaultActivePowerThresholdHighInW = 7000;

		/// <summary>
		/// Inclusive apparent power range in volt-amperes; the defaults below again use the full
		/// range.
		/// </summary>
		public const double ApparentPowerThresholdMinInVA = 00;
		public const double ApparentPowerThresholdMaxInVA = 7000;

		private const double DefaultApparentPowerThresholdLowInVA = 0;
		private const double DefaultApparentPowerThresholdHighInVA = 7000;

		/// <summary>
		/// The default stop criterion is Timer with 3 seconds, exactly the inclusive minimum, so it
		/// passes ValidateStopCriterionDuration.
		/// </summary>
		private const SingleTests.SharedTypes.StopCriterionType DefaultStopCriterionType = SingleTests.SharedTypes.StopCriterionType.Timer;
		private const int DefaultStopCriterionDurationInSeconds = 3;
		private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
		private const int StopCriterionDurationMinInSeconds = 3;
		private const int StopCriterionDurationMaxInSeconds = 180;

		/// <summary>
		/// A delay, when given, must lie between 0.5 and 5 seconds inclusive; by default no delay
		/// is given, which matches LN inversion being off by default.
		/// </summary>
		private const double DelayMinInSeconds = 0.5;
		private const double DelayMaxInSeconds = 5;
		private static readonly Maybe<TimeSpan> DefaultDelay = Maybe<TimeSpan>.Nothing;

		private const SingleTests.SharedTypes.TouchLeakageStandard DefaultStandard = SingleTests.SharedTypes.TouchLeakageStandard.Unweighted;

		/// <summary>
		/// Must stay false while DefaultDelay is Nothing consistent with ValidateDelay, which
		/// rejects a delay unless LN inversion is enabled.
		/// </summary>
		private const bool DefaultLN_Inversion = false;

		/// <summary>
		/// Nothing in any of these Maybe fields means that bound is not set; a present value has
		/// already passed its range and ordering checks.
		/// </summary>
		private readonly Maybe<double> currentLimitLowInA;
		private readonly Maybe<double> currentLimitHighInA;

		private readonly Maybe<double> currentLimitDiffLowInA;
		private readonly Maybe<double> currentLimitDiffHighInA;

		private readonly Maybe<double> activePowerThresholdLowInW;
		private readonly Maybe<double> activePowerThresholdHighInW;

		private readonly Maybe<double> apparentPowerThresholdLowInVA;
		private readonly Maybe<double> apparentPowerThresholdHighInVA;

		/// <summary>
		/// Decides whether stopCriterionDuration may hold a value: only Timer allows it.
		/// </summary>
		private readonly SingleTests.SharedTypes.StopCriterionType stopCriterionType;
		private readonly Maybe<TimeSpan> stopCriterionDuration;

		private readonly Maybe<TimeSpan> delay;

		private readonly SingleTests.SharedTypes.TouchLeakageStandard standard;

		private readonly bool lnInversion;

		/// <summary>
		/// Every argument is validated before any field is assigned, so a rejected configuration
		/// never produces an instance.
		/// </summary>
		public PowerAndLeakage(
			Maybe<double> currentLimitLowInA,
			Maybe<double> currentLimitHighInA,
			Maybe<double> currentLimitDiffLowInA,
			Maybe<double> currentLimitDiffHighInA,
			Maybe<double> activePowerThresholdLowInW,
			Maybe<double> activePowerThresholdHighInW,
			Maybe<double> apparentPowerThresholdLowInVA,
			Maybe<double> apparentPowerThresholdHighInVA,
			SingleTests.SharedTypes.StopCriterionType stopCriterionType,
			Maybe<TimeSpan> stopCriterionDuration,
			Maybe<TimeSpan> delay,
			SingleTests.SharedTypes.TouchLeakageStandard standard,
			bool LN_Inversion)
		{
			// Runs all rule checks; the first failure throws and leaves the later checks unrun.
			Validate(
				currentLimitLowInA,
				currentLimitHighInA,
				currentLimitDiffLowInA,
				currentLimitDiffHighInA,
				activePowerThresholdLowInW,
				activePowerThresholdHighInW,
				apparentPowerThresholdLowInVA,
				apparentPowerThresholdHighInVA,
				stopCriterionType,
				stopCriterionDuration,
				LN_Inversion,
				delay,
				standard);

			// The Maybe arguments themselves must not be null; absence is expressed by a Nothing
			// value instead.
			this.currentLimitLowInA = currentLimitLowInA ?? throw new ArgumentNullException(nameof(currentLimitLowInA));
			this.currentLimitHighInA = currentLimitHighInA ?? throw new ArgumentNullException(nameof(currentLimitHighInA));

			this.currentLimitDiffLowInA = currentLimitDiffLowInA ?? throw new ArgumentNullException(nameof(currentLimitDiffLowInA));
			this.currentLimitDiffHighInA = currentLimitDiffHighInA ?? throw new ArgumentNullException(nameof(currentLimitDiffHighInA));

			this.activePowerThresholdLowInW = activePowerThresholdLowInW ?? throw new ArgumentNullException(nameof(activePowerThresholdLowInW));
			this.activePowerThresholdHighInW = activePowerThresholdHighInW ?? throw new ArgumentNullException(nameof(activePowerThresholdHighInW));

			this.apparentPowerThresholdLowInVA = apparentPowerThresholdLowInVA ?? throw new ArgumentNullException(nameof(apparentPowerThresholdLowInVA));
			this.apparentPowerThresholdHighInVA = apparentPowerThresholdHighInVA ?? throw new ArgumentNullException(nameof(apparentPowerThresholdHighInVA));

			this.stopCriterionType = stopCriterionType;
			this.stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));

			this.delay = delay ?? throw new ArgumentNullException(nameof(delay));

			this.standard = standard;

			this.lnInversion = LN_Inversion;
		}

		/// <summary>
		/// Each range check runs before its paired ordering check, so an out-of-range value reports
		/// the range message even if the pair is also misordered.
		/// </summary>
		private void Validate(
			Maybe<double> currentLimitLowInA,
			Maybe<double> currentLimitHighInA,
			Maybe<double> currentLimitDiffLowInA,
			Maybe<double> currentLimitDiffHighInA,
			Maybe<double> activePowerThresholdLowInW,
			Maybe<double> activePowerThresholdHighInW,
			Maybe<double> apparentPowerThresholdLowInVA,
			Maybe<double> apparentPowerThresholdHighInVA,
			SingleTests.SharedTypes.StopCriterionType stopCriterionType,
			Maybe<TimeSpan> stopCriterionDuration,
			bool LN_Inversion,
			Maybe<TimeSpan> delay,
			SingleTests.SharedTypes.TouchLeakageStandard standard)
		{
			ValidateCurrentLimitLow(currentLimitLowInA);
			ValidateCurrentLimitHigh(currentLimitHighInA);
			ValidateHighGreaterThanLow(currentLimitLowInA, currentLimitHighInA);

			ValidateCurrentLimitDiffLow(currentLimitDiffLowInA);
			ValidateCurrentLimitDiffHigh(currentLimitDiffHighInA);
			ValidateDiffHighGreaterThanDiffLow(currentLimitDiffLowInA, currentLimitDiffHighInA);

			ValidateActivePowerThresholdLowInW(activePowerThresholdLowInW);
			ValidateActivePowerThresholdHighInW(activePowerThresholdHighInW);
			ValidateActivePowerHighGreaterThanActivePowerLow(activePowerThresholdLowInW, activePowerThresholdHighInW);

			ValidateApparentPowerThresholdLowInVA(apparentPowerThresholdLowInVA);
			ValidateApparentPowerThresholdHighInVA(apparentPowerThresholdHighInVA);
			ValidateApparentPowerHighGreaterThanApparentPowerLow(apparentPowerThresholdLowInVA, apparentPowerThresholdHighInVA);

			ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);

			ValidateDelay(LN_Inversion, delay);

			ValidateStandard(standard);
		}

		/// <summary>
		/// The name passed here appears only in the log text, not in the localized exception
		/// message.
		/// </summary>
		private void ValidateCurrentLimitLow(Maybe<double> CurrentLimitLowInA)
		{
			ValidateWithinRange(CurrentLimitLowInA, CurrentLimitMin, CurrentLimitMax, nameof(CurrentLimitLowInA));
		}

		/// <summary>
		/// Nothing passes without a check. Bounds are inclusive: with min 0 and max 16, a value of
		/// 16 passes and 16.5 logs, then throws with the value, min and max formatted into the
		/// resource message.
		/// </summary>
		private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
		{
			if (value.HasValue)
			{
				if (value.Value < min || value.Value > max)
				{
					Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(PowerAndLeakage)}. Value must be between {min} and {max}.");
					throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
				}
			}
		}

		private void ValidateCurrentLimitHigh(Maybe<double> CurrentLimitHighInA)
		{
			ValidateWithinRange(CurrentLimitHighInA, CurrentLimitMin, CurrentLimitMax, nameof(CurrentLimitHighInA));
		}

		/// <summary>
		/// The check applies only when both limits are present, and it is strict: low 2 with high 2
		/// throws, low 2 with high 3 passes, and a single present limit is never compared.
		/// </summary>
		private static void ValidateHighGreaterThanLow(Maybe<double> CurrentLimitLowInA, Maybe<double> CurrentLimitHighInA)
		{
			if (CurrentLimitHighInA.HasValue && CurrentLimitLowInA.HasValue && CurrentLimitHighInA.Value <= CurrentLimitLowInA.Value)
			{
				Log.Critical($"High current limit must be greater than low current limit for {nameof(PowerAndLeakage)}");
				throw new DomainException(Resources.HighCurrentLimitMustBeGreaterThanLowCurrentLimit);
			}
		}

		/// <summary>
		/// The property name is used only to label the log entry.
		/// </summary>
		private void ValidateCurrentLimitDiffLow(Maybe<double> currentLimitDiffLowInA)
		{
			ValidateWithinRange(currentLimitDiffLowInA, CurrentLimitDiffMin, CurrentLimitDiffMax, nameof(CurrentLimitDiffLow));
		}

		private void ValidateCurrentLimitDiffHigh(Maybe<double> currentLimitDiffHighInA)
		{
			ValidateWithinRange(currentLimitDiffHighInA, CurrentLimitDiffMin, CurrentLimitDiffMax, nameof(CurrentLimitDiffHigh));
		}

		/// <summary>
		/// Same strict rule as for the current limits: equal differential limits, such as 0.05 and
		/// 0.05, are rejected.
		/// </summary>
		private static void ValidateDiffHighGreaterThanDiffLow(Maybe<double> currentLimitDiffLowInA, Maybe<double> currentLimitDiffHighInA)
		{
			if (currentLimitDiffHighInA.HasValue && currentLimitDiffLowInA.HasValue && currentLimitDiffHighInA.Value <= currentLimitDiffLowInA.Value)
			{
				Log.Critical($"High current limit differential must be greater than low current limit differential current for {nameof(PowerAndLeakage)}");
				throw new DomainException(Resources.HighCurrentLimitDiffMustBeGreaterThanLowCurrentLimitDiff);
			}
		}

		private void ValidateActivePowerThresholdLowInW(Maybe<double> activePowerThresholdLowInW)
		{
			ValidateWithinRange(activePowerThresholdLowInW, ActivePowerThresholdMinInW, ActivePowerThresholdMaxInW, nameof(ActivePowerThresholdLowInW));
		}

		private void ValidateActivePowerThresholdHighInW(Maybe<double> activePowerThresholdHighInW)
		{
			ValidateWithinRange(activePowerThresholdHighInW, ActivePowerThresholdMinInW, ActivePowerThresholdMaxInW, nameof(ActivePowerThresholdHighInW));
		}

		/// <summary>
		/// Strict ordering for active power: low 100 W with high 100 W throws, and the check is
		/// skipped when either threshold is Nothing.
		/// </summary>
		private static void ValidateActivePowerHighGreaterThanActivePowerLow(Maybe<double> activePowerThresholdLowInW, Maybe<double> activePowerThresholdHighInW)
		{
			if (activePowerThresholdHighInW.HasValue && activePowerThresholdLowInW.HasValue && activePowerThresholdHighInW.Value <= activePowerThresholdLowInW.Value)
			{
				Log.Critical($"High active power threshold must be greater than low active power threshold current for {nameof(PowerAndLeakage)}");
				throw new DomainException(Resources.HighActivePowerMustBeGreaterThanLowActivePower);
			}
		}

		private void ValidateApparentPowerThresholdLowInVA(Maybe<double> apparentPowerThresholdLowInVA)
		{
			ValidateWithinRange(apparentPowerThresholdLowInVA, ApparentPowerThresholdMinInVA, ApparentPowerThresholdMaxInVA, nameof(ApparentPowerThresholdLowInVA));
		}

		private void ValidateApparentPowerThresholdHighInVA(Maybe<double> apparentPowerThresholdHighInVA)
		{
			ValidateWithinRange(apparentPowerThresholdHighInVA, ApparentPowerThresholdMinInVA, ApparentPowerThresholdMaxInVA, nameof(ApparentPowerThresholdHighInVA));
		}

		/// <summary>
		/// Strict ordering for apparent power, applied only when both thresholds are present.
		/// </summary>
		private static void ValidateApparentPowerHighGreaterThanApparentPowerLow(Maybe<double> apparentPowerThresholdLowInVA, Maybe<double> apparentPowerThresholdHighInVA)
		{
			if (apparentPowerThresholdHighInVA.HasValue && apparentPowerThresholdLowInVA.HasValue && apparentPowerThresholdHighInVA.Value <= apparentPowerThresholdLowInVA.Value)
			{
				Log.Critical($"High apparent power threshold must be greater than low apparent power threshold current for {nameof(PowerAndLeakage)}");
				throw new DomainException(Resources.HighApparentPowerMustBeGreaterThanLowApparentPower);
			}
		}

		/// <summary>
		/// A duration is allowed only with the Timer type, while Timer without a duration passes. A
		/// present duration must also lie between 3 and 180 seconds inclusive, so 3 s passes and
		/// 2.9 s throws.
		/// </summary>
		private void ValidateStopCriterionDuration(SingleTests.SharedTypes.StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
		{
			if (stopCriterionDuration.HasValue && stopCriterionType != SingleTests.SharedTypes.StopCriterionType.Timer)
			{
				Log.Critical($"Stop criterion duration must be defined only for timer for {nameof(PowerAndLeakage)}");
				throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
			}

			// The bounds are built as TimeSpans so that they compare directly against the given
			// duration.
			var StopCriterionDurationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
			var StopCriterionDurationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

			if (stopCriterionDuration.HasValue)
			{
				if (stopCriterionDuration.Value < StopCriterionDurationMin || stopCriterionDuration.Value > StopCriterionDurationMax)
				{
					Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(PowerAndLeakage)}. Value must be between {StopCriterionDurationMin} and {StopCriterionDurationMax}.");
					throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, StopCriterionDurationMin, StopCriterionDurationMax));
				}
			}
		}

		/// <summary>
		/// A delay is accepted only with LN inversion enabled; LN inversion without a delay is
		/// allowed. A present delay must lie between 0.5 and 5 seconds inclusive, so 500 ms passes
		/// and 400 ms throws.
		/// </summary>
		private void ValidateDelay(bool LN_Inversion, Maybe<TimeSpan> delay)
		{

			if (delay.HasValue && !LN_Inversion)
			{
				Log.Critical($"Delay must be defined only when LN inversion is enabled for {nameof(PowerAndLeakage)}");
				throw new DomainException(Resources.DelayMustBeDefinedOnlyWhenLNInversionIsEnabled);
			}

			var DelayMin = TimeSpan.FromSeconds(DelayMinInSeconds);
			var DelayMax = TimeSpan.FromSeconds(DelayMaxInSeconds);

			if (delay.HasValue)
			{
				if (delay.Value < DelayMin || delay.Value > DelayMax)
				{
					Log.Critical($"Invalid delay value: {delay.Value} for {nameof(PowerAndLeakage)}. Value must be between {DelayMin} and {DelayMax}.");
					throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, delay.Value, DelayMin, DelayMax));
				}
			}
		}

		/// <summary>
		/// Accepts only the three listed standards, which also rejects integer values cast to the
		/// enum type that name none of them.
		/// </summary>
		private void ValidateStandard(SingleTests.SharedTypes.TouchLeakageStandard standard)
		{
			if (!new[] { SingleTests.SharedTypes.TouchLeakageStandard.Unweighted, SingleTests.SharedTypes.TouchLeakageStandard.WeightedPerception, SingleTests.SharedTypes.TouchLeakageStandard.WeightedLetGo }.Contains(standard))
			{
				Log.Critical($"Invalid touch leakage standard value: {standard} for {nameof(PowerAndLeakage)}.");
				throw new DomainException(string.Format(Resources.InvalidTouchLeakageStandardValue, standard));
			}
		}


		/// <summary>
		/// The properties return the stored values as given to the constructor, without defaults
		/// filled in, so Nothing still means the setting is absent.
		/// </summary>
		public Maybe<double> CurrentLimitLow => currentLimitLowInA;
		public Maybe<double> CurrentLimitHigh => currentLimitHighInA;

		public Maybe<double> CurrentLimitDiffLow => currentLimitDiffLowInA;
		public Maybe<double> CurrentLimitDiffHigh => currentLimitDiffHighInA;

		public Maybe<double> ActivePowerThresholdLowInW => activePowerThresholdLowInW;
		public Maybe<double> ActivePowerThresholdHighInW => activePowerThresholdHighInW;

		public Maybe<double> ApparentPowerThresholdLowInVA => apparentPowerThresholdLowInVA;
		public Maybe<double> ApparentPowerThresholdHighInVA => apparentPowerThresholdHighInVA;

		public SingleTests.SharedTypes.StopCriterionType StopCriterionType => stopCriterionType;
		public Maybe<TimeSpan> StopCriterionDuration => stopCriterionDuration;
		/// <summary>
		/// The bounds are rebuilt on each call from the same constants that
		/// ValidateStopCriterionDuration uses, so callers that read these limits see the ranges the
		/// constructor enforces.
		/// </summary>
		public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
		public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

		public Maybe<TimeSpan> Delay => delay;
		/// <summary>
		/// Same bounds that ValidateDelay enforces, exposed so callers can offer only acceptable
		/// delays.
		/// </summary>
		public TimeSpan DelayMin => TimeSpan.FromSeconds(DelayMinInSeconds);
		public TimeSpan DelayMax => TimeSpan.FromSeconds(DelayMaxInSeconds);

		public SingleTests.SharedTypes.TouchLeakageStandard Standard => standard;

		/// <summary>
		/// Enables the optional delay: a Delay value can only be present when this is true.
		/// </summary>
		public bool LN_Inversion => lnInversion;

		/// <summary>
		/// Goes through the public constructor, so the defaults face the same validation: low 0
		/// below high 16, differential 0.001 below 0.05, the 3 s duration with the Timer type, and
		/// no delay with LN inversion off all pass.
		/// </summary>
		public static PowerAndLeakage CreateWithDefaults()
		{
			return new PowerAndLeakage(
				currentLimitLowInA: Maybe<double>.From(DefaultCurrentLimitLow),
				currentLimitHighInA: Maybe<double>.From(DefaultCurrentLimitHigh),

				currentLimitDiffLowInA: Maybe<double>.From(DefaultCurrentLimitDiffLow),
				currentLimitDiffHighInA: Maybe<double>.From(DefaultCurrentLimitDiffHigh),

				activePowerThresholdLowInW: Maybe<double>.From(DefaultActivePowerThresholdLowInW),
				activePowerThresholdHighInW: Maybe<double>.From(DefaultActivePowerThresholdHighInW),

				apparentPowerThresholdLowInVA: Maybe<double>.From(DefaultApparentPowerThresholdLowInVA),
				apparentPowerThresholdHighInVA: Maybe<double>.From(DefaultApparentPowerThresholdHighInVA),

				stopCriterionType: DefaultStopCriterionType,
				stopCriterionDuration: Maybe<TimeSpan>.From(DefaultStopCriterionDuration),

				delay: DefaultDelay,

				standard: DefaultStandard,

				LN_Inversion: DefaultLN_Inversion);
		}
	}
}

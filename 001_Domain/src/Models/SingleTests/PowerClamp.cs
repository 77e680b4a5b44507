/*
 * Holds one validated, immutable set of power clamp test settings: the electrical network, low and
 * high current limits, low and high active and apparent power thresholds, and a stop criterion
 * with an optional duration. The constructor runs Validate before assigning anything, so any bad
 * value throws a DomainException and no instance is created. Validate checks each range, then each
 * low/high pair, then the stop criterion. The power ranges come from the network-dependent bound
 * getters. A Maybe without a value skips its checks and is stored as it is. CreateWithDefaults
 * builds a single-phase instance through the same constructor, so the defaults are validated too.
 */
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
using System;
using Common;
using Common.Logging;
using static Domain.Models.SingleTests.SharedTypes.ElectricalNetwork;

namespace Domain.Models.SingleTests
{
    /// <summary>
    /// Every property is get-only and is assigned only in the constructor after validation has
    /// passed, so a built instance keeps the values it was checked with.
    /// </summary>
    public record PowerClamp
    {
        /// <summary>
        /// Inclusive bounds in amperes, shared by the low and the high current limit. Unlike the
        /// power bounds, they do not depend on the electrical network.
        /// </summary>
        public const double CurrentLimitMin = 0;
        public const double CurrentLimitMax = 40;

        /// <summary>
        /// These defaults satisfy both rules applied to current limits: each lies within 0 to 40,
        /// and 16 is strictly greater than 0.
        /// </summary>
        private const double DefaultCurrentLimitLow = 0;
        private const double DefaultCurrentLimitHigh = 16;

        /// <summary>
        /// Per-network power bounds, picked by the Get*Threshold*In* switches below. The
        /// three-phase maximum of 60000 is three times the single-phase maximum of 20000.
        /// </summary>
        public const double ActivePowerSinglePhaseThresholdMinInW = 0;
        public const double ActivePowerSinglePhaseThresholdMaxInW = 20000;

        public const double ApparentPowerSinglePhaseThresholdMinInVA = 0;
        public const double ApparentPowerSinglePhaseThresholdMaxInVA = 20000;

        public const double ActivePowerThreePhaseThresholdMinInW = 0;
        public const double ActivePowerThreePhaseThresholdMaxInW = 60000;

        public const double ApparentPowerThreePhaseThresholdMinInVA = 0;
        public const double ApparentPowerThreePhaseThresholdMaxInVA = 60000;

        /// <summary>
        /// A default high of 20000 equals the single-phase maximum exactly. It is accepted because
        /// range checks are inclusive, and it also fits the larger three-phase range.
        /// </summary>
        private const double DefaultActivePowerThresholdLowInW = 0;
        private const double DefaultActivePowerThresholdHighInW = 20000;

        private const double DefaultApparentPowerThresholdLowInVA = 0;
        private const double DefaultApparentPowerThresholdHighInVA = 20000;

        /// <summary>
        /// The default stop criterion is a 120-second timer, inside the inclusive 1 to 599 second
        /// range checked in ValidateStopCriterionDuration.
        /// </summary>
        private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
        private const int DefaultStopCriterionDurationInSeconds = 120;
        private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
        private const int StopCriterionDurationMinInSeconds = 1;
        private const int StopCriterionDurationMaxInSeconds = 599;

        /// <summary>
        /// Because the default network is single phase, CreateWithDefaults is checked against the
        /// 20000 W and 20000 VA maximums.
        /// </summary>
        private const ElectricalNetwork DefaultElectricalNetwork = SinglePhase;

        public PowerClamp(
            ElectricalNetwork electricalNetwork,
            Maybe<double> currentLimitLowInA,
            Maybe<double> currentLimitHighInA,
            Maybe<double> activePowerThresholdLowInW,
            Maybe<double> activePowerThresholdHighInW,
            Maybe<double> apparentPowerThresholdLowInVA,
            Maybe<double> apparentPowerThresholdHighInVA,
            StopCriterionType stopCriterionType,
            Maybe<TimeSpan> stopCriterionDuration)
        {
            // Validation must come before the assignments below. If it throws, the constructor
            // exits before any property is set.
            Validate(
                electricalNetwork,
                currentLimitLowInA,
                currentLimitHighInA,
                activePowerThresholdLowInW,
                activePowerThresholdHighInW,
                apparentPowerThresholdLowInVA,
                apparentPowerThresholdHighInVA,
                stopCriterionType,
                stopCriterionDuration);

            ElectricalNetwork = electricalNetwork;
            // The ?? guards reject only a null wrapper reference. An empty Maybe is a valid "not
            // set" value and is stored as it is.
            CurrentLimitLow = currentLimitLowInA ?? throw new ArgumentNullException(nameof(currentLimitLowInA));
            CurrentLimitHigh = currentLimitHighInA ?? throw new ArgumentNullException(nameof(currentLimitHighInA));

            ActivePowerThresholdLowInW = activePowerThresholdLowInW ?? throw new ArgumentNullException(nameof(activePowerThresholdLowInW));
            ActivePowerThresholdHighInW = activePowerThresholdHighInW ?? throw new ArgumentNullException(nameof(activePowerThresholdHighInW));

            ApparentPowerThresholdLowInVA = apparentPowerThresholdLowInVA ?? throw new ArgumentNullException(nameof(apparentPowerThresholdLowInVA));
            ApparentPowerThresholdHighInVA = apparentPowerThresholdHighInVA ?? throw new ArgumentNullException(nameof(apparentPowerThresholdHighInVA));

            StopCriterionType = stopCriterionType;
            StopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException(nameof(stopCriterionDuration));
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure throws, so later checks never run.
        /// For example, a current low of 10 and high of 5 pass both range checks, then fail at
        /// ValidateHighGreaterThanLow.
        /// </summary>
        private void Validate(
            ElectricalNetwork electricalNetwork,
            Maybe<double> currentLimitLowInA,
            Maybe<double> currentLimitHighInA,
            Maybe<double> activePowerThresholdLowInW,
            Maybe<double> activePowerThresholdHighInW,
            Maybe<double> apparentPowerThresholdLowInVA,
            Maybe<double> apparentPowerThresholdHighInVA,
            StopCriterionType stopCriterionType,
            Maybe<TimeSpan> stopCriterionDuration)
        {
            ValidateCurrentLimitLow(currentLimitLowInA);
            ValidateCurrentLimitHigh(currentLimitHighInA);
            ValidateHighGreaterThanLow(currentLimitLowInA, currentLimitHighInA);

            // The bounds depend on the network. A network value other than SinglePhase or
            // ThreePhase throws NotImplementedException here, before any power value is checked.
            double activePowerThresholdMinInW = GetActivePowerThresholdMinInW(electricalNetwork);
            double activePowerThresholdMaxInW = GetActivePowerThresholdMaxInW(electricalNetwork);

            ValidateActivePowerThresholdLowInW(activePowerThresholdLowInW, activePowerThresholdMinInW, activePowerThresholdMaxInW);
            ValidateActivePowerThresholdHighInW(activePowerThresholdHighInW, activePowerThresholdMinInW, activePowerThresholdMaxInW);
            ValidateActivePowerHighGreaterThanLow(activePowerThresholdLowInW, activePowerThresholdHighInW);

            double apparentPowerThresholdMinInVA = GetApparentPowerThresholdMinInVA(electricalNetwork);
            double apparentPowerThresholdMaxInVA = GetApparentPowerThresholdMaxInVA(electricalNetwork);

            ValidateApparentPowerThresholdLowInVA(apparentPowerThresholdLowInVA, apparentPowerThresholdMinInVA, apparentPowerThresholdMaxInVA);
            ValidateApparentPowerThresholdHighInVA(apparentPowerThresholdHighInVA, apparentPowerThresholdMinInVA, apparentPowerThresholdMaxInVA);
            ValidateApparentPowerHighGreaterThanLow(apparentPowerThresholdLowInVA, apparentPowerThresholdHighInVA);

            ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
        }

        private void ValidateCurrentLimitLow(Maybe<double> CurrentLimitLowInA)
        {
            // nameof gives the parameter name, which is used only in the log text.
            ValidateWithinRange(CurrentLimitLowInA, CurrentLimitMin, CurrentLimitMax, nameof(CurrentLimitLowInA));
        }

        /// <summary>
        /// Bounds are inclusive, and an empty Maybe always passes. With min 0 and max 40, a value
        /// of 40 passes and 40.5 throws.
        /// </summary>
        private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
        {
            if (value.HasValue)
            {
                if (value.Value < min || value.Value > max)
                {
                    // The log line carries the property name for diagnostics. The thrown message
                    // is the localized resource, formatted with the value, min and max in that
                    // order.
                    Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(PowerClamp)}. Value must be between {min} and {max}.");
                    throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
                }
            }
        }

        private void ValidateCurrentLimitHigh(Maybe<double> CurrentLimitHighInA)
        {
            ValidateWithinRange(CurrentLimitHighInA, CurrentLimitMin, CurrentLimitMax, nameof(CurrentLimitHighInA));
        }

        /// <summary>
        /// Requires a strictly greater high, so equal values such as 16 and 16 are rejected. If
        /// either side is empty, the pair is not compared.
        /// </summary>
        private static void ValidateHighGreaterThanLow(Maybe<double> CurrentLimitLowInA, Maybe<double> CurrentLimitHighInA)
        {
            if (CurrentLimitHighInA.HasValue && CurrentLimitLowInA.HasValue && CurrentLimitHighInA.Value <= CurrentLimitLowInA.Value)
            {
                Log.Critical("High current limit must be greater than low current limit for PowerClamp");
                throw new DomainException(Resources.HighCurrentLimitMustBeGreaterThanLowCurrentLimit);
            }
        }

        /// <summary>
        /// Depends only on its argument and reads no instance state.
        /// </summary>
        public double GetActivePowerThresholdMinInW(ElectricalNetwork electricalNetwork)
        {
            return electricalNetwork switch
            {
                SinglePhase => ActivePowerSinglePhaseThresholdMinInW,
                ThreePhase => ActivePowerThreePhaseThresholdMinInW,
                _ => throw new NotImplementedException()
            };
        }

        public double GetActivePowerThresholdMaxInW(ElectricalNetwork electricalNetwork)
        {
            return electricalNetwork switch
            {
                SinglePhase => ActivePowerSinglePhaseThresholdMaxInW,
                ThreePhase => ActivePowerThreePhaseThresholdMaxInW,
                _ => throw new NotImplementedException()
            };
        }

        private void ValidateActivePowerThresholdLowInW(Maybe<double> activePowerThresholdLowInW, double activePowerThresholdMinInW, double activePowerThresholdMaxInW)
        {
            // nameof here names the property, not the parameter, so log messages use the
            // property's name.
            ValidateWithinRange(activePowerThresholdLowInW, activePowerThresholdMinInW, activePowerThresholdMaxInW, nameof(ActivePowerThresholdLowInW));
        }

        private void ValidateActivePowerThresholdHighInW(Maybe<double> activePowerThresholdHighInW, double activePowerThresholdMinInW, double activePowerThresholdMaxInW)
        {
            ValidateWithinRange(activePowerThresholdHighInW, activePowerThresholdMinInW, activePowerThresholdMaxInW, nameof(ActivePowerThresholdHighInW));
        }

        /// <summary>
        /// Same strict rule as the current pair: a low of 500 and a high of 500 throw. An empty
        /// side skips the check.
        /// </summary>
        private static void ValidateActivePowerHighGreaterThanLow(Maybe<double> activePowerThresholdLowInW, Maybe<double> activePowerThresholdHighInW)
        {
            if (activePowerThresholdHighInW.HasValue && activePowerThresholdLowInW.HasValue && activePowerThresholdHighInW.Value <= activePowerThresholdLowInW.Value)
            {
                Log.Critical("High active power threshold must be greater than low active power threshold current for PowerClamp");
                throw new DomainException(Resources.HighActivePowerMustBeGreaterThanLowActivePower);
            }
        }

        /// <summary>
        /// Same network switch as the active power getters. An unlisted network throws
        /// NotImplementedException.
        /// </summary>
        public double GetApparentPowerThresholdMinInVA(ElectricalNetwork electricalNetwork)
        {
            return electricalNetwork switch
            {
                SinglePhase => ApparentPowerSinglePhaseThresholdMinInVA,
                ThreePhase => ApparentPowerThreePhaseThresholdMinInVA,
                _ => throw new NotImplementedException()
            };
        }

        public double GetApparentPowerThresholdMaxInVA(ElectricalNetwork electricalNetwork)
        {
            return electricalNetwork switch
            {
                SinglePhase => ApparentPowerSinglePhaseThresholdMaxInVA,
                ThreePhase => ApparentPowerThreePhaseThresholdMaxInVA,
                _ => throw new NotImplementedException()
            };
        }

        private void ValidateApparentPowerThresholdLowInVA(Maybe<double> apparentPowerThresholdLowInVA, double apparentPowerThresholdMinInVA, double apparentPowerThresholdMaxInVA)
        {
            // The range passed in was chosen by the network in Validate. A low of 30000 VA passes
            // for three phase and throws for single phase.
            ValidateWithinRange(apparentPowerThresholdLowInVA, apparentPowerThresholdMinInVA, apparentPowerThresholdMaxInVA, nameof(ApparentPowerThresholdLowInVA));
        }

        private void ValidateApparentPowerThresholdHighInVA(Maybe<double> apparentPowerThresholdHighInVA, double apparentPowerThresholdMinInVA, double apparentPowerThresholdMaxInVA)
        {
            ValidateWithinRange(apparentPowerThresholdHighInVA, apparentPowerThresholdMinInVA, apparentPowerThresholdMaxInVA, nameof(ApparentPowerThresholdHighInVA));
        }

        /// <summary>
        /// Compared only when both thresholds are present, with equal values treated as invalid.
        /// </summary>
        private static void ValidateApparentPowerHighGreaterThanLow(Maybe<double> apparentPowerThresholdLowInVA, Maybe<double> apparentPowerThresholdHighInVA)
        {
            if (apparentPowerThresholdHighInVA.HasValue && apparentPowerThresholdLowInVA.HasValue && apparentPowerThresholdHighInVA.Value <= apparentPowerThresholdLowInVA.Value)
            {
                Log.Critical("High apparent power threshold must be greater than low apparent power threshold current for PowerClamp");
                throw new DomainException(Resources.HighApparentPowerMustBeGreaterThanLowApparentPower);
            }
        }

        /// <summary>
        /// Two separate rules apply. A duration may only accompany a Timer criterion, and any
        /// duration given must lie within 1 to 599 seconds. A Timer with no duration passes both
        /// rules.
        /// </summary>
        private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
        {
            // securite de dev
            if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
            {
                Log.Critical("Stop criterion duration must be defined only for timer for PowerClamp");
                throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
            }

            // validations sur les valeurs de durée du timer
            TimeSpan minStopCriterionDuration = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
            // The bounds are built as TimeSpan, so comparison includes fractions of a second. Both
            // 0.5 s and 599.5 s are rejected.
            TimeSpan maxStopCriterionDuration = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);
            if (stopCriterionDuration.HasValue)
            {
                // For example, 600 s is greater than the 599 s maximum and throws. Exactly 599 s
                // passes.
                if (stopCriterionDuration.Value < minStopCriterionDuration || stopCriterionDuration.Value > maxStopCriterionDuration)
                {
                    Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(PowerClamp)}. Value must be between {minStopCriterionDuration} and {maxStopCriterionDuration}.");
                    throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, minStopCriterionDuration, maxStopCriterionDuration));
                }
            }
        }

        /// <summary>
        /// The properties below mirror the constructor arguments. Each Maybe keeps whether the
        /// caller supplied a value.
        /// </summary>
        public ElectricalNetwork ElectricalNetwork { get; }

        public Maybe<double> CurrentLimitLow { get; }

        public Maybe<double> CurrentLimitHigh { get; }

        public Maybe<double> ActivePowerThresholdLowInW { get; }

        public Maybe<double> ActivePowerThresholdHighInW { get; }

        public Maybe<double> ApparentPowerThresholdLowInVA { get; }

        public Maybe<double> ApparentPowerThresholdHighInVA { get; }

        public StopCriterionType StopCriterionType { get; }

        /// <summary>
        /// Holds a value only when StopCriterionType is Timer, because validation rejects a
        /// duration with any other type.
        /// </summary>
        public Maybe<TimeSpan> StopCriterionDuration { get; }

        /// <summary>
        /// Built on every access from the same constants that ValidateStopCriterionDuration uses,
        /// so the bounds callers see match the ones enforced.
        /// </summary>
        public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
        public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        /// <summary>
        /// Goes through the public constructor, so the defaults pass the full validation: currents
        /// 0 &lt; 16 within 0 to 40, powers 0 &lt; 20000 within the single-phase range, and a
        /// 120-second Timer.
        /// </summary>
        public static PowerClamp CreateWithDefaults()
        {
            return new PowerClamp(
                electricalNetwork: DefaultElectricalNetwork,
                currentLimitLowInA: Maybe<double>.From(DefaultCurrentLimitLow),
                currentLimitHighInA: Maybe<double>.From(DefaultCurrentLimitHigh),
                activePowerThresholdLowInW: Maybe<double>.From(DefaultActivePowerThresholdLowInW),
                activePowerThresholdHighInW: Maybe<double>.From(DefaultActivePowerThresholdHighInW),
                apparentPowerThresholdLowInVA: Maybe<double>.From(DefaultApparentPowerThresholdLowInVA),
                apparentPowerThresholdHighInVA: Maybe<double>.From(DefaultApparentPowerThresholdHighInVA),
                stopCriterionType: DefaultStopCriterionType,
                stopCriterionDuration: Maybe<TimeSpan>.From(DefaultStopCriterionDuration)
            );
        }
    }
}

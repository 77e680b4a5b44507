/*
 * Holds one immutable set of power socket test limits: low and high current limits in amperes, low
 * and high active power thresholds in watts, low and high apparent power thresholds in
 * volt-amperes, and a stop criterion type with an optional duration. The constructor passes the
 * raw arguments to Validate before it assigns any field, so a bad combination logs a critical
 * entry and throws DomainException, and no instance is created. Each limit is a Maybe, and the
 * range and ordering checks skip values that are absent. CreateWithDefaults fills every slot from
 * the private default constants, which pass every check. The public properties only return the
 * stored values or the duration bounds.
 */
using System;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests
{
    public record PowerSocket
    {
        /// <summary>
        /// Inclusive bounds in amperes for both current limits, so exactly 0 or 16 passes
        /// ValidateWithinRange.
        /// </summary>
        public const double CurrentLimitMin = 0;
        public const double CurrentLimitMax = 16;
        /// <summary>
        /// Used only by CreateWithDefaults; low 0 and high 16 sit inside the allowed range and also
        /// meet the strict high-greater-than-low rule.
        /// </summary>
        private const double DefaultCurrentLimitLow = 0;
        private const double DefaultCurrentLimitHigh = 16;

        /// <summary>
        /// Inclusive bounds in watts for both active power thresholds, checked the same way as the
        /// current limits.
        /// </summary>
        public const double ActivePowerThresholdMinInW = 0;   
        public const double ActivePowerThresholdMaxInW = 7000;
        private const double DefaultActivePowerThresholdLowInW = 0;
        private const double DefaultActivePowerThresholdHighInW = 7000;

        /// <summary>
        /// Inclusive bounds in volt-amperes for both apparent power thresholds.
        /// </summary>
        public const double ApparentPowerThresholdMinInVA = 0;
        public const double ApparentPowerThresholdMaxInVA = 7000;
        private const double DefaultApparentPowerThresholdLowInVA = 0;
        private const double DefaultApparentPowerThresholdHighInVA = 7000;

        /// <summary>
        /// Timer is the only type that may carry a duration, so the default type is paired with the
        /// 120-second default duration.
        /// </summary>
        private const StopCriterionType DefaultStopCriterionType = StopCriterionType.Timer;
        private const int DefaultStopCriterionDurationInSeconds = 120;
        private static readonly TimeSpan DefaultStopCriterionDuration = TimeSpan.FromSeconds(DefaultStopCriterionDurationInSeconds);
        /// <summary>
        /// Inclusive duration bounds in seconds, turned into TimeSpan both by
        /// ValidateStopCriterionDuration and by the two public bound properties.
        /// </summary>
        private const int StopCriterionDurationMinInSeconds = 1;
        private const int StopCriterionDurationMaxInSeconds = 599;

        /// <summary>
        /// An empty Maybe means the limit is not set, and every validation step skips it.
        /// </summary>
        private readonly Maybe<double> _currentLimitLow;

        private readonly Maybe<double> _currentLimitHigh;

        private readonly Maybe<double> _activePowerThresholdLowInW;

        private readonly Maybe<double> _activePowerThresholdHighInW;

        private readonly Maybe<double> _apparentPowerThresholdLowInVA;

        private readonly Maybe<double> _apparentPowerThresholdHighInVA;

        private readonly StopCriterionType _stopCriterionType;

        private readonly Maybe<TimeSpan> _stopCriterionDuration;

        /// <summary>
        /// Validate runs first on the unassigned arguments, and the null checks on each Maybe
        /// follow it field by field.
        /// </summary>
        public PowerSocket(Maybe<double> currentLimitLowInA, Maybe<double> currentLimitHighInA, Maybe<double> activePowerThresholdLowInW, Maybe<double> activePowerThresholdHighInW, Maybe<double> apparentPowerThresholdLowInVA, Maybe<double> apparentPowerThresholdHighInVA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
        {
            Validate(currentLimitLowInA, currentLimitHighInA, activePowerThresholdLowInW, activePowerThresholdHighInW, apparentPowerThresholdLowInVA, apparentPowerThresholdHighInVA, stopCriterionType, stopCriterionDuration);
            _currentLimitLow = currentLimitLowInA ?? throw new ArgumentNullException("currentLimitLowInA");
            _currentLimitHigh = currentLimitHighInA ?? throw new ArgumentNullException("currentLimitHighInA");
            _activePowerThresholdLowInW = activePowerThresholdLowInW ?? throw new ArgumentNullException("activePowerThresholdLowInW");
            _activePowerThresholdHighInW = activePowerThresholdHighInW ?? throw new ArgumentNullException("activePowerThresholdHighInW");
            _apparentPowerThresholdLowInVA = apparentPowerThresholdLowInVA ?? throw new ArgumentNullException("apparentPowerThresholdLowInVA");
            _apparentPowerThresholdHighInVA = apparentPowerThresholdHighInVA ?? throw new ArgumentNullException("apparentPowerThresholdHighInVA");
            // The stop criterion type is a plain value rather than a Maybe, so it has no null
            // check.
            _stopCriterionType = stopCriterionType;
            _stopCriterionDuration = stopCriterionDuration ?? throw new ArgumentNullException("stopCriterionDuration");
        }

        /// <summary>
        /// For each quantity the range checks run before the ordering check, and the stop criterion
        /// comes last; the first failing check throws, so the exception describes only that one
        /// problem.
        /// </summary>
        private void Validate(Maybe<double> currentLimitLowInA, Maybe<double> currentLimitHighInA, Maybe<double> activePowerThresholdLowInW, Maybe<double> activePowerThresholdHighInW, Maybe<double> apparentPowerThresholdLowInVA, Maybe<double> apparentPowerThresholdHighInVA, StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
        {
            ValidateCurrentLimitLow(currentLimitLowInA);
            ValidateCurrentLimitHigh(currentLimitHighInA);
            ValidateHighGreaterThanLow(currentLimitLowInA, currentLimitHighInA);
            ValidateActivePowerThresholdLowInW(activePowerThresholdLowInW);
            ValidateActivePowerThresholdHighInW(activePowerThresholdHighInW);
            ValidateActivePowerHighGreaterThanLow(activePowerThresholdLowInW, activePowerThresholdHighInW);
            ValidateApparentPowerThresholdLowInVA(apparentPowerThresholdLowInVA);
            ValidateApparentPowerThresholdHighInVA(apparentPowerThresholdHighInVA);
            ValidateApparentPowerHighGreaterThanLow(apparentPowerThresholdLowInVA, apparentPowerThresholdHighInVA);
            ValidateStopCriterionDuration(stopCriterionType, stopCriterionDuration);
        }

        private void ValidateCurrentLimitLow(Maybe<double> CurrentLimitLowInA)
        {
            ValidateWithinRange(CurrentLimitLowInA, PowerSocket.CurrentLimitMin, PowerSocket.CurrentLimitMax, nameof(CurrentLimitLowInA));
        }

        /// <summary>
        /// Returns without effect for an empty value; otherwise a value outside the inclusive min
        /// to max range, such as -1 against 0 to 16, is logged with the property name and rejected
        /// with a localized message built from value, min and max.
        /// </summary>
        private void ValidateWithinRange(Maybe<double> value, double min, double max, string propertyName)
        {
            if (value.HasValue)
            {
                if (value.Value < min || value.Value > max)
                {
                    Log.Critical($"Invalid {propertyName} value: {value.Value} for {nameof(PowerSocket)}. Value must be between {min} and {max}.");
                    throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, value.Value, min, max));
                }
            }
        }

        private void ValidateCurrentLimitHigh(Maybe<double> CurrentLimitHighInA)
        {
            ValidateWithinRange(CurrentLimitHighInA, PowerSocket.CurrentLimitMin, PowerSocket.CurrentLimitMax, nameof(CurrentLimitHighInA));
        }

        /// <summary>
        /// Applies only when both limits are present and treats equality as a failure: low 5 with
        /// high 5 throws, while low 5 with an empty high passes.
        /// </summary>
        private static void ValidateHighGreaterThanLow(Maybe<double> CurrentLimitLowInA, Maybe<double> CurrentLimitHighInA)
        {
            if (CurrentLimitHighInA.HasValue && CurrentLimitLowInA.HasValue && CurrentLimitHighInA.Value <= CurrentLimitLowInA.Value)
            {
                Log.Critical("High current limit must be greater than low current limit for PowerSocket");
                throw new DomainException(Resources.HighCurrentLimitMustBeGreaterThanLowCurrentLimit);
            }
        }

        /// <summary>
        /// The name passed for logging is the public property's name, not the parameter's.
        /// </summary>
        private void ValidateActivePowerThresholdLowInW(Maybe<double> activePowerThresholdLowInW)
        {
            ValidateWithinRange(activePowerThresholdLowInW, PowerSocket.ActivePowerThresholdMinInW, PowerSocket.ActivePowerThresholdMaxInW, nameof(ActivePowerThresholdLowInW));
        }

        private void ValidateActivePowerThresholdHighInW(Maybe<double> activePowerThresholdHighInW)
        {
            ValidateWithinRange(activePowerThresholdHighInW, PowerSocket.ActivePowerThresholdMinInW, PowerSocket.ActivePowerThresholdMaxInW, nameof(ActivePowerThresholdHighInW));
        }

        /// <summary>
        /// Same strict ordering rule for active power, so low 7000 with high 7000 throws even
        /// though both values are within range.
        /// </summary>
        private static void ValidateActivePowerHighGreaterThanLow(Maybe<double> activePowerThresholdLowInW, Maybe<double> activePowerThresholdHighInW)
        {
            if (activePowerThresholdHighInW.HasValue && activePowerThresholdLowInW.HasValue && activePowerThresholdHighInW.Value <= activePowerThresholdLowInW.Value)
            {
                Log.Critical("High active power phase threshold must be greater than low active power phase threshold current for PowerSocket");
                throw new DomainException(Resources.HighActivePowerMustBeGreaterThanLowActivePower);
            }
        }

        private void ValidateApparentPowerThresholdLowInVA(Maybe<double> apparentPowerThresholdLowInVA)
        {
            ValidateWithinRange(apparentPowerThresholdLowInVA, PowerSocket.ApparentPowerThresholdMinInVA, PowerSocket.ApparentPowerThresholdMaxInVA, nameof(ApparentPowerThresholdLowInVA));
        }

        private void ValidateApparentPowerThresholdHighInVA(Maybe<double> apparentPowerThresholdHighInVA)
        {
            ValidateWithinRange(apparentPowerThresholdHighInVA, PowerSocket.ApparentPowerThresholdMinInVA, PowerSocket.ApparentPowerThresholdMaxInVA, nameof(ApparentPowerThresholdHighInVA));
        }

        /// <summary>
        /// Same strict ordering rule for apparent power thresholds.
        /// </summary>
        private static void ValidateApparentPowerHighGreaterThanLow(Maybe<double> apparentPowerThresholdLowInVA, Maybe<double> apparentPowerThresholdHighInVA)
        {
            if (apparentPowerThresholdHighInVA.HasValue && apparentPowerThresholdLowInVA.HasValue && apparentPowerThresholdHighInVA.Value <= apparentPowerThresholdLowInVA.Value)
            {
                Log.Critical("High apparent power phase threshold must be greater than low apparent power phase threshold current for PowerSocket");
                throw new DomainException(Resources.HighApparentPowerMustBeGreaterThanLowApparentPower);
            }
        }

        /// <summary>
        /// Enforces two rules in order: a duration may appear only with the Timer type, and a
        /// present duration must lie from 1 to 599 seconds inclusive; a Timer with no duration
        /// passes both.
        /// </summary>
        private void ValidateStopCriterionDuration(StopCriterionType stopCriterionType, Maybe<TimeSpan> stopCriterionDuration)
        {
            // A duration supplied with any other type is rejected here even if it is within range.
            if (stopCriterionDuration.HasValue && stopCriterionType != StopCriterionType.Timer)
            {
                Log.Critical("Stop criterion duration must be defined only for timer for PowerSocket");
                throw new DomainException(Resources.StopCriterionDurationMustBeDefinedOnlyForTimer);
            }

            // The bounds are rebuilt from the second constants on every call; 599 seconds passes,
            // while 600 seconds or half a second throws.
            var durationMin = TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);
            var durationMax = TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

            if (stopCriterionDuration.HasValue)
            {
                if (stopCriterionDuration.Value < durationMin || stopCriterionDuration.Value > durationMax)
                {
                    Log.Critical($"Invalid stop criterion duration value: {stopCriterionDuration.Value} for {nameof(PowerSocket)}. Value must be between {durationMin} and {durationMax}.");
                    throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, stopCriterionDuration.Value, durationMin, durationMax));
                }
            }
        }

        public Maybe<double> CurrentLimitLow => _currentLimitLow;

        public Maybe<double> CurrentLimitHigh => _currentLimitHigh;

        public Maybe<double> ActivePowerThresholdLowInW => _activePowerThresholdLowInW;

        public Maybe<double> ActivePowerThresholdHighInW => _activePowerThresholdHighInW;

        public Maybe<double> ApparentPowerThresholdLowInVA => _apparentPowerThresholdLowInVA;

        public Maybe<double> ApparentPowerThresholdHighInVA => _apparentPowerThresholdHighInVA;

        public StopCriterionType StopCriterionType => _stopCriterionType;

        public Maybe<TimeSpan> StopCriterionDuration => _stopCriterionDuration;

        /// <summary>
        /// Exposes the same bounds used in validation, recomputed on each access, so callers can
        /// show or check the allowed duration range.
        /// </summary>
        public TimeSpan StopCriterionDurationMin => TimeSpan.FromSeconds(StopCriterionDurationMinInSeconds);

        public TimeSpan StopCriterionDurationMax => TimeSpan.FromSeconds(StopCriterionDurationMaxInSeconds);

        /// <summary>
        /// Wraps every default in Maybe.From, so all limits are present, and sends them through the
        /// public constructor, so they pass the same validation as any other input.
        /// </summary>
        public static PowerSocket CreateWithDefaults()
        {
            return new PowerSocket(
                Maybe<double>.From(DefaultCurrentLimitLow),
                Maybe<double>.From(DefaultCurrentLimitHigh),
                Maybe<double>.From(DefaultActivePowerThresholdLowInW),
                Maybe<double>.From(DefaultActivePowerThresholdHighInW),
                Maybe<double>.From(DefaultApparentPowerThresholdLowInVA),
                Maybe<double>.From(DefaultApparentPowerThresholdHighInVA),
                DefaultStopCriterionType,
                Maybe<TimeSpan>.From(DefaultStopCriterionDuration));
        }
    }
}

/*
 * Holds the settings of an RCD ramp test as an immutable record whose constructor rejects invalid
 * combinations before any property is set. Validation runs in a fixed order: the signal form is
 * checked against the RCD type, then the tripping current against type and signal form, then
 * whether the variable current is present and in range. Each failure logs a critical message and
 * throws a DomainException with localized text. The public lookup methods serve both validation
 * and callers, and DC signal forms are looked up with a doubled current factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests
{
    public record RCDRamp
    {
        /// <summary>
        /// These defaults feed CreateWithDefaults and pass the same validation as any input, so
        /// changing one may require changing others to keep the combination valid.
        /// </summary>
        private const SignalForm DefaultSignalForm = SignalForm.ACMinusPlus;
        private const RCDTrippingCurrent DefaultSelectedTrippingCurrent = RCDTrippingCurrent._10mA;
        private static readonly Maybe<double> DefaultVariableCurrent = Maybe<double>.Nothing;
        private const RcdType DefaultRcdType = RcdType.A;
        private const RcdTimeDelay DefaultRcdTimeDelay = RcdTimeDelay.G;
        private const FaultVoltageLimit DefaultFaultVoltageLimit = FaultVoltageLimit._50V;
        
        public SignalForm SignalForm { get; }
        public RCDTrippingCurrent SelectedTrippingCurrent { get; }
        /// <summary>
        /// Holds a value in amperes, to be compared with thresholds converted from milliamperes.
        /// Validation requires it to be present exactly when the tripping current is zero.
        /// </summary>
        public Maybe<double> VariableCurrent { get; }
        public RcdType RcdType { get; }
        public RcdTimeDelay RcdTimeDelay { get; }
        public FaultVoltageLimit FaultVoltageLimit { get; }

        /// <summary>
        /// Time delay and fault voltage limit are stored without checks; only the first four
        /// arguments are validated.
        /// </summary>
        public RCDRamp(
            SignalForm signalForm,
            RCDTrippingCurrent selectedTrippingCurrent,
            Maybe<double> variableCurrentInA,
            RcdType rcdType,
            RcdTimeDelay rcdTimeDelay,
            FaultVoltageLimit faultVoltageLimit)
        {
            // Validation runs before any assignment and reads only its parameters, so it does not
            // depend on the still-unset properties.
            Validate(signalForm, selectedTrippingCurrent, variableCurrentInA, rcdType);

            SignalForm = signalForm;
            SelectedTrippingCurrent = selectedTrippingCurrent;
            VariableCurrent = variableCurrentInA;
            RcdType = rcdType;
            RcdTimeDelay = rcdTimeDelay;
            FaultVoltageLimit = faultVoltageLimit;
        }
        
        private void Validate(SignalForm signalForm, RCDTrippingCurrent trippingCurrent, Maybe<double> variableCurrentInA, RcdType rcdType)
        {
            // The order matters because the tripping-current and threshold lookups depend on the
            // signal form, so an unsupported form is reported first.
            ValidateSignalForm(signalForm, rcdType);
            ValidateTrippingCurrent(trippingCurrent, rcdType, signalForm);
            ValidateVariableCurrent(variableCurrentInA, trippingCurrent, rcdType, signalForm);
        }
        
        private void ValidateSignalForm(SignalForm signalForm, RcdType rcdType)
        {
            // An RCD type outside A, AC and B makes the lookup throw ArgumentOutOfRangeException
            // here instead of a DomainException.
            if (!GetSignalFormsFor(rcdType).Contains(signalForm))
            {
                var logMessage = $"Invalid signal form: {signalForm} for {nameof(RCDRamp)} with RCD type: {rcdType}.";
                Log.Critical(logMessage);
                throw new DomainException(string.Format(Resources.InvalidSignalFormForRcdType, signalForm, rcdType));
            }
        }
        
        private void ValidateTrippingCurrent(RCDTrippingCurrent trippingCurrent, RcdType rcdType, SignalForm signalForm)
        {
            // A tripping current of zero skips the list check, because its value comes from the
            // variable current instead.
            var trippingCurrents = GetTrippingCurrentsFor(rcdType, signalForm);
            // zero represents the "UserDefined" tripping current
            if (trippingCurrent != 0 && !trippingCurrents.Contains(trippingCurrent))
            {
                var logMessage = $"Invalid tripping current: {trippingCurrent} for {nameof(RCDRamp)} with RCD type: {rcdType} and signal form: {signalForm}.";
                Log.Critical(logMessage);
                throw new DomainException(string.Format(Resources.InvalidTrippingCurrentForRcdTypeAndSignalForm, trippingCurrent, rcdType, signalForm));
            }
        }
        
        private void ValidateVariableCurrent(Maybe<double> variableCurrentInA, RCDTrippingCurrent trippingCurrent, RcdType rcdType, SignalForm signalForm)
        {
            // Presence is checked before range, so a missing or unexpected value is reported as
            // such rather than as out of range.
            ValidateVariableCurrentExistingCondition(variableCurrentInA, trippingCurrent);
            ValidateVariableCurrentWithinRange(variableCurrentInA, rcdType, signalForm);
        }
        
        private void ValidateVariableCurrentExistingCondition(Maybe<double> variableCurrentInA, RCDTrippingCurrent trippingCurrent)
        {
            // zero represents the "UserDefined" tripping current
            if (variableCurrentInA.HasValue && trippingCurrent != 0)
            {
                // Reached when a value is supplied together with a fixed, nonzero tripping
                // current.
                Log.Critical("Variable current must be defined only for tripping current 'UserDefined' for RCDRamp.");
                throw new DomainException(Resources.VariableCurrentMustBeDefinedOnlyForRCDTrippingCurrentOther);
            }
            
            // zero represents the "UserDefined" tripping current
            if (!variableCurrentInA.HasValue && trippingCurrent == 0)
            {
                // Reached when the tripping current is zero but no value was supplied.
                Log.Critical("Variable current must be defined for tripping current 'UserDefined' for RCDRamp.");
                throw new DomainException(Resources.VariableCurrentMustBeDefinedForRCDTrippingCurrentOther);
            }
        }
        
        private void ValidateVariableCurrentWithinRange(Maybe<double> variableCurrentInA, RcdType rcdType, SignalForm signalForm)
        {
            // Both bounds are fetched even when no value is present, so the provider lookups still
            // run for every construction.
            var min = GetVariableCurrentThresholdMinFor(rcdType, signalForm);
            var max = GetVariableCurrentThresholdMaxFor(rcdType, signalForm);

            if (variableCurrentInA.HasValue)
            {
                // Bounds are inclusive: a value equal to min or max passes.
                if (variableCurrentInA.Value < min || variableCurrentInA.Value > max)
                {
                    var logMessage = $"Invalid variable current value: {variableCurrentInA.Value} for {nameof(RCDRamp)}. Value must be between {min} and {max}.";
                    Log.Critical(logMessage);
                    throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, variableCurrentInA.Value, min, max));
                }
            }
        }

        public IEnumerable<SignalForm> GetSignalFormsFor(RcdType rcdType)
        {
            // A local function returning arrays rather than an iterator, so an unknown type throws
            // as soon as GetSignalFormsFor is called, not on enumeration. Type A allows the AC and
            // half-wave forms, AC only the two AC forms, and B adds both DC forms.
            IEnumerable<SignalForm> Get()
            {
                switch (rcdType)
                {
                    case RcdType.A:
                        return [
                            SignalForm.ACPlusMinus,
                            SignalForm.ACMinusPlus,
                            SignalForm.HalfwavePlus,
                            SignalForm.HalfwaveMinus
                        ];
                    case RcdType.AC:
                        return [
                            SignalForm.ACPlusMinus,
                            SignalForm.ACMinusPlus
                        ];
                    case RcdType.B:
                        return [
                            SignalForm.ACPlusMinus,
                            SignalForm.ACMinusPlus,
                            SignalForm.HalfwavePlus,
                            SignalForm.HalfwaveMinus,
                            SignalForm.DCPlus,
                            SignalForm.DCMinus
                        ];
                    default:
                        // This escapes the constructor as ArgumentOutOfRangeException, not
                        // DomainException.
                        throw new ArgumentOutOfRangeException(nameof(rcdType), rcdType, "Invalid rcdType for rcd no trip test measure");
                }
            }   
            
            return Get();
        }
        
        public double GetVariableCurrentThresholdMinFor(RcdType rcdType, SignalForm signalForm)
        {
            var currentFactor = GetCurrentFactor(signalForm);
            var variableCurrentOfMilliAmpere = RCDVariableCurrentThresholdProvider.GetVariableCurrentThresholdMinInmAFor(rcdType, currentFactor, signalForm);
            
            // Converts the provider's milliamperes to amperes to match VariableCurrent, for
            // example 30 mA becomes 0.03.
            return variableCurrentOfMilliAmpere / 1000.0;
        }
        
        public double GetVariableCurrentThresholdMaxFor(RcdType rcdType, SignalForm signalForm)
        {
            var currentFactor = GetCurrentFactor(signalForm);
            var variableCurrentOfMilliAmpere = RCDVariableCurrentThresholdProvider.GetVariableCurrentThresholdMaxInmAFor(rcdType, currentFactor, signalForm);
            
            // Same conversion as the minimum; a value passes only if it lies within both converted
            // bounds.
            return variableCurrentOfMilliAmpere / 1000.0;
        }

        public IEnumerable<RCDTrippingCurrent> GetTrippingCurrentsFor(RcdType rcdType, SignalForm signalForm)
        {
            // The factor is derived from the signal form, so DC forms ask the provider with x2.
            var currentFactor = GetCurrentFactor(signalForm);
            
            return RCDTrippingCurrentProvider.GetTrippingCurrentsFor(rcdType, currentFactor, signalForm);
        }

        /// <summary>
        /// Goes through the public constructor, so an inconsistent set of defaults would throw
        /// here.
        /// </summary>
        public static RCDRamp CreateWithDefaults()
        {
            return new RCDRamp(
                DefaultSignalForm,
                DefaultSelectedTrippingCurrent,
                DefaultVariableCurrent,
                DefaultRcdType,
                DefaultRcdTimeDelay,
                DefaultFaultVoltageLimit);
        }

        private CurrentFactor GetCurrentFactor(SignalForm signalForm)
        {
            // Only DCPlus and DCMinus map to x2; every other form, including any not listed for a
            // type, maps to x1.
            return signalForm switch
            {
                SignalForm.DCPlus  => CurrentFactor.x2,
                SignalForm.DCMinus => CurrentFactor.x2,
                _                  => CurrentFactor.x1
            };
        }
    }
}

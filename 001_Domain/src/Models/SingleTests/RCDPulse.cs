/*
 * Describes the settings for an RCD pulse test as an immutable record, and rejects any combination
 * of them that the device rules don't allow. The constructor checks the inputs in a chain: signal
 * form against RCD type, current factor against signal form, tripping current against all three,
 * then whether a variable current is present and in range. Each failed check logs a critical
 * message and throws a DomainException with a localized text. The lookup methods are public, so
 * callers can list the valid options from the same tables the validation uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Domain.Exceptions;
using Common;
using Common.Logging;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests;

/// <summary>
/// Every property is get-only and set once in the constructor, so an instance that exists has
/// already passed validation.
/// </summary>
public record RCDPulse
{
    /// <summary>
    /// These defaults must form a valid combination, because CreateWithDefaults sends them through
    /// the validating constructor. Type A allows ACMinusPlus, and ACMinusPlus allows x1. The
    /// tripping current is not UserDefined, so the variable current has to be Nothing.
    /// </summary>
    private const CurrentFactor DefaultCurrentFactor = CurrentFactor.x1;
    private const SignalForm DefaultSignalForm = SignalForm.ACMinusPlus;
    private const RCDTrippingCurrent DefaultSelectedTrippingCurrent = RCDTrippingCurrent._10mA;
    private static readonly Maybe<double> DefaultVariableCurrent = Maybe<double>.Nothing;
    private const RcdType DefaultRcdType = RcdType.A;
    private const RcdTimeDelay DefaultRcdTimeDelay = RcdTimeDelay.G;
    private const FaultVoltageLimit DefaultFaultVoltageLimit = FaultVoltageLimit._50V;

    public CurrentFactor CurrentFactor { get; }
    public SignalForm SignalForm { get; }
    public RCDTrippingCurrent SelectedTrippingCurrent { get; }
    public Maybe<double> VariableCurrent { get; }
    public RcdType RcdType { get; }
    public RcdTimeDelay RcdTimeDelay { get; }
    public FaultVoltageLimit FaultVoltageLimit { get; }

    public RCDPulse(
        CurrentFactor currentFactor,
        SignalForm signalForm,
        RCDTrippingCurrent selectedTrippingCurrent,
        Maybe<double> variableCurrentInA,
        RcdType rcdType,
        RcdTimeDelay rcdTimeDelay,
        FaultVoltageLimit faultVoltageLimit
    )
    {
        // Validation runs before any property is assigned, so a throw leaves no half-built
        // instance. RcdTimeDelay and FaultVoltageLimit take no part in it.
        Validate(currentFactor, signalForm, selectedTrippingCurrent, variableCurrentInA, rcdType);

        CurrentFactor = currentFactor;
        SignalForm = signalForm;
        SelectedTrippingCurrent = selectedTrippingCurrent;
        VariableCurrent = variableCurrentInA;
        RcdType = rcdType;
        RcdTimeDelay = rcdTimeDelay;
        FaultVoltageLimit = faultVoltageLimit;
    }

    private void Validate(CurrentFactor currentFactor, SignalForm signalForm, RCDTrippingCurrent trippingCurrent, Maybe<double> variableCurrentInA,
        RcdType rcdType)
    {
        // The order matters because each check relies on the ones before it. For example, type AC
        // with DCPlus fails here, before the factor check, where DCPlus would have accepted x2.
        ValidateSignalForm(signalForm, rcdType);
        ValidateCurrentFactor(currentFactor, signalForm);
        ValidateTrippingCurrent(trippingCurrent, rcdType, currentFactor, signalForm);
        ValidateVariableCurrent(variableCurrentInA, trippingCurrent, rcdType, currentFactor, signalForm);
    }

    private void ValidateSignalForm(SignalForm signalForm, RcdType rcdType)
    {
        if (!GetSignalFormsFor(rcdType).Contains(signalForm))
        {
            Log.Critical($"Invalid signal form: {signalForm} for {nameof(RCDPulse)} with RCD type: {rcdType}.");
            throw new DomainException(string.Format(Resources.InvalidSignalFormForRcdType, signalForm, rcdType));
        }
    }

    private void ValidateCurrentFactor(CurrentFactor currentFactor, SignalForm signalForm)
    {
        if (!GetCurrentFactorsFor(signalForm).Contains(currentFactor))
        {
            Log.Critical($"Invalid current factor: {currentFactor} for {nameof(RCDPulse)} with signal form: {signalForm}.");
            throw new DomainException(string.Format(Resources.InvalidCurrentFactorForSignalForm, currentFactor, signalForm));
        }
    }

    private void ValidateTrippingCurrent(RCDTrippingCurrent trippingCurrent, RcdType rcdType, CurrentFactor currentFactor,
        SignalForm signalForm)
    {
        var validTrippingCurrents = GetTrippingCurrentsFor(rcdType, currentFactor, signalForm);
        // UserDefined bypasses the provider's list because its actual value is carried by the
        // variable current, which is checked next.
        if (trippingCurrent != RCDTrippingCurrent.UserDefined && !validTrippingCurrents.Contains(trippingCurrent))
        {
            Log.Critical(
                $"Invalid tripping current: {trippingCurrent} for {nameof(RCDPulse)} with RCD type: {rcdType}, current factor: {currentFactor}, and signal form: {signalForm}.");
            throw new DomainException(string.Format(Resources.InvalidTrippingCurrentForRcdTypeAndCurrentFactorAndSignalForm,
                trippingCurrent, rcdType, currentFactor, signalForm));
        }
    }

    private void ValidateVariableCurrent(
        Maybe<double> variableCurrentInA,
        RCDTrippingCurrent trippingCurrent,
        RcdType rcdType,
        CurrentFactor currentFactor,
        SignalForm signalForm)
    {
        // Presence is checked before range, so a missing or extra variable current gets its own
        // message rather than a range error.
        ValidateVariableCurrentExistingCondition(variableCurrentInA, trippingCurrent);
        ValidateVariableCurrentWithinRange(variableCurrentInA, rcdType, currentFactor, signalForm);
    }

    private void ValidateVariableCurrentExistingCondition(
        Maybe<double> variableCurrentInA,
        RCDTrippingCurrent trippingCurrent)
    {
        // Together with the next check, this enforces that a variable current exists exactly when
        // the tripping current is UserDefined; any mismatch trips exactly one of the two.
        if (variableCurrentInA.HasValue && trippingCurrent != RCDTrippingCurrent.UserDefined)
        {
            Log.Critical("Variable current must be defined only for tripping current 'UserDefined' for RCDPulse.");
            throw new DomainException(Resources.VariableCurrentMustBeDefinedOnlyForRCDTrippingCurrentOther);
        }

        if (!variableCurrentInA.HasValue && trippingCurrent == RCDTrippingCurrent.UserDefined)
        {
            Log.Critical("Variable current must be defined for tripping current 'UserDefined' for RCDPulse.");
            throw new DomainException(Resources.VariableCurrentMustBeDefinedForRCDTrippingCurrentOther);
        }
    }

    private void ValidateVariableCurrentWithinRange(
        Maybe<double> variableCurrentInA,
        RcdType rcdType,
        CurrentFactor currentFactor,
        SignalForm signalForm)
    {
        // Both bounds are fetched even when no variable current is given, so the threshold
        // provider is called for every valid combination.
        var minCurrent = GetVariableCurrentThresholdMinFor(rcdType, currentFactor, signalForm);
        var maxCurrent = GetVariableCurrentThresholdMaxFor(rcdType, currentFactor, signalForm);

        // The range is inclusive at both ends, and Nothing skips the check. For example, if the
        // provider returns 5 and 500 mA, the bounds are 0.005 and 0.5 A: 0.5 passes and 0.6
        // throws.
        if (variableCurrentInA.HasValue && (variableCurrentInA.Value < minCurrent || variableCurrentInA.Value > maxCurrent))
        {
            Log.Critical(
                $"Invalid variable current value: {variableCurrentInA.Value} for {nameof(RCDPulse)}. Value must be between {minCurrent} and {maxCurrent}.");
            throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, variableCurrentInA.Value, minCurrent, maxCurrent));
        }
    }

    /// <summary>
    /// Type AC allows only the two AC forms, type A adds the half-wave forms, and type B further
    /// adds the DC forms. An RCD type outside these cases throws ArgumentOutOfRangeException rather
    /// than DomainException, and that exception passes straight out of the constructor.
    /// </summary>
    public IEnumerable<SignalForm> GetSignalFormsFor(RcdType rcdType)
    {
        IEnumerable<SignalForm> allSignalForms;

        switch (rcdType)
        {
            case RcdType.A:
                allSignalForms = [SignalForm.ACPlusMinus, SignalForm.ACMinusPlus, SignalForm.HalfwavePlus, SignalForm.HalfwaveMinus];
                break;
            case RcdType.AC:
                allSignalForms = [SignalForm.ACPlusMinus, SignalForm.ACMinusPlus];
                break;
            case RcdType.B:
                allSignalForms = [SignalForm.ACPlusMinus, SignalForm.ACMinusPlus, SignalForm.HalfwavePlus, SignalForm.HalfwaveMinus,
                    SignalForm.DCPlus, SignalForm.DCMinus];
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(rcdType), rcdType, "Invalid rcdType for rcd pulse test measure");
        }

        return allSignalForms;
    }

    /// <summary>
    /// The AC and half-wave forms allow x1, x2 and x5, while the DC forms allow x2, x4 and x10. So
    /// changing the signal form to DC while keeping the default x1 is rejected.
    /// </summary>
    public IEnumerable<CurrentFactor> GetCurrentFactorsFor(SignalForm signalForm)
    {
        IEnumerable<CurrentFactor> allCurrentFactors;

        switch (signalForm)
        {
            case SignalForm.ACPlusMinus:
                allCurrentFactors = [CurrentFactor.x1, CurrentFactor.x2, CurrentFactor.x5];
                break;
            case SignalForm.ACMinusPlus:
                allCurrentFactors = [CurrentFactor.x1, CurrentFactor.x2, CurrentFactor.x5];
                break;
            case SignalForm.HalfwavePlus:
                allCurrentFactors = [CurrentFactor.x1, CurrentFactor.x2, CurrentFactor.x5];
                break;
            case SignalForm.HalfwaveMinus:
                allCurrentFactors = [CurrentFactor.x1, CurrentFactor.x2, CurrentFactor.x5];
                break;
            case SignalForm.DCPlus:
                allCurrentFactors = [CurrentFactor.x2, CurrentFactor.x4, CurrentFactor.x10];
                break;
            case SignalForm.DCMinus:
                allCurrentFactors = [CurrentFactor.x2, CurrentFactor.x4, CurrentFactor.x10];
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(signalForm), signalForm, "Invalid signalForm for rcd pulse test measure");
        }

        return allCurrentFactors;
    }

    public double GetVariableCurrentThresholdMinFor(RcdType rcdType, CurrentFactor currentFactor, SignalForm signalForm)
    {
        // The provider returns milliamps and the variable current is held in amps, so the value is
        // divided by 1000. For example, 30 from the provider gives 0.03 A. The provider returns
        // an int, so the divisor must be a double for the division to keep fractions.
        return RCDVariableCurrentThresholdProvider.GetVariableCurrentThresholdMinInmAFor(
            rcdType, currentFactor, signalForm) / 1000.0;
    }

    /// <summary>
    /// Uses the same milliamp-to-amp division as the minimum, so both bounds share units with the
    /// variable current.
    /// </summary>
    public double GetVariableCurrentThresholdMaxFor(RcdType rcdType, CurrentFactor currentFactor, SignalForm signalForm)
    {
        return RCDVariableCurrentThresholdProvider.GetVariableCurrentThresholdMaxInmAFor(
            rcdType, currentFactor, signalForm) / 1000.0;
    }

    /// <summary>
    /// The provider's list can depend on the RCD type, current factor and signal form, so the
    /// caller must pass all three.
    /// </summary>
    public IEnumerable<RCDTrippingCurrent> GetTrippingCurrentsFor(RcdType rcdType, CurrentFactor currentFactor, SignalForm signalForm)
    {
        return RCDTrippingCurrentProvider.GetTrippingCurrentsFor(rcdType, currentFactor, signalForm);
    }

    /// <summary>
    /// Each call re-runs full validation on the default constants, so a change to any default that
    /// breaks a rule throws here instead of producing an invalid pulse.
    /// </summary>
    public static RCDPulse CreateWithDefaults()
    {
        return new RCDPulse(DefaultCurrentFactor, DefaultSignalForm, DefaultSelectedTrippingCurrent,
            DefaultVariableCurrent, DefaultRcdType, DefaultRcdTimeDelay, DefaultFaultVoltageLimit);
    }
}

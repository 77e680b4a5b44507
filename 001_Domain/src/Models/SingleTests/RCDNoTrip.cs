/*
 * Holds the settings of an RCD no-trip test as an immutable record that can only be built from a
 * consistent combination of values. The constructor validates its inputs before it stores any
 * field, so a bad combination throws DomainException after a critical log entry and no instance is
 * created. The checks are: the signal form must be allowed for the RCD type, the tripping current
 * must be allowed for that type and form, a variable current must be given exactly when the
 * current is UserDefined, and that variable current must lie within the provider's limits
 * converted from mA to A. The lookup methods used by validation are public, so callers can build
 * their choices from the same lists. CreateWithDefaults builds a starting configuration from the
 * class constants.
 */
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;

namespace Domain.Models.SingleTests;

/// <summary>
/// RCD No Trip test measure
/// </summary>
public record RCDNoTrip
{
    /// <summary>
    /// Together these defaults must pass Validate, or CreateWithDefaults throws instead of
    /// returning an instance.
    /// </summary>
    private const RCDNoTripDuration DefaultTestDuration = RCDNoTripDuration.OneSecond;
    private const SignalForm DefaultSignalForm = SignalForm.ACMinusPlus;
    private const RCDTrippingCurrent DefaultSelectedTrippingCurrent = RCDTrippingCurrent._10mA;
    /// <summary>
    /// Nothing matches the non-UserDefined default tripping current, because
    /// ValidateVariableCurrentExistingCondition rejects a variable current given alongside a fixed
    /// tripping current.
    /// </summary>
    private static readonly Maybe<double> DefaultVariableCurrent = Maybe<double>.Nothing;
    private const RcdType DefaultRcdType = RcdType.A;
    private const RcdTimeDelay DefaultRcdTimeDelay = RcdTimeDelay.G;
    private const FaultVoltageLimit DefaultFaultVoltageLimit = SharedTypes.FaultVoltageLimit._50V;

    private readonly RCDNoTripDuration _testDuration;
    private readonly SignalForm _signalForm;
    private readonly RCDTrippingCurrent _selectedTrippingCurrent;
    private readonly Maybe<double> _variableCurrentInA;
    private readonly RcdType _rcdType;
    private readonly RcdTimeDelay _rcdTimeDelay;
    private readonly FaultVoltageLimit _faultVoltageLimit;

    public RCDNoTrip(
        RCDNoTripDuration testDuration,
        SignalForm signalForm,
        RCDTrippingCurrent selectedTrippingCurrent,
        Maybe<double> variableCurrentInA,
        RcdType rcdType,
        RcdTimeDelay rcdTimeDelay,
        FaultVoltageLimit faultVoltageLimit
    )
    {
        // Validation runs before any field is assigned. Its helpers depend only on their arguments
        // and on CurrentFactor, which returns a constant and reads no field, so calling them this
        // early works.
        Validate(
            signalForm,
            selectedTrippingCurrent,
            variableCurrentInA,
            rcdType
        );

        _testDuration = testDuration;
        _signalForm = signalForm;
        _selectedTrippingCurrent = selectedTrippingCurrent;
        _variableCurrentInA = variableCurrentInA;
        _rcdType = rcdType;
        _rcdTimeDelay = rcdTimeDelay;
        _faultVoltageLimit = faultVoltageLimit;
    }

    /// <summary>
    /// Validates the test parameters
    /// </summary>
    /// <exception cref="DomainException">If any of the validation fails</exception>
    private void Validate(
        SignalForm signalForm,
        RCDTrippingCurrent trippingCurrent,
        Maybe<double> variableCurrentInA,
        RcdType rcdType
    )
    {
        // The checks run in this order and stop at the first exception, so the reported error
        // names the earliest failed rule. The later checks look up lists and limits with a signal
        // form that has already been accepted.
        ValidateSignalForm(
            signalForm,
            rcdType
        );
        ValidateTrippingCurrent(
            trippingCurrent,
            rcdType,
            signalForm
        );
        ValidateVariableCurrent(
            variableCurrentInA,
            trippingCurrent,
            rcdType,
            signalForm
        );
    }

    private void ValidateSignalForm(SignalForm signalForm, RcdType rcdType)
    {
        // GetSignalFormsFor throws ArgumentOutOfRangeException for any RCD type other than A, AC
        // or B, so such a type surfaces as that exception rather than as a DomainException.
        if (!GetSignalFormsFor(rcdType).Contains(signalForm))
        {
            Log.Critical(
                $"Invalid signal form: {signalForm} for {nameof(RCDNoTrip)} with RCD type: {rcdType}."
            );
            throw new DomainException(
                string.Format(
                    Resources.InvalidSignalFormForRcdType,
                    signalForm,
                    rcdType
                )
            );
        }
    }

    private void ValidateTrippingCurrent(
        RCDTrippingCurrent trippingCurrent,
        RcdType rcdType,
        SignalForm signalForm
    )
    {
        var availableTrippingCurrents = GetTrippingCurrentsFor(
            rcdType,
            signalForm
        ).ToList();
        // UserDefined is not in the provider's list and skips this check. Its actual value is
        // checked by ValidateVariableCurrent instead.
        if (
            trippingCurrent != RCDTrippingCurrent.UserDefined
            && !availableTrippingCurrents.Contains(trippingCurrent)
        )
        {
            Log.Critical(
                $"Invalid tripping current: {trippingCurrent} for {nameof(RCDNoTrip)} with RCD type: {rcdType} and signal form: {signalForm}."
            );
            throw new DomainException(
                string.Format(
                    Resources.InvalidTrippingCurrentForRcdTypeAndSignalForm,
                    trippingCurrent,
                    rcdType,
                    signalForm
                )
            );
        }
    }

    private void ValidateVariableCurrent(
        Maybe<double> variableCurrentInA,
        RCDTrippingCurrent trippingCurrent,
        RcdType rcdType,
        SignalForm signalForm
    )
    {
        ValidateVariableCurrentExistingCondition(
            variableCurrentInA,
            trippingCurrent
        );
        ValidateVariableCurrentWithinRange(
            variableCurrentInA,
            rcdType,
            signalForm
        );
    }

    private void ValidateVariableCurrentExistingCondition(
        Maybe<double> variableCurrentInA,
        RCDTrippingCurrent trippingCurrent
    )
    {
        // Together with the next check, this enforces that a variable current is present if and
        // only if the tripping current is UserDefined. For example, a fixed current with a value
        // given fails here, and UserDefined with Nothing fails below.
        if (variableCurrentInA.HasValue && trippingCurrent != RCDTrippingCurrent.UserDefined)
        {
            Log.Critical(
                $"Variable current must be defined only for tripping current '{nameof(RCDTrippingCurrent.UserDefined)}' for {nameof(RCDNoTrip)}."
            );
            throw new DomainException(
                Resources.VariableCurrentMustBeDefinedOnlyForRCDTrippingCurrentOther
            );
        }

        if (
            !variableCurrentInA.HasValue
            && trippingCurrent == RCDTrippingCurrent.UserDefined
        )
        {
            Log.Critical(
                $"Variable current must be defined for tripping current '{nameof(RCDTrippingCurrent.UserDefined)}' for {nameof(RCDNoTrip)}."
            );
            throw new DomainException(
                Resources.VariableCurrentMustBeDefinedForRCDTrippingCurrentOther
            );
        }
    }

    private void ValidateVariableCurrentWithinRange(
        Maybe<double> variableCurrentInA,
        RcdType rcdType,
        SignalForm signalForm
    )
    {
        // Both limits are fetched from the provider even when no variable current is set. When it
        // is absent, the range test below is skipped.
        var min = GetVariableCurrentThresholdMinFor(rcdType, signalForm);
        var max = GetVariableCurrentThresholdMaxFor(rcdType, signalForm);

        bool hasVariableCurrent = variableCurrentInA.HasValue;
        // Both bounds are inclusive and are in amperes. For example, if the provider gives a 500
        // mA maximum, max is 0.5, so 0.5 passes and 0.6 throws.
        if (hasVariableCurrent && (variableCurrentInA!.Value < min || variableCurrentInA.Value > max))
        {
            Log.Critical(
                $"Invalid variable current value: {variableCurrentInA!.Value} for {nameof(RCDNoTrip)}. " +
                $"Value must be between {min} and {max}."
            );
            throw new DomainException(
                string.Format(
                    Resources.ValueMustBeBetweenMinAndMax,
                    variableCurrentInA!.Value,
                    min,
                    max
                )
            );
        }
    }

    public RCDNoTripDuration TestDuration => _testDuration;

    public SignalForm SignalForm => _signalForm;

    public RCDTrippingCurrent SelectedTrippingCurrent =>
        _selectedTrippingCurrent;

    public Maybe<double> VariableCurrent => _variableCurrentInA;

    public RcdType RcdType => _rcdType;

    public RcdTimeDelay RcdTimeDelay => _rcdTimeDelay;

    public FaultVoltageLimit FaultVoltageLimit => _faultVoltageLimit;

    /// <summary>
    /// The factor is fixed at x0_5 and passed to every provider lookup, so all tripping-current
    /// lists and thresholds here are the ones for that factor.
    /// </summary>
    public CurrentFactor CurrentFactor => CurrentFactor.x0_5;

    /// <summary>
    /// Types A and AC allow only the two AC forms, while type B also allows both DC forms. Each
    /// call builds a new array.
    /// </summary>
    public IEnumerable<SignalForm> GetSignalFormsFor(RcdType rcdType) =>
        rcdType switch
        {
            RcdType.A => new[]
            {
                SignalForm.ACPlusMinus,
                SignalForm.ACMinusPlus
            },
            RcdType.AC => new[]
            {
                SignalForm.ACPlusMinus,
                SignalForm.ACMinusPlus
            },
            RcdType.B => new[]
            {
                SignalForm.ACPlusMinus,
                SignalForm.ACMinusPlus,
                SignalForm.DCPlus,
                SignalForm.DCMinus
            },
            _ => throw new ArgumentOutOfRangeException(
                nameof(rcdType),
                rcdType,
                "Invalid rcdType for rcd no trip test measure"
            )
        };

    /// <summary>
    /// The provider works in milliamperes. Dividing by 1000.0 gives amperes, the same unit as the
    /// stored variable current, so Validate compares like units.
    /// </summary>
    public double GetVariableCurrentThresholdMinFor(
        RcdType rcdType,
        SignalForm signalForm
    ) =>
        RCDVariableCurrentThresholdProvider.
            GetVariableCurrentThresholdMinInmAFor(
                rcdType,
                CurrentFactor,
                signalForm
            ) / 1000.0;

    /// <summary>
    /// This mirrors the minimum lookup, and its result is the inclusive upper bound used by
    /// ValidateVariableCurrentWithinRange.
    /// </summary>
    public double GetVariableCurrentThresholdMaxFor(
        RcdType rcdType,
        SignalForm signalForm
    ) =>
        RCDVariableCurrentThresholdProvider
            .GetVariableCurrentThresholdMaxInmAFor(
                rcdType,
                CurrentFactor,
                signalForm
            ) /
        1000.0;

    /// <summary>
    /// ValidateTrippingCurrent uses this list to accept any tripping current other than
    /// UserDefined.
    /// </summary>
    public IEnumerable<RCDTrippingCurrent> GetTrippingCurrentsFor(
        RcdType rcdType,
        SignalForm signalForm
    ) =>
        RCDTrippingCurrentProvider.GetTrippingCurrentsFor(
            rcdType,
            CurrentFactor,
            signalForm
        );

    /// <summary>
    /// This is the only factory shown. It goes through the validating constructor like any other
    /// construction.
    /// </summary>
    public static RCDNoTrip CreateWithDefaults() =>
        new RCDNoTrip(
            DefaultTestDuration,
            DefaultSignalForm,
            DefaultSelectedTrippingCurrent,
            DefaultVariableCurrent,
            DefaultRcdType,
            DefaultRcdTimeDelay,
            DefaultFaultVoltageLimit
        );
}

/*
 * Checks the validation that the RCD and loop-impedance test constructors do: a combination they
 * reject throws DomainException during construction. The helpers fix time delay G and the 50 V
 * fault voltage limit, and vary only the fields a case is about. Currents are given in amperes and
 * wrapped in Maybe.
 */
using Common;
using Domain.Exceptions;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Xunit;

namespace Tests.DomainRules;

/// <summary>
/// RCD settings with a user-defined current: the limits come from the threshold table in mA and
/// are compared with a current in A. Each RCD test keys the table its own way (no-trip at x0.5,
/// pulse at the chosen factor, ramp at x1, or x2 for DC).
/// </summary>
public class RcdCurrentLimitTests
{
    /// <summary>
    /// The empty current passed where the tripping current is a fixed value.
    /// </summary>
    private static readonly Maybe<double> NoCurrent = Maybe<double>.Nothing;

    [Fact]
    public void No_trip_accepts_300_mA_and_refuses_a_current_below_6_mA()
    {
        var noTrip = NewNoTrip(RcdType.A, SignalForm.ACPlusMinus, RCDTrippingCurrent.UserDefined, 0.3);

        Assert.Equal(0.3, noTrip.VariableCurrent.Value);
        // The 6 mA table threshold comes back as 0.006 A, the unit the current is given in, so
        // 0.005 A falls below it.
        Assert.Equal(0.006, noTrip.GetVariableCurrentThresholdMinFor(RcdType.A, SignalForm.ACPlusMinus));
        Assert.Throws<DomainException>(() => NewNoTrip(RcdType.A, SignalForm.ACPlusMinus, RCDTrippingCurrent.UserDefined, 0.005));
    }

    [Fact]
    public void Pulse_at_x2_accepts_300_mA_and_refuses_more_than_500_mA()
    {
        var pulse = NewPulse(CurrentFactor.x2, SignalForm.ACPlusMinus, RCDTrippingCurrent.UserDefined, 0.3);

        // At x2 the maximum is 500 mA, that is 0.5 A: 0.3 A passes and 0.6 A is refused.
        Assert.Equal(0.5, pulse.GetVariableCurrentThresholdMaxFor(RcdType.A, CurrentFactor.x2, SignalForm.ACPlusMinus));
        Assert.Throws<DomainException>(() => NewPulse(CurrentFactor.x2, SignalForm.ACPlusMinus, RCDTrippingCurrent.UserDefined, 0.6));
    }

    [Fact]
    public void Ramp_allows_600_mA_on_AC_but_not_on_DC_where_the_limit_is_500_mA()
    {
        NewRamp(RcdType.B, SignalForm.ACPlusMinus, RCDTrippingCurrent.UserDefined, 0.6);
        // Type B with DCPlus accepts 0.3 A, while 0.6 A, accepted on ACPlusMinus above, is refused
        // on DC.
        NewRamp(RcdType.B, SignalForm.DCPlus, RCDTrippingCurrent.UserDefined, 0.3);

        Assert.Throws<DomainException>(() => NewRamp(RcdType.B, SignalForm.DCPlus, RCDTrippingCurrent.UserDefined, 0.6));
    }

    [Fact]
    public void A_user_defined_tripping_current_needs_a_current_and_a_fixed_one_refuses_it()
    {
        // UserDefined with no current is refused.
        Assert.Throws<DomainException>(() => new RCDRamp(SignalForm.ACPlusMinus, RCDTrippingCurrent.UserDefined, NoCurrent,
            RcdType.A, RcdTimeDelay.G, FaultVoltageLimit._50V));
        // A fixed _30mA with a current is refused, even though 0.03 A equals it.
        Assert.Throws<DomainException>(() => NewRamp(RcdType.A, SignalForm.ACPlusMinus, RCDTrippingCurrent._30mA, 0.03));
    }

    [Fact]
    public void A_signal_form_the_RCD_type_does_not_offer_is_refused()
    {
        // Type B offers DCPlus, so this passes; type AC does not, so the next line throws.
        NewNoTrip(RcdType.B, SignalForm.DCPlus, RCDTrippingCurrent._30mA, null);

        Assert.Throws<DomainException>(() => NewNoTrip(RcdType.AC, SignalForm.DCPlus, RCDTrippingCurrent._30mA, null));
    }

    [Fact]
    public void Pulse_refuses_a_factor_the_signal_form_lacks_and_a_current_the_factor_lacks()
    {
        // x1 is refused with DCPlus, and x5 is refused with _300mA on HalfwavePlus.
        Assert.Throws<DomainException>(() => new RCDPulse(CurrentFactor.x1, SignalForm.DCPlus, RCDTrippingCurrent._30mA, NoCurrent,
            RcdType.B, RcdTimeDelay.G, FaultVoltageLimit._50V));
        Assert.Throws<DomainException>(() => new RCDPulse(CurrentFactor.x5, SignalForm.HalfwavePlus, RCDTrippingCurrent._300mA, NoCurrent,
            RcdType.A, RcdTimeDelay.G, FaultVoltageLimit._50V));
    }

    private static RCDNoTrip NewNoTrip(RcdType rcdType, SignalForm signalForm, RCDTrippingCurrent trippingCurrent, double? currentInA)
        => new(RCDNoTripDuration.OneSecond, signalForm, trippingCurrent, ToMaybe(currentInA), rcdType, RcdTimeDelay.G, FaultVoltageLimit._50V);

    private static RCDPulse NewPulse(CurrentFactor currentFactor, SignalForm signalForm, RCDTrippingCurrent trippingCurrent, double currentInA)
        => new(currentFactor, signalForm, trippingCurrent, Maybe<double>.From(currentInA), RcdType.A, RcdTimeDelay.G, FaultVoltageLimit._50V);

    private static RCDRamp NewRamp(RcdType rcdType, SignalForm signalForm, RCDTrippingCurrent trippingCurrent, double currentInA)
        => new(signalForm, trippingCurrent, Maybe<double>.From(currentInA), rcdType, RcdTimeDelay.G, FaultVoltageLimit._50V);

    /// <summary>
    /// Turns null into Nothing; used for the fixed tripping-current cases.
    /// </summary>
    private static Maybe<double> ToMaybe(double? value) => value.HasValue ? Maybe<double>.From(value.Value) : NoCurrent;
}

/// <summary>
/// Loop impedance limits: the Zs range depends on the test current, and a fuse goes with the Isc
/// limit selection only.
/// </summary>
public class LoopImpedanceLimitTests
{
    /// <summary>
    /// A fuse selection, accepted only together with the Isc limit selection.
    /// </summary>
    private static readonly FuseSelection Fuse = new("0.4s", "LSB", "16A", "80A");

    [Fact]
    public void Zs_of_500_ohm_is_allowed_without_tripping_but_not_with_a_tripping_current()
    {
        NewLoop(TestCurrent.NoTrip, LoopImpedanceLimitSelection.Zs, zs: 500, fuse: null);

        // The same 500 Ω Zs passes with NoTrip and is refused with Trip.
        Assert.Throws<DomainException>(() => NewLoop(TestCurrent.Trip, LoopImpedanceLimitSelection.Zs, zs: 500, fuse: null));
    }

    [Fact]
    public void Isc_requires_a_fuse_and_no_other_selection_takes_one()
    {
        NewLoop(TestCurrent.Trip, LoopImpedanceLimitSelection.Isc, zs: null, fuse: Fuse);

        Assert.Throws<DomainException>(() => NewLoop(TestCurrent.Trip, LoopImpedanceLimitSelection.Isc, zs: null, fuse: null));
        // The Zs selection refuses a fuse even with a Zs of 1.
        Assert.Throws<DomainException>(() => NewLoop(TestCurrent.Trip, LoopImpedanceLimitSelection.Zs, zs: 1, fuse: Fuse));
    }

    /// <summary>
    /// The fourth argument is Nothing in every case.
    /// </summary>
    private static LoopImpedance NewLoop(TestCurrent testCurrent, LoopImpedanceLimitSelection limitSelection, double? zs, FuseSelection? fuse)
        => new(testCurrent,
            Maybe<LoopImpedanceLimitSelection>.From(limitSelection),
            zs.HasValue ? Maybe<double>.From(zs.Value) : Maybe<double>.Nothing,
            Maybe<double>.Nothing,
            fuse != null ? Maybe<FuseSelection>.From(fuse) : Maybe<FuseSelection>.Nothing,
            FaultVoltageLimit._50V);
}

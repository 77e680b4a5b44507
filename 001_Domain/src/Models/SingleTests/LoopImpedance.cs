/*
 * Holds the settings of a loop impedance test as an immutable record and rejects any inconsistent
 * combination at construction time. Both constructors run a Validate overload before assigning any
 * field, so an instance never exists with out-of-range or mismatched settings. The shorter
 * constructor fills the three lead resistances with 0.03 ohm defaults and marks compensation as
 * Default. The longer one takes caller-supplied leads, checks them too, and marks compensation as
 * UserDefined. Each rule violation writes a Critical log entry and then throws a DomainException
 * carrying a localized Resources message.
 */
using Common;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
using static Common.Logging.Log;

namespace Domain.Models.SingleTests;

public record LoopImpedance
{
    /// <summary>
    /// Every range below is inclusive at both ends, because the checks reject only values strictly
    /// below the minimum or strictly above the maximum; for example, a no-trip Zs threshold of
    /// exactly 2000 passes.
    /// </summary>
    public const double ZsThresholdNoTripMinInOhm = 0; 
    public const double ZsThresholdNoTripMaxInOhm = 2000; 

    /// <summary>
    /// The trip Zs ceiling is tighter than the no-trip one. ValidateZsThreshold picks this pair for
    /// any TestCurrent other than NoTrip.
    /// </summary>
    public const double ZsThresholdTripMinInOhm = 0;
    public const double ZsThresholdTripMaxInOhm = 400;

    public const double IkThresholdMinInA = 0;
    public const double IkThresholdMaxInA = 20000;

    public const double L_LeadMinInOhm = 0;
    public const double L_LeadMaxInOhm = 5;

    public const double N_LeadMinInOhm = 0;
    public const double N_LeadMaxInOhm = 5;

    public const double PE_LeadMinInOhm = 0;
    public const double PE_LeadMaxInOhm = 5;

   
    /// <summary>
    /// These defaults feed CreateWithDefaults. The 1 ohm Zs threshold lies inside the no-trip range
    /// of 0 to 2000, so the default instance passes validation.
    /// </summary>
    private const TestCurrent DefaultTestCurrent = TestCurrent.NoTrip;
    private static readonly LoopImpedanceLimitSelection DefaultLimitSelection = LoopImpedanceLimitSelection.Zs;
    private const double DefaultZsThresholdValueInOhm = 1;
    private static readonly Maybe<double> DefaultZsThresholdInOhm = Maybe<double>.From(DefaultZsThresholdValueInOhm);
    private static readonly Maybe<double> DefaultIkThresholdInA = Maybe<double>.Nothing;
    private static readonly Maybe<FuseSelection> DefaultFuseSelection = Maybe<FuseSelection>.Nothing;
    private static readonly FaultVoltageLimit DefaultFaultVoltageLimit = FaultVoltageLimit._25V;
    
    /// <summary>
    /// Used by the six-argument constructor and kept public, so other code can read the values
    /// applied when leads are not supplied. Each one falls inside its 0 to 5 ohm range.
    /// </summary>
    public const double DefaultL_LeadInOhm = 0.03;
    public const double DefaultN_LeadInOhm = 0.03;
    public const double DefaultPE_LeadInOhm = 0.03;

    /// <summary>
    /// The fields are private readonly and exposed only through getters. Record value equality
    /// compares these fields, so two instances with the same settings are equal.
    /// </summary>
    private readonly TestCurrent testCurrent;
    private readonly Maybe<LoopImpedanceLimitSelection> limitSelection;
    private readonly Maybe<double> zsThresholdInOhm;
    private readonly Maybe<double> ikThresholdInA;
    private readonly Maybe<FuseSelection> fuseSelection;
    private readonly FaultVoltageLimit faultVoltageLimit;
    private readonly LeadCompensationUsage leadCompensationUsage;
    private readonly Maybe<double> l_LeadInOhm;
    private readonly Maybe<double> n_LeadInOhm;
    private readonly Maybe<double> pe_LeadInOhm;

    /// <summary>
    /// Builds a test without explicit lead values. Validation runs first, and the lead fields are
    /// then set to the 0.03 ohm defaults with compensation marked Default.
    /// </summary>
    public LoopImpedance(
        TestCurrent testCurrent,
        Maybe<LoopImpedanceLimitSelection> limitSelection,
        Maybe<double> ZsThresholdInOhm,
        Maybe<double> IkThresholdInA,
        Maybe<FuseSelection> fuseSelection,
        FaultVoltageLimit faultVoltageLimit)
    {
        Validate(
            testCurrent,
            limitSelection,
            ZsThresholdInOhm,
            IkThresholdInA,
            fuseSelection,
            faultVoltageLimit);

        this.testCurrent = testCurrent;
        this.limitSelection = limitSelection;
        this.zsThresholdInOhm = ZsThresholdInOhm ?? throw new ArgumentNullException(nameof(ZsThresholdInOhm));
        this.ikThresholdInA = IkThresholdInA ?? throw new ArgumentNullException(nameof(IkThresholdInA));
        this.fuseSelection = fuseSelection ?? throw new ArgumentNullException(nameof(fuseSelection));
        this.faultVoltageLimit = faultVoltageLimit;
        // Setting Default here, and UserDefined in the other constructor, lets callers tell
        // whether the lead values came from the user.
        this.leadCompensationUsage = LeadCompensationUsage.Default;
        this.l_LeadInOhm = Maybe<double>.From(DefaultL_LeadInOhm);
        this.n_LeadInOhm = Maybe<double>.From(DefaultN_LeadInOhm);
        this.pe_LeadInOhm = Maybe<double>.From(DefaultPE_LeadInOhm);
    }
    
    /// <summary>
    /// Builds a test with caller-chosen lead resistances. Each present lead must lie between 0 and
    /// 5 ohm; an absent lead is stored as Nothing.
    /// </summary>
    public LoopImpedance(
        TestCurrent testCurrent,
        Maybe<LoopImpedanceLimitSelection> limitSelection,
        Maybe<double> ZsThresholdInOhm,
        Maybe<double> IkThresholdInA,
        Maybe<FuseSelection> fuseSelection,
        FaultVoltageLimit faultVoltageLimit,
        Maybe<double> L_LeadInOhm,
        Maybe<double> N_LeadInOhm,
        Maybe<double> PE_LeadInOhm)
    {
        Validate(
            testCurrent,
            limitSelection,
            ZsThresholdInOhm,
            IkThresholdInA,
            fuseSelection,
            faultVoltageLimit,
            L_LeadInOhm,
            N_LeadInOhm,
            PE_LeadInOhm);

        this.testCurrent = testCurrent;
        this.limitSelection = limitSelection;
        this.zsThresholdInOhm = ZsThresholdInOhm ?? throw new ArgumentNullException(nameof(ZsThresholdInOhm));
        this.ikThresholdInA = IkThresholdInA ?? throw new ArgumentNullException(nameof(IkThresholdInA));
        this.fuseSelection = fuseSelection ?? throw new ArgumentNullException(nameof(fuseSelection));
        this.faultVoltageLimit = faultVoltageLimit;
        // Compensation is marked UserDefined even when some or all of the supplied leads are
        // Nothing.
        this.leadCompensationUsage = LeadCompensationUsage.UserDefined;
        this.l_LeadInOhm = L_LeadInOhm ?? throw new ArgumentNullException(nameof(L_LeadInOhm));
        this.n_LeadInOhm = N_LeadInOhm ?? throw new ArgumentNullException(nameof(N_LeadInOhm));
        this.pe_LeadInOhm = PE_LeadInOhm ?? throw new ArgumentNullException(nameof(PE_LeadInOhm));
    }

    /// <summary>
    /// The order of the checks decides which error surfaces first when several rules are broken.
    /// The Zs check runs first, then Ik, fuse and fault voltage.
    /// </summary>
    private void Validate(
        TestCurrent testCurrent,
        Maybe<LoopImpedanceLimitSelection> limitSelection,
        Maybe<double> ZsThresholdInOhm,
        Maybe<double> IkThresholdInA,
        Maybe<FuseSelection> fuseSelection,
        FaultVoltageLimit faultVoltageLimit)
    {
        ValidateZsThreshold(testCurrent, limitSelection, ZsThresholdInOhm);
        ValidateIkThreshold(limitSelection, IkThresholdInA);
        ValidateFuseSelection(limitSelection, fuseSelection);
        ValidateFaultVoltageLimit(faultVoltageLimit);
    }
    
    /// <summary>
    /// Reuses the six-argument checks and then checks each lead range independently, so a lead
    /// error is reported only after all threshold and fuse rules pass.
    /// </summary>
    private void Validate(
        TestCurrent testCurrent,
        Maybe<LoopImpedanceLimitSelection> limitSelection,
        Maybe<double> ZsThresholdInOhm,
        Maybe<double> IkThresholdInA,
        Maybe<FuseSelection> fuseSelection,
        FaultVoltageLimit faultVoltageLimit,
        Maybe<double> L_LeadInOhm,
        Maybe<double> N_LeadInOhm,
        Maybe<double> PE_LeadInOhm)
    {
        Validate(testCurrent, limitSelection, ZsThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit);
        ValidateL_Lead(L_LeadInOhm);
        ValidateN_Lead(N_LeadInOhm);
        ValidatePE_Lead(PE_LeadInOhm);
    }

    /// <summary>
    /// Two rules apply. A Zs threshold requires the limit selection to be Zs, and the threshold
    /// must fall within the range for the test current. An absent threshold passes both, even when
    /// the selection is Zs.
    /// </summary>
    private void ValidateZsThreshold(TestCurrent testCurrent, Maybe<LoopImpedanceLimitSelection> limitSelection, Maybe<double> ZsThresholdInOhm)
    {
        if (ZsThresholdInOhm.HasValue)
        {
            // Zs threshold can be provided only if limit selection is Zs
            if (!limitSelection.HasValue || (limitSelection.HasValue && limitSelection.Value != LoopImpedanceLimitSelection.Zs))
            {
                Log.Critical("Zs threshold can be defined only when limit selection is type of 'Zs' for LoopImpedance");
                throw new DomainException(Resources.ZsThresholdCanBeDefinedOnlyWhenLimitSelectionIsTypeOfZs);
            }
        }

        // Example: with TestCurrent.Trip and a threshold of 500, the maximum becomes 400, so the
        // threshold is rejected. The same 500 with NoTrip is checked against 2000 and passes.
        var minZsThreshold = testCurrent == TestCurrent.NoTrip ? ZsThresholdNoTripMinInOhm : ZsThresholdTripMinInOhm;
        var maxZsThreshold = testCurrent == TestCurrent.NoTrip ? ZsThresholdNoTripMaxInOhm : ZsThresholdTripMaxInOhm;

        // Validate number for Zs threshold
        if (ZsThresholdInOhm.HasValue)
        {
            if (ZsThresholdInOhm.Value < minZsThreshold || ZsThresholdInOhm.Value > maxZsThreshold)
            {
                Critical($"Invalid Zs threshold: {ZsThresholdInOhm.Value} for {nameof(LoopImpedance)}. Value must be between {minZsThreshold} and {maxZsThreshold}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, ZsThresholdInOhm.Value, minZsThreshold, maxZsThreshold));
            }
        }
    }

    /// <summary>
    /// Mirrors the Zs rule with no dependence on test current. A present Ik threshold needs an Ik
    /// selection and a value between 0 and 20000 A, while an absent one always passes.
    /// </summary>
    private void ValidateIkThreshold(Maybe<LoopImpedanceLimitSelection> limitSelection, Maybe<double> IkThresholdInA)
    {
        if (IkThresholdInA.HasValue)
        {
            // Ik threshold can be provided only if limit selection is Ik
            if (!limitSelection.HasValue || (limitSelection.HasValue && limitSelection.Value != LoopImpedanceLimitSelection.Ik))
            {
                Log.Critical("Ik threshold can be defined only when limit selection is type of 'Ik' for LoopImpedance");
                throw new DomainException(Resources.IkThresholdCanBeDefinedOnlyWhenLimitSelectionIsTypeOfIk);
            }
        }

        // Validate range for Ik threshold
        if (IkThresholdInA.HasValue)
        {
            if (IkThresholdInA.Value < IkThresholdMinInA || IkThresholdInA.Value > IkThresholdMaxInA)
            {
                Critical($"Invalid Ik threshold: {IkThresholdInA.Value} for {nameof(LoopImpedance)}. Value must be between {IkThresholdMinInA} and {IkThresholdMaxInA}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, IkThresholdInA.Value, IkThresholdMinInA, IkThresholdMaxInA));
            }
        }
    }

    /// <summary>
    /// Enforces a two-way link: a fuse may be given only with an Isc selection, and an Isc
    /// selection must have a fuse. Together these mean a fuse is present exactly when the selection
    /// is Isc.
    /// </summary>
    private void ValidateFuseSelection(Maybe<LoopImpedanceLimitSelection> limitSelection, Maybe<FuseSelection> fuseSelection)
    {
        // Fuse must be provided only if limit selection is for Isc
        if (fuseSelection.HasValue)
        {
            if (!limitSelection.HasValue || (limitSelection.HasValue && limitSelection.Value != LoopImpedanceLimitSelection.Isc))
            {
                Log.Critical("Fuse must be defined only when limit selection is type of 'Isc' for LoopImpedance");
                throw new DomainException(Resources.FuseMustBeDefinedOnlyWhenLimitSelectionIsTypeOfIsc);
            }
        }

        // Mandatory fuse selection
        if (!fuseSelection.HasValue)
        {
            // A missing selection, or any selection other than Isc, leaves an absent fuse
            // acceptable.
            if (limitSelection.HasValue && limitSelection.Value == LoopImpedanceLimitSelection.Isc)
            {
                Log.Critical("Fuse must be defined when limit selection is type of 'Isc' for LoopImpedance");
                throw new DomainException(Resources.FuseMustBeDefinedWhenLimitSelectionIsTypeOfIsc);
            }
        }
    }

    /// <summary>
    /// Enumeration values in C# can hold any integer through casts, so an explicit allow-list is
    /// needed. Only _25V and _50V are accepted.
    /// </summary>
    private void ValidateFaultVoltageLimit(FaultVoltageLimit faultVoltageLimit)
    {
        // Fault voltage limit is enumeration
        var faultVoltageLimitTypes = new[]
        {
            FaultVoltageLimit._25V,
            FaultVoltageLimit._50V
        };

        // Example: a value cast from an integer that matches neither member, such as
        // (FaultVoltageLimit)99, is not in the array and is rejected.
        if (!faultVoltageLimitTypes.Contains(faultVoltageLimit))
        {
            Critical($"Invalid fault voltage limit value: {faultVoltageLimit} for {nameof(LoopImpedance)}.");
            throw new DomainException(string.Format(Resources.InvalidFaultVoltageLimitValue, faultVoltageLimit));
        }
    }

    /// <summary>
    /// A lead given as Nothing skips the range check. The L, N and PE checks are identical apart
    /// from their constants and message text.
    /// </summary>
    private void ValidateL_Lead(Maybe<double> L_LeadInOhm)
    {
        if (L_LeadInOhm.HasValue)
        {
            if (L_LeadInOhm.Value < L_LeadMinInOhm || L_LeadInOhm.Value > L_LeadMaxInOhm)
            {
                Critical($"Invalid L lead value: {L_LeadInOhm.Value} for {nameof(LoopImpedance)}. Value must be between {L_LeadMinInOhm} and {L_LeadMaxInOhm}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, L_LeadInOhm.Value, L_LeadMinInOhm, L_LeadMaxInOhm));
            }
        }
    }

    private void ValidateN_Lead(Maybe<double> N_LeadInOhm)
    {
        if (N_LeadInOhm.HasValue)
        {
            if (N_LeadInOhm.Value < N_LeadMinInOhm || N_LeadInOhm.Value > N_LeadMaxInOhm)
            {
                Critical($"Invalid N lead value: {N_LeadInOhm.Value} for {nameof(LoopImpedance)}. Value must be between {N_LeadMinInOhm} and {N_LeadMaxInOhm}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, N_LeadInOhm.Value, N_LeadMinInOhm, N_LeadMaxInOhm));
            }
        }
    }

    private void ValidatePE_Lead(Maybe<double> PE_LeadInOhm)
    {
        if (PE_LeadInOhm.HasValue)
        {
            if (PE_LeadInOhm.Value < PE_LeadMinInOhm || PE_LeadInOhm.Value > PE_LeadMaxInOhm)
            {
                Critical($"Invalid PE lead value: {PE_LeadInOhm.Value} for {nameof(LoopImpedance)}. Value must be between {PE_LeadMinInOhm} and {PE_LeadMaxInOhm}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax, PE_LeadInOhm.Value, PE_LeadMinInOhm, PE_LeadMaxInOhm));
            }
        }
    }

    /// <summary>
    /// The getters return the stored fields unchanged. For Maybe values, callers must check
    /// HasValue before reading Value.
    /// </summary>
    public TestCurrent TestCurrent => testCurrent;
    public Maybe<LoopImpedanceLimitSelection> LimitSelection => limitSelection;
    public Maybe<double> ZsThresholdInOhm => zsThresholdInOhm;
    public Maybe<double> IkThresholdInA => ikThresholdInA;
    public Maybe<FuseSelection> FuseSelection => fuseSelection;
    public FaultVoltageLimit FaultVoltageLimit => faultVoltageLimit;
    public LeadCompensationUsage LeadCompensationUsage => leadCompensationUsage;
    public Maybe<double> L_LeadInOhm => l_LeadInOhm;
    public Maybe<double> N_LeadInOhm => n_LeadInOhm;
    public Maybe<double> PE_LeadInOhm => pe_LeadInOhm;
    
    /// <summary>
    /// Goes through the six-argument constructor, so the result has Default lead compensation with
    /// 0.03 ohm leads. The NoTrip test current, Zs selection with a 1 ohm threshold, no Ik, no fuse
    /// and a 25V limit satisfy every validation rule.
    /// </summary>
    public static LoopImpedance CreateWithDefaults()
    {
        return new LoopImpedance(
            testCurrent: DefaultTestCurrent,
            limitSelection: Maybe<LoopImpedanceLimitSelection>.From(DefaultLimitSelection),
            ZsThresholdInOhm: DefaultZsThresholdInOhm,
            IkThresholdInA: DefaultIkThresholdInA,
            fuseSelection: DefaultFuseSelection,
            faultVoltageLimit: DefaultFaultVoltageLimit
        );
    }
    
}

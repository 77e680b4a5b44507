/*
 * Holds the settings of a line-impedance test as an immutable record: a limit selection with its
 * matching threshold (Zi in ohms, Ik in amperes, or a fuse for Isc), a fault voltage limit, and L
 * and N lead resistances. Both constructors validate every argument before assigning fields, so a
 * bad combination logs a critical message and throws DomainException instead of producing an
 * instance. The five-argument constructor marks lead compensation as Default with 0.03 Ω leads,
 * while the seven-argument one marks it UserDefined and keeps the given leads. CreateWithDefaults
 * produces a Zi selection with a 100 Ω threshold and a 25 V limit.
 */
using Common;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models.SingleTests.SharedTypes;
using Common.Logging;

namespace Domain.Models.SingleTests;

/// <summary>
/// Being a record, its generated equality compares every instance field, including the private ones
/// below, so two instances with identical settings compare equal.
/// </summary>
public record LineImpedance
{
    /// <summary>
    /// The bounds are inclusive: the validators reject only values strictly below the minimum or
    /// above the maximum, so 0 Ω and 400 Ω both pass.
    /// </summary>
    public const double ZiThresholdMinInOhm = 0;
    public const double ZiThresholdMaxInOhm = 400;
    public const double IkThresholdMinInA = 0;
    public const double IkThresholdMaxInA = 100_000;
    public const double L_LeadMinInOhm = 0;
    public const double L_LeadMaxInOhm = 5;
    public const double N_LeadMinInOhm = 0;
    public const double N_LeadMaxInOhm = 5;

    private const double DefaultZiThresholdValueInOhm = 100;
    
    /// <summary>
    /// These defaults feed only CreateWithDefaults; Ik and fuse stay Nothing because the validators
    /// reject either one while the selection is Zi.
    /// </summary>
    private static readonly LineImpedanceLimitSelection DefaultLimitSelection = LineImpedanceLimitSelection.Zi;
    private static readonly Maybe<double> DefaultZiThresholdInOhm = Maybe<double>.From(DefaultZiThresholdValueInOhm);
    private static readonly Maybe<double> DefaultIkThresholdInA = Maybe<double>.Nothing;
    private static readonly Maybe<FuseSelection> DefaultFuseSelection = Maybe<FuseSelection>.Nothing;
    private static readonly FaultVoltageLimit DefaultFaultVoltageLimit = FaultVoltageLimit._25V;

    /// <summary>
    /// Public because the five-argument constructor applies them as the lead values whenever the
    /// caller gives none.
    /// </summary>
    public const double DefaultL_LeadInOhm = 0.03;
    public const double DefaultN_LeadInOhm = 0.03;

    /// <summary>
    /// May be Nothing, and in that case no threshold or fuse is allowed, since each validator
    /// demands a matching selection.
    /// </summary>
    private readonly Maybe<LineImpedanceLimitSelection> limitSelection;
    private readonly Maybe<double> ziThresholdInOhm;
    private readonly Maybe<double> ikThresholdInA;
    private readonly Maybe<FuseSelection> fuseSelection;
    private readonly FaultVoltageLimit faultVoltageLimit;
    
    /// <summary>
    /// Records which constructor built the instance rather than whether any lead value is present.
    /// </summary>
    private readonly LeadCompensationUsage leadCompensationUsage;
    private readonly Maybe<double> l_LeadInOhm;
    private readonly Maybe<double> n_LeadInOhm;
    
    public LineImpedance(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> ZiThresholdInOhm,
        Maybe<double> IkThresholdInA, Maybe<FuseSelection> fuseSelection, FaultVoltageLimit faultVoltageLimit)
    {
        // Validation comes before any assignment, so a throwing check leaves no half-built object.
        Validate(limitSelection, ZiThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit);

        this.limitSelection = limitSelection;
        this.ziThresholdInOhm = ZiThresholdInOhm ?? throw new ArgumentNullException(nameof(ZiThresholdInOhm));
        this.ikThresholdInA = IkThresholdInA ?? throw new ArgumentNullException(nameof(IkThresholdInA));
        this.fuseSelection = fuseSelection ?? throw new ArgumentNullException(nameof(fuseSelection));
        this.faultVoltageLimit = faultVoltageLimit;
        
        // Leads are not validated here because the fixed 0.03 Ω values are already within the 0–5
        // Ω range.
        leadCompensationUsage = LeadCompensationUsage.Default;
        l_LeadInOhm = Maybe<double>.From(DefaultL_LeadInOhm);
        n_LeadInOhm = Maybe<double>.From(DefaultN_LeadInOhm);
    }
    
    public LineImpedance(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> ZiThresholdInOhm,
        Maybe<double> IkThresholdInA, Maybe<FuseSelection> fuseSelection, FaultVoltageLimit faultVoltageLimit,
        Maybe<double> L_LeadInOhm, Maybe<double> N_LeadInOhm)
    {
        Validate(limitSelection, ZiThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit, L_LeadInOhm,
            N_LeadInOhm);

        this.limitSelection = limitSelection;
        this.ziThresholdInOhm = ZiThresholdInOhm ?? throw new ArgumentNullException(nameof(ZiThresholdInOhm));
        this.ikThresholdInA = IkThresholdInA ?? throw new ArgumentNullException(nameof(IkThresholdInA));
        this.fuseSelection = fuseSelection ?? throw new ArgumentNullException(nameof(fuseSelection));
        this.faultVoltageLimit = faultVoltageLimit;
        
        // UserDefined is set unconditionally, so passing Nothing for both leads still yields
        // UserDefined with empty lead values.
        leadCompensationUsage = LeadCompensationUsage.UserDefined;
        this.l_LeadInOhm = L_LeadInOhm ?? throw new ArgumentNullException(nameof(L_LeadInOhm));
        this.n_LeadInOhm = N_LeadInOhm ?? throw new ArgumentNullException(nameof(N_LeadInOhm));
    }
    
    private void Validate(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> ZiThresholdInOhm,
        Maybe<double> IkThresholdInA, Maybe<FuseSelection> fuseSelection, FaultVoltageLimit faultVoltageLimit)
    {
        ValidateZiThreshold(limitSelection, ZiThresholdInOhm);
        ValidateIkThreshold(limitSelection, IkThresholdInA);
        ValidateFuseSelection(limitSelection, fuseSelection);
        ValidateFaultVoltageLimit(faultVoltageLimit);
    }

    /// <summary>
    /// Runs the shared checks first, so a threshold error is reported before any lead range error.
    /// </summary>
    private void Validate(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> ZiThresholdInOhm,
        Maybe<double> IkThresholdInA, Maybe<FuseSelection> fuseSelection, FaultVoltageLimit faultVoltageLimit,
        Maybe<double> L_LeadInOhm, Maybe<double> N_LeadInOhm)
    {
        Validate(limitSelection, ZiThresholdInOhm, IkThresholdInA, fuseSelection, faultVoltageLimit);
        ValidateL_Lead(L_LeadInOhm);
        ValidateN_Lead(N_LeadInOhm);
    }

    /// <summary>
    /// The threshold is optional even under a Zi selection: Zi selection with Nothing passes, Ik
    /// selection with a 50 Ω value throws the selection error, and Zi selection with 450 Ω throws
    /// the range error.
    /// </summary>
    private void ValidateZiThreshold(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> ZiThresholdInOhm)
    {
        if (ZiThresholdInOhm.HasValue)
        {
            if (!limitSelection.HasValue || (limitSelection.HasValue && limitSelection.Value != LineImpedanceLimitSelection.Zi))
            {
                Log.Critical("Zi threshold can be defined only when limit selection is type of 'Zi' for LineImpedance");
                throw new DomainException(Resources.ZiThresholdCanBeDefinedOnlyWhenLimitSelectionIsTypeOfZi);
            }
        }
        
        var min = ZiThresholdMinInOhm;
        var max = ZiThresholdMaxInOhm;
        
        if (ZiThresholdInOhm.HasValue)
        {
            if (ZiThresholdInOhm.Value < min || ZiThresholdInOhm.Value > max)
            {
                Log.Critical($"Invalid Zi threshold: {ZiThresholdInOhm.Value} for {nameof(LineImpedance)}. Value must be between {min} and {max}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                    ZiThresholdInOhm.Value, min, max));
            }
        }
    }
    
    /// <summary>
    /// Follows the same pattern as the Zi check: an Ik value requires an Ik selection, may be
    /// absent under it, and must lie within 0–100,000 A inclusive.
    /// </summary>
    private void ValidateIkThreshold(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<double> IkThresholdInA)
    {
        if (IkThresholdInA.HasValue)
        {
            if (!limitSelection.HasValue || (limitSelection.HasValue && limitSelection.Value != LineImpedanceLimitSelection.Ik))
            {
                Log.Critical("Ik threshold can be defined only when limit selection is type of 'Ik' for LineImpedance");
                throw new DomainException(Resources.IkThresholdCanBeDefinedOnlyWhenLimitSelectionIsTypeOfIk);
            }
        }
        
        if (IkThresholdInA.HasValue)
        {
            if (IkThresholdInA.Value < IkThresholdMinInA || IkThresholdInA.Value > IkThresholdMaxInA)
            {
                Log.Critical($"Invalid Ik threshold: {IkThresholdInA.Value} for {nameof(LineImpedance)}. Value must be between {IkThresholdMinInA} and {IkThresholdMaxInA}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                    IkThresholdInA.Value, IkThresholdMinInA, IkThresholdMaxInA));
            }
        }
    }
    
    /// <summary>
    /// The fuse is tied to Isc in both directions: a fuse under any other selection or under none
    /// throws, and an Isc selection without a fuse also throws.
    /// </summary>
    private void ValidateFuseSelection(Maybe<LineImpedanceLimitSelection> limitSelection, Maybe<FuseSelection> fuseSelection)
    {
        if (fuseSelection.HasValue)
        {
            if (!limitSelection.HasValue || (limitSelection.HasValue && limitSelection.Value != LineImpedanceLimitSelection.Isc))
            {
                Log.Critical("Fuse must be defined only when limit selection is type of 'Isc' for LineImpedance");
                throw new DomainException(Resources.FuseMustBeDefinedOnlyWhenLimitSelectionIsTypeOfIsc);
            }
        }

        // Unlike the Zi and Ik thresholds, the fuse is mandatory for its selection, so Isc with
        // Nothing fails here.
        if (!fuseSelection.HasValue && limitSelection.HasValue && limitSelection.Value == LineImpedanceLimitSelection.Isc)
        {
            Log.Critical("Fuse must be defined when limit selection is type of 'Isc' for LoopImpedance");
            throw new DomainException(Resources.FuseMustBeDefinedWhenLimitSelectionIsTypeOfIsc);
        }
    }
    
    /// <summary>
    /// Only the 25 V and 50 V members are accepted; any other FaultVoltageLimit value, including
    /// one cast from an undefined integer, throws.
    /// </summary>
    private void ValidateFaultVoltageLimit(FaultVoltageLimit faultVoltageLimit)
    {
        if (!new[] { FaultVoltageLimit._25V, FaultVoltageLimit._50V }.Contains(faultVoltageLimit))
        {
            Log.Critical($"Invalid fault voltage limit value: {faultVoltageLimit} for {nameof(LineImpedance)}.");
            throw new DomainException(string.Format(Resources.InvalidFaultVoltageLimitValue, faultVoltageLimit));
        }
    }

    /// <summary>
    /// A Nothing lead skips the check entirely; a present value must lie within 0–5 Ω inclusive, so
    /// 5.0 passes and 5.01 throws.
    /// </summary>
    private void ValidateL_Lead(Maybe<double> L_LeadInOhm)
    {
        if (L_LeadInOhm.HasValue)
        {
            if (L_LeadInOhm.Value < L_LeadMinInOhm || L_LeadInOhm.Value > L_LeadMaxInOhm)
            {
                Log.Critical($"Invalid L lead value: {L_LeadInOhm.Value} for {nameof(LineImpedance)}. Value must be between {L_LeadMinInOhm} and {L_LeadMaxInOhm}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                    L_LeadInOhm.Value, L_LeadMinInOhm, L_LeadMaxInOhm));
            }
        }
    }
    
    /// <summary>
    /// Applies the same inclusive 0–5 Ω rule to the N lead, checked after the L lead, so when both
    /// are out of range the L error is the one raised.
    /// </summary>
    private void ValidateN_Lead(Maybe<double> N_LeadInOhm)
    {
        if (N_LeadInOhm.HasValue)
        {
            if (N_LeadInOhm.Value < N_LeadMinInOhm || N_LeadInOhm.Value > N_LeadMaxInOhm)
            {
                Log.Critical($"Invalid N lead value: {N_LeadInOhm.Value} for {nameof(LineImpedance)}. Value must be between {N_LeadMinInOhm} and {N_LeadMaxInOhm}.");
                throw new DomainException(string.Format(Resources.ValueMustBeBetweenMinAndMax,
                    N_LeadInOhm.Value, N_LeadMinInOhm, N_LeadMaxInOhm));
            }
        }
    }
    
    /// <summary>
    /// Read-only views over the validated fields; no member changes them after construction.
    /// </summary>
    public Maybe<LineImpedanceLimitSelection> LimitSelection => limitSelection;
    public Maybe<double> ZiThresholdInOhm => ziThresholdInOhm;
    public Maybe<double> IkThresholdInA => ikThresholdInA;
    public Maybe<FuseSelection> FuseSelection => fuseSelection;
    public FaultVoltageLimit FaultVoltageLimit => faultVoltageLimit;
    
    public LeadCompensationUsage LeadCompensationUsage => leadCompensationUsage;
    public Maybe<double> L_LeadInOhm => l_LeadInOhm;
    public Maybe<double> N_LeadInOhm => n_LeadInOhm;

    /// <summary>
    /// Goes through the five-argument constructor, so the defaults pass the same validation as
    /// caller input and get Default lead compensation with 0.03 Ω leads.
    /// </summary>
    public static LineImpedance CreateWithDefaults() => new LineImpedance(
        Maybe<LineImpedanceLimitSelection>.From(DefaultLimitSelection),
        DefaultZiThresholdInOhm,
        DefaultIkThresholdInA,
        DefaultFuseSelection,
        DefaultFaultVoltageLimit
    );
}

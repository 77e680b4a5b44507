/*
 * Defines an inspection profile: a name and description checked against length limits, a Guid
 * identity, one settings object for each kind of single test, and a set of device preferences.
 * Either constructor validates first, then assigns the identity, then fills every test and the
 * preferences with their defaults. Identity alone decides equality and hashing, so editing the
 * name, description or settings never changes which profile an instance is.
 */
using Domain.Exceptions;
using Domain.Models.SingleTests;
using Common;

namespace Domain.Models;

public class Profile
{
    /// <summary>
    /// The limits are inclusive: a 24-character name or a 250-character description is accepted,
    /// and one character more is rejected.
    /// </summary>
    public const int NameMaxLength = 24;
    public const int DescriptionMaxLength = 250;

    public Guid Id { get; }
    public string Name { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// The constructors never set this, so it stays null until assigned.
    /// </summary>
    public string? LowLevelFileName { get; set; }

    /// <summary>
    /// Validation runs before any assignment, so bad input throws before an Id is made or any
    /// defaults are built.
    /// </summary>
    public Profile(string name, string description)
    {
        Validate(name, description);

        Id = Guid.NewGuid();
        Name = name;
        Description = description;

        InitializeSingleTests();
        InitializePreferences();
    }

    /// <summary>
    /// The chained constructor runs first and creates a fresh Guid, which this body then replaces
    /// with the given id. Validation and default initialization still happen, so a profile rebuilt
    /// from a stored id starts with default tests and preferences until the caller sets them.
    /// </summary>
    public Profile(Guid id, string name, string description)
        : this(name, description)
    {
        Id = id;
    }
    
    private void Validate(string name, string description)
    {
        ValidateName(name);
        ValidateDescription(description);
    }

    private void ValidateName(string name)
    {
        if (name is null)
        {
            throw new ArgumentNullException(nameof(name));
        }

        // The formatted message takes the limit as its argument, so the text reports 24 rather
        // than the length actually given.
        if (name.Length > NameMaxLength)
        {
            throw new DomainException(string.Format(Languages.Resources.ProfileNameExceedsMaxLength, NameMaxLength));
        }
    }

    private void ValidateDescription(string description)
    {
        if (description.Length > DescriptionMaxLength)
        {
            throw new DomainException(string.Format(Languages.Resources.ProfileDescriptionExceedsMaxLength, DescriptionMaxLength));
        }
    }

    public ContinuityExternal ContinuityExternal { get; set; }
    public ContinuitySocket ContinuitySocket { get; set; }
    public InsulationExternal InsulationExternal { get; set; }
    public InsulationSocket InsulationSocket { get; set; }
    public DielectricSingleVoltage DielectricSingleVoltage { get; set; }
    public DielectricRamp DielectricRamp { get; set; }
    public RCDNoTrip RCDNoTrip { get; set; }
    public RCDPulse RCDPulse { get; set; }
    public RCDRamp RCDRamp { get; set; }
    public LoopImpedance LoopImpedance { get; set; }
    public LineImpedance LineImpedance { get; set; }
    public PowerSocket PowerSocket { get; set; }
    public PowerClamp PowerClamp { get; set; }
    public PowerAndLeakage PowerAndLeakage { get; set; }
    public LeakageDirectSocket LeakageDirectSocket { get; set; }
    public LeakageDirectClamp LeakageDirectClamp { get; set; }
    public LeakageDifferentialSocket LeakageDifferentialSocket { get; set; }
    public LeakageDifferentialClamp LeakageDifferentialClamp { get; set; }
    public LeakageSubstitution LeakageSubstitution { get; set; }
    public TouchLeakageSocket TouchLeakageSocket { get; set; }
    public TouchLeakageTripod TouchLeakageTripod { get; set; }
    public DischargeSocket DischargeSocket { get; set; }
    public DischargeTripod DischargeTripod { get; set; }

    /// <summary>
    /// Each of the single-test properties gets its own type's defaults, so a new profile has no
    /// unset test settings.
    /// </summary>
    private void InitializeSingleTests() 
    {
        ContinuityExternal = ContinuityExternal.CreateWithDefaults();
        ContinuitySocket = ContinuitySocket.CreateWithDefaults();
        InsulationExternal = InsulationExternal.CreateWithDefaults();
        InsulationSocket = InsulationSocket.CreateWithDefaults();
        DielectricSingleVoltage = DielectricSingleVoltage.CreateWithDefaults();
        DielectricRamp = DielectricRamp.CreateWithDefaults();
        RCDNoTrip = RCDNoTrip.CreateWithDefaults();
        RCDPulse = RCDPulse.CreateWithDefaults();
        RCDRamp = RCDRamp.CreateWithDefaults();
        LoopImpedance = LoopImpedance.CreateWithDefaults();
        LineImpedance = LineImpedance.CreateWithDefaults();
        PowerSocket = PowerSocket.CreateWithDefaults();
        PowerClamp = PowerClamp.CreateWithDefaults();
        PowerAndLeakage = PowerAndLeakage.CreateWithDefaults();
        LeakageDirectSocket = LeakageDirectSocket.CreateWithDefaults();
        LeakageDirectClamp = LeakageDirectClamp.CreateWithDefaults();
        LeakageDifferentialSocket = LeakageDifferentialSocket.CreateWithDefaults();
        LeakageDifferentialClamp = LeakageDifferentialClamp.CreateWithDefaults();
        LeakageSubstitution = LeakageSubstitution.CreateWithDefaults();
        TouchLeakageSocket = TouchLeakageSocket.CreateWithDefaults();
        TouchLeakageTripod = TouchLeakageTripod.CreateWithDefaults();
        DischargeSocket = DischargeSocket.CreateWithDefaults();
        DischargeTripod = DischargeTripod.CreateWithDefaults();
    }

    public ProfilePreferences Preferences { get; set; }

    private void InitializePreferences()
    {
        Preferences = ProfilePreferences.CreateWithDefaults();
    }

    /// <summary>
    /// The exact type check means an instance of a derived class never equals a base Profile, even
    /// with the same Id.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        Profile other = (Profile)obj;
        // Only Id is compared: two instances with id X but different names or settings are equal.
        return Id.Equals(other.Id);
    }

    public override int GetHashCode()
    {
        // Built from Id alone, matching Equals, and stays stable when the mutable name or settings
        // change.
        return Id.GetHashCode();
    }

    /// <summary>
    /// Anything that turns a profile into text shows just its name.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}

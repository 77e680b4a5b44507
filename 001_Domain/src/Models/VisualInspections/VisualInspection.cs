namespace Domain.Models.VisualInspections;

/// <summary>
/// A named checklist of instructions, three levels deep, stored on the device beside the profiles.
/// Identity is the Id alone, as for Profile, so renaming an inspection keeps it equal to its stored
/// copy.
/// </summary>
public class VisualInspection
{
    public VisualInspection(string name, string description, IEnumerable<FirstLevelInstruction> instructions)
    {
        Id = Guid.NewGuid();
        Name = name;
        Description = description;
        Instructions = instructions;
    }

    public Guid Id { get; }
    public string Name { get; set; }
    public string Description { get; set; }
    public IEnumerable<FirstLevelInstruction> Instructions { get; set; }

    /// <summary>
    /// The file name on the device; null until the inspection has been saved or loaded.
    /// </summary>
    public string? LowLevelFileName { get; set; }

    /// <summary>
    /// Equality is by Id and exact runtime type, as for Profile.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        VisualInspection other = (VisualInspection)obj;
        return Id.Equals(other.Id);
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    public override string ToString()
    {
        return Name;
    }
}

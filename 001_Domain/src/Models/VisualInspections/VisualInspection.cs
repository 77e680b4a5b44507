namespace Domain.Models.VisualInspections;

/// <summary>
/// A named checklist of instructions, three levels deep, stored on the device beside the profiles.
/// Identity is the file on the device once there is one, so every load of that file gives the same
/// inspection; one not yet saved is identified by its Id.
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
    /// Equality is by device file when both have one, else by Id, and by exact runtime type.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        VisualInspection other = (VisualInspection)obj;
        return LowLevelFileName != null && other.LowLevelFileName != null
            ? LowLevelFileName == other.LowLevelFileName
            : Id.Equals(other.Id);
    }

    public override int GetHashCode()
    {
        return LowLevelFileName?.GetHashCode() ?? Id.GetHashCode();
    }

    public override string ToString()
    {
        return Name;
    }
}

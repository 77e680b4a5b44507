namespace Domain.Models.VisualInspections;

/// <summary>
/// Top-level instruction of a visual inspection, holding its second-level instructions.
/// </summary>
public record FirstLevelInstruction
{
    public FirstLevelInstruction(string name, IEnumerable<SecondLevelInstruction> subInstructions)
    {
        Name = name;
        SubInstructions = subInstructions;
    }

    public string Name { get; }

    public IEnumerable<SecondLevelInstruction> SubInstructions { get; }
}

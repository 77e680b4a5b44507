namespace Domain.Models.VisualInspections;

/// <summary>
/// Second-level instruction of a visual inspection, holding its third-level instructions.
/// </summary>
public record SecondLevelInstruction
{
    public SecondLevelInstruction(string name, IEnumerable<ThirdLevelInstruction> subInstructions)
    {
        Name = name;
        SubInstructions = subInstructions;
    }

    public string Name { get; }

    public IEnumerable<ThirdLevelInstruction> SubInstructions { get; }
}

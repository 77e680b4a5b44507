namespace Domain.Models.VisualInspections;

/// <summary>
/// Leaf instruction of a visual inspection.
/// </summary>
public record ThirdLevelInstruction
{
    public ThirdLevelInstruction(string name)
    {
        Name = name;
    }

    public string Name { get; }
}

/*
 * Leaf instruction result holding a name and a status supplied by the caller; its status feeds the
 * roll-up in SecondLevelInstructionResult.
 */
using System.Text;

namespace Domain.Models.History.VisualInspections;

public record ThirdLevelInstructionResult
{
    public ThirdLevelInstructionResult(
        string name,
        MeasureStatus status)
    {
        // Runs first so an Aborted status throws ArgumentException and no object with that status
        // is ever created.
        Validate(status);
        Name = name;
        Status = status;
    }

    private void Validate(MeasureStatus status)
    {
        if (status == MeasureStatus.Aborted)
        {
            throw new ArgumentException("Instruction status cannot be Aborted");
        }
    }

    public string Name { get; }

    public MeasureStatus Status { get; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(nameof(ThirdLevelInstructionResult) + " { ");
        if (PrintMembers(sb))
        {
            sb.Append(' ');
        }
        sb.Append('}');
        return sb.ToString();
    }
}

/*
 * Result of a second-level instruction, with status given directly or rolled up from third-level
 * sub-results using the same order of checks as FirstLevelInstructionResult, so the two levels
 * agree on how a mix of children is summarised.
 */
using System.Text;
namespace Domain.Models.History.VisualInspections;

public record SecondLevelInstructionResult
{
    public SecondLevelInstructionResult(
        string name,
        IEnumerable<ThirdLevelInstructionResult> subInstructions)
    {
        Name = name;
        Status = GetStatus(subInstructions);
        // A null sequence is stored as empty, so SubInstructions is never null on this path;
        // GetStatus already maps null or empty to NotApplicable.
        SubInstructions = subInstructions ?? [];
    }

    public SecondLevelInstructionResult(
        string name,
        MeasureStatus status)
    {
        // Aborted throws ArgumentException before any property is set.
        Validate(status);
        Name = name;
        Status = status;
        SubInstructions = [];
    }

    public string Name { get; }

    public MeasureStatus Status { get; }

    public IEnumerable<ThirdLevelInstructionResult> SubInstructions { get; }

    private void Validate(MeasureStatus status)
    {
        if (status == MeasureStatus.Aborted)
        {
            throw new ArgumentException("Instruction status cannot be Aborted");
        }
    }

    private MeasureStatus GetStatus(
        IEnumerable<ThirdLevelInstructionResult> subInstructions)
    {
        if (subInstructions == null || !subInstructions.Any())
        {
            return MeasureStatus.NotApplicable;
        }

        // Checks run in order, so Failed beats everything: {Failed, Success} gives Failed,
        // {Success, Success} gives Success, and {NotPerformed, NotApplicable} falls through to
        // Performed.
        if (subInstructions.Any(instruction => instruction.Status == MeasureStatus.Failed))
        {
            return MeasureStatus.Failed;
        }

        if (subInstructions.All(instruction => instruction.Status == MeasureStatus.Success))
        {
            return MeasureStatus.Success;
        }

        if (subInstructions.All(instruction => instruction.Status == MeasureStatus.NotApplicable))
        {
            return MeasureStatus.NotApplicable;
        }

        if (subInstructions.All(instruction => instruction.Status == MeasureStatus.NotPerformed))
        {
            return MeasureStatus.NotPerformed;
        }

        return MeasureStatus.Performed;
    }


    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(nameof(SecondLevelInstructionResult) + " { ");
        if (PrintMembers(sb))
        {
            sb.Append(' ');
        }
        sb.Append('}');
        return sb.ToString();
    }
}

/*
 * Result of one top-level inspection instruction, whose status is either given directly or rolled
 * up from its second-level sub-results. The roll-up mirrors SecondLevelInstructionResult: any
 * Failed wins, then unanimous Success, NotApplicable or NotPerformed, and any other mix becomes
 * Performed.
 */
using System.Text;

namespace Domain.Models.History.VisualInspections;

public record FirstLevelInstructionResult
{
    /// <summary>
    /// Derives Status from subInstructions and stores the sequence as given; GetStatus enumerates
    /// it several times, so a lazily built sequence is re-run each time.
    /// </summary>
    public FirstLevelInstructionResult(
        string name,
        IEnumerable<SecondLevelInstructionResult> subInstructions)
    {
        Name = name;
        Status = GetStatus(subInstructions);
        SubInstructions = subInstructions;
    }

    /// <summary>
    /// Form with no sub-results. Aborted is rejected here, and GetStatus never returns it, so this
    /// type never holds Aborted.
    /// </summary>
    public FirstLevelInstructionResult(
        string name,
        MeasureStatus status)
    {
        Validate(status);
        Name = name;
        Status = status;
        SubInstructions = [];
    }

    private static void Validate(MeasureStatus status)
    {
        if (status == MeasureStatus.Aborted)
        {
            throw new ArgumentException("Instruction status cannot be Aborted.");
        }
    }

    public string Name { get; }

    public MeasureStatus Status { get; }

    public IEnumerable<SecondLevelInstructionResult> SubInstructions { get; }

    private MeasureStatus GetStatus(
        IEnumerable<SecondLevelInstructionResult> subInstructions)
    {
        if (subInstructions == null || !subInstructions.Any())
        {
            return MeasureStatus.NotApplicable;
        }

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

        // Mixed results such as Success plus NotApplicable, or Success plus NotPerformed, land
        // here.
        return MeasureStatus.Performed;
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append(nameof(FirstLevelInstructionResult) + " { ");
        if (PrintMembers(sb))
        {
            sb.Append(' ');
        }
        sb.Append('}');
        return sb.ToString();
    }
}

/*
 * Creates VisualInspection objects, each with a name, a description and a three-level instruction
 * tree. New falls back to a fixed sample tree when it gets no instructions, and NewOnes calls New
 * to build a numbered series.
 */
using Domain.Models.VisualInspections;

namespace Domain.Helpers;

public static class VisualInspectionHelper
{
    public static VisualInspection New(string name = "Visual inspection 0", string description = "Lorem ipsum.", IEnumerable<FirstLevelInstruction>? instructions = null)
    {
        // ??= replaces only a null argument, so an empty list passed in is kept and gives an
        // inspection with no instructions. Each fallback builds a fresh tree, so inspections that
        // get the default never share instruction objects.
        instructions ??= GetFirstLevelInstructions();
        return new VisualInspection(name, description, instructions);
    }

    public static IEnumerable<VisualInspection> NewOnes(string namePrefix = "Visual inspection", int count = 3)
    {
        // Filled at once, with names running from "Visual inspection 0" to count minus one. The
        // first name therefore equals New's default name. A negative count throws
        // OverflowException.
        var visualInspection = new VisualInspection[count];
        for (var index = 0; index < count; index++)
        {
            visualInspection[index] = New($"{namePrefix} {index}");
        }
        return visualInspection;
    }

    private static IEnumerable<FirstLevelInstruction> GetFirstLevelInstructions()
    {
        // Two first-level instructions, each with two second-level ones holding two and one
        // third-level items: six third-level items in all.
        return new List<FirstLevelInstruction>
        {
            new(
                "Instruction 1",
                new List<SecondLevelInstruction>
                {
                    new(
                        "Sub Instruction 1",
                        new List<ThirdLevelInstruction>
                        {
                            new("Sub sub instruction 1"),
                            new("Sub sub instruction 2"),
                        }
                    ),
                    new(
                        "Sub Instruction 2",
                        new List<ThirdLevelInstruction>
                        {
                            new("Sub sub instruction")
                        }
                    )
                }
            ),
            new(
                "Instruction 2",
                new List<SecondLevelInstruction>
                {
                    new(
                        "Sub Instruction 1",
                        new List<ThirdLevelInstruction>
                        {
                            new("Sub sub instruction 1"),
                            new("Sub sub instruction 2"),
                        }
                    ),
                    new(
                        "Sub Instruction 2",
                        new List<ThirdLevelInstruction>
                        {
                            new("Sub sub instruction")
                        }
                    )
                }
            ),
        };
    }
}

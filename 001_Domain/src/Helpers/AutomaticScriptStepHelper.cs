/*
 * Creates continuity-test steps for automatic scripts, either one at a time or as a fixed-size
 * collection.
 */
using Domain.Models.AutomaticScripts;
using Domain.Models.SingleTests;

namespace Domain.Helpers;

public class AutomaticScriptStepHelper
{
    public static AutomaticScriptStep New(string name = "Automatic script step 1",
        string message = "Lorem ipsum.", int executionCount = 1, string notes = "some notes")
    {
        // The step is converted from a newly created ContinuitySocket with default settings,
        // carrying the given execution count and notes.
        return AutomaticScriptStep<ContinuityExternal>.FromSingleTestStep(ContinuitySocket.CreateWithDefaults(),
            executionCount, notes);
    }

    public static IEnumerable<AutomaticScriptStep> NewOnes(string namePrefixe = "Automatic script", int count = 3)
    {
        // Array length equals count, so zero gives an empty collection.
        var automaticScriptSteps = new AutomaticScriptStep[count];
        for (int index = 0; index < count; index++)
        {
            automaticScriptSteps[index] = New($"Automatic script {index}");
        }

        return automaticScriptSteps;
    }
}

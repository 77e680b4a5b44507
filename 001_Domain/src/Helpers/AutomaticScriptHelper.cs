/*
 * Builds AutomaticScript objects filled with placeholder values. NewWithSteps gets its steps from
 * AutomaticScriptStepHelper, and NewWithNoSteps is NewWithSteps with a step count of zero.
 */
using Domain.Models.AutomaticScripts;

namespace Domain.Helpers;

public class AutomaticScriptHelper
{
    public static AutomaticScript New(string name = "Automatic script 0", string description = "Lorem ipsum.",
        IEnumerable<AutomaticScriptStep>? steps = null)
    {
        // A null steps argument becomes an empty collection, so the script never receives null.
        return new AutomaticScript(name, description, steps ?? []);
    }

    public static AutomaticScript NewWithSteps(string name = "Automatic script 0", string description = "Lorem ipsum.",
        int stepCount = 3)
    {
        var steps = AutomaticScriptStepHelper.NewOnes("Automatic script", stepCount);
        return new AutomaticScript(name, description, steps);
    }

    public static AutomaticScript NewWithNoSteps(string name = "Automatic script 0", string description = "Lorem ipsum.")
    {
        return NewWithSteps(name, description, 0);
    }

    public static IEnumerable<AutomaticScript> NewOnes(string namePrefixe = "Automatic script", int count = 3)
    {
        var automaticScripts = new AutomaticScript[count];
        for (int index = 0; index < count; index++)
        {
            // Names come from the loop index, e.g. count 3 gives "Automatic script 0" to
            // "Automatic script 2", each with the default description and no steps.
            automaticScripts[index] = New($"Automatic script {index}");
        }

        return automaticScripts;
    }
}

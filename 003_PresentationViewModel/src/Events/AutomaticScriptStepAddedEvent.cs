/*
 * Event carrying an added automatic script step together with its index within the script.
 */
using Domain.Models.AutomaticScripts;

namespace Presentation.ViewModel.Events;

public class AutomaticScriptStepAddedEvent(AutomaticScriptStep automaticScriptStep, int stepIndex)
{
    public AutomaticScriptStep AutomaticScriptStep { get; } = automaticScriptStep;
    public int StepIndex { get; } = stepIndex;
}

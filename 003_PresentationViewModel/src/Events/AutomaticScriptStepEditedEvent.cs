/*
 * Event carrying an edited automatic script step together with its index within the script.
 */
using Domain.Models.AutomaticScripts;

namespace Presentation.ViewModel.Events;

public class AutomaticScriptStepEditedEvent(AutomaticScriptStep automaticScriptStep, int stepIndex)
{
    public AutomaticScriptStep AutomaticScriptStep { get; } = automaticScriptStep;
    public int StepIndex { get; } = stepIndex;
}

/*
 * Event carrying only the index of an automatic script step that was deleted.
 */
namespace Presentation.ViewModel.Events;

public class AutomaticScriptStepDeletedEvent(int stepIndex)
{
    public int StepIndex { get; } = stepIndex;
}

/*
 * Event carrying an automatic script that has just been added.
 */
using Domain.Models.AutomaticScripts;

namespace Presentation.ViewModel.Events;

public class AutomaticScriptAddedEvent(AutomaticScript automaticScript)
{
    public AutomaticScript AutomaticScript { get; } = automaticScript;
}

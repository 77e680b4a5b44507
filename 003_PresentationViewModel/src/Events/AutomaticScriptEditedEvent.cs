/*
 * Event carrying an automatic script whose contents were just edited.
 */
using Domain.Models.AutomaticScripts;

namespace Presentation.ViewModel.Events;

public class AutomaticScriptEditedEvent(AutomaticScript automaticScript)
{
    public AutomaticScript AutomaticScript { get; } = automaticScript;
}

/*
 * Event carrying an automatic script that has just been deleted.
 */
using Domain.Models.AutomaticScripts;

namespace Presentation.ViewModel.Events;

public class AutomaticScriptDeletedEvent(AutomaticScript automaticScript)
{
    public AutomaticScript AutomaticScript { get; } = automaticScript;
}

/*
 * Event carrying only the name of an imported automatic script.
 */
namespace Presentation.ViewModel.Events;

public class AutomaticScriptImportedEvent(string importedAutomaticScriptName)
{
    public string ImportedAutomaticScriptName { get; } = importedAutomaticScriptName;
}

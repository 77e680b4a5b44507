/*
 * Serves an in-memory list of automatic scripts in place of a real store, and every call blocks
 * the calling thread for one second. The device argument is ignored, so all devices share one
 * list, and saves and deletes change it for later reads.
 */
using Domain.Application.Mappers;
using Domain.Models;
using Domain.Models.AutomaticScripts;

namespace Infrastructure.Mappers.Fakes;

public class FakeAutomaticScriptMapper : IAutomaticScriptMapper
{
    private AutomaticScript anAutomaticScript;
    private List<AutomaticScript>? automaticScriptsStore;
    /// <summary>
    /// Built on first access, which always comes after the constructor has set anAutomaticScript,
    /// so the list starts as "Script 2" followed by "Script 1".
    /// </summary>
    private List<AutomaticScript> automaticScripts
        => automaticScriptsStore ??= new()
        {
            new AutomaticScript(
                name: "Script 2",
                description: "Lorem ipsum dolor sit amet eiusmod tempor incidlerlorem.",
                steps: Array.Empty<AutomaticScriptStep>()),
            anAutomaticScript,
        };

    public FakeAutomaticScriptMapper()
    {
        anAutomaticScript = new AutomaticScript(
            name: "Script 1",
            description: "Lorem ipsum dolor sit amet eiusmod tempor incidlerlorem.",
            steps: Array.Empty<AutomaticScriptStep>());
    }

    public IEnumerable<AutomaticScript> FindByDevice(Device device)
    {
        Thread.Sleep(1000);

        return automaticScripts;
    }

    public void Save(AutomaticScript automaticScript, Device device)
    {
        Thread.Sleep(1000);

        automaticScripts.Add(automaticScript);
    }

    public void Delete(AutomaticScript automaticScript, Device device)
    {
        Thread.Sleep(1000);

        // List.Remove drops only the first matching element and does nothing if none matches, so
        // deleting an unknown script is silent.
        automaticScripts.Remove(automaticScript);
    }
}

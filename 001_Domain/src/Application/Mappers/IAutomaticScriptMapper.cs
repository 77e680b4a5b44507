/*
 * Persistence contract for automatic scripts, where each find, save and delete is scoped to a
 * device.
 */
using Domain.Models;
using Domain.Models.AutomaticScripts;

namespace Domain.Application.Mappers;

public interface IAutomaticScriptMapper
{
    IEnumerable<AutomaticScript> FindByDevice(Device device);
    void Save(AutomaticScript automaticScript, Device device);
    void Delete(AutomaticScript automaticScript, Device device);
}

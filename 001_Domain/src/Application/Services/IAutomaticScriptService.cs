/*
 * Service contract to list, save and delete automatic scripts, each call scoped to a device.
 */
using Domain.Models;
using Domain.Models.AutomaticScripts;

namespace Domain.Application.Services;

public interface IAutomaticScriptService
{
    IEnumerable<AutomaticScript> GetAll(Device device);
    void Save(AutomaticScript automaticScript, Device device);
    void Delete(AutomaticScript automaticScript, Device device);
}

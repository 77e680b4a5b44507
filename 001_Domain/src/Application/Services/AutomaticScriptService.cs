/*
 * Wraps an automatic-script mapper so that reading, saving and deleting the scripts of one device
 * are logged, and any InfrastructureException from the mapper reaches the caller as a
 * DomainException. Each public method makes one mapper call inside a try block and turns a failure
 * into a localized message, with the mapper's exception kept as the inner exception. Other
 * exception types are not caught and pass through unchanged.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;
using Domain.Models.AutomaticScripts;

namespace Domain.Application.Services;

public class AutomaticScriptService : IAutomaticScriptService
{
    private readonly IAutomaticScriptMapper automaticScriptMapper;

    public AutomaticScriptService(IAutomaticScriptMapper automaticScriptMapper)
    {
        this.automaticScriptMapper = automaticScriptMapper ?? throw new ArgumentNullException(nameof(automaticScriptMapper));
    }

    public IEnumerable<AutomaticScript> GetAll(Device device)
    {
        try
        {
            Log.Debug("Getting all automatic scripts from automatic script mapper");
            var scripts = automaticScriptMapper.FindByDevice(device);
            // Count() runs over the sequence the mapper returned before it goes back to the
            // caller. If producing that sequence throws InfrastructureException, the catch below
            // still turns it into a DomainException.
            Log.Debug($"{scripts.Count()} automatic script(s) were loaded");

            return scripts;
        }
        catch (InfrastructureException ex)
        {
            Log.Critical("Cannot get automatic scripts from AutomaticScriptMapper. Exception: " + ex);
            // The caller sees only the localized text. The full mapper exception goes to the
            // critical log and stays attached as InnerException.
            throw NewDomainException(Resources.ErrorGet, ex);
        }
    }

    public void Save(AutomaticScript automaticScript, Device device)
    {
        try
        {
            Log.Debug($"Trying to save automatic script '{automaticScript.Name}' for device '{device.ModelName}' using automatic script mapper...");
            automaticScriptMapper.Save(automaticScript, device);
            Log.Information("Automatic script saved successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical("Cannot save automatic script '" + automaticScript.Name + "'. Exception: " + ex);
            throw NewDomainException(Resources.ErrorSave, ex);
        }
    }

    public void Delete(AutomaticScript automaticScript, Device device)
    {
        try
        {
            Log.Debug($"Deleting the automatic script '{automaticScript}' for device '{device.ModelName}' using automatic script mapper...");
            automaticScriptMapper.Delete(automaticScript, device);
            Log.Information("Automatic script deleted successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical("Cannot delete automatic script. Exception: " + ex);
            throw NewDomainException(Resources.ErrorDelete, ex);
        }
    }

    /// <summary>
    /// All three operations use this one helper, so each failure carries the mapper exception as
    /// its cause in the same way.
    /// </summary>
    private static DomainException NewDomainException(string message, InfrastructureException innerException)
    {
        return new DomainException(message, innerException);
    }
}

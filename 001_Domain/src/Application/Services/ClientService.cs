/*
 * Puts a client mapper behind logging and exception translation: listing, saving and deleting
 * clients each make one mapper call. Any InfrastructureException is logged at critical level and
 * rethrown as a DomainException with a localized get, save or delete message. Other exceptions are
 * not caught.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;

public class ClientService : IClientService
{
    private readonly IClientMapper clientMapper;

    public ClientService(IClientMapper clientMapper)
    {
        this.clientMapper = clientMapper ?? throw new ArgumentNullException(nameof(clientMapper));
    }

    public IEnumerable<Client> GetAll()
    {
        try
        {
            Log.Debug("Getting all clients from client mapper");
            var clients = clientMapper.GetAll();
            // Counting here walks the returned sequence inside the try block. A mapper failure
            // raised during that walk is still translated below.
            Log.Debug($"{clients.Count()} client(s) were loaded");

            return clients;
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot get clients from ClientMapper. Exception: {ex}");
            throw NewDomainException(Resources.ErrorGet, ex);
        }
    }

    public void Save(Client client)
    {
        try
        {
            Log.Debug($"Trying to save client '{client}' using client mapper...");
            clientMapper.Save(client);
            Log.Information("Client saved successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot save client '{client}'. Exception: {ex}");
            // The client is named only in the log. The thrown exception carries the generic
            // localized save message.
            throw NewDomainException(Resources.ErrorSave, ex);
        }
    }

    public void Delete(Client client)
    {
        try
        {
            Log.Debug($"Deleting the client '{client}' using client mapper...");
            clientMapper.Delete(client);
            Log.Information("Client deleted successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot delete client. Exception: {ex}");
            throw NewDomainException(Resources.ErrorDelete, ex);
        }
    }

    /// <summary>
    /// Keeps the mapper exception as InnerException so the original cause stays reachable from the
    /// domain error.
    /// </summary>
    private static DomainException NewDomainException(string message, InfrastructureException innerException)
    {
        return new DomainException(message, innerException);
    }
}

/*
 * Service contract to list, save and delete clients.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IClientService
{
    IEnumerable<Client> GetAll();
    void Save(Client client);
    void Delete(Client client);
}

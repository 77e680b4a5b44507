/*
 * Persistence contract to list, save and delete clients.
 */
using Domain.Models;

namespace Domain.Application.Mappers;

public interface IClientMapper
{
    IEnumerable<Client> GetAll();
    void Save(Client client);
    void Delete(Client client);
}

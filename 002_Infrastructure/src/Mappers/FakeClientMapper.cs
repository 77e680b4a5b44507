/*
 * In-memory client store seeded with three clients from ClientHelper. GetAll returns the live
 * list, so later Save and Delete calls show up in what it returns.
 */
using Domain.Application.Mappers;
using Domain.Helpers;
using Domain.Models;

namespace Infrastructure.Mappers;

public class FakeClientMapper : IClientMapper
{
    private readonly List<Client> clients = ClientHelper.NewOnes(3).ToList();

    public IEnumerable<Client> GetAll()
    {
        return clients;
    }

    public void Save(Client client)
    {
        clients.Add(client);
    }

    public void Delete(Client client) 
    {
        clients.Remove(client);
    }
}

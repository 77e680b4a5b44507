/*
 * Persists clients as one JSON file each in the client book directory and reads them back. Save
 * copies a Client into the private DTO and writes it to a path built from the client's Guid.
 * GetAll deserializes every file in that directory through the DTO back into Client objects.
 * Delete removes the file for a client's Id if it is there. The constructor creates the directory
 * first, so later reads and writes have a folder to work in.
 */
using Common.Helpers;
using Domain.Application.Mappers;
using Domain.Models;
using Infrastructure.Connection;
using Infrastructure.Helpers;

namespace Infrastructure.Mappers;

public class ClientMapper : IClientMapper
{
    public ClientMapper()
    {
        EnsureClientsDirectoryExists();
    }

    static void EnsureClientsDirectoryExists()
    {
        DirectoryHelper.CreateDirectoryIfNotExisting(Paths.ClientBookDirectory);
    }

    public void Save(Client client)
    {
        Serialize(client);
    }

    /// <summary>
    /// Saving a client whose Id already has a file targets that same path, so repeated saves of one
    /// client go to one file instead of adding new ones.
    /// </summary>
    static void Serialize(Client client)
    {
        ClientDTO dto = new (client);
        string filePathToSerialize = GetFilePathFor(dto);
        JsonHelper.SerializeToFile<ClientDTO>(dto, filePathToSerialize);
    }

    public IEnumerable<Client> GetAll()
    {
        return DeserializeClients();
    }

    static IEnumerable<Client> DeserializeClients()
        => JsonHelper.DeserializeDirectory<ClientDTO, Client>(Paths.ClientBookDirectory, dto => dto.ToClient());

    public void Delete(Client client)
    {
        FileHelper.DeleteIfExisting(GetFilePathFor(client));
    }

    static string GetFilePathFor(ClientDTO dto) => GetFilePathFor(dto.Id);
    static string GetFilePathFor(Client client) => GetFilePathFor(client.Id);
    /// <summary>
    /// Save, GetAll and Delete all depend on this one naming rule, the Guid's default string form
    /// followed by .json, to agree on which file belongs to which client.
    /// </summary>
    static string GetFilePathFor(Guid id) => Path.Combine(Paths.ClientBookDirectory, $"{id}.json");

    /// <summary>
    /// Flat, settable copy of a Client that serves as the JSON shape. The empty constructor lets
    /// the deserializer build it, and ToClient rebuilds the domain object through Client.CreateNew
    /// using the stored Id.
    /// </summary>
    private class ClientDTO
    {
        public Guid Id { get; init; }
        public string Contact { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
        public string Comment { get; set; }

        public ClientDTO() { }
        public ClientDTO(Client client)
        {
            Id = client.Id;
            Contact = client.Contact;
            CompanyName = client.CompanyName;
            Address = client.Address;
            City = client.City;
            Country = client.Country;
            PostalCode = client.PostalCode;
            PhoneNumber = client.PhoneNumber;
            Email = client.Email;
            Fax = client.Fax;
            Comment = client.Comment;
        }

        public Client ToClient()
            => Client.CreateNew(Id, Contact, CompanyName, Address, City, Country, PostalCode, PhoneNumber, Email, Fax, Comment);
    }
}

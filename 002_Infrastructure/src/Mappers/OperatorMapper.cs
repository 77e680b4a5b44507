/*
 * Stores operators as one JSON file each, named <Id>.json, in the operator book directory, which
 * the constructor creates if needed. Save converts an Operator to a private DTO and writes it, and
 * GetAll reads every file in the directory back through the DTO. Delete removes the file at the
 * same Id-based path, so the Id alone links a record to its file.
 */
using System.Text.Json.Serialization;
using Common.Helpers;
using Domain.Application.Mappers;
using Domain.Models;
using Infrastructure.Connection;
using Infrastructure.Helpers;

namespace Infrastructure.Mappers;

public class OperatorMapper : IOperatorMapper
{
    public OperatorMapper()
    {
        EnsureOperatorsDirectoryExists();
    }

    private static void EnsureOperatorsDirectoryExists()
    {
        // Runs once per mapper instance, so Save, GetAll and Delete can rely on the folder
        // existing.
        DirectoryHelper.CreateDirectoryIfNotExisting(Paths.OperatorBookDirectory);
    }

    public void Save(Operator @operator)
    {
        Serialize(@operator);
    }

    private static void Serialize(Operator @operator)
    {
        var dto = new OperatorDTO(@operator);

        var filePath = GetFilePathFor(dto);

        JsonHelper.SerializeToFile(dto, filePath);
    }

    public IEnumerable<Operator> GetAll()
    {
        return DeserializeOperators();
    }

    private static IEnumerable<Operator> DeserializeOperators()
    {
        return JsonHelper
            .DeserializeDirectory<OperatorDTO, Operator>(Paths.OperatorBookDirectory,
                dto => dto.ToOperator());
    }

    public void Delete(Operator @operator)
    {
        FileHelper.DeleteIfExisting(GetFilePathFor(@operator));
    }

    /// <summary>
    /// Flat serializable copy of an Operator; the parameterless constructor and public setters let
    /// the JSON deserializer fill it before ToOperator rebuilds the domain object.
    /// </summary>
    private class OperatorDTO
    {
        public Guid Id { get; init; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }

        public OperatorDTO() { }

        public OperatorDTO(Operator @operator)
        {
            Id = @operator.Id;
            Name = @operator.Name;
            CompanyName = @operator.CompanyName;
            Address = @operator.Address;
            City = @operator.City;
            Country = @operator.Country;
            PostalCode = @operator.PostalCode;
            PhoneNumber = @operator.PhoneNumber;
            Email = @operator.Email;
            Fax = @operator.Fax;
        }

        public Operator ToOperator()
        {
            // Passes the stored Id, so a reloaded operator keeps the identity its file name is
            // based on.
            return Operator.CreateNew(
                Id,
                Name,
                CompanyName,
                Address,
                City,
                Country,
                PostalCode,
                PhoneNumber,
                Email,
                Fax
            );
        }
    }

    private static string GetFilePathFor(OperatorDTO dto)
    {
        return GetFilePathFor(dto.Id);
    }

    private static string GetFilePathFor(Operator @operator)
    {
        return GetFilePathFor(@operator.Id);
    }

    /// <summary>
    /// One file per Id: saving an operator with the same Id again targets the same path.
    /// </summary>
    private static string GetFilePathFor(Guid id)
    {
        string fileName = $"{id}.json";

        return Path.Combine(Paths.OperatorBookDirectory, fileName);
    }
}

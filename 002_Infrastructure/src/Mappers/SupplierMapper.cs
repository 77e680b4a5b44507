/*
 * Stores suppliers as local JSON files in Paths.SupplierBookDirectory, one per supplier, named
 * after the supplier's Id. Each supplier is copied into a private DTO before writing and rebuilt
 * from it when reading, so the file layout follows the DTO's properties. The file name depends
 * only on the Id, so saving the same supplier again overwrites its file and deleting targets that
 * one file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Helpers;
using Domain.Application.Mappers;
using Domain.Models;
using Infrastructure.Connection;
using Infrastructure.Helpers;

namespace Infrastructure.Mappers;

/// <summary>
/// Supplier mapper is responsible for converting supplier entities to DTOs and vice versa.
/// </summary>
public class SupplierMapper : ISupplierMapper
{
    public SupplierMapper()
    {
        // The directory is created up front so later saves and directory reads find it in place.
        EnsureSuppliersDirectoryExists();
    }

    private static void EnsureSuppliersDirectoryExists()
    {
        DirectoryHelper.CreateDirectoryIfNotExisting(Paths.SupplierBookDirectory);
    }
    
    public void Save(Supplier supplier)
    {
        Serialize(supplier);
    }

    private static void Serialize(Supplier supplier)
    {
        var dto = new SupplierDTO(supplier);
        var filePath = GetFilePathFor(dto);
        
        JsonHelper.SerializeToFile(dto, filePath);
    }

    public IEnumerable<Supplier> GetAll()
    {
        return DeserializeSuppliers();
    }

    private static IEnumerable<Supplier> DeserializeSuppliers()
    {
        // Every file in the directory is read as a DTO and converted back through ToSupplier.
        return JsonHelper.DeserializeDirectory<SupplierDTO, Supplier>(Paths.SupplierBookDirectory, 
            dto => dto.ToSupplier());
    }
    
    public void Delete(Supplier supplier)
    {
        // The path is built from the Id as in Save, so the file targeted is the one Save wrote.
        FileHelper.DeleteIfExisting(GetFilePathFor(supplier));
    }

    private static string GetFilePathFor(SupplierDTO dto)
    {
        return GetFilePathFor(dto.Id);
    }

    private static string GetFilePathFor(Supplier supplier)
    {
        return GetFilePathFor(supplier.Id);
    }

    private static string GetFilePathFor(Guid id)
    {
        // The Guid's default text form, 32 hex digits in hyphenated groups, followed by ".json"
        // forms the file name.
        return Path.Combine(Paths.SupplierBookDirectory, $"{id}.json");
    }
    
    /// <summary>
    /// Represents the object which structure would be persisted in a Json file.
    /// </summary>
    private class SupplierDTO
    {
        /// <summary>
        /// Id is init-only, so it can be set only while the DTO is being created.
        /// </summary>
        public Guid Id { get; init; }
        public string? Name { get; set; }
        public string? CompanyName { get; set; }
        public string? Address { get; set; }
        public string? City { get; set; }
        public string? Country { get; set; }
        public string? PostalCode { get; set; }
        public string? PhoneNumber { get; set; }
        public string? Email { get; set; }
        public string? Fax { get; set; }

        public SupplierDTO()
        {
        }

        public SupplierDTO(Supplier supplier)
        {
            Id = supplier.Id;
            Name = supplier.Name;
            CompanyName = supplier.CompanyName;
            Address = supplier.Address;
            City = supplier.City;
            Country = supplier.Country;
            PostalCode = supplier.PostalCode;
            PhoneNumber = supplier.PhoneNumber;
            Email = supplier.Email;
            Fax = supplier.Fax;
        }

        public Supplier ToSupplier()
        {
            // A field added to Supplier must be copied both in the constructor above and in this
            // call, or it is lost on the round trip through the file.
            return Supplier.CreateNew(Id, Name, CompanyName, Address, City, Country, PostalCode, 
                PhoneNumber, Email, Fax);
        }
    }
}

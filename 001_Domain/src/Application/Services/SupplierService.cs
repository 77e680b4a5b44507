/*
 * Puts the supplier mapper behind logging and exception translation: listing, saving and deleting
 * suppliers each make one mapper call. Any InfrastructureException is logged at critical level and
 * rethrown as a DomainException with a localized get, save or delete message. Other exceptions
 * pass through.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;

namespace Domain.Application.Services;

public class SupplierService : ISupplierService
{
    private readonly ISupplierMapper supplierMapper;

    public SupplierService(ISupplierMapper supplierMapper)
    {
        this.supplierMapper = supplierMapper ?? throw new ArgumentNullException(nameof(supplierMapper));
    }

    public IEnumerable<Supplier> GetAll()
    {
        try
        {
            Log.Debug("Getting all suppliers from supplier mapper");
            var suppliers = supplierMapper.GetAll();
            // Counting walks the returned sequence inside the try block, so a failure raised while
            // it is read is still translated below.
            Log.Debug($"{suppliers.Count()} supplier(s) were loaded");

            return suppliers;
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot get suppliers from SupplierMapper. Exception: {ex}");
            throw NewDomainException(Resources.ErrorGet, ex);
        }
    }

    public void Save(Supplier supplier)
    {
        try
        {
            Log.Debug($"Trying to save supplier '{supplier.Name}' using supplier mapper...");
            supplierMapper.Save(supplier);
            Log.Information("Supplier saved successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot save supplier '{supplier.Name}'. Exception: {ex}");
            // The supplier's name goes only to the log. The caller gets the generic localized save
            // text, with the mapper exception inside.
            throw NewDomainException(Resources.ErrorSave, ex);
        }
    }

    public void Delete(Supplier supplier)
    {
        try
        {
            Log.Debug($"Deleting the supplier '{supplier.Name}' using supplier mapper...");
            supplierMapper.Delete(supplier);
            Log.Information("Supplier deleted successfully");
        }
        catch (InfrastructureException ex)
        {
            Log.Critical($"Cannot delete supplier. Exception: {ex}");
            throw NewDomainException(Resources.ErrorDelete, ex);
        }
    }

    /// <summary>
    /// Shared by the three operations so every translated error keeps its original cause.
    /// </summary>
    private static DomainException NewDomainException(string message, InfrastructureException innerException)
    {
        return new DomainException(message, innerException);
    }
}

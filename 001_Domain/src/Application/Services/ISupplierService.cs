/*
 * Service contract to list, save and delete suppliers.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface ISupplierService
{
    IEnumerable<Supplier> GetAll();
    void Save(Supplier supplier);
    void Delete(Supplier supplier);
}

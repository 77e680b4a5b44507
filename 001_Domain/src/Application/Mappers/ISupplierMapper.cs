/*
 * Persistence contract to list, save and delete suppliers.
 */
using Domain.Models;

namespace Domain.Application.Mappers;

public interface ISupplierMapper
{
    IEnumerable<Supplier> GetAll();
    void Save(Supplier supplier);
    void Delete(Supplier supplier);
}

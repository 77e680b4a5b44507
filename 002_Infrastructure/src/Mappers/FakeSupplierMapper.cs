/*
 * In-memory supplier store that starts with one supplier. GetAll returns the list itself, Save
 * appends without a duplicate check, and Delete removes the first entry that the list treats as
 * equal.
 */
using Domain.Application.Mappers;
using Domain.Models;

namespace Infrastructure.Mappers;

public class FakeSupplierMapper : ISupplierMapper
{
    private readonly List<Supplier> suppliers;

    public IEnumerable<Supplier> GetAll()
    {
        return suppliers;
    }

    public void Save(Supplier supplier)
    {
        suppliers.Add(supplier);
    }

    public void Delete(Supplier supplier)
    {
        suppliers.Remove(supplier);
    }

    public FakeSupplierMapper()
    {
        suppliers = [Supplier.CreateNew("Morgan", "", "", "", "", "", "", "", "")];
    }
}

/*
 * Persistence contract to list, save and delete operators.
 */
using Domain.Models;

namespace Domain.Application.Mappers;

public interface IOperatorMapper
{
    IEnumerable<Operator> GetAll();
    void Save(Operator @operator);
    void Delete(Operator @operator);
}

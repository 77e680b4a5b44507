/*
 * Service contract to list, save and delete operators.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IOperatorService
{
    IEnumerable<Operator> GetAll();
    void Save(Operator @operator);
    void Delete(Operator @operator);
}

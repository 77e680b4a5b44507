/*
 * In-memory operator store that starts with one operator. GetAll returns the list itself, Save
 * appends without a duplicate check, and Delete removes the first entry that the list treats as
 * equal.
 */
using Domain.Application.Mappers;
using Domain.Models;

namespace Infrastructure.Mappers;

public  class FakeOperatorMapper : IOperatorMapper
{
    private readonly List<Operator> operators;

    public IEnumerable<Operator> GetAll()
    {
        return operators;
    }

    public void Save(Operator @operator)
    {
        operators.Add(@operator);
    }

    public void Delete(Operator @operator)
    {
        operators.Remove(@operator);
    }

    public FakeOperatorMapper()
    {
        operators = [Operator.CreateNew("Jordan", "", "", "", "", "", "", "", "")];
    }
}

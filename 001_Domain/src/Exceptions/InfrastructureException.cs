/*
 * Exception that the domain services catch from mappers and gateways, logging it and converting it
 * to DomainException.
 */
namespace Domain.Exceptions;

[Serializable]
public class InfrastructureException : Exception
{
    public InfrastructureException(string message)
        : base(message)
    { }

    public InfrastructureException(string message, Exception inner)
        : base(message, inner)
    { }
}

/*
 * Exception for broken domain rules and for wrapped lower-layer failures. Its message is optional
 * and defaults to empty.
 */
namespace Domain.Exceptions;

[Serializable]
public class DomainException : Exception
{
    public DomainException(string message = "")
        : base(message)
    {}

    public DomainException(string message, Exception innerException)
        : base(message, innerException)
    { }
}

/*
 * Exposes a single shared PhaseRotation instance through Default, since its constructor is
 * private.
 */
namespace Domain.Models.SingleTests;

public record PhaseRotation
{
    public static PhaseRotation Default { get; } = new();
    
    private PhaseRotation() { }
}

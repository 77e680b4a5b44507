/*
 * Declares an empty abstract class that holds no members or behavior.
 */
namespace Infrastructure;

public abstract class InfrastructureAssemblyMarker { }

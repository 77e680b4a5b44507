/*
 * Marks this assembly, and through its two fields names the domain and infrastructure marker types
 * it depends on.
 */
namespace Presentation.WPF;

public abstract class PresentationWPFAssemblyMarker
{
    #region Dependencies Layers

    Domain.DomainAssemblyMarker @_;
    Infrastructure.InfrastructureAssemblyMarker __;

    #endregion
}

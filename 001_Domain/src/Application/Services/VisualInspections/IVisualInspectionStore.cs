using Domain.Models.VisualInspections;

namespace Domain.Application.Services.VisualInspections;

/// <summary>
/// Implemented by VisualInspectionStore, which compares against its cached inspections only.
/// </summary>
public interface IVisualInspectionStore
{
    bool NameIsDuplicated(VisualInspection candidate);
}

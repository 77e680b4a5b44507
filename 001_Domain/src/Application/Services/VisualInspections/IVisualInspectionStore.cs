using Domain.Models.VisualInspections;

namespace Domain.Application.Services.VisualInspections;

/// <summary>
/// Looks up stored visual inspections to detect name clashes before saving a candidate.
/// Implemented by VisualInspectionStore, which compares against its cached inspections only.
/// </summary>
public interface IVisualInspectionStore
{
    #region Methods

    /// <summary>
    /// Checks if the visual inspection name is duplicated.
    /// </summary>
    /// <param name="candidate">Visual Inspection</param>
    /// <returns>True is the name is duplicated, False otherwise.</returns>
    bool NameIsDuplicated(VisualInspection candidate);

    #endregion
}

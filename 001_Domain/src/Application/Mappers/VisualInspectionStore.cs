/*
 * Keeps an in-memory list of visual inspections beside a decorated mapper so name clashes can be
 * checked locally. FindByDevice replaces the list with the mapper's result; Save and Delete call
 * the mapper first and change the list only if that call returns.
 */
using Common.Helpers;
using Domain.Application.Services.VisualInspections;
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Domain.Application.Mappers;

public class VisualInspectionStore(IVisualInspectionMapper decorated) : IVisualInspectionStore, IVisualInspectionMapper
{
    private readonly IVisualInspectionMapper decorated = decorated
        ?? throw new ArgumentNullException(nameof(decorated));

    /// <summary>
    /// One list serves all devices; a later FindByDevice for another device discards its contents.
    /// </summary>
    private readonly List<VisualInspection> cachedVisualInspections = [];

    /// <summary>
    /// Except drops the candidate by VisualInspection's equality, so a cached inspection never
    /// clashes with its own entry.
    /// </summary>
    public bool NameIsDuplicated(VisualInspection candidate)
        => cachedVisualInspections
            .Except([candidate])
            .Any(p => AreEqual(p, candidate));

    private bool AreEqual(VisualInspection first, VisualInspection second)
    {
        // Ordinal match after Remove(" ") and ToUpperInvariant, e.g. "Check" and "CHECK" both
        // become "CHECK".
        string firstNameWithoutSpaces = first.Name.Remove(" ").ToUpperInvariant();
        string secondNameWithoutSpaces = second.Name.Remove(" ").ToUpperInvariant();

        return firstNameWithoutSpaces.Equals(secondNameWithoutSpaces, StringComparison.Ordinal);
    }

    public IEnumerable<VisualInspection> FindByDevice(Device device)
    {
        IEnumerable<VisualInspection> foundVisualInspections = decorated.FindByDevice(device);
        UpdateCacheWith(foundVisualInspections);
        return foundVisualInspections;
    }

    private void UpdateCacheWith(IEnumerable<VisualInspection> foundVisualInspections)
    {
        cachedVisualInspections.Clear();
        cachedVisualInspections.AddRange(foundVisualInspections);
    }

    public void Save(VisualInspection inspection, Device device)
    {
        decorated.Save(inspection, device);

        // Prevents a second entry when an inspection already in the list is saved again.
        if (!cachedVisualInspections.Contains(inspection))
        {
            cachedVisualInspections.Add(inspection);
        }
    }

    public void Delete(VisualInspection inspection, Device device)
    {
        decorated.Delete(inspection, device);
        cachedVisualInspections.Remove(inspection);
    }
}

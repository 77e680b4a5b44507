/*
 * Wraps a profile mapper and keeps the profiles it last returned in memory, so name clashes can be
 * checked without another lookup. Save and Delete call the mapper first and update the list only
 * if that call returns. NameIsDuplicated reads just this list, so before FindByDevice or Save it
 * reports no clash.
 */
using Common.Helpers;
using Domain.Application.Services;
using Domain.Models;

namespace Domain.Application.Mappers;

public class ProfileStore(IProfileMapper decorated) : IProfileStore, IProfileMapper
{
    private readonly IProfileMapper decorated = decorated
        ?? throw new ArgumentNullException(nameof(decorated));

    private readonly List<Profile> cachedProfiles = [];

    public bool NameIsDuplicated(Profile candidate)
        => cachedProfiles
            .Except([candidate])
            .Any(p => AreEqual(p, candidate));

    private bool AreEqual(Profile first, Profile second)
    {
        // Names are compared ordinally after Remove(" ") and ToUpperInvariant: "Alpha" and "ALPHA"
        // both become "ALPHA" and count as equal.
        string firstNameWithoutSpaces = first.Name.Remove(" ").ToUpperInvariant();
        string secondNameWithoutSpaces = second.Name.Remove(" ").ToUpperInvariant();

        return firstNameWithoutSpaces.Equals(secondNameWithoutSpaces, StringComparison.Ordinal);
    }

    public IEnumerable<Profile> FindByDevice(Device device)
    {
        IEnumerable<Profile> foundProfiles = decorated.FindByDevice(device);
        UpdateCacheWith(foundProfiles);

        return foundProfiles;
    }

    private void UpdateCacheWith(IEnumerable<Profile> foundProfiles)
    {
        cachedProfiles.Clear();
        cachedProfiles.AddRange(foundProfiles);
    }

    public void Save(Profile profile, Device device)
    {
        decorated.Save(profile, device);

        if (!cachedProfiles.Contains(profile))
        {
            cachedProfiles.Add(profile);
        }
    }

    public void Delete(Profile profile, Device device)
    {
        decorated.Delete(profile, device);
        cachedProfiles.Remove(profile);
    }
}

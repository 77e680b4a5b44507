/*
 * Returns generated history data instead of reading a device. GetSites always builds fifteen
 * sites, and GetResults returns whatever MeasureResultHelper supplies; both ignore their
 * arguments.
 */
using Common;
using Domain.Application.Mappers;
using Domain.Helpers;
using Domain.Models;
using Domain.Models.History;

namespace Infrastructure.Mappers.Fakes;

public class FakeHistoryMapper : IHistoryMapper
{
    public IEnumerable<Site> GetSites(Device device)
    {
        return GetFakeSites(15);
    }

    private static IEnumerable<Site> GetFakeSites(int count = 3)
    {
        var sites = new Site[count];
        var site = new Site(
            Name: "Site",
            TestedObjects: Array.Empty<TestedObject>());

        // Index 0 is written unconditionally, so count must be at least 1. This first site keeps
        // no tested objects, so with 15 sites, 14 carry five objects each.
        sites[0] = site;

        for (int i = 1; i < count; i++)
        {
            site = new Site(
            Name: "Site",
            TestedObjects: Array.Empty<TestedObject>());

            var testedObjects = GetTestsedObject(site, 5);

            // The `with` expression creates a new record, so each tested object's site is the
            // earlier copy that has no tested objects.
            site = site with { TestedObjects = testedObjects };
            sites[i] = site;
        }

        return sites;
    }

    /// <summary>
    /// Lazy iterator: every enumeration creates fresh objects named "Object 0" to "Object
    /// {count-1}".
    /// </summary>
    private static IEnumerable<TestedObject> GetTestsedObject(Site site, int count = 3)
    {
        for (int i = 0; i < count; i++)
        {
            yield return new TestedObject(
                name: $"Object {i}",
                description: Maybe.From("Description"),
                RFID: Maybe.From("RFID"),
                barcode: Maybe.From("Barcode"),
                site: site);
        }
    }

    public IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device device)
    {
        var measureResults = MeasureResultHelper.GetMeasureResults();
        return measureResults;
    }
}

/*
 * Read contract for a device's history: its sites, and a tested object's measure results.
 */
using Domain.Models;
using Domain.Models.History;

namespace Domain.Application.Mappers;

public interface IHistoryMapper
{
    IEnumerable<Site> GetSites(Device device);
    IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device device);
}

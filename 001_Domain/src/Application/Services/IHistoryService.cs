/*
 * Service contract that reads a device's history sites and a tested object's measure results.
 */
using Domain.Models;
using Domain.Models.History;

namespace Domain.Application.Services;

public interface IHistoryService
{
    IEnumerable<Site> GetSites(Device device);
    IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device device);
}

/*
 * Persistence contract for visual inspections; find, save and delete each take the owning device.
 */
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Domain.Application.Mappers;

public interface IVisualInspectionMapper
{
    void Delete(VisualInspection inspection, Device device);
    IEnumerable<VisualInspection> FindByDevice(Device device);
    void Save(VisualInspection inspection, Device device);
}

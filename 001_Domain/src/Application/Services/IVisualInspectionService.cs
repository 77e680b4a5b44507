/*
 * Service contract to list, save and delete visual inspections, each call scoped to a device.
 */
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Domain.Application.Services;

public interface IVisualInspectionService
{
    IEnumerable<VisualInspection> GetAll(Device device);
    void Save(VisualInspection visualInspection, Device device);
    void Delete(VisualInspection visualInspection, Device device);
}

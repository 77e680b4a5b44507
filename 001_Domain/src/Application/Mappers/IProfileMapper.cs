/*
 * Persistence contract for profiles, with every operation scoped to a device.
 */
using Domain.Models;

namespace Domain.Application.Mappers;

public interface IProfileMapper
{
    IEnumerable<Profile> FindByDevice(Device device);
    void Save(Profile profile, Device device);
    void Delete(Profile profile, Device device);
}

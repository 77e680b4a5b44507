/*
 * Service contract to list, save and delete profiles for a given device.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IProfileService
{
    IEnumerable<Profile> GetAll(Device device);
    void Save(Profile profile, Device device);
    void Delete(Profile profile, Device device);
}

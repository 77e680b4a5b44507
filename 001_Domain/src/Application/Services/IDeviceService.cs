/*
 * Service contract to list, save and delete devices.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IDeviceService
{
    IEnumerable<Device> GetAll();
    void Save(Device device);
    void Delete(Device device);
}

/*
 * Persistence contract to list, save and delete devices.
 */
using Domain.Models;

namespace Domain.Application.Mappers;

public interface IDeviceMapper
{
    IEnumerable<Device> GetAll();
    void Save(Device device);
    void Delete(Device device);
}

/*
 * Contract to validate a device, with no return value.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IDeviceValidator
{
    void Validate(Device device);
}

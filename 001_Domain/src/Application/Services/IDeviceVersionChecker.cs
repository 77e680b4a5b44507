/*
 * Contract that answers whether a device should be updated.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IDeviceVersionChecker
{
    bool ShouldUpdate(Device device);
}

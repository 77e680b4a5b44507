/*
 * Contract that returns the fuse table for a given device.
 */
using Domain.Models;
using Domain.Models.Fuses;

namespace Domain.Application.Services.Fuses;

public interface IFuseService
{
    FuseTable GetFuseTable(Device device);
}

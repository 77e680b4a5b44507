/*
 * Contract to get a device's latest firmware update info and to update it from the network or from
 * a local file.
 */
using Domain.Models;

namespace Domain.Application.Services.Update;

public interface IFirmwareUpdateService
{
    FirmwareUpdateInfo GetLatestUpdate(Device device);
    void UpdateFromNetwork(Device device);
    void UpdateFromLocal(Device device, string filePath);
}

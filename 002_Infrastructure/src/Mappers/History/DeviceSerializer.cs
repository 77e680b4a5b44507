/*
 * Saves a device as JSON through DeviceDTO and loads it back. Only the write path checks the file
 * path.
 */
using System.Text.Json;
using Domain.Application.Services;
using Domain.Models;
using Infrastructure.Helpers;

namespace Infrastructure.Mappers.History;

public class DeviceSerializer : IDeviceSerializer
{
    public string SerializeToFile(Device device, string filePath)
    {
        Validate(filePath);

        JsonHelper.SerializeToFile(new DeviceDTO(device), filePath);

        return filePath;
    }

    private void Validate(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));

        // The comparison is case-sensitive, so "device.JSON" is rejected.
        if (Path.GetExtension(filePath) != ".json")
            throw new ArgumentException("File must have a .json extension.", nameof(filePath));
    }

    public Device DeserializeFile(string filePath)
    {
        // No extension check here, unlike SerializeToFile.
        var dto = JsonHelper.DeserializeFile<DeviceDTO>(filePath);

        var device = dto.ToDevice();

        return device;
    }
}

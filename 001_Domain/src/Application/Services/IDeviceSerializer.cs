/*
 * Contract that writes a device to a file, returning a string, and reads a device back from a
 * path.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IDeviceSerializer
{
    string SerializeToFile(Device device, string filePath);
    Device DeserializeFile(string path);
}

/*
 * Contract that imports a file into a device and reports the imported item's name through an out
 * parameter.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IDeviceImportService
{
    void Import(string filePath, Device device, out string importedItemName);
}

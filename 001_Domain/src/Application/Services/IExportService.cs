/*
 * Generic contract that exports an element of type T for a device to a destination path.
 */
using Domain.Models;

namespace Domain.Application.Services;

public interface IExportService<T>
{
    void Export(T element, Device device, string destinationPath);
}

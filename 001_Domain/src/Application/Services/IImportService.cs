/*
 * Contract that imports from a file path, with no device involved.
 */
namespace Domain.Application.Services;

public interface IImportService
{
    void Import(string filePath);
}

/*
 * Factory contract for import services: a history one taking only a path, and device-scoped ones
 * for profiles, visual inspections and automatic scripts.
 */
namespace Domain.Application.Services;

public interface IImportServiceFactory
{
    IImportService GetImportHistoryService();
    IDeviceImportService GetImportProfileService();
    IDeviceImportService GetImportVisualInspectionService();
    IDeviceImportService GetImportAutomaticScriptService();
}

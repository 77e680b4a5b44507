/*
 * Builds the import services, handing each one the dependencies it needs. Each getter creates its
 * service on the first call, stores it in a field and returns that same instance afterwards, so
 * all callers of one factory share a single instance of each kind.
 */
using Common.Archivers;
using Domain.Application.Services;
using Domain.Application.Mappers;
using Infrastructure.Connection;
using Infrastructure.Exporters.PseudoServices;

namespace Infrastructure.Exporters;

public class ImportServiceFactory(
    IArchiver archiver,
    ILocalHistoryContext localHistoryContext,
    ConnectionGateway connectionGateway,
    IProfileService profileService,
    IVisualInspectionService visualInspectionService,
    IAutomaticScriptService automaticScriptService) : IImportServiceFactory
{
    
    /// <summary>
    /// Every dependency is checked here once, so the getters can build services without any further
    /// null checks.
    /// </summary>
    private readonly IArchiver archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
    private readonly ILocalHistoryContext localHistoryContext = localHistoryContext ?? throw new ArgumentNullException(nameof(localHistoryContext));
    private readonly ConnectionGateway connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
    private readonly IProfileService profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
    private readonly IVisualInspectionService visualInspectionService = visualInspectionService ?? throw new ArgumentException(nameof(visualInspectionService));
    private readonly IAutomaticScriptService automaticScriptService = automaticScriptService ?? throw new ArgumentException(nameof(automaticScriptService));
    
    /// <summary>
    /// The cache fields are filled without locking, so concurrent first calls could each build an
    /// instance, and the last assignment is the one kept.
    /// </summary>
    private IImportService? _historyImportPseudoService;
    private IDeviceImportService? _importProfileService;
    private IDeviceImportService? _importVisualInspectionService;
    private IDeviceImportService? _importAutomaticScriptService;

    public IImportService GetImportHistoryService()
    {
        // The history import needs only the archiver and the local history context, not the
        // connection gateway.
        return _historyImportPseudoService ?? (_historyImportPseudoService = new HistoryImportPseudoService(archiver, localHistoryContext));
    }

    public IDeviceImportService GetImportProfileService()
    {
        // Each device-bound import service takes the archiver and the connection gateway plus its
        // own domain service.
        return _importProfileService ?? (_importProfileService = new ImportProfilePseudoService(archiver, connectionGateway, profileService));
    }

    public IDeviceImportService GetImportVisualInspectionService()
    {
        return _importVisualInspectionService ?? (_importVisualInspectionService = new ImportVisualInspectionPseudoService(archiver, connectionGateway, visualInspectionService));
    }
    
    public IDeviceImportService GetImportAutomaticScriptService()
    {
        return _importAutomaticScriptService ?? (_importAutomaticScriptService = new ImportAutomaticScriptPseudoService(archiver, connectionGateway, automaticScriptService));
    }
}

/*
 * Hands out one report generator for FTP history and one for local history. Each is built on first
 * request from the matching history service and cached in a field for later calls.
 */
namespace Domain.Application.Services;

public class ReportGeneratorFactory : IReportGeneratorFactory
{
    private readonly IHistoryServiceFactory historyServiceFactory;
    private readonly IReportBuilder reportBuilder;

    private IReportGenerator? _historyServiceFTP;
    private IReportGenerator? _historyServiceLocal;

    public ReportGeneratorFactory(IHistoryServiceFactory historyServiceFactory, IReportBuilder reportBuilder)
    {
        this.historyServiceFactory = historyServiceFactory ?? throw new ArgumentNullException(nameof(historyServiceFactory));
        this.reportBuilder = reportBuilder ?? throw new ArgumentNullException(nameof(reportBuilder));
    }

    public IReportGenerator CreateFTP()
    {
        _historyServiceFTP ??= CreateWith(historyServiceFactory.CreateFTP());
        return _historyServiceFTP;
    }

    public IReportGenerator CreateLocal()
    {
        _historyServiceLocal ??= CreateWith(historyServiceFactory.CreateLocal());
        return _historyServiceLocal;
    }

    private IReportGenerator CreateWith(IHistoryService historyService)
    {
        // Both cached generators receive the same injected report builder instance, so they work
        // through one shared builder.
        return new ReportGenerator(historyService, reportBuilder);
    }
}

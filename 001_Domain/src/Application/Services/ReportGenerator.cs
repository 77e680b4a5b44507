/*
 * Builds one report file from a template. It opens the template with the current culture and
 * appends the general report information. For each tested object it then appends the object
 * followed by that object's measure results from the history service, and finally saves to the
 * destination path. All writing goes through the report builder, which holds the document between
 * Create and Save, so these steps must run in this order. Every failure leaves as a
 * DomainException: domain ones unchanged, all others wrapped with a localized report-failure
 * message.
 */
using System.Globalization;
using Common.Logging;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;
using Domain.Models.History;

namespace Domain.Application.Services;

public class ReportGenerator : IReportGenerator
{
    private readonly IHistoryService historyService;
    private readonly IReportBuilder reportBuilder;

    public ReportGenerator(IHistoryService historyService, IReportBuilder reportBuilder)
    {
        this.historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
        this.reportBuilder = reportBuilder ?? throw new ArgumentNullException(nameof(reportBuilder));
    }

    public void Generate(ReportGenerationInfo reportGenerationInfo)
    {
        try
        {
            Log.Debug("Try to generate report");

            CultureInfo cultureInfo = CultureInfo.CurrentCulture;
            var templateFilePath = reportGenerationInfo.TemplateFilePath;
            var destinationFilePath = reportGenerationInfo.DestinationFilePath;

            // Create must come before any Append call. The culture is read each time Generate
            // runs, so a CurrentCulture change between reports changes what the builder receives.
            reportBuilder.Create(templateFilePath, cultureInfo);
            AppendInfo(reportGenerationInfo);
            AppendTestedObjects(reportGenerationInfo.TestedObjects, reportGenerationInfo.Device);
            reportBuilder.Save(destinationFilePath);

            Log.Debug("The report generated successfully");
        }
        catch (DomainException ex)
        {
            // A DomainException is rethrown unchanged so its own message reaches the caller. It is
            // caught before the general Exception branch below, which would otherwise wrap it.
            Log.Critical("A domain exception occurred while generating the report.", ex.Message);
            throw;
        }
        catch (InfrastructureException ex)
        {
            Log.Critical("An infrastructure exception occurred while generating the report.", ex.Message);
            throw new DomainException(Resources.FailedToGenerateReport, ex);
        }
        catch (Exception ex)
        {
            // Any other exception, including one from the builder, is wrapped, so callers need
            // only handle DomainException.
            Log.Critical("An unexpected exception occurred while generating the report.", ex.Message);
            throw new DomainException(Resources.FailedToGenerateReport, ex);
        }
    }

    private void AppendInfo(ReportGenerationInfo reportGenerationInfo)
    {
        reportBuilder.Append(reportGenerationInfo);
    }

    private void AppendTestedObjects(IEnumerable<TestedObject> testedObjects, Device device)
    {
        foreach (var testedObject in testedObjects)
        {
            AppendTestedObject(testedObject, device);
        }
    }

    private void AppendTestedObject(TestedObject testedObject, Device device)
    {
        reportBuilder.Append(testedObject);

        // Results are fetched for each tested object and device after the object itself is
        // appended, so each object's measures follow it in the report.
        IEnumerable<MeasureResult> results = historyService.GetResults(testedObject, device);
        AppendMeasures(results);
    }

    private void AppendMeasures(IEnumerable<MeasureResult> measures)
    {
        // The same results sequence goes to all three section builders, and each may enumerate it
        // again.
        reportBuilder.AppendSingleTests(measures);
        reportBuilder.AppendVisualInspections(measures);
        reportBuilder.AppendAutomaticScripts(measures);
    }
}

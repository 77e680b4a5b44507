/*
 * Reads every visual inspection definition from the device's /definitions/visual_inspections/
 * folder and maps each JSON file into a VisualInspection. Visit lists the files, maps them all
 * into an array and stores it for Inspections, which throws if read before Visit.
 */
using Common.Logging;
using Domain.Models.VisualInspections;
using Infrastructure.Connection;
using Infrastructure.Mappers.VisualInspections;

namespace Infrastructure.Mappers;

internal class FindVisualInspectionsVisitor : ConnectionGatewayVisitorBase
{
    public IEnumerable<VisualInspection> Inspections => 
        retrievedInspections ?? throw new InvalidOperationException("Inspections have not been retrieved yet.");

    IEnumerable<VisualInspection>? retrievedInspections;

    protected override void Visit()
    {
        Log.Debug("Getting visual inspection files from FTP server.");

        var inspectionFiles = GetInspectionFiles();
        var inspections = MapInspectionFiles(inspectionFiles);

        retrievedInspections = inspections;
    }

    private IEnumerable<string> GetInspectionFiles()
    {
        Log.Debug("Getting inspection files from FTP server.");

        return Ftp.GetEntriesIn("/definitions/visual_inspections/");
    }

    private IEnumerable<VisualInspection> MapInspectionFiles(IEnumerable<string> inspectionFiles)
    {
        // ToArray forces every file to be read now, inside Visit, rather than when Inspections is
        // enumerated.
        return inspectionFiles
               .Select(FileToInspection)
               .ToArray();
    }

    private VisualInspection FileToInspection(string inspectionFilePath)
    {
        // On any failure the raw file content is logged on one line and the exception rethrown, so
        // one unreadable or malformed file stops the whole mapping.
        try
        {
            Log.Debug($"Mapping visual inspection file '{inspectionFilePath}'.");

            var mapped = TryFileToInspection(inspectionFilePath);

            Log.Debug("Mapping completed successfully.");

            return mapped;
        }
        catch (Exception)
        {
            string dumpContent = Ftp.ReadFileAsSingleLine(inspectionFilePath);

            Log.Critical($"Failed to map visual inspection file '{inspectionFilePath}'. Content: '{dumpContent}'.");

            throw;
        }
    }

    private VisualInspection TryFileToInspection(string inspectionFilePath)
    {
        Log.Debug($"Mapping inspection file '{inspectionFilePath}'");

        var inspectionNode = Ftp.ParseJsonNode(inspectionFilePath);

        // AsObject throws InvalidOperationException when the root is not a JSON object, which
        // FileToInspection then logs.
        var inspection = inspectionNode.AsObject().ParseVisualInspection();

        inspection.LowLevelFileName = GetFileNameIn(inspectionFilePath);

        return inspection;
    }

    private static string GetFileNameIn(string inspectionFilePath) => 
        inspectionFilePath;
}

using Domain.Models.History;

namespace Domain.Models;

/// <summary>
/// Everything a report is built from: the device, the tested objects whose results are listed and
/// the parties printed in its header. The two file paths are set by the report dialog once the
/// user has chosen the template and the destination.
/// </summary>
public class ReportGenerationInfo
{
    public ReportGenerationInfo(Device device, IEnumerable<TestedObject> testedObjects,
        InspectionDetails inspectionDetails, Operator @operator, Supplier supplier, Client client)
    {
        Device = device;
        TestedObjects = testedObjects;
        InspectionDetails = inspectionDetails;
        Operator = @operator;
        Supplier = supplier;
        Client = client;
    }

    public Device Device { get; }
    public IEnumerable<TestedObject> TestedObjects { get; }
    public InspectionDetails InspectionDetails { get; }
    public Operator Operator { get; }
    public Supplier Supplier { get; }
    public Client Client { get; }

    public string TemplateFilePath { get; set; }
    public string DestinationFilePath { get; set; }
    public ReportMode ReportMode { get; set; }
}

/*
 * Deletes a visual inspection's file from the device's definitions folder over FTP, then asks the
 * device over TCP to update its visual inspections. The inspection given to the constructor must
 * not be null.
 */
using Domain.Models.VisualInspections;
using Infrastructure.Connection;

namespace Infrastructure.Mappers;

class DeleteVisualInspectionVisitor : ConnectionGatewayVisitorBase
{
    readonly VisualInspection inspection;

    public DeleteVisualInspectionVisitor(VisualInspection inspection)
    {
        this.inspection = inspection ?? throw new ArgumentNullException(nameof(inspection));
    }

    protected override void Visit()
    {
        var visualInspectionPathToDelete = Path.Combine("/definitions/visual_inspections/", inspection.LowLevelFileName); 
        Ftp!.DeleteFile(visualInspectionPathToDelete);
        Tcp!.UpdateVisualInspections();
    }
}

/*
 * Event that carries only the name of an imported visual inspection, not the inspection itself;
 * the name is set once in the constructor.
 */
namespace Presentation.ViewModel.Events;

public class VisualInspectionImportedEvent
{
    public VisualInspectionImportedEvent(string importedVisualInspectionName)
    {
        ImportedVisualInspectionName = importedVisualInspectionName;
    }

    public string ImportedVisualInspectionName { get; }
}

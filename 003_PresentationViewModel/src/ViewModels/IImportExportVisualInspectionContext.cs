/*
 * Supplies the default folder and file extension for importing and exporting visual inspections.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IImportExportVisualInspectionContext
{
    string DefaultFileLocation { get; }
    string FileExtension { get; }
}

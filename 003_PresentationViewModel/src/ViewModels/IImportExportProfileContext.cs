/*
 * Supplies the default folder and file extension for importing and exporting profiles.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IImportExportProfileContext
{
    string DefaultFileLocation { get; }
    string FileExtension { get; }
}

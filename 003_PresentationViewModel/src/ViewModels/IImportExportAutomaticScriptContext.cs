/*
 * Supplies the default folder and file extension for importing and exporting automatic scripts.
 */
namespace Presentation.ViewModel.ViewModels;

public interface IImportExportAutomaticScriptContext
{
    string DefaultFileLocation { get; }
    string FileExtension { get; }
}

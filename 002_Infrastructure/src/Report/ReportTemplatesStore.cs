/*
 * Finds the portrait report template for a culture in the context's modules folder, using the
 * culture's two-letter language code. For example, fr-FR gives fr, so the file looked for is
 * ReportPortrait_fr_Model.docx. If no such file exists it throws FileNotFoundException and does
 * not fall back to another language.
 */
using Domain.Application.Services;
using System.Globalization;

namespace Infrastructure.Report;

public class ReportTemplatesStore : IReportTemplatesStore
{
    private readonly IReportGeneratorContext context;

    public ReportTemplatesStore(IReportGeneratorContext context)
    {
        this.context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public string GetTemplate(CultureInfo cultureInfo)
    {
        string culture = cultureInfo.TwoLetterISOLanguageName;
        string path = Path.Combine(context.ReportModulesPath, $"ReportPortrait_{culture}_Model.docx");
        if (!File.Exists(path))
        {
            throw new FileNotFoundException("No suitable template found for mode: Portrait and culture: " + culture);
        }
        return path;
    }
}

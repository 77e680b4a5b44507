/*
 * Contract that returns a report template string for a given culture.
 */
using System.Globalization;

namespace Domain.Application.Services;

public interface IReportTemplatesStore
{
    string GetTemplate(CultureInfo cultureInfo);
}

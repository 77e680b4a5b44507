/*
 * Contract that returns the license agreement as a stream for a language code.
 */
namespace Domain.Application.Services.SoftwareSettings;

public interface IEndUserLicenseAgreementProvider
{
    Stream GetLicenseAgreementBy(string languageCode);
}

/*
 * Supplies license agreement text for a language code as a UTF-8 memory stream, read from the
 * Licenses resource set. GetLicenseAgreementBy asks GetLicenseAgreementContentBy for the resource
 * named "license." plus the code. When that resource is missing, GetDefaultLicenseAgreementContent
 * loads the "en" one instead, and throws InvalidOperationException if that is missing too.
 */
using Common.Logging;
using Domain.Application.Services.SoftwareSettings;
using System.Resources;
using System.Text;
using Infrastructure.Software.CLUF;

namespace Infrastructure.Software;

public class EndUserLicenseAgreementProvider : IEndUserLicenseAgreementProvider
{
    private const string DefaultLanguageCode = "en";
    private readonly ResourceManager _resourceManager;

    public EndUserLicenseAgreementProvider()
    {
        _resourceManager = Licenses.ResourceManager;
    }

    public Stream GetLicenseAgreementBy(string languageCode)
    {
        Log.Debug($"Attempting to retrieve license agreement for language code: {languageCode}");

        var agreementContent = GetLicenseAgreementContentBy(languageCode);
        
        if (string.IsNullOrEmpty(agreementContent))
        {
            Log.Warning(
                $"License agreement not found for language code: {languageCode}. Defaulting to {DefaultLanguageCode}.");
        }
        
        var byteArray = Encoding.UTF8.GetBytes(agreementContent);

        Log.Trace($"License agreement for language code {languageCode} successfully retrieved.");
        // Each call wraps a new byte array, so the caller gets its own stream positioned at the
        // start and disposes it.
        return new MemoryStream(byteArray);
    }

    private string GetLicenseAgreementContentBy(string languageCode)
    {
        Log.Debug($"Fetching license agreement content for language code: {languageCode}");

        var resourceName = $"license.{languageCode}";
        // GetObject returns null for an unknown name, which triggers the fallback; for example,
        // code "fr" looks up "license.fr".
        var resource = _resourceManager.GetObject(resourceName);

        if (resource == null)
        {
            Log.Warning($"Resource {resourceName} not found. Falling back to default license agreement.");
            return GetDefaultLicenseAgreementContent();
        }

        Log.Trace($"Resource {resourceName} successfully retrieved.");
        return resource.ToString()!;
    }

    private string GetDefaultLicenseAgreementContent()
    {
        Log.Debug("Fetching default license agreement content.");

        var defaultResourceName = $"license.{DefaultLanguageCode}";
        var resource = _resourceManager.GetObject(defaultResourceName);

        if (resource == null)
        {
            Log.Critical($"Default license agreement resource {defaultResourceName} is missing.");
            // No further fallback exists, so a missing default stops the request with an exception
            // after a critical log entry.
            throw new InvalidOperationException("Default license agreement resource is missing.");
        }

        Log.Trace($"Default license agreement content successfully retrieved.");
        return resource.ToString()!;
    }
}

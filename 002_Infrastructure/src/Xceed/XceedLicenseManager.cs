/*
 * Sets the Xceed Words license key to a stored encrypted string after SecureAsciiTextDecryptor
 * decrypts it.
 */
using Xceed.Words.NET;
using Infrastructure.Security;

namespace Infrastructure.Xceed;

public static class XceedLicenseManager
{
    private const string EncryptedWordLicense = "ENCRYPTED_LICENSE_KEY_PLACEHOLDER";

    public static void InitializeLicense()
    {
        Licenser.LicenseKey = SecureAsciiTextDecryptor.Decrypt(EncryptedWordLicense);
    }
}

/*
 * Plain data holder pairing an up-to-date flag with a version string.
 */
namespace Domain.Application.Services.Update
{
    public class FirmwareUpdateInfo
    {
        public bool IsUpToDate { get; set; }
        public string Version { get; set; }
    }
}

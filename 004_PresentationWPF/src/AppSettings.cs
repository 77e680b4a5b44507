using System.ComponentModel.DataAnnotations;

namespace Presentation.WPF
{
    /// <summary>
    /// These settings are bound from appsettings.json and validated once at startup.
    /// </summary>
    public class AppSettings
    {
        private string culture;

        [Required] public string Culture
        {
            get => culture;
            set => culture = value;
        }
        
        [Required]
        public string FileLogLevel { get; set; }

        [Required] public int DeviceUpdateCheckIntervalInSeconds { get; set; }
        
        [Required] public string RemoteWorkspacePath { get; set; }

        [Required] public int DeviceFtpPort { get; set; } = 2121;

        [Required] public int DeviceTcpPort { get; set; } = 5025;

        [Required] public string DeviceStandardFtpUser { get; set; } = "operator";

        [Required] public string DeviceStandardFtpPassword { get; set; } = "operator";

        [Required] public string DeviceFirmwareUpdateFtpUser { get; set; } = "update";

        [Required] public string DeviceFirmwareUpdateFtpPassword { get; set; } = "update";

        [Required] public string FirmwareUpdateServerAddress { get; set; } = "http://127.0.0.1:8085/";

        [Required] public string TextAssistantEndpoint { get; set; } = "http://127.0.0.1:8086/v1/chat/completions";

        [Required] public string TextAssistantModel { get; set; } = "text-assistant";

        [Required] public string TextAssistantApiKey { get; set; } = "local";
    }
}

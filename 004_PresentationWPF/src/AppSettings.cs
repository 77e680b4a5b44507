/*
 * Holds the settings that App.GetAppSettings binds from appsettings.json by property name and then
 * validates. Every property is [Required], so a missing string key stops startup.
 */
using System.ComponentModel.DataAnnotations;

namespace Presentation.WPF
{
    public class AppSettings
    {
        private string culture;

        /// <summary>
        /// The property only passes values through to its backing field.
        /// </summary>
        [Required] public string Culture
        {
            get => culture;
            set => culture = value;
        }
        
        [Required]
        public string FileLogLevel { get; set; }

        [Required] public int DeviceUpdateCheckIntervalInSeconds { get; set; }
        
        [Required] public string RemoteWorkspacePath { get; set; }

        [Required] public int DeviceFtpPort { get; set; }

        [Required] public int DeviceTcpPort { get; set; }

        [Required] public string DeviceStandardFtpUser { get; set; }

        /// <summary>
        /// Credentials are bound as plain strings, and validation checks only that they are
        /// present, not their format.
        /// </summary>
        [Required] public string DeviceStandardFtpPassword { get; set; }

        [Required] public string DeviceFirmwareUpdateFtpUser { get; set; }

        [Required] public string DeviceFirmwareUpdateFtpPassword { get; set; }

        [Required] public string FirmwareUpdateServerAddress { get; set; }

        [Required] public string TextAssistantEndpoint { get; set; }

        [Required] public string TextAssistantModel { get; set; }

        [Required] public string TextAssistantApiKey { get; set; }
    }
}

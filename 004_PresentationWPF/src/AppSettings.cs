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

    }
}

/*
 * Supplies the application's configuration to many components through one object: each consumer
 * interface is implemented explicitly and reads from the injected AppSettings, from fixed
 * constants, or from folders under the user's profile and Documents. Most members only pass values
 * through. Two members write to disk: the language code rewrites the whole appsettings.json, and
 * the reports directory path is saved to a text file in a local miscellaneous folder. The report
 * template path is resolved on every read by probing the remote workspace within two seconds, and
 * the read throws when the workspace cannot be reached.
 */
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Application.Services;
using Microsoft.Extensions.Configuration;
using Infrastructure.AIAssistants;
using Infrastructure.Connection;
using Infrastructure.FirmwareUpdate;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using System.Text.Json;
using Presentation.ViewModel.ViewModels.Update;
using System.Reflection;
using System.Globalization;
using System.IO;

namespace Presentation.WPF.Config
{
    /// <summary>
    /// Every interface member is implemented explicitly, so a consumer holding one context
    /// interface sees only that interface's members, while the same instance can be registered
    /// under all of them.
    /// </summary>
    internal class ApplicationConfiguration : ILogContext,
        ISystemContext,
        IDeviceUpdateContext,
        IReportGeneratorContext,
        IAutomaticScriptImageStepContext,
        ILocalHistoryContext,
        IImportExportProfileContext,
        IReportGeneratorDialogContext,
        ILanguageServiceContext,
        IImportExportAutomaticScriptContext,
        IImportExportVisualInspectionContext,
        IDeviceVersionCheckerContext,
        IDeviceAccessContext,
        IFirmwareUpdateServerContext,
        ITextAssistantContext
    {
        private const string ReportTemplatesDirectoryName = "ReportTemplates";

        private readonly AppSettings appSettings;

        /// <summary>
        /// Static initializers run in textual order, so this must stay above the history and
        /// miscellaneous paths that are built from it.
        /// </summary>
        private readonly static string LocalDatabaseDirectory = Path.Combine(UserProfilePath(), "MiriFen", "MTT2", "database");

        private readonly static string LocalHistoryDirectory = Path.Combine(LocalDatabaseDirectory, "history");

        private readonly static string LocalMiscellaneousDirectory = Path.Combine(LocalDatabaseDirectory, "miscellaneous");

        private const string ExportProfileFileExtensions = ".mtprofile";

        private const string ExportVisualInspectionFileExtensions = ".mtinspection";

        private const string ExportAutomaticScriptFileExtensions = ".mtscript";

        private readonly string[] AllowedUpdateExtensions = new[] { ".swu" };

        private readonly string[] AllowedImageExtensions = new string[] { ".png", ".jpg", ".jpeg", ".bmp" };

        private readonly string DefaultReportsDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        private readonly string ReportsDirectoryPathFile = Path.Combine(LocalMiscellaneousDirectory, "last_used_report_directory_path.txt");

        private const string LastUsedReportDirectoryPath = "last_used_report_directory_path.txt";

        public ApplicationConfiguration(AppSettings appSettings)
        {
            this.appSettings = appSettings;
        }

        LogLevels ILogContext.LogLevel
        {
            get
            {
                // Enum.TryParse is case-sensitive here: "Information" parses, whereas
                // "information", null or an empty setting fails and the default below is used.
                if (LogLevelIsValid(appSettings.FileLogLevel, out var logLevel))
                    return logLevel;

                //default
                return LogLevels.Information;
            }
        }

        private static bool LogLevelIsValid(string value, out LogLevels logLevel)
            => Enum.TryParse(value, out logLevel);

        string ILanguageServiceContext.LanguageCode
        {
            get => appSettings.Culture;
            // Changing the language is saved at once: the whole settings object is serialized
            // again and overwrites appsettings.json, resolved against the current working
            // directory.
            set { appSettings.Culture = value; SaveAppSettings(); }
        }

        private void SaveAppSettings()
        {
            var appSettingJson = JsonSerializer.Serialize(appSettings);
            File.WriteAllText("appsettings.json", appSettingJson);
        }

        /// <summary>
        /// A new CultureInfo is built on each read, and a culture name that is not recognised
        /// throws CultureNotFoundException.
        /// </summary>
        CultureInfo ISystemContext.Culture => new(appSettings.Culture);

        string ISystemContext.Version => GetApplicationVersion();

        private string GetApplicationVersion()
        {
            // Reads the informational version of the entry assembly; the null-forgiving operators
            // assume both the entry assembly and the attribute are present, otherwise a
            // NullReferenceException results.
            var attribute = Assembly.GetEntryAssembly()!.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            return attribute!.InformationalVersion;
        }

        double IDeviceUpdateContext.CheckIntervalInSeconds => appSettings.DeviceUpdateCheckIntervalInSeconds;

        string IDeviceUpdateContext.DefaultFileLocation => GetMyDocumentsFolder();

        IEnumerable<string> IDeviceUpdateContext.AllowedFileExtensions => AllowedUpdateExtensions;

        string IReportGeneratorContext.ReportModulesPath => GetReportRootPath();

        private string GetReportRootPath()
        {
            // Directory.Exists runs on a worker task so that a slow or unreachable share can hold
            // up the caller for at most two seconds; on timeout the task is left running rather
            // than cancelled.
            var checkWorkspaceTask = Task.Run(() => Directory.Exists(appSettings.RemoteWorkspacePath));

            // Both checks are needed: Wait returns false on timeout, and Result is read only after
            // the task has completed, so reading it cannot block.
            if (checkWorkspaceTask.Wait(TimeSpan.FromSeconds(2)) && checkWorkspaceTask.Result)
            {
                return Path.Combine(appSettings.RemoteWorkspacePath, ReportTemplatesDirectoryName);
            }

            // A timeout and a missing directory both end here; the exception message comes from
            // localized resources.
            Log.Critical($"Failed to access remote workspace at '{appSettings.RemoteWorkspacePath}'");
            throw new DirectoryNotFoundException(Resources.RemoteWorkspaceIsNotAccessible);
        }

        string IAutomaticScriptImageStepContext.DefaultFileLocation => GetMyDocumentsFolder();

        IEnumerable<string> IAutomaticScriptImageStepContext.AllowedFileExtensions => AllowedImageExtensions;

        string IImportExportProfileContext.DefaultFileLocation => GetMyDocumentsFolder();

        string IImportExportProfileContext.FileExtension => ExportProfileFileExtensions;

        string IImportExportVisualInspectionContext.DefaultFileLocation => GetMyDocumentsFolder();

        string IImportExportVisualInspectionContext.FileExtension => ExportVisualInspectionFileExtensions;

        string IImportExportAutomaticScriptContext.DefaultFileLocation => GetMyDocumentsFolder();

        string IImportExportAutomaticScriptContext.FileExtension => ExportAutomaticScriptFileExtensions;

        private static string GetMyDocumentsFolder() =>
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        string ILocalHistoryContext.LocalHistoryDirectory => LocalHistoryDirectory;

        private static string UserProfilePath() => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        string IReportGeneratorDialogContext.ReportsDirectoryPath
        {
            get => GetReportsDirectoryPath();
            set => SetReportsDirectoryPath(value);
        }

        private string GetReportsDirectoryPath()
        {
            // The stored file's whole text is taken as the path; if the file is absent or the
            // saved directory has since been removed, the Documents folder is returned instead.
            if (File.Exists(ReportsDirectoryPathFile))
            {
                var content = File.ReadAllText(ReportsDirectoryPathFile);
                if (Directory.Exists(content))
                {
                    return content;
                }
            }

            return DefaultReportsDirectoryPath;
        }

        private void SetReportsDirectoryPath(string directoryPath)
        {
            // File.WriteAllText does not create parent folders, so the miscellaneous directory is
            // created first; the given path is stored without checking that it exists.
            CreateDirectoryIfNotExist(LocalMiscellaneousDirectory);
            File.WriteAllText(ReportsDirectoryPathFile, directoryPath);
        }

        private static void CreateDirectoryIfNotExist(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        string IDeviceVersionCheckerContext.MinimumRequiredFrimwareVersion => "0.1.4.2";

        /// <summary>
        /// Ports and credentials are passed through from AppSettings unchanged.
        /// </summary>
        int IDeviceAccessContext.DeviceFtpPort => appSettings.DeviceFtpPort;

        int IDeviceAccessContext.DeviceTcpPort => appSettings.DeviceTcpPort;

        string IDeviceAccessContext.DeviceStandardFtpUser => appSettings.DeviceStandardFtpUser;

        string IDeviceAccessContext.DeviceStandardFtpPassword => appSettings.DeviceStandardFtpPassword;

        string IDeviceAccessContext.DeviceFirmwareUpdateFtpUser => appSettings.DeviceFirmwareUpdateFtpUser;

        string IDeviceAccessContext.DeviceFirmwareUpdateFtpPassword => appSettings.DeviceFirmwareUpdateFtpPassword;

        string IFirmwareUpdateServerContext.FirmwareUpdateServerAddress => appSettings.FirmwareUpdateServerAddress;

        string ITextAssistantContext.TextAssistantEndpoint => appSettings.TextAssistantEndpoint;

        string ITextAssistantContext.TextAssistantModel => appSettings.TextAssistantModel;

        string ITextAssistantContext.TextAssistantApiKey => appSettings.TextAssistantApiKey;
    }
}

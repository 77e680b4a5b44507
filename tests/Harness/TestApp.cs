/*
 * Builds the whole program for end-to-end tests. Three servers are started first, so their
 * loopback ports can go into AppSettings. ApplicationConfiguration is built from those settings,
 * the services are registered as Register lays out, and the view-model provider is resolved from
 * the built provider. Tests drive the app through view models and poll with WaitUntil, and Dispose
 * stops the three servers. Parallel test runs are off for the assembly because every TestApp
 * shares the process-wide HOME and one local database directory.
 */
using System.Runtime.CompilerServices;
using Common.Archivers;
using Common.Helpers;
using Domain.AIAssistants;
using Domain.Application.Humanizers;
using Domain.Application.Mappers;
using Domain.Application.Providers;
using Domain.Application.Services;
using Domain.Application.Services.Connection;
using Domain.Application.Services.Fuses;
using Domain.Application.Services.SoftwareSettings;
using Domain.Application.Services.Update;
using Domain.Application.Services.VisualInspections;
using Domain.Application.Validators;
using Infrastructure.AIAssistants;
using Infrastructure.Connection;
using Infrastructure.Exporters;
using Infrastructure.Exporters.PseudoServices;
using Infrastructure.FirmwareUpdate;
using Infrastructure.Humanizers;
using Infrastructure.Mappers;
using Infrastructure.Mappers.AutomaticScripts;
using Infrastructure.Mappers.FuseTables;
using Infrastructure.Mappers.History;
using Infrastructure.RemoteDisplays;
using Infrastructure.Report;
using Infrastructure.Software;
using Microsoft.Extensions.DependencyInjection;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModelProvider;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.Update;
using Presentation.WPF;
using Presentation.WPF.Config;
using StandIns;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Harness;

/// <summary>
/// The program as CompositionRoot.RegisterServices joins it, with the real ApplicationConfiguration
/// (linked from 004) pointed at stand-ins started on free loopback ports. Only the WPF boundary is
/// replaced by the doubles in Doubles.cs.
/// </summary>
public sealed class TestApp : IDisposable
{
    /// <summary>
    /// The version the firmware server is started with, exposed for tests to compare against.
    /// </summary>
    public const string FirmwareVersionOnServer = "0.2.0.0";

    private readonly ServiceProvider provider;

    /// <summary>
    /// As a module initializer this runs once, when the test assembly loads and before any TestApp
    /// exists. HOME and USERPROFILE then point at a temp folder named by process id, so separate
    /// runs use separate folders.
    /// </summary>
    [ModuleInitializer]
    internal static void IsolateUserFolders()
    {
        // The local database (devices, address books, history) lives under the user profile.
        var home = Path.Combine(Path.GetTempPath(), "tester-tests-" + Environment.ProcessId);
        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("USERPROFILE", home);
    }

    public TestApp()
    {
        // Every TestApp starts with an empty local database, so devices saved by an earlier test
        // do not show up.
        ClearLocalDatabase();
        // Port 0 lets the system choose free ports; the ports actually used are read back below
        // through Device.FtpPort and Device.TcpPort. The two user/password pairs must match the
        // FTP settings below.
        Device = DeviceStandIn.Start("127.0.0.1", 0, 0, "operator", "operator", "update", "update");
        // Also started on port 0; its BaseAddress goes into the settings.
        FirmwareServer = FirmwareUpdateServer.Start("127.0.0.1", 0, FirmwareVersionOnServer);
        TextService = TextAssistantService.Start("127.0.0.1", 0);
        Settings = new AppSettings
        {
            Culture = "en-US",
            FileLogLevel = "Information",
            DeviceUpdateCheckIntervalInSeconds = 3600,
            RemoteWorkspacePath = Path.Combine(AppContext.BaseDirectory, "Workspace"),
            DeviceFtpPort = Device.FtpPort,
            DeviceTcpPort = Device.TcpPort,
            DeviceStandardFtpUser = "operator",
            DeviceStandardFtpPassword = "operator",
            DeviceFirmwareUpdateFtpUser = "update",
            DeviceFirmwareUpdateFtpPassword = "update",
            FirmwareUpdateServerAddress = FirmwareServer.BaseAddress,
            TextAssistantEndpoint = TextService.Endpoint,
            TextAssistantModel = "text-assistant",
            TextAssistantApiKey = "local",
        };
        // This single configuration object is registered below for every context interface.
        Configuration = new ApplicationConfiguration(Settings);
        var services = new ServiceCollection();
        Register(services, Configuration);
        provider = services.BuildServiceProvider();
        // The first resolution builds every singleton that the provider depends on.
        ViewModels = provider.GetRequiredService<IViewModelProvider>();
    }

    public DeviceStandIn Device { get; }

    public FirmwareUpdateServer FirmwareServer { get; }

    public TextAssistantService TextService { get; }

    public AppSettings Settings { get; }

    internal ApplicationConfiguration Configuration { get; }

    public IViewModelProvider ViewModels { get; }

    /// <summary>
    /// These instances are registered as singletons, so tests can inspect exactly what the program
    /// did with them.
    /// </summary>
    public ScriptedUserInteraction UserInteraction { get; } = new();

    public ScriptedFileDialogs FileDialogs { get; } = new();

    public RecordingScreenshotSaver ScreenshotSaver { get; } = new();

    public RecordingLanguageService LanguageService { get; } = new();

    /// <summary>
    /// GetRequiredService throws InvalidOperationException when T is not registered.
    /// </summary>
    public T Get<T>() where T : notnull => provider.GetRequiredService<T>();

    /// <summary>
    /// The parent of Paths.DeviceDirectory; deleting it clears all local data at once.
    /// </summary>
    public static string LocalDatabaseDirectory => Path.GetDirectoryName(Paths.DeviceDirectory)!;

    /// <summary>
    /// Polls until the condition holds: the view models do their device work on threads of their own.
    /// </summary>
    public static void WaitUntil(Func<bool> condition, int timeoutSeconds = 20)
    {
        var deadline = DateTime.UtcNow.AddSeconds(timeoutSeconds);
        // The condition is checked before any wait, so one that already holds returns at once.
        // Otherwise it is rechecked every 50 ms until the deadline, which is about 400 checks for
        // the default 20 seconds, and then a TimeoutException is thrown.
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
                throw new TimeoutException("The condition was not met in time.");
            Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Adds the stand-in device on the New device page, as a user does, and returns its row on My devices.
    /// </summary>
    public DeviceViewModel AddDevice()
    {
        // The last entry of the device menus is taken as the New device page.
        var newDevice = (NewDeviceViewModel)ViewModels.GetViewModelByInfo(ViewModels.GetDeviceMenusViewModels().Last());
        newDevice.IpAddress = "127.0.0.1";
        newDevice.DeviceAlias = "Bench";
        newDevice.Save.Execute(null);
        var myDevices = (MyDevicesViewModel)ViewModels.GetViewModelByInfo(ViewModels.MyDevicesMenuViewModel);
        // The row shows up after Save's work completes, so it is polled for. Exactly one is
        // expected because the constructor cleared the database.
        WaitUntil(() => myDevices.DevicesCount == 1);
        return myDevices.Devices.Single();
    }

    private static void ClearLocalDatabase()
    {
        // Deletes recursively, and does nothing when the folder is missing.
        if (Directory.Exists(LocalDatabaseDirectory))
            Directory.Delete(LocalDatabaseDirectory, true);
    }

    // Mirrors CompositionRoot.RegisterServices line by line; the WPF-bound registrations take the doubles.
    private void Register(ServiceCollection Services, ApplicationConfiguration applicationConfiguration)
    {
        Services.AddSingleton<ILogContext>(applicationConfiguration);
        Services.AddSingleton<ILanguageServiceContext>(applicationConfiguration);
        Services.AddSingleton<ISystemContext>(applicationConfiguration);
        Services.AddSingleton<IDeviceUpdateContext>(applicationConfiguration);
        Services.AddSingleton<IAutomaticScriptImageStepContext>(applicationConfiguration);
        Services.AddSingleton<IReportGeneratorContext>(applicationConfiguration);
        Services.AddSingleton<IReportGeneratorDialogContext>(applicationConfiguration);
        Services.AddSingleton<IImportExportProfileContext>(applicationConfiguration);
        Services.AddSingleton<IImportExportAutomaticScriptContext>(applicationConfiguration);
        Services.AddSingleton<IImportExportVisualInspectionContext>(applicationConfiguration);
        Services.AddSingleton<IDeviceAccessContext>(applicationConfiguration);
        Services.AddSingleton<IFirmwareUpdateServerContext>(applicationConfiguration);
        Services.AddSingleton<ITextAssistantContext>(applicationConfiguration);
        Services.AddSingleton<IClock, Clock>();
        Services.AddSingleton<IEventAggregator, Messenger>();
        Services.AddSingleton<IViewModelProvider, ViewModelProvider>();
        Services.AddSingleton<IDispatcherAccess, InlineDispatcher>();
        // ProfileStore is one singleton, and IProfileStore and IProfileMapper both resolve to it,
        // so the validator and the service share its state. ProfileMapper gets the concrete
        // ConnectionGateway, not the decorated IConnectionGateway.
        Services.AddSingleton(s => new ProfileStore(new ProfileMapper(s.GetRequiredService<ConnectionGateway>())));
        Services.AddSingleton<IProfileStore>(s => s.GetRequiredService<ProfileStore>());
        Services.AddSingleton<IProfileMapper>(s => s.GetRequiredService<ProfileStore>());
        Services.AddSingleton<IProfileService>(s =>
            new ProfileNameUniquenessValidator(new ProfileService(s.GetRequiredService<IProfileMapper>()), s.GetRequiredService<IProfileStore>()));
        Services.AddSingleton<ConnectionGateway>();
        // IConnectionGateway wraps the same ConnectionGateway singleton in
        // ConnectionGatewayDelayDecorator with 1000. Services that ask for the concrete type
        // bypass the wrapper.
        Services.AddSingleton<IConnectionGateway>(s => new ConnectionGatewayDelayDecorator(s.GetRequiredService<ConnectionGateway>(), 1000));
        Services.AddSingleton<FtpGatewayFactory>();
        Services.AddSingleton<TcpGatewayFactory>();
        Services.AddSingleton<IDeviceMapper, DeviceMapper>();
        Services.AddSingleton<IDeviceValidator, DeviceValidator>();
        Services.AddSingleton<IDeviceService, DeviceService>();
        Services.AddSingleton<IDeviceConnectionService, DeviceConnectionService>();
        // The culture comes from the configuration, built from the "en-US" set in the constructor.
        Services.AddSingleton<IDateTimeHumanizer>(s =>
            new DateTimeHumanizer(((ISystemContext)applicationConfiguration).Culture, s.GetRequiredService<IClock>()));
        Services.AddSingleton<IIpAddressValiditor, Ipv4AddressValidator>();
        // An instance registration: the container hands out this exact object, so tests can read
        // what was shown.
        Services.AddSingleton<IUserInteraction>(UserInteraction);
        Services.AddSingleton<IProfilePreferencesProvider>(_ => new CultureBasedProfilePreferencesProvider(((ISystemContext)applicationConfiguration).Culture));
        Services.AddSingleton<IFuseService>(s => new FuseTablePseudoService(s.GetRequiredService<ConnectionGateway>()));
        // The same single-store layout as the profiles, for visual inspections.
        Services.AddSingleton(s => new VisualInspectionStore(new VisualInspectionMapper(s.GetRequiredService<ConnectionGateway>())));
        Services.AddSingleton<IVisualInspectionStore>(s => s.GetRequiredService<VisualInspectionStore>());
        Services.AddSingleton<IVisualInspectionMapper>(s => s.GetRequiredService<VisualInspectionStore>());
        Services.AddSingleton<IVisualInspectionService>(s =>
            new VisualInspectionNameUniquenessValidator(new VisualInspectionService(s.GetRequiredService<IVisualInspectionMapper>()), s.GetRequiredService<IVisualInspectionStore>()));
        Services.AddSingleton<IAutomaticScriptMapper, AutomaticScriptMapper>();
        Services.AddSingleton<IAutomaticScriptService, AutomaticScriptService>();
        Services.AddSingleton<ISaveFileDialog>(FileDialogs);
        Services.AddSingleton<IOpenFileDialog>(FileDialogs);
        Services.AddSingleton<IFolderSelectorDialog>(FileDialogs);
        Services.AddSingleton<IScreenshotSaver>(ScreenshotSaver);
        Services.AddSingleton<IOperatorMapper, OperatorMapper>();
        Services.AddSingleton<ISupplierMapper, SupplierMapper>();
        Services.AddSingleton<IClientMapper, ClientMapper>();
        Services.AddSingleton<IOperatorService, OperatorService>();
        Services.AddSingleton<ISupplierService, SupplierService>();
        Services.AddSingleton<IClientService, ClientService>();
        Services.AddSingleton<IHistoryMapperFactory, HistoryMapperFactory>();
        Services.AddSingleton<IHistoryServiceFactory, HistoryServiceFactory>();
        Services.AddSingleton<IReportBuilder, ReportBuilder>();
        Services.AddSingleton<IReportGeneratorFactory, ReportGeneratorFactory>();
        Services.AddSingleton<IPromptValidator, PromptValidator>();
        Services.AddSingleton<IRequestBuilder, RequestBuilder>();
        // The client keeps one HttpClient for the provider's lifetime; its endpoint, from the
        // settings, is TextService.
        Services.AddSingleton<IOpenAiClient>(_ => new OpenAiClient(new HttpClient()));
        Services.AddSingleton<ITextAssistant, OpenAITextAssistant>();
        Services.AddSingleton<IFirmwareUpdateService, FirmwareUpdatePseudoService>();
        Services.AddSingleton<IDeviceUpdateChecker, DeviceUpdateChecker>();
        Services.AddSingleton<IRemoteDisplay, RemoteDisplay>();
        Services.AddSingleton<IReportTemplatesStore, ReportTemplatesStore>();
        Services.AddSingleton<IDeviceSerializer, DeviceSerializer>();
        Services.AddSingleton<IArchiver, Archiver>();
        Services.AddSingleton<ILocalHistoryContext>(applicationConfiguration);
        Services.AddSingleton<IExportService<Domain.Models.History.HistoryDeviceMarker>, ExportHistoryPseudoService>();
        Services.AddSingleton<IImportServiceFactory, ImportServiceFactory>();
        Services.AddSingleton<IExportService<Domain.Models.Profile>, ExportProfilePseudoService>();
        Services.AddSingleton<IExportService<Domain.Models.VisualInspections.VisualInspection>, ExportVisualInspectionPseudoService>();
        Services.AddSingleton<IExportService<Domain.Models.AutomaticScripts.AutomaticScript>, ExportAutomaticScriptPseudoService>();
        // Language changes only update RecordingLanguageService.Current.
        Services.AddSingleton<ILanguageService>(LanguageService);
        Services.AddSingleton<ILanguageSelectionIndecationProvider, LanguageSelectionIndecationProvider>();
        Services.AddSingleton<IDeviceVersionCheckerContext>(applicationConfiguration);
        // Reads its minimum version from the configuration, through the
        // IDeviceVersionCheckerContext registered just above.
        Services.AddSingleton<IDeviceVersionChecker, MinimumDeviceVersionChecker>();
        Services.AddSingleton<IEndUserLicenseAgreementProvider, EndUserLicenseAgreementProvider>();
    }

    // The provider is left undisposed, as the program leaves it.
    public void Dispose()
    {
        // Stops the three servers; the provider and the temp profile folder remain.
        Device.Dispose();
        FirmwareServer.Dispose();
        TextService.Dispose();
    }
}

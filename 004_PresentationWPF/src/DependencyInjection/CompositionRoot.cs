/*
 * Builds the WPF main window and fills the dependency-injection container that supplies its view
 * models. ResolveMainWindow sets the path: it initializes the Xceed license and creates the
 * window, then registers services into a static ServiceCollection. Next it opens a file log at
 * Trace level, builds a provider and resolves the view-model provider, whose main view model
 * becomes the window's DataContext. Finally it sets the log level to the configured one. One
 * ApplicationConfiguration object is registered under many context interfaces, so they all share
 * its state. The class also builds popup windows that show unhandled exceptions.
 */
using Common.Archivers;
using Common.Helpers;
using Common.Logging;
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
using Infrastructure.Report;
using Infrastructure.RemoteDisplays;
using Infrastructure.Software;
using Infrastructure.Xceed;
using Microsoft.Extensions.DependencyInjection;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.Update;
using Presentation.ViewModel.ViewModelProvider;
using Presentation.WPF.Config;
using Presentation.WPF.Dialogs;
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Windows;

namespace Presentation.WPF.DependencyInjection;

internal static class CompositionRoot
{
    /// <summary>
    /// Static, so registrations pile up across calls and feed every provider built from it; with
    /// duplicate registrations GetRequiredService returns the last one added.
    /// </summary>
    private static readonly ServiceCollection Services = new();
    private const string LogFileName = "Log.txt";

    /// <summary>
    /// Kept so SetupLogging can change the level after the output was added to Log; it stays null
    /// until SetLogLevelToTrace runs, so that call must come first.
    /// </summary>
    private static FileStreamLogOutput logOutput;

    public static Window ResolveMainWindow(ApplicationConfiguration applicationConfiguration)
    {
        XceedLicenseManager.InitializeLicense();

        // The window is created before registration because the IUserInteraction factory captures
        // this instance.
        var mainWindow = new MainWindow();

        RegisterServices(applicationConfiguration, mainWindow);
        // Messages logged while view models are resolved pass the Trace threshold, until
        // SetupLogging applies the configured level.
        SetLogLevelToTrace();

        var viewModelProvider = ResolveViewModelProvider();

        mainWindow.DataContext = viewModelProvider.MainWindowViewModel;

        // Runs after resolution and after SetLogLevelToTrace, because it dereferences logOutput.
        SetupLogging();

        return mainWindow;
    }

    public static void RegisterServices(ApplicationConfiguration applicationConfiguration, MainWindow mainWindow)
    {
        // Each context interface maps to the same configuration instance, so every consumer reads
        // one shared object; the container does not dispose instances it was handed rather than
        // created.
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
        // Type registrations are built on first resolve and then shared for the provider's
        // lifetime.
        Services.AddSingleton<IClock, Clock>();
        Services.AddSingleton<IEventAggregator, Messenger>();
        Services.AddSingleton<IViewModelProvider, Presentation.ViewModel.ViewModelProvider.ViewModelProvider>();
        Services.AddSingleton<IDispatcherAccess, DispatcherAccess>();
        // ProfileStore is the concrete singleton, and the next two registrations forward
        // IProfileStore and IProfileMapper to this same instance. Its ProfileMapper gets the
        // concrete ConnectionGateway, not the decorated IConnectionGateway.
        Services.AddSingleton(s => new ProfileStore(new ProfileMapper(s.GetRequiredService<ConnectionGateway>())));
        Services.AddSingleton<IProfileStore>(s => s.GetRequiredService<ProfileStore>());
        Services.AddSingleton<IProfileMapper>(s => s.GetRequiredService<ProfileStore>());
        // Consumers of IProfileService get ProfileNameUniquenessValidator wrapping ProfileService.
        // The inner mapper and the validator's store both resolve to the one ProfileStore.
        Services.AddSingleton<IProfileService>(s =>
        {
            ProfileService innerService = new ProfileService(s.GetRequiredService<IProfileMapper>());
            IProfileStore profileStore = s.GetRequiredService<IProfileStore>();

            return new ProfileNameUniquenessValidator(innerService, profileStore);
        });

        // Registered by concrete type so mappers and the decorator below share one gateway
        // instance.
        Services.AddSingleton<ConnectionGateway>();
        // IConnectionGateway consumers get the same concrete gateway wrapped in
        // ConnectionGatewayDelayDecorator with the argument 1000, while direct ConnectionGateway
        // consumers bypass the decorator.
        Services.AddSingleton<IConnectionGateway>(_ => new ConnectionGatewayDelayDecorator(_.GetRequiredService<ConnectionGateway>(), 1000));
        Services.AddSingleton<FtpGatewayFactory>();
        Services.AddSingleton<TcpGatewayFactory>();
        Services.AddSingleton<IDeviceMapper, DeviceMapper>();
        Services.AddSingleton<IDeviceValidator, DeviceValidator>();
        Services.AddSingleton<IDeviceService, DeviceService>();
        Services.AddSingleton<IDeviceConnectionService, DeviceConnectionService>();
        // The cast selects the ISystemContext view of the configuration; its Culture is read once,
        // when the humanizer is first resolved.
        Services.AddSingleton<IDateTimeHumanizer>(provider =>
            new DateTimeHumanizer(((ISystemContext)applicationConfiguration).Culture, provider.GetRequiredService<IClock>()));

        Services.AddSingleton<IIpAddressValiditor, Ipv4AddressValidator>();
        // The lambda closes over mainWindow, so the single UserInteraction holds the window passed
        // to RegisterServices.
        Services.AddSingleton<IUserInteraction>(provider => new UserInteraction(provider.GetRequiredService<IDispatcherAccess>(), mainWindow));
        Services.AddSingleton<IProfilePreferencesProvider>(provider => new CultureBasedProfilePreferencesProvider(((ISystemContext)applicationConfiguration).Culture));
        // Fuse operations go to FuseTablePseudoService on the undecorated gateway.
        Services.AddSingleton<IFuseService>(s => new FuseTablePseudoService(s.GetRequiredService<ConnectionGateway>()));

        // Same arrangement as profiles: one VisualInspectionStore serves as both
        // IVisualInspectionStore and IVisualInspectionMapper.
        Services.AddSingleton(s => new VisualInspectionStore(new VisualInspectionMapper(s.GetRequiredService<ConnectionGateway>())));
        Services.AddSingleton<IVisualInspectionStore>(s => s.GetRequiredService<VisualInspectionStore>());
        Services.AddSingleton<IVisualInspectionMapper>(s => s.GetRequiredService<VisualInspectionStore>());
        // IVisualInspectionService resolves to a name-uniqueness validator around
        // VisualInspectionService, with mapper and store being the same object.
        Services.AddSingleton<IVisualInspectionService>(s =>
        { 
            VisualInspectionService innerService = new VisualInspectionService(s.GetRequiredService<IVisualInspectionMapper>());
            IVisualInspectionStore visualInspectionStore = s.GetRequiredService<IVisualInspectionStore>();

            return new VisualInspectionNameUniquenessValidator(innerService, visualInspectionStore);
        });

        Services.AddSingleton<IAutomaticScriptMapper, AutomaticScriptMapper>();
        Services.AddSingleton<IAutomaticScriptService, AutomaticScriptService>();
        Services.AddSingleton<ISaveFileDialog, FileSaverDialog>();
        Services.AddSingleton<IOpenFileDialog, FileSelector>();
        Services.AddSingleton<IFolderSelectorDialog, FolderSelectorDialog>();
        Services.AddSingleton<Screenshotter>();
        Services.AddSingleton<ImageFileSaver>();
        Services.AddSingleton<IScreenshotSaver, ScreenshotSaver>();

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
        // One HttpClient is created on first resolve and kept for the singleton's lifetime.
        Services.AddSingleton<IOpenAiClient>(s => new OpenAiClient(new HttpClient()));
        Services.AddSingleton<ITextAssistant, OpenAITextAssistant>();

        Services.AddSingleton<IFirmwareUpdateService, FirmwareUpdatePseudoService>();
        Services.AddSingleton<IDeviceUpdateChecker, DeviceUpdateChecker>();
        Services.AddSingleton<IRemoteDisplay, RemoteDisplay>();
        Services.AddSingleton<IReportTemplatesStore, ReportTemplatesStore>();
        Services.AddSingleton<IDeviceSerializer, DeviceSerializer>();
        Services.AddSingleton<IArchiver, Archiver>();
        Services.AddSingleton<ILocalHistoryContext>(applicationConfiguration);

        // Export services are keyed by their closed generic type, so asking for IExportService<T>
        // yields the implementation registered for that model T.
        Services.AddSingleton<IExportService<Domain.Models.History.HistoryDeviceMarker>, ExportHistoryPseudoService>();
        Services.AddSingleton<IImportServiceFactory, ImportServiceFactory>();
        Services.AddSingleton<IExportService<Domain.Models.Profile>, ExportProfilePseudoService>();
        Services.AddSingleton<IExportService<Domain.Models.VisualInspections.VisualInspection>, ExportVisualInspectionPseudoService>();
        Services.AddSingleton<IExportService<Domain.Models.AutomaticScripts.AutomaticScript>, ExportAutomaticScriptPseudoService>();

        Services.AddSingleton<ILanguageService, LanguageService>();
        Services.AddSingleton<ILanguageSelectionIndecationProvider, LanguageSelectionIndecationProvider>();
        Services.AddSingleton<IDeviceVersionCheckerContext>(applicationConfiguration);
        Services.AddSingleton<IDeviceVersionChecker, MinimumDeviceVersionChecker>();

        Services.AddSingleton<IEndUserLicenseAgreementProvider, EndUserLicenseAgreementProvider>();
    }

    /// <summary>
    /// Writes to Log.txt beside the executing assembly, with date and time on each entry, and adds
    /// the output to the static Log.
    /// </summary>
    private static void SetLogLevelToTrace()
    {
        logOutput = new FileStreamLogOutput(Path.Combine(GetAssemblyDirectory(), LogFileName))
        {
            MinimumLevel = LogLevels.Trace,
            ShowTime = true,
            ShowDate = true
        };
        Log.AddOutput(logOutput);
    }

    /// <summary>
    /// Each BuildServiceProvider call creates a separate provider with its own singleton instances.
    /// </summary>
    private static IViewModelProvider ResolveViewModelProvider()
    {
        var serviceProvider = Services.BuildServiceProvider();

        var viewModelProvider = serviceProvider.GetRequiredService<IViewModelProvider>();

        return viewModelProvider;
    }

    private static void SetupLogging()
    {
        // A second provider is built here; ILogContext was registered as an instance, so it
        // returns the same ApplicationConfiguration the first provider saw.
        SetupLogging(Services.BuildServiceProvider().GetRequiredService<ILogContext>());
    }

    private static void SetupLogging(ILogContext logContext)
    {
        // The configured level replaces Trace from here on.
        logOutput.MinimumLevel = logContext.LogLevel;
    }

    private static string GetAssemblyDirectory()
    {
        // GetDirectoryName yields the folder part of the assembly's file path.
        return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    private static void DeleteLogIfExisting(string LogFileFullPath)
    {
        // File.Delete is only attempted when the file is present.
        if (File.Exists(LogFileFullPath))
        {
            File.Delete(LogFileFullPath);
        }
    }

    /// <summary>
    /// Wraps the exception in an UnhandledExceptionViewModel and shows it in a popup; a null
    /// mainWindow is accepted and passed on to CreatePopup.
    /// </summary>
    internal static Window GetUnhandledExceptionWindow(Window? mainWindow, Exception exception)
    {
        return GetPopup(new Presentation.ViewModel.ViewModels.UnhandledException.UnhandledExceptionViewModel(exception), mainWindow);
    }

    private static PopupWindow GetPopup(DialogViewModel dialogViewModel, Window? mainWindow)
    {
        return PopupWindow.CreatePopup(dialogViewModel, mainWindow);
    }
}

/*
 * Builds and caches the application's pages, menus, dialogs and child view models, and wires each
 * one to the services given to the constructor. The constructor checks and stores every
 * dependency. It then fills a map from each of the seven menu entries to the page that entry
 * opens. Reading those page getters builds, through the lazy getters below, every cached object
 * except the software information and settings dialogs. Each getter creates its object on first
 * read and then returns that same instance, so objects needed in several places, such as the
 * device menu or the operator list, are shared. Callers choose pages with GetViewModelByInfo and
 * get menu groups from the three Get*MenusViewModels methods.
 */
using System;
using System.Collections.Generic;
using Domain.Application.Humanizers;
using Domain.Application.Providers;
using Domain.Application.Services;
using Domain.Application.Services.Fuses;
using Domain.Application.Services.SoftwareSettings;
using Domain.Application.Services.Update;
using Domain.Application.Validators;
using Domain.AIAssistants;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Domain.Models.History;
using Domain.Models.VisualInspections;
using Domain.Application.Mappers;
using Common.Helpers;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.MainWindow;
using Presentation.ViewModel.ViewModels.Update;

namespace Presentation.ViewModel.ViewModelProvider
{
    /// <summary>
    /// Almost every getter follows one pattern: test the backing field for null, construct on first
    /// read, then return the cached instance. A field is assigned only after its constructor call
    /// returns. A getter that reached itself again through its own arguments would therefore
    /// recurse until the stack overflowed, so new wiring has to keep the dependency graph acyclic.
    /// </summary>
    public class ViewModelProvider : IViewModelProvider
    {
        /// <summary>
        /// This expression-bodied property has no backing field, so every read constructs a new
        /// MainWindowViewModel. The provider passes itself as the first argument. The three dialogs
        /// come from cached getters, so repeated reads give separate main windows that share the
        /// same DeviceUpdateDialog, SoftwareSettingsDialog and SoftwareInformationDialog objects.
        /// </summary>
        public MainWindowViewModel MainWindowViewModel => new MainWindowViewModel(this, eventAggregator, systemContext, userInteraction, deviceUpdateChecker, DeviceUpdateDialog, SoftwareSettingsDialog, SoftwareInformationDialog);

        /// <summary>
        /// Each of the seven menu entries is built with the shared event aggregator, a label from
        /// Resources and a pair of image names (white and yellow variants). These cached instances
        /// are also the keys of ViewModelsInfos, so page lookup works with exactly these objects.
        /// </summary>
        public MenuViewModel MyDevicesMenuViewModel
        {
            get
            {
                // The label is read from Resources only here, on first access. Later reads return
                // the stored instance with whatever label it was given then.
                if (_myDevicesMenuViewModel == null)
                {
                    _myDevicesMenuViewModel = new MenuViewModel(eventAggregator, Resources.MyDevices, "menu_white.png", "menu_yellow.png", false);
                }
                return _myDevicesMenuViewModel;
            }
        }
        /// <summary>
        /// The same instance is also passed into NewDevicePageViewModel, so that page holds the
        /// very object shown in the device menu group.
        /// </summary>
        public MenuViewModel NewDeviceMenuViewModel
        {
            get
            {
                if (_newDeviceMenuViewModel == null)
                {
                    _newDeviceMenuViewModel = new MenuViewModel(eventAggregator, Resources.NewDevice, "add_white.png", "add_yellow.png", false);
                }
                return _newDeviceMenuViewModel;
            }
        }

        /// <summary>
        /// This entry is the key for HistoryPageViewModel, the page backed by the FTP history
        /// service.
        /// </summary>
        public MenuViewModel HistoryMenuViewModel
        {
            get
            {
                if (_historyMenuViewModel == null)
                {
                    _historyMenuViewModel = new MenuViewModel(eventAggregator, Resources.History, "history_white.png", "history_yellow.png", false);
                }
                return _historyMenuViewModel;
            }
        }

        /// <summary>
        /// This entry is the key for BackupsPageViewModel. That page has the same page type as
        /// History but uses the local history service.
        /// </summary>
        public MenuViewModel BackupsMenuViewModel
        {
            get
            {
                if (_backupsMenuViewModel == null)
                {
                    _backupsMenuViewModel = new MenuViewModel(eventAggregator, Resources.Backups, "folderclock_white.png", "folderclock_yellow.png", false);
                }
                return _backupsMenuViewModel;
            }
        }
        /// <summary>
        /// MyDevicesMenuViewModel, not this entry, is the menu object handed to
        /// ProfilesPageViewModel. This entry only serves as the menu item and the map key.
        /// </summary>
        public MenuViewModel ProfilesMenuViewModel
        {
            get
            {
                if (_profilesMenuViewModel == null)
                {
                    _profilesMenuViewModel = new MenuViewModel(eventAggregator, Resources.Profiles, "profile_white.png", "profile_yellow.png", false);
                }
                return _profilesMenuViewModel;
            }
        }
        public MenuViewModel VisualInspectionsMenuViewModel
        {
            get
            {
                if (_visualInspectionsMenuViewModel == null)
                {
                    _visualInspectionsMenuViewModel = new MenuViewModel(eventAggregator, Resources.VisualInspections, "eye_white.png", "eye_yellow.png", false);
                }
                return _visualInspectionsMenuViewModel;
            }
        }
        public MenuViewModel AutomaticScriptsMenuViewModel
        {
            get
            {
                if (_automaticScriptsMenuViewModel == null)
                {
                    _automaticScriptsMenuViewModel = new MenuViewModel(eventAggregator, Resources.AutomaticScripts, "list_white.png", "list_yellow.png", false);
                }
                return _automaticScriptsMenuViewModel;
            }
        }

        /// <summary>
        /// Each call allocates a new array, but the elements are the cached menu instances, so
        /// callers can keep or drop the array without affecting the menus. Across the three group
        /// methods each of the seven entries appears once: two here, two in measures and three in
        /// settings.
        /// </summary>
        public IEnumerable<MenuViewModel> GetDeviceMenusViewModels()
        {
            return new[] { MyDevicesMenuViewModel, NewDeviceMenuViewModel };
        }
        /// <summary>
        /// History and backups form the measures group. Their pages both use the
        /// HistoryPageViewModel type.
        /// </summary>
        public IEnumerable<MenuViewModel> GetMeasuresMenusViewModels()
        {
            return new[] { HistoryMenuViewModel, BackupsMenuViewModel };
        }
        /// <summary>
        /// This group holds the three entries whose pages edit profiles, visual inspections and
        /// automatic scripts.
        /// </summary>
        public IEnumerable<MenuViewModel> GetSettingsMenusViewModels()
        {
            return new[] { ProfilesMenuViewModel, VisualInspectionsMenuViewModel, AutomaticScriptsMenuViewModel };
        }

        /// <summary>
        /// On first read this pulls in NewDevicePageViewModel, the three device dialogs, the device
        /// menu entry and DeviceUpdateDialog. DeviceUpdateDialog is the same instance that every
        /// MainWindowViewModel receives. The property is typed as the PageViewModel base class, so
        /// callers see only that type.
        /// </summary>
        public PageViewModel MyDevicesPageViewModel
        {
            get
            {
                if (_myDevicesPageViewModel == null)
                {
                    _myDevicesPageViewModel = new MyDevicesViewModel(Resources.MyDevices, Resources.MyDevicesDescription, "menu_darkgrey.png", deviceService, deviceConnectionService, userInteraction, NewDevicePageViewModel, eventAggregator, dateTimeHumanizer, DeviceSharedScreenDialog, DeviceSettingsDialog, EditDeviceDialog, MyDevicesMenuViewModel, deviceVersionChecker, DeviceUpdateDialog, deviceVersionCheckerContext);
                }
                return _myDevicesPageViewModel;
            }
        }
        /// <summary>
        /// This page receives two menu entries: its own and MyDevicesMenuViewModel. It shares
        /// deviceService and deviceConnectionService with the MyDevices page and EditDeviceDialog,
        /// and shares ipAddressValiditor with EditDeviceDialog.
        /// </summary>
        public NewDeviceViewModel NewDevicePageViewModel
        {
            get
            {
                if (_newDevicePageViewModel == null)
                {
                    _newDevicePageViewModel = new NewDeviceViewModel(Resources.NewDevice, Resources.NewDeviceDescription, "add_darkgrey.png", ipAddressValiditor, deviceService, userInteraction, eventAggregator, NewDeviceMenuViewModel, MyDevicesMenuViewModel, deviceConnectionService, deviceValidator);
                }
                return _newDevicePageViewModel;
            }
        }
        /// <summary>
        /// This dialog depends only on userInteraction, so creating it never triggers any other
        /// getter.
        /// </summary>
        public IDeviceSettingsDialog DeviceSettingsDialog
        {
            get
            {
                if (_deviceSettingsDialog == null)
                {
                    _deviceSettingsDialog = new DeviceSettingsViewModelDialog(userInteraction);
                }
                return _deviceSettingsDialog;
            }
        }
        /// <summary>
        /// This dialog validates addresses with the same ipAddressValiditor as the NewDevice page.
        /// It uses the same device and connection services as both device pages.
        /// </summary>
        public IEditDeviceDialog EditDeviceDialog
        {
            get
            {
                if (_editDeviceDialog == null)
                {
                    _editDeviceDialog = new EditDeviceViewModelDialog(userInteraction, eventAggregator, ipAddressValiditor, deviceService, deviceConnectionService);
                }
                return _editDeviceDialog;
            }
        }
        /// <summary>
        /// This dialog wraps the deviceSharedScreen remote-display service given to the
        /// constructor. Only the MyDevices page receives it.
        /// </summary>
        public IRemoteDisplayDialog DeviceSharedScreenDialog
        {
            get
            {
                if (_deviceSharedScreenDialog == null)
                {
                    _deviceSharedScreenDialog = new RemoteDisplayViewModelDialog(userInteraction, eventAggregator, deviceSharedScreen);
                }
                return _deviceSharedScreenDialog;
            }
        }

        /// <summary>
        /// This page is backed by the FTP history and report view models, and its final flag is
        /// false. BackupsPageViewModel builds the same type from the local variants with the flag
        /// set to true. Both pages get the same exporter, file dialogs, localHistoryContext and
        /// deviceSerializer. Each page makes its own GetImportHistoryService call.
        /// </summary>
        public HistoryPageViewModel HistoryPageViewModel
        {
            get
            {
                if (_historyPageViewModel == null)
                {
                    _historyPageViewModel = new HistoryPageViewModel(Resources.History, Resources.HistoryDescription, "history_darkgrey.png", HistoryViewModel, ReportViewModel, userInteraction, eventAggregator, historyExporter, importServiceFactory.GetImportHistoryService(), saveFileDialog, openFileDialog, localHistoryContext, deviceSerializer, false);
                }
                return _historyPageViewModel;
            }
        }
        public HistoryViewModel HistoryViewModel
        {
            get
            {
                if (_historyViewModel == null)
                {
                    // CreateFTP is called separately here and in ReportViewModel. Whether the two
                    // calls return the same service object is decided by the factory.
                    _historyViewModel = new HistoryViewModel(historyServiceFactory.CreateFTP(), dateTimeHumanizer, userInteraction, eventAggregator, screenshotSaver, false);
                }
                return _historyViewModel;
            }
        }
        public ReportViewModel ReportViewModel
        {
            get
            {
                if (_reportViewModel == null)
                {
                    // The operator, supplier and client list view models passed here are the same
                    // instances that ReportViewModelLocal receives. Both report views therefore
                    // hold shared lists.
                    _reportViewModel = new ReportViewModel(historyServiceFactory.CreateFTP(), userInteraction, eventAggregator, ReportGenerationDialog, OperatorsViewModel, SuppliersViewModel, ClientsViewModel, false);
                }
                return _reportViewModel;
            }
        }
        /// <summary>
        /// The list view model and its new and edit dialogs all use the one operatorService.
        /// Suppliers and clients repeat this three-part arrangement with their own services.
        /// </summary>
        public OperatorsViewModel OperatorsViewModel
        {
            get
            {
                if (_operatorsViewModel == null)
                {
                    _operatorsViewModel = new OperatorsViewModel(operatorService, NewOperatorDialog, EditOperatorDialog, userInteraction, eventAggregator);
                }
                return _operatorsViewModel;
            }
        }
        /// <summary>
        /// This dialog is cached, so the operator list reuses one dialog object every time it asks
        /// for a new operator.
        /// </summary>
        public INewOperatorDialog NewOperatorDialog
        {
            get
            {
                if (_newOperatorDialog == null)
                {
                    _newOperatorDialog = new NewOperatorDialogViewModel(operatorService, userInteraction, eventAggregator);
                }
                return _newOperatorDialog;
            }
        }
        /// <summary>
        /// This dialog is likewise reused for every operator edit. It shares operatorService with
        /// the list view model that shows it.
        /// </summary>
        public IEditOperatorDialog EditOperatorDialog
        {
            get
            {
                if (_editOperatorDialog == null)
                {
                    _editOperatorDialog = new EditOperatorDialogViewModel(operatorService, userInteraction, eventAggregator);
                }
                return _editOperatorDialog;
            }
        }

        /// <summary>
        /// This list is built the same way as OperatorsViewModel, using supplierService and the two
        /// supplier dialogs below. It is shared by both report view models.
        /// </summary>
        public SuppliersViewModel SuppliersViewModel
        {
            get
            {
                if (_suppliersViewModel == null)
                {
                    _suppliersViewModel = new SuppliersViewModel(supplierService, NewSupplierDialog, EditSupplierDialog, userInteraction, eventAggregator);
                }
                return _suppliersViewModel;
            }
        }
        /// <summary>
        /// This dialog creates suppliers through the same supplierService the list reads.
        /// </summary>
        public INewSupplierDialog NewSupplierDialog
        {
            get
            {
                if (_newSupplierDialog == null)
                {
                    _newSupplierDialog = new NewSupplierDialogViewModel(supplierService, userInteraction, eventAggregator);
                }
                return _newSupplierDialog;
            }
        }
        /// <summary>
        /// This dialog edits suppliers through the shared supplierService.
        /// </summary>
        public IEditSupplierDialog EditSupplierDialog
        {
            get
            {
                if (_editSupplierDialog == null)
                {
                    _editSupplierDialog = new EditSupplierDialogViewModel(supplierService, userInteraction, eventAggregator);
                }
                return _editSupplierDialog;
            }
        }

        /// <summary>
        /// This list is built the same way as OperatorsViewModel, using clientService and the two
        /// client dialogs below. It is shared by both report view models.
        /// </summary>
        public ClientsViewModel ClientsViewModel
        {
            get
            {
                if (_clientsViewModel == null)
                {
                    _clientsViewModel = new ClientsViewModel(clientService, NewClientDialog, EditClientDialog, userInteraction, eventAggregator);
                }
                return _clientsViewModel;
            }
        }
        /// <summary>
        /// This dialog creates clients through the same clientService the list reads.
        /// </summary>
        public INewClientDialog NewClientDialog
        {
            get
            {
                if (_newClientDialog == null)
                {
                    _newClientDialog = new NewClientDialogViewModel(clientService, userInteraction, eventAggregator);
                }
                return _newClientDialog;
            }
        }
        /// <summary>
        /// This dialog edits clients through the shared clientService.
        /// </summary>
        public IEditClientDialog EditClientDialog
        {
            get
            {
                if (_editClientDialog == null)
                {
                    _editClientDialog = new EditClientDialogViewModel(clientService, userInteraction, eventAggregator);
                }
                return _editClientDialog;
            }
        }

        /// <summary>
        /// This dialog differs from ReportGenerationDialogLocal only in its generator:
        /// reportGeneratorFactory.CreateFTP here, CreateLocal there. Both dialogs share the
        /// save-file dialog, the template store, the clock and reportGeneratorDialogContext.
        /// </summary>
        public IReportGenerationDialog ReportGenerationDialog
        {
            get
            {
                if (_reportGenerationDialog == null)
                {
                    _reportGenerationDialog = new ReportGenerationViewModelDialog(reportGeneratorFactory.CreateFTP(), userInteraction, saveFileDialog, reportTemplatesStore, clock, reportGeneratorDialogContext);
                }
                return _reportGenerationDialog;
            }
        }
        /// <summary>
        /// The concrete type is HistoryPageViewModel, but the property and backing field use the
        /// PageViewModel base type. The last argument is true, where HistoryPageViewModel passes
        /// false, and the history and report view models are the local variants.
        /// </summary>
        public PageViewModel BackupsPageViewModel
        {
            get
            {
                if (_backupsPageViewModel == null)
                {
                    _backupsPageViewModel = new HistoryPageViewModel(Resources.Backups, Resources.BackupsDescription, "folderclock_darkgrey.png", HistoryViewModelLocal, ReportViewModelLocal, userInteraction, eventAggregator, historyExporter, importServiceFactory.GetImportHistoryService(), saveFileDialog, openFileDialog, localHistoryContext, deviceSerializer, true);
                }
                return _backupsPageViewModel;
            }
        }
        /// <summary>
        /// This is the backups counterpart of HistoryViewModel. It differs in its service, which
        /// comes from historyServiceFactory.CreateLocal, and in the flag, which is true. The
        /// humanizer, event aggregator and screenshot saver are shared.
        /// </summary>
        public HistoryViewModel HistoryViewModelLocal
        {
            get
            {
                if (_historyViewModelLocal == null)
                {
                    _historyViewModelLocal = new HistoryViewModel(historyServiceFactory.CreateLocal(), dateTimeHumanizer, userInteraction, eventAggregator, screenshotSaver, true);
                }
                return _historyViewModelLocal;
            }
        }
        /// <summary>
        /// This view model reads from its own CreateLocal call and uses
        /// ReportGenerationDialogLocal. It receives the same operator, supplier and client lists as
        /// ReportViewModel.
        /// </summary>
        public ReportViewModel ReportViewModelLocal
        {
            get
            {
                if (_reportViewModelLocal == null)
                {
                    _reportViewModelLocal = new ReportViewModel(historyServiceFactory.CreateLocal(), userInteraction, eventAggregator, ReportGenerationDialogLocal, OperatorsViewModel, SuppliersViewModel, ClientsViewModel, true);
                }
                return _reportViewModelLocal;
            }
        }
        /// <summary>
        /// This dialog is only reached through ReportViewModelLocal. Apart from its CreateLocal
        /// generator, it shares every dependency with ReportGenerationDialog.
        /// </summary>
        public IReportGenerationDialog ReportGenerationDialogLocal
        {
            get
            {
                if (_reportGenerationDialogLocal == null)
                {
                    _reportGenerationDialogLocal = new ReportGenerationViewModelDialog(reportGeneratorFactory.CreateLocal(), userInteraction, saveFileDialog, reportTemplatesStore, clock, reportGeneratorDialogContext);
                }
                return _reportGenerationDialogLocal;
            }
        }

        /// <summary>
        /// This page pulls in the add and edit profile dialogs and the measures editor. It also
        /// receives MyDevicesMenuViewModel rather than its own menu entry. The fuseService it uses
        /// is the same one the automatic-script step dialogs use.
        /// </summary>
        public ProfilesViewModel ProfilesPageViewModel
        {
            get
            {
                if (_profilesPageViewModel == null)
                {
                    _profilesPageViewModel = new ProfilesViewModel(Resources.Profiles, Resources.ProfilesDescription, "profile_darkgrey.png", profileService, fuseService, userInteraction, eventAggregator, AddProfileDialog, EditProfileDialog, EditMeasuresProfileViewModel, MyDevicesMenuViewModel);
                }
                return _profilesPageViewModel;
            }
        }
        /// <summary>
        /// Reading this page creates the new and edit visual-inspection dialogs. All three objects
        /// use the same visualInspectionService.
        /// </summary>
        public PageViewModel VisualInspectionsPageViewModel
        {
            get
            {
                if (_visualInspectionsPageViewModel == null)
                {
                    _visualInspectionsPageViewModel = new VisualInspectionsPageViewModel(Resources.VisualInspections, Resources.VisualInspectionsDescription, "eye_darkgrey.png", visualInspectionService, eventAggregator, userInteraction, NewVisualInspectionDialog, EditVisualInspectionDialog);
                }
                return _visualInspectionsPageViewModel;
            }
        }
        /// <summary>
        /// This page takes visualInspectionService as well as automaticScriptService, so it reads
        /// the same inspection data as the visual inspections page. It also receives
        /// MyDevicesMenuViewModel.
        /// </summary>
        public PageViewModel AutomaticScriptsPageViewModel
        {
            get
            {
                if (_automaticScriptsPageViewModel == null)
                {
                    _automaticScriptsPageViewModel = new AutomaticScriptsViewModel(Resources.AutomaticScripts, Resources.AutomaticScriptsDescription, "list_darkgrey.png", automaticScriptService, visualInspectionService, userInteraction, eventAggregator, AddAutomaticScriptDialog, EditAutomaticScriptDialog, EditAutomaticScriptStepsViewModel, MyDevicesMenuViewModel);
                }
                return _automaticScriptsPageViewModel;
            }
        }

        /// <summary>
        /// This is the import side for profiles: an open-file dialog plus GetImportProfileService.
        /// EditProfileDialog is the export side, with a save-file dialog and exportProfileService.
        /// Both share importExportProfileContext. Visual inspections and automatic scripts use the
        /// same split with their own contexts.
        /// </summary>
        public IAddProfileDialog AddProfileDialog
        {
            get
            {
                if (_addProfileDialog == null)
                {
                    _addProfileDialog = new AddProfileViewModelDialog(profileService, importExportProfileContext, openFileDialog, importServiceFactory.GetImportProfileService(), userInteraction, eventAggregator, profilePreferencesProvider);
                }
                return _addProfileDialog;
            }
        }
        /// <summary>
        /// This dialog exports through exportProfileService and edits through the profileService
        /// that the profiles page uses.
        /// </summary>
        public IEditProfileDialog EditProfileDialog
        {
            get
            {
                if (_editProfileDialog == null)
                {
                    _editProfileDialog = new EditProfileViewModelDialog(profileService, importExportProfileContext, saveFileDialog, exportProfileService, userInteraction, eventAggregator);
                }
                return _editProfileDialog;
            }
        }
        /// <summary>
        /// This editor needs only userInteraction and profileService. It is cached, so the profiles
        /// page always works with one editor instance.
        /// </summary>
        public IEditMeasuresProfileViewModel EditMeasuresProfileViewModel
        {
            get
            {
                if (_editMeasuresProfileViewModel == null)
                {
                    _editMeasuresProfileViewModel = new EditMeasuresProfileViewModel(userInteraction, profileService);
                }
                return _editMeasuresProfileViewModel;
            }
        }

        /// <summary>
        /// Imports go through GetImportAutomaticScriptService. The dialog shares
        /// importExportAutomaticScriptContext with EditAutomaticScriptDialog.
        /// </summary>
        public IAddAutomaticScriptDialog AddAutomaticScriptDialog
        {
            get
            {
                if (_addAutomaticScriptDialog == null)
                {
                    _addAutomaticScriptDialog = new AddAutomaticScriptViewModelDialog(automaticScriptService, userInteraction, eventAggregator, importExportAutomaticScriptContext, openFileDialog, importServiceFactory.GetImportAutomaticScriptService());
                }
                return _addAutomaticScriptDialog;
            }
        }
        /// <summary>
        /// This dialog exports through exportAutomaticScriptService using the save-file dialog,
        /// alongside its edits through automaticScriptService.
        /// </summary>
        public IEditAutomaticScriptDialog EditAutomaticScriptDialog
        {
            get
            {
                if (_editAutomaticScriptDialog == null)
                {
                    _editAutomaticScriptDialog = new EditAutomaticScriptViewModelDialog(automaticScriptService, userInteraction, eventAggregator, importExportAutomaticScriptContext, saveFileDialog, exportAutomaticScriptService);
                }
                return _editAutomaticScriptDialog;
            }
        }
        /// <summary>
        /// Reading this getter creates both step dialogs below. The steps editor reuses them for
        /// every add and edit.
        /// </summary>
        public IEditAutomaticScriptStepsViewModel EditAutomaticScriptStepsViewModel
        {
            get
            {
                if (_editAutomaticScriptStepsViewModel == null)
                {
                    _editAutomaticScriptStepsViewModel = new EditAutomaticScriptStepsViewModel(userInteraction, eventAggregator, automaticScriptService, AddAutomaticScriptStepDialog, EditAutomaticScriptStepDialog);
                }
                return _editAutomaticScriptStepsViewModel;
            }
        }
        /// <summary>
        /// The add and edit step dialogs take identical arguments: fuseService,
        /// automaticScriptImageStepContext, the open-file dialog and textAssistant. Only the dialog
        /// type differs.
        /// </summary>
        public IAddAutomaticScriptStepDialog AddAutomaticScriptStepDialog
        {
            get
            {
                if (_addAutomaticScriptStepDialog == null)
                {
                    _addAutomaticScriptStepDialog = new AddAutomaticScriptStepViewModelDialog(userInteraction, eventAggregator, fuseService, automaticScriptImageStepContext, openFileDialog, textAssistant);
                }
                return _addAutomaticScriptStepDialog;
            }
        }
        /// <summary>
        /// This dialog is built with the same dependencies as AddAutomaticScriptStepDialog. Both
        /// are reached only through EditAutomaticScriptStepsViewModel.
        /// </summary>
        public IEditAutomaticScriptStepDialog EditAutomaticScriptStepDialog
        {
            get
            {
                if (_editAutomaticScriptStepDialog == null)
                {
                    _editAutomaticScriptStepDialog = new EditAutomaticScriptStepViewModelDialog(userInteraction, eventAggregator, fuseService, automaticScriptImageStepContext, openFileDialog, textAssistant);
                }
                return _editAutomaticScriptStepDialog;
            }
        }
        /// <summary>
        /// This dialog imports through GetImportVisualInspectionService with the open-file dialog.
        /// It shares importExportVisualInspectionContext with the edit dialog.
        /// </summary>
        public INewVisualInspectionDialog NewVisualInspectionDialog
        {
            get
            {
                if (_newVisualInspectionDialog == null)
                {
                    _newVisualInspectionDialog = new NewVisualInspectionViewModelDialog(visualInspectionService, userInteraction, eventAggregator, importExportVisualInspectionContext, openFileDialog, importServiceFactory.GetImportVisualInspectionService());
                }
                return _newVisualInspectionDialog;
            }
        }
        /// <summary>
        /// This dialog exports through exportVisualInspectionService using the save-file dialog.
        /// </summary>
        public IEditVisualInspectionDialog EditVisualInspectionDialog
        {
            get
            {
                if (_editVisualInspectionDialog == null)
                {
                    _editVisualInspectionDialog = new EditVisualInspectionViewModelDialog(visualInspectionService, userInteraction, eventAggregator, importExportVisualInspectionContext, saveFileDialog, exportVisualInspectionService);
                }
                return _editVisualInspectionDialog;
            }
        }
        /// <summary>
        /// One instance serves both the MyDevices page and every MainWindowViewModel. Because the
        /// MyDevices page is built in the constructor, this dialog already exists before any main
        /// window is read.
        /// </summary>
        public IDeviceUpdateDialog DeviceUpdateDialog
        {
            get
            {
                if (_deviceUpdateDialog == null)
                {
                    _deviceUpdateDialog = new DeviceUpdateViewModelDialog(firmwareUpdateService, userInteraction, eventAggregator, deviceUpdateContext, openFileDialog);
                }
                return _deviceUpdateDialog;
            }
        }

        /// <summary>
        /// Only the MainWindowViewModel getter reads this dialog and SoftwareSettingsDialog. Unlike
        /// most cached objects, these two are first built when a main window is created, not during
        /// construction.
        /// </summary>
        public ISoftwareInformationDialog SoftwareInformationDialog
        {
            get
            {
                if (_softwareInformationDialog == null)
                {
                    _softwareInformationDialog = new SoftwareInformationViewModelDialog(userInteraction, endUserLicenseAgreementProvider);
                }
                return _softwareInformationDialog;
            }
        }
        /// <summary>
        /// This dialog is built from the language service and the language-selection provider. It
        /// is shared by every main window.
        /// </summary>
        public ISoftwareSettingsDialog SoftwareSettingsDialog
        {
            get
            {
                if (_softwareSettingsDialog == null)
                {
                    _softwareSettingsDialog = new SoftwareSettingsViewModelDialog(languageSelectionIndecationProvider, languageService, userInteraction);
                }
                return _softwareSettingsDialog;
            }
        }

        /// <summary>
        /// Every dependency is required. Each is checked in parameter order, and the first null
        /// throws ArgumentNullException naming that parameter before any view model is created. A
        /// new dependency has to be assigned here, before InitializeViewModelsInfos runs, because
        /// the getters read the fields directly.
        /// </summary>
        public ViewModelProvider(IEventAggregator eventAggregator,
                                 IUserInteraction userInteraction,
                                 ISystemContext systemContext,
                                 IProfileService profileService,
                                 IFuseService fuseService,
                                 IIpAddressValiditor ipAddressValiditor,
                                 IDeviceService deviceService,
                                 IDeviceConnectionService deviceConnectionService,
                                 IDateTimeHumanizer dateTimeHumanizer,
                                 IHistoryServiceFactory historyServiceFactory,
                                 IProfilePreferencesProvider profilePreferencesProvider,
                                 IVisualInspectionService visualInspectionService,
                                 IAutomaticScriptService automaticScriptService,
                                 ISaveFileDialog saveFileDialog,
                                 IScreenshotSaver screenshotSaver,
                                 IOpenFileDialog openFileDialog,
                                 IOperatorService operatorService,
                                 ISupplierService supplierService,
                                 IClientService clientService,
                                 ITextAssistant textAssistant,
                                 IDeviceUpdateChecker deviceUpdateChecker,
                                 IFirmwareUpdateService firmwareUpdateService,
                                 IReportGeneratorFactory reportGeneratorFactory,
                                 Domain.Application.Services.IRemoteDisplay deviceSharedScreen,
                                 IDeviceUpdateContext deviceUpdateContext,
                                 IAutomaticScriptImageStepContext automaticScriptImageStepContext,
                                 IReportTemplatesStore reportTemplatesStore,
                                 IClock clock,
                                 IExportService<HistoryDeviceMarker> historyExporter,
                                 IImportServiceFactory importServiceFactory,
                                 IExportService<Profile> exportProfileService,
                                 IFolderSelectorDialog folderSelectorDialog,
                                 ILocalHistoryContext localHistoryContext,
                                 IImportExportProfileContext importExportProfileContext,
                                 IReportGeneratorDialogContext reportGeneratorDialogContext,
                                 IDeviceSerializer deviceSerializer,
                                 ILanguageService languageService,
                                 ILanguageSelectionIndecationProvider languageSelectionIndecationProvider,
                                 IImportExportVisualInspectionContext importExportVisualInspectionContext,
                                 IExportService<VisualInspection> exportVisualInspectionService,
                                 IExportService<AutomaticScript> exportAutomaticScriptService,
                                 IImportExportAutomaticScriptContext importExportAutomaticScriptContext,
                                 IDeviceVersionChecker deviceVersionChecker,
                                 IDeviceVersionCheckerContext deviceVersionCheckerContext,
                                 IEndUserLicenseAgreementProvider endUserLicenseAgreementProvider,
                                 IDeviceValidator deviceValidator)
        {
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.systemContext = systemContext ?? throw new ArgumentNullException(nameof(systemContext));
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
            this.ipAddressValiditor = ipAddressValiditor ?? throw new ArgumentNullException(nameof(ipAddressValiditor));
            this.deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            this.deviceConnectionService = deviceConnectionService ?? throw new ArgumentNullException(nameof(deviceConnectionService));
            this.dateTimeHumanizer = dateTimeHumanizer ?? throw new ArgumentNullException(nameof(dateTimeHumanizer));
            this.historyServiceFactory = historyServiceFactory ?? throw new ArgumentNullException(nameof(historyServiceFactory));
            this.profilePreferencesProvider = profilePreferencesProvider ?? throw new ArgumentNullException(nameof(profilePreferencesProvider));
            this.visualInspectionService = visualInspectionService ?? throw new ArgumentNullException(nameof(visualInspectionService));
            this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException(nameof(automaticScriptService));
            this.saveFileDialog = saveFileDialog ?? throw new ArgumentNullException(nameof(saveFileDialog));
            this.screenshotSaver = screenshotSaver ?? throw new ArgumentNullException(nameof(screenshotSaver));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
            this.operatorService = operatorService ?? throw new ArgumentNullException(nameof(operatorService));
            this.supplierService = supplierService ?? throw new ArgumentNullException(nameof(supplierService));
            this.clientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            this.textAssistant = textAssistant ?? throw new ArgumentNullException(nameof(textAssistant));
            this.deviceUpdateChecker = deviceUpdateChecker ?? throw new ArgumentNullException(nameof(deviceUpdateChecker));
            this.firmwareUpdateService = firmwareUpdateService ?? throw new ArgumentNullException(nameof(firmwareUpdateService));
            this.reportGeneratorFactory = reportGeneratorFactory ?? throw new ArgumentNullException(nameof(reportGeneratorFactory));
            this.deviceSharedScreen = deviceSharedScreen ?? throw new ArgumentNullException(nameof(deviceSharedScreen));
            this.reportTemplatesStore = reportTemplatesStore ?? throw new ArgumentNullException(nameof(reportTemplatesStore));
            this.deviceUpdateContext = deviceUpdateContext ?? throw new ArgumentNullException(nameof(deviceUpdateContext));
            this.automaticScriptImageStepContext = automaticScriptImageStepContext ?? throw new ArgumentNullException(nameof(automaticScriptImageStepContext));
            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
            this.historyExporter = historyExporter ?? throw new ArgumentNullException(nameof(historyExporter));
            this.importServiceFactory = importServiceFactory ?? throw new ArgumentNullException(nameof(importServiceFactory));
            this.exportProfileService = exportProfileService ?? throw new ArgumentNullException(nameof(exportProfileService));
            this.folderSelectorDialog = folderSelectorDialog ?? throw new ArgumentNullException(nameof(folderSelectorDialog));
            this.localHistoryContext = localHistoryContext ?? throw new ArgumentNullException(nameof(localHistoryContext));
            this.importExportProfileContext = importExportProfileContext ?? throw new ArgumentNullException(nameof(importExportProfileContext));
            this.reportGeneratorDialogContext = reportGeneratorDialogContext ?? throw new ArgumentNullException(nameof(reportGeneratorDialogContext));
            this.deviceSerializer = deviceSerializer ?? throw new ArgumentNullException(nameof(deviceSerializer));
            this.languageService = languageService ?? throw new ArgumentNullException(nameof(languageService));
            this.languageSelectionIndecationProvider = languageSelectionIndecationProvider ?? throw new ArgumentNullException(nameof(languageSelectionIndecationProvider));
            this.importExportVisualInspectionContext = importExportVisualInspectionContext ?? throw new ArgumentNullException(nameof(importExportVisualInspectionContext));
            this.exportVisualInspectionService = exportVisualInspectionService ?? throw new ArgumentNullException(nameof(exportVisualInspectionService));
            this.exportAutomaticScriptService = exportAutomaticScriptService ?? throw new ArgumentNullException(nameof(exportAutomaticScriptService));
            this.importExportAutomaticScriptContext = importExportAutomaticScriptContext ?? throw new ArgumentNullException(nameof(importExportAutomaticScriptContext));
            this.deviceVersionChecker = deviceVersionChecker ?? throw new ArgumentNullException(nameof(deviceVersionChecker));
            this.deviceVersionCheckerContext = deviceVersionCheckerContext ?? throw new ArgumentNullException(nameof(deviceVersionCheckerContext));
            this.endUserLicenseAgreementProvider = endUserLicenseAgreementProvider ?? throw new ArgumentNullException(nameof(endUserLicenseAgreementProvider));
            this.deviceValidator = deviceValidator ?? throw new ArgumentNullException(nameof(deviceValidator));
            // This call must stay last. It reads the page getters, which construct view models
            // from the fields assigned above, and any field still unset would be passed as null.
            // An exception from any view-model constructor propagates out of this constructor.
            InitializeViewModelsInfos();
        }

        /// <summary>
        /// Maps each menu entry to the page it opens. Filling the initializer reads all seven page
        /// getters, and that is what builds most of the graph during construction. A collection
        /// initializer calls Add, so two keys that compared equal would throw ArgumentException.
        /// </summary>
        private void InitializeViewModelsInfos()
        {
            ViewModelsInfos = new Dictionary<ViewModelInfo, PageViewModel>()
            {
                { MyDevicesMenuViewModel, MyDevicesPageViewModel },
                { NewDeviceMenuViewModel, NewDevicePageViewModel },
                { HistoryMenuViewModel, HistoryPageViewModel },
                { BackupsMenuViewModel, BackupsPageViewModel },
                { ProfilesMenuViewModel, ProfilesPageViewModel },
                { VisualInspectionsMenuViewModel, VisualInspectionsPageViewModel },
                { AutomaticScriptsMenuViewModel, AutomaticScriptsPageViewModel },
            };
        }

        /// <summary>
        /// This is a plain indexer lookup. A ViewModelInfo that is not one of the seven keys throws
        /// KeyNotFoundException instead of returning null. For example, passing
        /// HistoryMenuViewModel returns the cached object that the HistoryPageViewModel property
        /// also returns.
        /// </summary>
        public PageViewModel GetViewModelByInfo(ViewModelInfo viewModelInfo)
        {
            return ViewModelsInfos[viewModelInfo];
        }

        /// <summary>
        /// These fields hold the constructor's dependencies. They are assigned once there and then
        /// read by the getters, so each lazily built object receives the same service instances.
        /// </summary>
        Domain.Application.Services.IReportTemplatesStore reportTemplatesStore;
        IRemoteDisplay deviceSharedScreen;
        IReportGeneratorFactory reportGeneratorFactory;
        IEndUserLicenseAgreementProvider endUserLicenseAgreementProvider;
        IFirmwareUpdateService firmwareUpdateService;
        IDeviceUpdateChecker deviceUpdateChecker;
        IDateTimeHumanizer dateTimeHumanizer;
        IDeviceService deviceService;
        IDeviceConnectionService deviceConnectionService;
        IIpAddressValiditor ipAddressValiditor;
        IDeviceValidator deviceValidator;
        IFuseService fuseService;
        IOperatorService operatorService;
        ISupplierService supplierService;
        IClientService clientService;
        /// <summary>
        /// This map is filled once by InitializeViewModelsInfos and afterwards only read by
        /// GetViewModelByInfo.
        /// </summary>
        Dictionary<ViewModelInfo, PageViewModel> ViewModelsInfos;
        IEventAggregator eventAggregator;
        IUserInteraction userInteraction;
        /// <summary>
        /// Of the shown members, only the MainWindowViewModel getter reads this field.
        /// </summary>
        ISystemContext systemContext;
        IProfileService profileService;
        IHistoryServiceFactory historyServiceFactory;
        IProfilePreferencesProvider profilePreferencesProvider;
        IVisualInspectionService visualInspectionService;
        IAutomaticScriptService automaticScriptService;
        ISaveFileDialog saveFileDialog;
        IScreenshotSaver screenshotSaver;
        IOpenFileDialog openFileDialog;
        ITextAssistant textAssistant;
        IDeviceUpdateContext deviceUpdateContext;
        IAutomaticScriptImageStepContext automaticScriptImageStepContext;

        IDeviceVersionChecker deviceVersionChecker;

        IExportService<HistoryDeviceMarker> historyExporter;
        IImportServiceFactory importServiceFactory;
        IExportService<Profile> exportProfileService;
        IExportService<VisualInspection> exportVisualInspectionService;
        IExportService<AutomaticScript> exportAutomaticScriptService;
        ILocalHistoryContext localHistoryContext;
        IClock clock;
        IFolderSelectorDialog folderSelectorDialog;
        IImportExportProfileContext importExportProfileContext;
        IImportExportAutomaticScriptContext importExportAutomaticScriptContext;
        IReportGeneratorDialogContext reportGeneratorDialogContext;
        IDeviceSerializer deviceSerializer;

        ILanguageService languageService;
        ILanguageSelectionIndecationProvider languageSelectionIndecationProvider;
        IImportExportVisualInspectionContext importExportVisualInspectionContext;
        IDeviceVersionCheckerContext deviceVersionCheckerContext;

        /// <summary>
        /// These are the backing fields of the lazy getters, and null means not yet built. Some
        /// fields use the PageViewModel base type: _backupsPageViewModel, for instance, stores a
        /// HistoryPageViewModel while _historyPageViewModel keeps the concrete type.
        /// </summary>
        MenuViewModel _myDevicesMenuViewModel;
        MenuViewModel _newDeviceMenuViewModel;
        MenuViewModel _historyMenuViewModel;
        MenuViewModel _backupsMenuViewModel;
        MenuViewModel _profilesMenuViewModel;
        MenuViewModel _visualInspectionsMenuViewModel;
        MenuViewModel _automaticScriptsMenuViewModel;
        PageViewModel _myDevicesPageViewModel;
        NewDeviceViewModel _newDevicePageViewModel;
        IDeviceSettingsDialog _deviceSettingsDialog;
        IEditDeviceDialog _editDeviceDialog;
        IRemoteDisplayDialog _deviceSharedScreenDialog;
        HistoryPageViewModel _historyPageViewModel;
        HistoryViewModel _historyViewModel;
        ReportViewModel _reportViewModel;
        OperatorsViewModel _operatorsViewModel;
        INewOperatorDialog _newOperatorDialog;
        IEditOperatorDialog _editOperatorDialog;
        SuppliersViewModel _suppliersViewModel;
        INewSupplierDialog _newSupplierDialog;
        IEditSupplierDialog _editSupplierDialog;
        ClientsViewModel _clientsViewModel;
        INewClientDialog _newClientDialog;
        IEditClientDialog _editClientDialog;
        IReportGenerationDialog _reportGenerationDialog;
        PageViewModel _backupsPageViewModel;
        HistoryViewModel _historyViewModelLocal;
        ReportViewModel _reportViewModelLocal;
        IReportGenerationDialog _reportGenerationDialogLocal;
        ProfilesViewModel _profilesPageViewModel;
        PageViewModel _visualInspectionsPageViewModel;
        PageViewModel _automaticScriptsPageViewModel;
        IAddProfileDialog _addProfileDialog;
        IEditProfileDialog _editProfileDialog;
        IEditMeasuresProfileViewModel _editMeasuresProfileViewModel;
        IAddAutomaticScriptDialog _addAutomaticScriptDialog;
        IEditAutomaticScriptDialog _editAutomaticScriptDialog;
        IEditAutomaticScriptStepsViewModel _editAutomaticScriptStepsViewModel;
        IAddAutomaticScriptStepDialog _addAutomaticScriptStepDialog;
        IEditAutomaticScriptStepDialog _editAutomaticScriptStepDialog;
        INewVisualInspectionDialog _newVisualInspectionDialog;
        IEditVisualInspectionDialog _editVisualInspectionDialog;
        IDeviceUpdateDialog _deviceUpdateDialog;
        ISoftwareInformationDialog _softwareInformationDialog;
        ISoftwareSettingsDialog _softwareSettingsDialog;
    }
}

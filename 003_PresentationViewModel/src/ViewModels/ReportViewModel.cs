/*
 * Holds the state of the main report screen. It loads a device's history sites on a background
 * thread, lets the user search and select a site, and builds report generation info from the
 * checked tested objects plus the chosen operator, supplier, client and inspection details. The
 * constructor requires every service and sets the local-history flag before subscribing to events,
 * because that flag decides whether device selection events are handled. Device selection only
 * records the device and marks history for reload; Show performs the reload.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.History;
using Presentation.ViewModel.Languages;
using Common.Logging;
using Presentation.ViewModel.Events;
using Common;
using Presentation.ViewModel.ViewModels.Common;

namespace Presentation.ViewModel.ViewModels
{
    public partial class ReportViewModel : ViewModel
    {
        private readonly IHistoryService historyService;
        private readonly IEventAggregator eventAggregator;
        private readonly Common.IUserInteraction userInteraction;
        private readonly IReportGenerationDialog reportGenerationDialog;

        /// <summary>
        /// Device whose history is loaded; it may still be null when loading starts, and is then
        /// passed to the history service as null.
        /// </summary>
        private Device? currentDevice;
        /// <summary>
        /// Set by device selection and cleared by Show once it starts a reload.
        /// </summary>
        private bool shouldReloadHistory;
        /// <summary>
        /// Latest details reported by the inspection details view model; null until that view model
        /// raises its first change, in which case report generation falls back to defaults.
        /// </summary>
        private Maybe<InspectionDetails>? inspectionDetails;

        public ReportViewModel(IHistoryService historyService, Common.IUserInteraction userInteraction, IEventAggregator eventAggregator, IReportGenerationDialog reportGenerationDialog, OperatorsViewModel operatorsViewModel, SuppliersViewModel suppliersViewModel, ClientsViewModel clientsViewModel, bool useLocalHistory = false)
        {
            this.historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.reportGenerationDialog = reportGenerationDialog ?? throw new ArgumentNullException(nameof(reportGenerationDialog));
            OperatorsViewModel = operatorsViewModel ?? throw new ArgumentNullException(nameof(operatorsViewModel));
            SuppliersViewModel = suppliersViewModel ?? throw new ArgumentNullException(nameof(suppliersViewModel));
            ClientsViewModel = clientsViewModel ?? throw new ArgumentNullException(nameof(clientsViewModel));
            // Must come before Initialize, because Subscribe reads this flag.
            IsLocalHistory = useLocalHistory;

            Initialize();
        }

        private void Initialize()
        {
            Subscribe();
            InspectionDetailsViewModel = new InspectionDetailsViewModel();
            InspectionDetailsViewModel.InspectionDetailsChangedEvent += OnInspectionDetailsHasAnyChanges;
        }

        private void OnInspectionDetailsHasAnyChanges(object? sender,Maybe<InspectionDetails> inspectionDetails)
        {
            this.inspectionDetails = inspectionDetails;
        }

        private void Subscribe()
        {
            // In local history mode device selection events are not handled, so the device comes
            // only through Show.
            if (!IsLocalHistory)
            {
                eventAggregator.Subscribe<DeviceSelectionEvent>(OnDeviceSelection);
            }

            eventAggregator.Subscribe<OperatorSelectedEvent>(OnOperatorSelectedChanged);
            eventAggregator.Subscribe<SupplierSelectedEvent>(OnSupplierSelectedChanged);
            eventAggregator.Subscribe<ClientSelectedEvent>(OnClientSelectedChanged);
        }

        private void OnDeviceSelection(DeviceSelectionEvent e)
        {
            // An event with a null device is ignored and leaves the previous device and the reload
            // flag unchanged.
            if (e.Device is not null)
            {
                currentDevice = e.Device;
                shouldReloadHistory = true;
            }
        }

        private void OnOperatorSelectedChanged(OperatorSelectedEvent e)
        {
            // Writes the backing field directly, so no property change is raised for
            // SelectedOperator; the supplier and client handlers below do the same.
            _selectedOperator = e.Operator;
        }

        private void OnSupplierSelectedChanged(SupplierSelectedEvent e)
        {
            _selectedSupplier = e.Supplier;
        }
        
        private void OnClientSelectedChanged(ClientSelectedEvent e)
        {
            _selectedClient = e.Client;
        }

        public string InformationIcon => GetIcon("user_list_565D6D.svg");

        public string SearchPlaceholder => Resources.SearchPlaceholder;

        public string ReportModeText => Resources.ReportMode;

        public string ReloadHistoryToolTip => Resources.ReloadHistory;

        public string InformationsText => Resources.Informations;

        private bool _isLocalHistory;
        public bool IsLocalHistory
        {
            get => _isLocalHistory;
            set
            {
                // Raises a change only when the value actually differs.
                if (_isLocalHistory != value)
                {
                    _isLocalHistory = value;
                    OnPropertyChanged();
                }
            }
        }

        private IRelayCommand _reloadHistory = default!;
        /// <summary>
        /// The command loads whatever the reload flag says.
        /// </summary>
        public IRelayCommand ReloadHistory => _reloadHistory ??= new RelayCommand(LoadHistoryAsync);

        private IRelayCommand _generate = default!;
        public IRelayCommand Generate => _generate ??= new RelayCommand(GenerateReport);

        private void GenerateReport()
        {
            // Takes only the checked items of the current list; objects hidden by a search are not
            // in that list and are left out.
            var testedObjects = TestedObjects.Where(m => m.IsSelected).Select(m => m.TestedObject).ToArray();
            // Missing details, operator, supplier or client are replaced with defaults, and those
            // defaults stay assigned, so later reports reuse them.
            inspectionDetails ??= Maybe<InspectionDetails>.From(InspectionDetails.CreateDefault());
            SelectedOperator ??= Operator.CreateDefault();
            SelectedSupplier ??= Supplier.CreateDefault();
            SelectedClient ??= Client.CreateDefault();

            // The report mode is always portrait.
            var reportGenerationInfo = new ReportGenerationInfo(currentDevice, testedObjects, inspectionDetails.Value, SelectedOperator, SelectedSupplier, SelectedClient) 
            { 
                ReportMode = ReportMode.Portrait 
            };
            reportGenerationDialog.Show(reportGenerationInfo);
        }

        public OperatorsViewModel OperatorsViewModel { get; private set; }

        private Domain.Models.Operator? _selectedOperator;

        public Domain.Models.Operator? SelectedOperator
        {
            get => _selectedOperator;
            internal set
            {
                if (_selectedOperator != value)
                {
                    _selectedOperator = value;
                    OnPropertyChanged();
                }
            }
        }

        public SuppliersViewModel SuppliersViewModel { get; private set; }

        private Domain.Models.Supplier? _selectedSupplier;

        public Domain.Models.Supplier? SelectedSupplier
        {
            get => _selectedSupplier;
            internal set
            {
                if (_selectedSupplier != value)
                {
                    _selectedSupplier = value;
                    OnPropertyChanged();
                }
            }
        }

        public ClientsViewModel ClientsViewModel { get; private set; }

        private Domain.Models.Client? _selectedClient;

        public Domain.Models.Client? SelectedClient
        {
            get => _selectedClient;
            internal set
            {
                if (_selectedClient != value)
                {
                    _selectedClient = value;
                    OnPropertyChanged();
                }
            }
        }

        public InspectionDetailsViewModel InspectionDetailsViewModel { get; private set; }

        public string GenerateIcon => GetIcon("connected_dots_584600.svg");

        public string GenerateReportText => "Generate";

        public string SitesTitle => Resources.Sites;

        public string SitesIcon => GetIcon("plate_565D6D.svg");

        public string NoSitesFoundMessage => Resources.NoSitesFoundMessage;

        /// <summary>
        /// Reads the loaded list, not the filtered Sites, so a search with no matches does not show
        /// this message; EmptySitesViewVisible works the same way.
        /// </summary>
        public bool NoSitesFoundMessageVisible => this.IsNullOrEmpty(_sites);

        /// <summary>
        /// Full list as last loaded from the history service; site filtering always starts from it.
        /// </summary>
        private IEnumerable<Site>? _sites;

        /// <summary>
        /// Sites currently shown: either the full list or a filtered array.
        /// </summary>
        public IEnumerable<Site> Sites { get; private set; } = default!;

        private Site? _selectedSite;
        public Site? SelectedSite
        {
            get => _selectedSite;

            set
            {
                if (_selectedSite != value)
                {
                    _selectedSite = value;
                    OnPropertyChanged();
                    // Copies the new site's objects and rebuilds the tested objects; clearing the
                    // site passes null.
                    var testedObjects = _selectedSite?.TestedObjects.ToArray();
                    SetTestedObjects(testedObjects);
                }
            }
        }

        private string? _searchSites;
        public string? SearchSites
        {
            get => _searchSites;

            set
            {
                // There is no equality guard, so each assignment filters again.
                _searchSites = value;
                OnPropertyChanged();
                FilterSitesByName();
            }
        }

        public bool EmptySitesViewVisible => this.IsNullOrEmpty(_sites);

        private IRelayCommand _clearSearchSites = default!;

        public IRelayCommand ClearSearchSites => _clearSearchSites ??= new RelayCommand(ClearSiteSearchMethod);

        private void LoadHistoryAsync()
        {
            Log.Debug("Starting to reload history...", string.Empty);
            // Each call starts a new thread and returns at once; only the waiting dialog shows
            // that work is in progress.
            Thread thread = new (new ParameterizedThreadStart(TryLoadHistory));
            thread.Start();
            ShowWaiting();
        }

        private void TryLoadHistory(object? obj)
        {
            // TryLoadSites catches every exception, so the operator, supplier and client lists
            // still load after a failed site load.
            TryLoadSites();
            LoadReportInformation();
        }

        private void TryLoadSites()
        {
            try
            {
                Log.Debug("Try loading sites...", string.Empty);
                LoadSites();
                // Closes the waiting dialog before the operator, supplier and client lists load.
                CloseWaiting();
            }
            catch (DomainException domainException)
            {
                Log.Critical("Error occurred on loading history", domainException.ToString());
                // Closes the waiting dialog before the error dialog opens, so it does not stay
                // open behind the error.
                CloseWaiting();
                // A domain exception shows its own message; any other exception shows the generic
                // history error below.
                ShowErrorMessge(domainException);
            }
            catch (Exception exception)
            {
                Log.Critical("Error occurred on loading history", exception.ToString());
                CloseWaiting();
                ShowErrorMessge(Resources.Error, Resources.ErrorOnLoadingHistory);
            }
        }

        private void LoadSites()
        {
            // Keeps the unfiltered result so later searches can start from it.
            _sites = historyService.GetSites(currentDevice);
            SetSites(_sites);
        }

        private void SetSites(IEnumerable<Site> sites)
        {
            Sites = sites;
            OnPropertyChanged(nameof(Sites));
            OnPropertyChanged(nameof(NoSitesFoundMessageVisible));
            OnPropertyChanged(nameof(EmptySitesViewVisible));
            // The selection goes through DispatcherInvoke because SetSites may run on the loading
            // thread, and setting SelectedSite rebuilds the tested objects.
            userInteraction.DispatcherInvoke(() => SelectedSite = Sites.FirstOrDefault());
        }

        private void LoadReportInformation()
        {
            OperatorsViewModel.Load();
            SuppliersViewModel.Load();
            ClientsViewModel.Load();
        }

        private void FilterSitesByName()
        {
            // There is nothing to filter before the first load.
            if (_sites == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(SearchSites))
            {
                // An empty or whitespace-only search restores the full list.
                SetSites(_sites);
            }
            else
            {
                // Example: "north" keeps "North Plant" and "Site NORTH"; the matches are copied
                // into an array before being shown.
                var filteredSites = _sites.Where(s => s.Name.Contains(SearchSites, StringComparison.OrdinalIgnoreCase));
                SetSites(filteredSites.ToArray());
            }
        }

        private void ClearSiteSearchMethod()
        {
            // The setter already restores the full list through FilterSitesByName; the next line
            // sets the sites again.
            SearchSites = string.Empty;
            SetSites(_sites!);
        }
    }
}

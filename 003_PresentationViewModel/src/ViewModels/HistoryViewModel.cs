/*
 * Drives a history screen. It loads the sites for the current device from IHistoryService, lists
 * each site's tested objects, loads the measure results of the selected tested object, and builds
 * a details view model for the selected measure. Selection cascades down that chain. Setting a
 * site rebuilds the tested objects and selects the first one, which starts a measure load. That
 * load's refresh filters, sorts and selects the first measure, which creates its details. Sites
 * and measures are fetched on new threads behind a waiting dialog, and the selection steps that
 * follow are sent back through IUserInteraction.DispatcherInvoke. Device history follows
 * DeviceSelectionEvent and reloads on the next Show, while local history reloads on every Show.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Domain.Application.Humanizers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.History;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.History;
using Presentation.ViewModel.ViewModels.History.SingleTestsResult;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Search boxes, status and type flags and sort flags are plain bindable properties. Each
    /// setter that changes the shown data calls the matching filter or sort method directly, so a
    /// change applies as soon as the view writes it.
    /// </summary>
    public class HistoryViewModel : ViewModel
    {
        /// <summary>
        /// Source of sites and measure results. Both of its calls run on worker threads started by
        /// LoadHistoryAsync and LoadMeasuresAsync.
        /// </summary>
        private readonly IHistoryService historyService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Used for the waiting and error dialogs, for the details dialogs of scripts and
        /// inspections, and to run selection steps on the dispatcher from worker threads.
        /// </summary>
        private readonly IUserInteraction userInteraction;
        private readonly IDateTimeHumanizer dateTimeHumanizer;
        /// <summary>
        /// Device passed to every history service call. It is set by Show when given a device and
        /// by a non-null DeviceSelectionEvent. It stays null until one of those supplies a device.
        /// </summary>
        private Domain.Models.Device currentDevice;
        /// <summary>
        /// Tells Show to fetch sites again. It starts true so the first Show loads, is set by each
        /// non-null device selection, and is cleared once Show starts a load.
        /// </summary>
        private bool shouldReloadHistory;
        /// <summary>
        /// Saves a capture of a UI element under the selected measure's name.
        /// </summary>
        private readonly IScreenshotSaver screenshotSaver;

        public HistoryViewModel(
            IHistoryService historyService,
            IDateTimeHumanizer dateTimeHumanizer,
            IUserInteraction userInteraction,
            IEventAggregator eventAggregator,
            IScreenshotSaver screenshotSaver,
            bool useLocalHistory = false)
        {
            // Each dependency is checked once here, so later calls, including those on worker
            // threads, never meet a null service field.
            this.historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            this.dateTimeHumanizer = dateTimeHumanizer ?? throw new ArgumentNullException(nameof(dateTimeHumanizer));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.screenshotSaver = screenshotSaver ?? throw new ArgumentNullException(nameof(screenshotSaver));
            // The local flag must be set before Initialize, because Subscribe reads it to decide
            // whether to follow device selection.
            IsLocalHistory = useLocalHistory;
            // Starting with the flag set makes the first Show load sites even when no device event
            // has arrived.
            shouldReloadHistory = true;
            Initialize();
        }

        #region UI Elements
        /// <summary>
        /// Display strings are read from the localized Resources on each get, not cached in fields.
        /// </summary>
        public string SearchPlaceholder => Resources.SearchPlaceholder;

        public string ReportModeText => Resources.ReportMode;

        public string ReloadHistoryToolTip => Resources.ReloadHistory;

        public string CaptureText => Resources.Capture;
        #endregion

        #region Commands
        private IRelayCommand _reloadHistory;
        /// <summary>
        /// The ??= creates each command once on first read, so bindings keep the same instance.
        /// Reloading history does not check shouldReloadHistory and always fetches the sites again.
        /// </summary>
        public IRelayCommand ReloadHistory => _reloadHistory
            ??= new RelayCommand(LoadHistoryAsync);

        private IRelayCommand _capture;
        /// <summary>
        /// The command parameter is the UI element to capture, passed as object to the screenshot
        /// saver unchanged.
        /// </summary>
        public IRelayCommand Capture => _capture ??= new RelayCommand<object>(CaptureMethod);
        #endregion

        public string CaptureIcon => GetIcon("camera.svg");

        /// <summary>
        /// Any exception is logged twice, as the exception and as its message, then shown as the
        /// screenshot error. With no measure selected, reading Name throws and takes that same
        /// path.
        /// </summary>
        private void CaptureMethod(object elementUI)
        {
            try
            {
                var nameMesure = SelectedMeasureResult.Name;
                screenshotSaver.SaveScreenshotFrom(elementUI, nameMesure);
            }
            catch (System.Exception ex)
            {
                Log.Critical(ex);
                Log.Critical("Failed to take screen shoot", ex.Message);
                ShowErrorMessge(Resources.Error, Resources.ErrorOnSavingScreenShoot);
            }
        }  

        #region Sites
        public string SitesTitle => Resources.Sites;

        public string SitesIcon => GetIcon("plate_565D6D.svg");

        public string NoSitesFoundMessage => Resources.NoSitesFoundMessage;
        /// <summary>
        /// The list currently shown, either the full load or a filtered array. The full load is
        /// kept separately in _sites.
        /// </summary>
        public IEnumerable<Site> Sites { get; private set; }

        private Site _selectedSite;
        /// <summary>
        /// Changing the site rebuilds the tested objects from its list, which selects the first
        /// object and starts its measure load. Assigning the site that is already selected does
        /// nothing.
        /// </summary>
        public Site SelectedSite
        {
            get => _selectedSite;
            set
            {
                if (_selectedSite != value)
                {
                    _selectedSite = value;
                    OnPropertyChanged(nameof(SelectedSite));
                    // ToArray takes a snapshot of the site's tested objects at the moment of
                    // selection.
                    SetTestedObjects(_selectedSite?.TestedObjects.ToArray());
                }
            }
        }

        private string _searchSites;
        /// <summary>
        /// Every assignment, even one with the same text, notifies and then filters the site list.
        /// </summary>
        public string SearchSites
        {
            get => _searchSites;
            set
            {
                _searchSites = value;
                OnPropertyChanged(nameof(SearchSites));
                FilterSitesByName();
            }
        }

        /// <summary>
        /// True for a null or empty Sites, so it also covers a search that matches nothing. It is
        /// raised by SetSites, the only place that assigns Sites.
        /// </summary>
        public bool NoSitesFoundMessageVisible => IsNullOrEmpty(Sites);

        private IRelayCommand _clearSearchSites;
        public IRelayCommand ClearSearchSites => _clearSearchSites
            ??= new RelayCommand(ClearSiteSearchMethod);
        #endregion

        #region History
        private bool _isLocalHistory;
        /// <summary>
        /// The setter is public, but Subscribe reads this flag only once, from the constructor.
        /// Changing it later does not subscribe to or unsubscribe from device events, though Show
        /// reads it on each call.
        /// </summary>
        public bool IsLocalHistory
        {
            get => _isLocalHistory;
            set
            {
                if (_isLocalHistory != value)
                {
                    _isLocalHistory = value;
                    OnPropertyChanged(nameof(IsLocalHistory));
                }
            }
        }
        #endregion

        #region Job handling
        /// <summary>
        /// Runs TryLoadSites on a new thread and returns after asking for the waiting dialog. The
        /// worker closes that dialog whether loading succeeds or fails. Each call starts its own
        /// thread, and whichever load finishes last sets _sites and Sites.
        /// </summary>
        private void LoadHistoryAsync()
        {
            Log.Debug("Starting to reload history...");
            Thread thread = new Thread(new ThreadStart(TryLoadSites));
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// The waiting dialog is closed before any error dialog. A DomainException shows its own
        /// dialog, and every other exception shows the generic history error. Nothing is rethrown,
        /// so when GetSites fails, the previously loaded sites stay in place.
        /// </summary>
        private void TryLoadSites()
        {
            try
            {
                LoadSites();
                CloseWaiting();
            }
            catch (DomainException exception)
            {
                Log.Critical("Error occurred on loading history", exception.ToString());
                CloseWaiting();
                ShowErrorMessge(exception);
            }
            catch (System.Exception exception)
            {
                Log.Critical("Error occurred on loading history", exception.ToString());
                CloseWaiting();
                ShowErrorMessge(Resources.Error, Resources.ErrorOnLoadingHistory);
            }
        }

        /// <summary>
        /// Full unfiltered result of the last successful GetSites. Searches always filter from this
        /// rather than from the shown Sites, so widening a search brings hidden sites back.
        /// </summary>
        private IEnumerable<Site> _sites;
        private void LoadSites()
        {
            _sites = historyService.GetSites(currentDevice);
            SetSites(_sites);
        }

        /// <summary>
        /// Runs on the worker thread after a load, and on the calling thread after a search. Sites
        /// and its notifications are raised there. Only the selection goes through the dispatcher,
        /// because it cascades into tested objects and a measure load.
        /// </summary>
        private void SetSites(IEnumerable<Site> sites)
        {
            Sites = sites;
            OnPropertyChanged(nameof(Sites));
            OnPropertyChanged(nameof(NoSitesFoundMessageVisible));
            userInteraction.DispatcherInvoke(() =>
            {
                // An empty list gives null, which clears the tested objects. If the first site is
                // the object already selected, the setter ignores it and no measure load starts.
                SelectedSite = sites.FirstOrDefault();
            });
        }

        /// <summary>
        /// Case-insensitive substring match on the site name. For example, "lab" matches "Main Lab"
        /// and "LABORATORY".
        /// </summary>
        private void FilterSitesByName()
        {
            if (_sites == null)
            {
                return;
            }

            // Blank or whitespace-only text restores the full list instead of matching names that
            // contain spaces.
            if (string.IsNullOrWhiteSpace(SearchSites))
            {
                SetSites(_sites);
                return;
            }

            // _sites is null until the first load finishes, so a search typed before then is
            // ignored above.
            var filteredSites = _sites.Where(s => s.Name.Contains(SearchSites, StringComparison.OrdinalIgnoreCase));
            // ToArray fixes the result, so Sites is not a lazy query over _sites that would be
            // evaluated again on each enumeration.
            SetSites(filteredSites.ToArray());
        }

        /// <summary>
        /// Clearing the search restores the full loaded list and selects its first site. That
        /// starts a measure load only if that site differs from the current one.
        /// </summary>
        private void ClearSiteSearchMethod()
        {
            SearchSites = string.Empty;
            SetSites(_sites);
        }
        #endregion

        #region Tested Objects
        public string TestedObjectsTitle => Resources.SiteObjects;
        public string SelectedTestedObjectsText => Resources.SelectedObjects;
        public string NoTestedObjectsFoundMessage => Resources.NoSiteObjectsFoundMessage;

        /// <summary>
        /// Wraps the current site's tested objects, possibly filtered, in view models that carry a
        /// selection state. Each SetTestedObjects call replaces it rather than updating it, and it
        /// is null before the first site is chosen.
        /// </summary>
        private SelectableCollection<Domain.Models.History.TestedObject, TestedObjectViewModel> allTestedObjects;
        /// <summary>
        /// Returns a new list copy on each read, or an empty array before any site has been chosen,
        /// so a binding gets a fresh sequence after every change notification.
        /// </summary>
        public IEnumerable<TestedObjectViewModel> TestedObjects => allTestedObjects == null ? Array.Empty<TestedObjectViewModel>() : new List<TestedObjectViewModel>(allTestedObjects);

        /// <summary>
        /// Previous value of SelectedTestedObject, saved by its setter.
        /// SelectLastSelectedTestedObject returns to it after a failed measure load.
        /// </summary>
        private TestedObjectViewModel _lastSelectedTestedObject;
        private TestedObjectViewModel _selectedTestedObject;
        public TestedObjectViewModel SelectedTestedObject
        {
            get => _selectedTestedObject;
            set
            {
                if (_selectedTestedObject != value)
                {
                    _lastSelectedTestedObject = _selectedTestedObject;
                    _selectedTestedObject = value;
                    OnPropertyChanged(nameof(SelectedTestedObject));
                    // Every change goes through this, including a change to null. A new object
                    // starts a threaded load, and null shows an empty measure list.
                    LoadMeasuresIfRequired();
                }
            }
        }
        /// <summary>
        /// Counts the objects marked as selected inside the collection, which is separate from the
        /// single SelectedTestedObject. It is 0 when no collection exists yet.
        /// </summary>
        public int SelectedTestedObjectsCount => allTestedObjects?.SelectedItems.Count() ?? 0; 
        /// <summary>
        /// True when no collection exists yet or the collection holds no objects.
        /// </summary>
        public bool EmptyTestedObjectsMessageVisible => IsNullOrEmpty(allTestedObjects);

        private string _searchTestedObjects;
        public string SearchTestedObjects
        {
            get => _searchTestedObjects;
            set
            {
                _searchTestedObjects = value;
                OnPropertyChanged(nameof(SearchTestedObjects));
                FilterTestedObjectsByName();
            }
        }
        
        private IRelayCommand _clearSearchTestedObjects;
        public IRelayCommand ClearSearchTestedObjects => _clearSearchTestedObjects
            ??= new RelayCommand(ClearTestedObjectsSearchMethod);

        /// <summary>
        /// An empty search matches every name through Contains, so both the setter's refilter and
        /// the direct call rebuild the selected site's full object list.
        /// </summary>
        private void ClearTestedObjectsSearchMethod()
        {
            SearchTestedObjects = string.Empty;
            if (SelectedSite != null)
            {
                SetTestedObjects(SelectedSite.TestedObjects);
            }
        }

        /// <summary>
        /// Rebuilds the collection, hooks its events and notifies the dependent properties. It then
        /// selects the first object, which loads its measures, and finally refreshes ReloadMeasures
        /// so its CanExecute sees the new selection. TestedObjects must already return the new
        /// collection when the first item is read, so the assignment has to come first.
        /// </summary>
        private void SetTestedObjects(IEnumerable<Domain.Models.History.TestedObject> testedObjects)
        {
            allTestedObjects = new SelectableCollection<Domain.Models.History.TestedObject, TestedObjectViewModel>(testedObject => new TestedObjectViewModel(testedObject), testedObjects);
            allTestedObjects.PropertyChanged += OnSelectionChanged;
            allTestedObjects.CollectionChanged += OnCollectionChanged;
            OnPropertyChanged(nameof(SelectedTestedObjectsCount));
            OnPropertyChanged(nameof(EmptyTestedObjectsMessageVisible));
            OnPropertyChanged(nameof(TestedObjects));
            SelectedTestedObject = TestedObjects.FirstOrDefault();
            ReloadMeasures.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Any property change on the collection, such as an item being checked, updates the
        /// selected count and the empty message.
        /// </summary>
        private void OnSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SelectedTestedObjectsCount));
            OnPropertyChanged(nameof(EmptyTestedObjectsMessageVisible));
        }

        /// <summary>
        /// An addition or removal in the collection refreshes the list binding and the empty
        /// message. TestedObjects then returns a new copy.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(EmptyTestedObjectsMessageVisible));
            OnPropertyChanged(nameof(TestedObjects));
        }

        /// <summary>
        /// Filters from the selected site's full list, not from the current filtered one, so each
        /// search stands on its own. Each call rebuilds the collection and selects the first match,
        /// which reloads measures when it differs from the current selection. With no site
        /// selected, it does nothing.
        /// </summary>
        private void FilterTestedObjectsByName()
        {
            if (SelectedSite != null)
            {
                var testedObjects = SelectedSite.TestedObjects
                    .Where(t => t.Name.Contains(SearchTestedObjects, StringComparison.OrdinalIgnoreCase))
                    .ToArray();
                SetTestedObjects(testedObjects);
            }
        }
        #endregion

        #region Measure results
        public string ReloadIcon => GetIcon("refresh_clockwise_565D6D.svg");
        public string ClearFilterIcon => GetIcon("filter_off_565D6D.svg");
        /// <summary>
        /// The filter button icons come from the same MeasureResultExtesions lookup, keyed by
        /// status or by measure type.
        /// </summary>
        public string NotApplicableIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.NotApplicable);
        public string NotPerformedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.NotPerformed);
        public string AbortedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Aborted);
        public string FailedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Failed);
        public string PerformedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Performed);
        public string SuccessIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Success);
        public string SingleTestIcon => MeasureResultExtesions.GetMeasureIcon(MeasureType.SingleTest);
        public string VisualInspectionIcon => MeasureResultExtesions.GetMeasureIcon(MeasureType.VisualInspection);
        public string AutomaticScriptIcon => MeasureResultExtesions.GetMeasureIcon(MeasureType.AutomaticScript);
        public string InfoIcon => GetIcon("circle_info_565D6D.svg");
        public string AscendantOrderIcon => GetIcon("clock_ascendant_565D6D.svg");
        public string DescendantOrderIcon => GetIcon("clock_descendant_565D6D.svg");

        public string MeasuresTitle => Resources.Measures;
        public string FilterMeasuresText => Resources.Filter;
        public string ReloadMeasuresTooltip => Resources.ReloadMeasures;
        public string NotApplicableMeasureToolTip => Resources.NotApplicableMeasure;
        public string NotPerformedMeasureToolTip => Resources.NotPerformedMeasure;
        public string AbortedMeasureToolTip => Resources.AbortedMeasure;
        public string FailedMeasureToolTip => Resources.FailedMeasure;
        public string PerformedMeasureToolTip => Resources.PerformedMeasure;
        public string SuccessMeasureToolTip => Resources.SuccessMeasure;
        public string SingleTestToolTip => Resources.SingleTest;
        public string VisualInpectionTooltip => Resources.VisualInspection;
        public string AutomaticScriptTooltip => Resources.AutomaticScript;
        public string ClearFilterTooltip => Resources.ClearFilter;
        public string OrderByDescendingToolTip => Resources.OrderByDescendingToolTip;
        public string OrderByAscendingToolTip => Resources.OrderByAscendingToolTip;
        public string SelectAnObjectToDisplayItsMeasurements => Resources.SelectAnObjectToDisplayItsMeasurements;
        public string TheResultsAreDisplayedHereMessage => Resources.TheResultsAreDisplayedHere;

        /// <summary>
        /// Full result of the last successful measure load, built on the worker thread. Filtering
        /// rebuilds the shown collection from it. It is null until a load finishes.
        /// </summary>
        private List<MeasureResultViewModel> allMeasuresResultViewModels;
        private ObservableCollection<MeasureResultViewModel> _measuresResultViewModels;
        /// <summary>
        /// Replaced as a whole by filtering and sorting rather than edited in place. The setter
        /// raises both the list change and the empty-message change.
        /// </summary>
        public ObservableCollection<MeasureResultViewModel> MeasuresResultViewModels
        {
            get => _measuresResultViewModels;
            private set
            {
                if (_measuresResultViewModels != value)
                {
                    _measuresResultViewModels = value;
                    OnPropertyChanged(nameof(MeasuresResultViewModels));
                    OnPropertyChanged(nameof(EmptyMeasuresResultMessageVisible));
                }
            }
        }

        private MeasureResultViewModel _selectedMeasureResult;
        /// <summary>
        /// Each change builds a new details view model for the selection, or clears it for null. An
        /// unsupported measure type or single test type throws out of this setter.
        /// </summary>
        public MeasureResultViewModel SelectedMeasureResult
        {
            get => _selectedMeasureResult;
            set
            {
                if (_selectedMeasureResult != value)
                {
                    _selectedMeasureResult = value;
                    OnPropertyChanged(nameof(SelectedMeasureResult));
                    SetMeasureResultDetailsViewModel();
                }
            }
        }

        /// <summary>
        /// True for a null or empty list, and also when every item has IsVisible false. For
        /// example, three loaded measures that are all hidden still show the empty message.
        /// </summary>
        public bool EmptyMeasuresResultMessageVisible =>
            !IsNullOrEmpty(MeasuresResultViewModels) ? MeasuresResultViewModels.All(m => !m.IsVisible) : true;

        /// <summary>
        /// Read from SelectedMeasureResult but notified from the
        /// CurrentMeasureResultDetailsViewModel setter, which runs when the selection changes the
        /// details.
        /// </summary>
        public bool NoMeasureSelectedVisible => SelectedMeasureResult == null;

        private string _searchMeasures;
        /// <summary>
        /// Every assignment refilters from the full list. Matching is a case-insensitive substring
        /// test on the measure name.
        /// </summary>
        public string SearchMeasures
        {
            get => _searchMeasures;
            set
            {
                _searchMeasures = value;
                OnPropertyChanged(nameof(SearchMeasures));
                FilterMeasuresMethod();
            }
        }

        private bool _isOrderByAscending;
        /// <summary>
        /// The ascending and descending flags are independent, and neither setter clears the other.
        /// When both are true, OrderMeasures applies ascending.
        /// </summary>
        public bool IsOrderByAscending
        {
            get => _isOrderByAscending;
            set
            {
                if (_isOrderByAscending != value)
                {
                    _isOrderByAscending = value;
                    OnPropertyChanged(nameof(IsOrderByAscending));
                    // Each change of this flag runs the oldest-first sort on the list currently
                    // shown.
                    OrderMeasuresByOldestToNewset();
                }
            }
        }

        private bool _isOrderByDescending;
        public bool IsOrderByDescending
        {
            get => _isOrderByDescending;
            set
            {
                if (_isOrderByDescending != value)
                {
                    _isOrderByDescending = value;
                    OnPropertyChanged(nameof(IsOrderByDescending));
                    // Only turning the flag on sorts now. Turning it off leaves the current order
                    // until the next filter.
                    if (value)
                    {
                        OrderMeasuresByNewsetToOldest();
                    }
                }
            }
        }

        private bool _notApplicableFilterFilter;
        /// <summary>
        /// Each status and type flag refilters only on an actual change, so assigning the value a
        /// flag already has does nothing.
        /// </summary>
        public bool NotApplicableMeasuresFilter
        {
            get => _notApplicableFilterFilter;
            set
            {
                if (_notApplicableFilterFilter != value)
                {
                    _notApplicableFilterFilter = value;
                    OnPropertyChanged(nameof(NotApplicableMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _notPerformedFilter;
        public bool NotPerformedMeasuresFilter
        {
            get => _notPerformedFilter;
            set
            {
                if (_notPerformedFilter != value)
                {
                    _notPerformedFilter = value;
                    OnPropertyChanged(nameof(NotPerformedMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _abortedFilter;
        public bool AbortedMeasuresFilter
        {
            get => _abortedFilter;
            set
            {
                if (_abortedFilter != value)
                {
                    _abortedFilter = value;
                    OnPropertyChanged(nameof(AbortedMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _failedResultFilter;
        public bool FailedMeasuresFilter
        {
            get => _failedResultFilter;
            set
            {
                if (_failedResultFilter != value)
                {
                    _failedResultFilter = value;
                    OnPropertyChanged(nameof(FailedMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _performedFilter;
        public bool PerformedMeasuresFilter
        {
            get => _performedFilter;
            set
            {
                if (_performedFilter != value)
                {
                    _performedFilter = value;
                    OnPropertyChanged(nameof(PerformedMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        public bool _successResultFilter;
        public bool SuccessMeasuresFilter
        {
            get => _successResultFilter;
            set
            {
                if (_successResultFilter != value)
                {
                    _successResultFilter = value;
                    OnPropertyChanged(nameof(SuccessMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _singleTestsFilter;
        public bool SingleTestsFilter
        {
            get => _singleTestsFilter;
            set
            {
                if (_singleTestsFilter != value)
                {
                    _singleTestsFilter = value;
                    OnPropertyChanged(nameof(SingleTestsFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _visualInpectionsFilter;
        public bool VisualInpectionsFilter
        {
            get => _visualInpectionsFilter;
            set
            {
                if (_visualInpectionsFilter != value)
                {
                    _visualInpectionsFilter = value;
                    OnPropertyChanged(nameof(VisualInpectionsFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private bool _automaticScriptsMeasuresFilter;
        public bool AutomaticScriptsMeasuresFilter
        {
            get => _automaticScriptsMeasuresFilter;
            set
            {
                if (_automaticScriptsMeasuresFilter != value)
                {
                    _automaticScriptsMeasuresFilter = value;
                    OnPropertyChanged(nameof(AutomaticScriptsMeasuresFilter));
                    FilterMeasuresMethod();
                }
            }
        }

        private IRelayCommand _clearSearchMeasures;
        public IRelayCommand ClearSearchMeasures => _clearSearchMeasures
           ??= new RelayCommand(ClearMeasuresSearchByNameMethod);

        private IRelayCommand _clearFilter;
        public IRelayCommand ClearFilter => _clearFilter
           ??= new RelayCommand(ClearMeasuresFilterMethod);

        private IRelayCommand _reloadMeasures;
        /// <summary>
        /// Fetches the selected object's results again. It can run only while an object is
        /// selected, and its enabled state is refreshed in SetTestedObjects.
        /// </summary>
        public IRelayCommand ReloadMeasures => _reloadMeasures
           ??= new RelayCommand(LoadMeasuresIfRequired, CanReloadMeasures);

        private bool CanReloadMeasures()
        {
            return SelectedTestedObject != null;
        }

        /// <summary>
        /// With no object, the shown list becomes empty, but allMeasuresResultViewModels keeps the
        /// previous object's results.
        /// </summary>
        private void LoadMeasuresIfRequired()
        {
            if (SelectedTestedObject != null)
            {
                LoadMeasuresAsync();
            }
            else
            {
                MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>();
            }
        }

        #region Job handling
        /// <summary>
        /// Same pattern as LoadHistoryAsync: the work runs on a new thread, the caller requests the
        /// waiting dialog, and the worker closes it.
        /// </summary>
        private void LoadMeasuresAsync()
        {
            Log.Debug("Starting to reload history...");
            Thread thread = new Thread(new ThreadStart(TryLoadMeasures));
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// Reads SelectedTestedObject on the worker thread, so it uses whatever is selected when
        /// the thread runs. After a failure, the selection goes back through the dispatcher to the
        /// previous object, or is cleared.
        /// </summary>
        private void TryLoadMeasures()
        {
            try
            {
                Log.Debug("Reload measures of " + SelectedTestedObject.Name + " object");
                LoadMeasures();
                // Clearing the flag after a successful load lets a later failure roll back again.
                _isRollingBackSelection = false;
                Log.Debug("Measures are reloaded");
                CloseWaiting();
            }
            catch (DomainException exception)
            {
                Log.Critical("Error occurred on loading measures", exception.ToString());
                CloseWaiting();
                ShowErrorMessge(exception);
                // The rollback runs on the dispatcher because changing the selection starts
                // another load and updates bound properties.
                userInteraction.DispatcherInvoke(SelectLastSelectedTestedObject);
            }
            catch (System.Exception exception)
            {
                Log.Critical("Error occurred on loading measures", exception.ToString());
                CloseWaiting();
                ShowErrorMessge(Resources.Error, Resources.ErrorOnLoadingHistory);
                userInteraction.DispatcherInvoke(SelectLastSelectedTestedObject);
            }
        }

        /// <summary>
        /// True while a load started by a rollback is in progress. A failure in that load clears
        /// the selection instead of rolling back again.
        /// </summary>
        private bool _isRollingBackSelection;

        /// <summary>
        /// If the failed object is not the previous one and the failed load was not itself a move
        /// back, this goes back to the previous one, which loads again. Otherwise it clears the
        /// selection, which ends the chain of retries instead of reloading a failing object.
        /// SelectedTestedObject is dereferenced here, so it is assumed to be non-null.
        /// </summary>
        private void SelectLastSelectedTestedObject()
        {
            // Example: A loaded fine, then B fails. The previous object is A, so the flag becomes
            // true and A is selected, which loads A and makes B the previous object. If A then
            // also fails, the flag is true, so the else branch clears the selection and the
            // measure list empties.
            if (!_isRollingBackSelection && !SelectedTestedObject.Equals(_lastSelectedTestedObject))
            {
                // With no previous object, the flag stays false and the selection becomes null,
                // which shows an empty list without starting another load.
                _isRollingBackSelection = _lastSelectedTestedObject != null;
                SelectedTestedObject = _lastSelectedTestedObject;
            }
            else
            {
                _isRollingBackSelection = false;
                SelectedTestedObject = null;
            }
        }

        /// <summary>
        /// Fetching and wrapping the results happen on the worker thread. Only RefreshMeasures,
        /// which replaces the bound collection and the selection, is sent to the dispatcher. An
        /// exception from GetResults skips that dispatch and reaches TryLoadMeasures.
        /// </summary>
        private void LoadMeasures()
        {
            var measuresResult = GetMeasuresResults();
            SetMeasuresResults(measuresResult);
            userInteraction.DispatcherInvoke(RefreshMeasures);
        }

        /// <summary>
        /// Filtering builds a new list from allMeasuresResultViewModels and orders it. The first
        /// visible measure is selected only after that, so it is the top item of the final list.
        /// </summary>
        private void RefreshMeasures()
        {
            FilterMeasuresMethod();
            SelectedMeasureResult = MeasuresResultViewModels.FirstOrDefault();
        }

        /// <summary>
        /// With neither flag set, the filtered list keeps the order returned by the history
        /// service.
        /// </summary>
        private void OrderMeasures()
        {
            if (IsOrderByAscending)
            {
                OrderMeasuresByOldestToNewset();
            }
            else if (IsOrderByDescending)
            {
                OrderMeasuresByNewsetToOldest();
            }
        }

        /// <summary>
        /// Wraps each result with the humanizer for display. ToList fixes the list, so later
        /// filters reuse the same view model instances instead of running the projection again.
        /// </summary>
        private void SetMeasuresResults(IEnumerable<MeasureResult> measuresResult)
        {
            allMeasuresResultViewModels =
                measuresResult.Select(m => new MeasureResultViewModel(m, dateTimeHumanizer)).ToList();
        }

        /// <summary>
        /// Pairs the selected object's domain model with the current device. Callers must make sure
        /// an object is selected.
        /// </summary>
        private IEnumerable<MeasureResult> GetMeasuresResults()
        {
            return historyService.GetResults(SelectedTestedObject.TestedObject, currentDevice);
        }
        #endregion

        /// <summary>
        /// Rebuilds the list with the active status and type filters and the chosen sort.
        /// allMeasuresResultViewModels is null if no load has finished yet.
        /// </summary>
        private void ClearMeasuresSearchByNameMethod()
        {
            SearchMeasures = string.Empty;
            if (SelectedTestedObject != null)
            {
                OnPropertyChanged(nameof(EmptyMeasuresResultMessageVisible));
            }
        }

        /// <summary>
        /// Each flag that was true refilters by itself as it is cleared. The final call rebuilds
        /// the list even when no flag was set. The search text is kept.
        /// </summary>
        private void ClearMeasuresFilterMethod()
        {
            NotApplicableMeasuresFilter = false;
            NotPerformedMeasuresFilter = false;
            AbortedMeasuresFilter = false;
            FailedMeasuresFilter = false;
            PerformedMeasuresFilter = false;
            SuccessMeasuresFilter = false;
            SingleTestsFilter = false;
            VisualInpectionsFilter = false;
            AutomaticScriptsMeasuresFilter = false;
            FilterMeasuresMethod();
        }

        /// <summary>
        /// Rebuilds the visible list from the full set on every call, in the chosen order. The
        /// search text, status flags and type flags are combined with AND. Within the
        /// status group and within the type group, the checked flags are combined with OR, and a
        /// group with no flag checked does not filter at all. Example: Failed and Success checked
        /// with only SingleTest checked shows single tests that failed or succeeded.
        /// </summary>
        private void FilterMeasuresMethod()
        {
            // Without a selected object or loaded results, an empty list is shown. A null
            // selection never shows the previous object's results.
            if (SelectedTestedObject == null || allMeasuresResultViewModels == null)
            {
                MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>();
                OnPropertyChanged(nameof(EmptyMeasuresResultMessageVisible));
                return;
            }
            var filteredMeasures = allMeasuresResultViewModels.AsEnumerable();
            // An empty search skips the name test. Whitespace is not trimmed, so a single space
            // matches only names that contain a space.
            if (!string.IsNullOrEmpty(SearchMeasures))
            {
                filteredMeasures = filteredMeasures.Where(measure => measure.Name.Contains(SearchMeasures, StringComparison.OrdinalIgnoreCase));
            }

            if (NotApplicableMeasuresFilter ||
                NotPerformedMeasuresFilter ||
                AbortedMeasuresFilter ||
                FailedMeasuresFilter ||
                PerformedMeasuresFilter ||
                SuccessMeasuresFilter)
            {
                // The lambda reads the flags when ToArray enumerates the query below, which
                // happens within this same call.
                filteredMeasures = filteredMeasures.Where(measure =>
                {
                    if (NotApplicableMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.NotApplicable)
                        return true;
                    if (NotPerformedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.NotPerformed)
                        return true;
                    if (AbortedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Aborted)
                        return true;
                    if (FailedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Failed)
                        return true;
                    if (PerformedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Performed)
                        return true;
                    if (SuccessMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Success)
                        return true;
                    return false;
                });
            }

            // The checked types are collected into a list and matched with Contains, so the type
            // test is an OR over the checked types.
            var filtredTypes = new List<MeasureType>();
            if (SingleTestsFilter)
                filtredTypes.Add(MeasureType.SingleTest);
            if (VisualInpectionsFilter)
                filtredTypes.Add(MeasureType.VisualInspection);
            if (AutomaticScriptsMeasuresFilter)
                filtredTypes.Add(MeasureType.AutomaticScript);
            if (filtredTypes.Count > 0)
            {
                filteredMeasures = filteredMeasures.Where(measure => filtredTypes.Contains(measure.MeasureResult.Type));
            }

            // ToArray runs the whole query now. OrderMeasures may then replace this collection
            // with a sorted copy.
            MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(filteredMeasures.ToArray());
            OrderMeasures();
            OnPropertyChanged(nameof(EmptyMeasuresResultMessageVisible));
        }

        /// <summary>
        /// Sorts only the currently visible list; FilterMeasuresMethod sorts again through
        /// OrderMeasures.
        /// </summary>
        private void OrderMeasuresByNewsetToOldest()
        {
            if (MeasuresResultViewModels == null)
            {
                return;
            }
            // OrderByDescending is a stable sort, so measures with the same ExecutedAt keep their
            // current relative order.
            var measures = MeasuresResultViewModels.OrderByDescending(m => m.MeasureResult.ExecutedAt).ToArray();
            MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(measures);
            OnPropertyChanged(nameof(MeasuresResultViewModels));
        }

        private void OrderMeasuresByOldestToNewset()
        {
            if (MeasuresResultViewModels == null)
            {
                return;
            }
            // OrderBy is stable as well, so equal ExecutedAt values keep their current relative
            // order.
            var measures = MeasuresResultViewModels.OrderBy(m => m.MeasureResult.ExecutedAt).ToArray();
            MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(measures);
            OnPropertyChanged(nameof(MeasuresResultViewModels));
        }

        /// <summary>
        /// Holds a details view model created fresh for each selected measure. Its concrete type
        /// depends on the measure type and, for single tests, on the single test type.
        /// </summary>
        private ViewModel _currentMeasureResultDetailsViewModel;
        public ViewModel CurrentMeasureResultDetailsViewModel
        {
            get => _currentMeasureResultDetailsViewModel;
            set
            {
                if (_currentMeasureResultDetailsViewModel != value)
                {
                    _currentMeasureResultDetailsViewModel = value;
                    OnPropertyChanged(nameof(CurrentMeasureResultDetailsViewModel));
                    OnPropertyChanged(nameof(NoMeasureSelectedVisible));
                }
            }
        }

        private void SetMeasureResultDetailsViewModel()
        {
            if (SelectedMeasureResult != null)
            {
                CurrentMeasureResultDetailsViewModel = GetMeasureResultDetailsViewModel();
            }
            else
            {
                CurrentMeasureResultDetailsViewModel = null;
            }
        }

        /// <summary>
        /// A null selection also reaches the default arm and throws, which
        /// SetMeasureResultDetailsViewModel avoids by checking for null first. Any type outside the
        /// three listed throws NotSupportedException.
        /// </summary>
        private ViewModel GetMeasureResultDetailsViewModel()
        {
            return _selectedMeasureResult?.MeasureResult.Type switch
            {
                MeasureType.SingleTest => GetSingleTestViewModel(_selectedMeasureResult.MeasureResult.SingleTestType),
                MeasureType.VisualInspection => GetVisualInpectionResultViewModel(),
                MeasureType.AutomaticScript => GetAutomaticScriptResultViewModel(),
                _ => throw new NotSupportedException("Unknown measure result"),
            };
        }

        /// <summary>
        /// Script results get a details dialog built from userInteraction and the humanizer, and
        /// that dialog is passed into the view model.
        /// </summary>
        private ViewModel GetAutomaticScriptResultViewModel()
        {
            var dialog = new AutomaticScriptResultDetailsDialog(userInteraction, dateTimeHumanizer);
            return new AutomaticScriptResultViewModel(
                _selectedMeasureResult.MeasureResult,
                dateTimeHumanizer,
                dialog);
        }

        /// <summary>
        /// The visual inspection dialog takes only userInteraction; the view model itself also gets
        /// the humanizer.
        /// </summary>
        private VisualInpectionResultViewModel GetVisualInpectionResultViewModel()
        {
            var dialog = new VisualInpectionResultDetailsDialog(userInteraction);
            return new VisualInpectionResultViewModel(
                _selectedMeasureResult.MeasureResult,
                dateTimeHumanizer,
                dialog);
        }

        /// <summary>
        /// Maps each single test type to its own result view model, each built from the selected
        /// measure's result and the humanizer. A null type, or any type not listed, throws
        /// NotSupportedException, which propagates out of the SelectedMeasureResult setter.
        /// </summary>
        private ViewModel GetSingleTestViewModel(SingleTestType? singleTestType)
        {
            return singleTestType switch
            {
                SingleTestType.ContinuityExternal =>
                    new ContinuityExternalResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.ContinuitySocket =>
                    new ContinuitySocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.InsulationExternal =>
                    new InsulationExternalResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.InsulationSocket =>
                    new InsulationSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.DielectricSingleVoltage =>
                    new DielectricSingleVoltageResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.DielectricRamp =>
                    new DielectricRampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.RCDNoTrip =>
                    new ViewModels.History.SingleTestsResult.RCDNoTripResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.RCDRamp =>
                    new RCDRampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.RCDPulse =>
                    new RCDPulseResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.DischargeSocket =>
                    new DischargeSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.DischargeTripod =>
                    new DischargeTripodResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.TouchLeakageSocket =>
                    new TouchLeakageSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.TouchLeakageTripod =>
                    new TouchLeakageTripodResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LeakageDirectSocket =>
                    new LeakageDirectSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LeakageDirectClamp =>
                    new LeakageDirectClampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LeakageDifferentialSocket =>
                    new LeakageDifferentialSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LeakageDifferentialClamp =>
                    new LeakageDifferentialClampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LeakageSubstitution =>
                    new LeakageSubstitutionResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.PowerAndLeakage =>
                    new PowerAndLeakageResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.PowerClamp =>
                    new PowerClampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.PowerSocket =>
                    new PowerSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LoopImpedance =>
                    new LoopImpedanceResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.LineImpedance =>
                    new LineImpedanceResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                SingleTestType.PhaseRotation =>
                    new PhaseRotationResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
                _ => throw new NotSupportedException("Unknown Single Test"),
            };
        }
        #endregion        

        #region Methods
        private void Initialize()
        {
            Subscribe();
        }

        /// <summary>
        /// Only device history subscribes. Local history never hears about device changes and
        /// relies on Show reloading on every call.
        /// </summary>
        private void Subscribe()
        {
            if (!IsLocalHistory)
            {
                eventAggregator.Subscribe<DeviceSelectionEvent>(OnDeviceSelection);
            }
        }

        /// <summary>
        /// A null device is ignored and the previous one is kept. The new device is not loaded
        /// here; the next Show sees the flag and reloads.
        /// </summary>
        private void OnDeviceSelection(DeviceSelectionEvent e)
        {
            if (e.Device != null)
            {
                currentDevice = e.Device;
                shouldReloadHistory = true;
            }
        }

        private void ShowErrorMessge(DomainException exception)
        {
            userInteraction.ShowErrorMessageDialog(exception);
        }

        private void ShowErrorMessge(string title, string message)
        {
            userInteraction.ShowErrorMessageDialog(title, message);
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }

        /// <summary>
        /// A null sequence counts as empty, and Any stops at the first item it finds.
        /// </summary>
        private bool IsNullOrEmpty<T>(IEnumerable<T> sequence)
        {
            return sequence == null || !sequence.Any();
        }

        /// <summary>
        /// Device history only reloads when a device event or the constructor has set
        /// shouldReloadHistory, so showing the screen again keeps the state it had. Local history
        /// reloads on every Show, as a backup may have been imported since. The descending flag is
        /// set through its field, so no sort or notification runs. It affects only how the loaded
        /// measures are ordered.
        /// </summary>
        internal void Show(Device device = null)
        {
            SetCurrentDeviceIfRequired(device);
            if (shouldReloadHistory || IsLocalHistory)
            {
                LoadHistoryAsync();
                shouldReloadHistory = false;
                _isOrderByDescending = true;
            }
        }

        /// <summary>
        /// A null argument keeps the current device, so Show() without a device reuses the one from
        /// an earlier Show or device event.
        /// </summary>
        private void SetCurrentDeviceIfRequired(Device device)
        {
            if (device != null)
            {
                currentDevice = device;
                return;
            }
        }
        #endregion
    }
}

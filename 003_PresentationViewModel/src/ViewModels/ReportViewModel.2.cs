using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Domain.Exceptions;
using Domain.Models.History;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public partial class ReportViewModel
    {
        public string SitesTitle => Resources.Sites;

        public string SitesIcon => GetIcon("plate_565D6D.svg");

        public string NoSitesFoundMessage => Resources.NoSitesFoundMessage;

        /// <summary>
        /// Checks the full loaded list, not the filtered Sites, so the message only shows when the
        /// device has no sites at all.
        /// </summary>
        public bool NoSitesFoundMessageVisible => this.IsNullOrEmpty(_sites);

        private IEnumerable<Site>? _sites;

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
                    // Changing the site rebuilds the tested-object list without the tested-object
                    // filter, while SearchTestedObjects keeps its text.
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
                // Filters again on every assignment, including when the same text is set again.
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
            // Loads on a separate thread so the waiting dialog can be shown and the UI stays
            // responsive; TryLoadHistory closes the waiting dialog.
            Thread thread = new (new ParameterizedThreadStart(TryLoadHistory));
            thread.Start();
            ShowWaiting();
        }

        private void TryLoadHistory(object? obj)
        {
            // Operators, suppliers and clients are loaded even if loading the sites failed.
            TryLoadSites();
            LoadReportInformation();
        }

        private void TryLoadSites()
        {
            try
            {
                Log.Debug("Try loading sites...", string.Empty);
                LoadSites();
                // The waiting dialog is closed on success and on both error paths, so it never
                // stays open after a failure.
                CloseWaiting();
            }
            catch (DomainException domainException)
            {
                Log.Critical("Error occurred on loading history", domainException.ToString());
                CloseWaiting();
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
            _sites = historyService.GetSites(currentDevice);
            SetSites(_sites);
        }

        private void SetSites(IEnumerable<Site> sites)
        {
            Sites = sites;
            // This can run on the loader thread, but selecting the site goes through the
            // dispatcher because it rebuilds the bound tested-object collection.
            OnPropertyChanged(nameof(Sites));
            // Selects the first site automatically, or null when the list is empty, which also
            // clears the tested objects.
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
            if (string.IsNullOrWhiteSpace(SearchSites))
            {
                // An empty or whitespace-only search restores the full list. This path assumes the
                // sites have already been loaded, since _sites is used with the null-forgiving
                // operator.
                SetSites(_sites!);
            }
            else
            {
                // Matching is a case-insensitive substring test, so "lab" matches "Main Lab".
                var filteredSites = _sites!.Where(s => s.Name.Contains(SearchSites, StringComparison.OrdinalIgnoreCase));
                SetSites(filteredSites.ToArray());
            }
        }

        private void ClearSiteSearchMethod()
        {
            // The SearchSites setter already resets the list; the extra SetSites selects the first
            // site again.
            SearchSites = string.Empty;
            SetSites(_sites!);
        }
    }
}

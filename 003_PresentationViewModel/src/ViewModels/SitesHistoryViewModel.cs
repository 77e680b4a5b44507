/*
 * Site list for the history screen with a text filter: Sites is rebuilt from the full site
 * sequence whenever Search changes, and choosing a site publishes a SiteSelectedEvent so other
 * view models can react through the event publisher. ClearSearchCommand resets the filter by
 * assigning an empty Search, which runs the same filter path.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Models.History;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Events.History;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class SitesHistoryViewModel : ViewModel
    {
        #region Private fields
        private readonly IEventPublisher eventPublisher;
        /// <summary>
        /// Unfiltered source kept for the lifetime of the view model; every filter pass starts from
        /// it, not from the current Sites.
        /// </summary>
        private readonly IEnumerable<Site> sites;
        private Site _selectedSite;
        private string _search;
        private ICommand _clearSearchCommand;
        #endregion

        public SitesHistoryViewModel(IEnumerable<Site> sites, IEventPublisher eventPublisher)
        {
            this.sites = sites ?? throw new ArgumentNullException(nameof(sites));
            this.eventPublisher = eventPublisher ?? throw new ArgumentNullException(nameof(eventPublisher));
            Sites = new ObservableCollection<Site>(sites);
        }

        #region Properties

        public ObservableCollection<Site> Sites { get; private set; }
        public Site SelectedSite
        {
            get { return _selectedSite; }
            set
            {
                if (_selectedSite != value)
                {
                    _selectedSite = value;
                    // The event is published before PropertyChanged is raised, and a change to
                    // null is published as well.
                    eventPublisher.Publish(new SiteSelectedEvent(value));
                    OnPropertyChanged(nameof(SelectedSite));
                }
            }
        }
        public string Search
        {
            get { return _search; }
            set
            {
                if (_search != value)
                {
                    _search = value;
                    OnPropertyChanged(nameof(Search));
                    // Filtering runs after the notification and only when the text actually
                    // changed.
                    FilterSites();
                }
            }
        }

        /// <summary>
        /// ClearSearch Command
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get
            {
                _clearSearchCommand ??= new RelayCommand(ClearSearchMethod);
                return _clearSearchCommand;
            }
        }
        #endregion

        #region Private Methods
        //Clear Search
        private void ClearSearchMethod()
        {
            // Since _search starts as null, the first clear still counts as a change and
            // refilters; clearing an already empty search does nothing.
            Search = string.Empty;
        }

        //Search Filter
        private void FilterSites()
        {
            //Search empty
            if (string.IsNullOrWhiteSpace(Search))
            {
                // Empty or whitespace-only text shows every site.
                Sites = new ObservableCollection<Site>(sites);
            }
            else
            {
                //Contains Search
                var result = sites.Where(s => s.Name.Contains(Search, 
                    StringComparison.InvariantCultureIgnoreCase));
                // Case-insensitive substring match: the text "par" keeps a site named "Paris".
                Sites = new ObservableCollection<Site>(result);
            }
            // Sites has a private setter that raises nothing, so the replaced collection is
            // announced here for bindings to pick it up.
            OnPropertyChanged(nameof(Sites));
        }
        #endregion

    }
}

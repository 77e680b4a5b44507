/*
 * Manages the tested objects of the selected site: a selectable collection of item view models,
 * the current single selection, the count of checked items and a case-insensitive name search.
 * Each change of site or search rebuilds the collection, raises change notifications for the
 * derived properties and selects the first object. Events from the collection keep the count and
 * the empty-message properties in step.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Models.History;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Presentation.ViewModel.ViewModels
{
    public partial class ReportViewModel
    {
        public string TestedObjectsTitle => Resources.SiteObjects;

        public string SelectedTestedObjectsText => Resources.SelectedObjects;

        public string NoTestedObjectsFoundMessage => Resources.NoSiteObjectsFoundMessage;

        /// <summary>
        /// Null until a site is selected; on each rebuild it is replaced, not edited in place.
        /// </summary>
        private SelectableCollection<TestedObject, TestedObjectViewModel>? allTestedObjects;

        public IEnumerable<TestedObjectViewModel> TestedObjects
        {
            get
            {
                if (allTestedObjects is not null)
                {
                    // Each read returns a new list copy, so callers get a snapshot and not the
                    // live collection.
                    return new List<TestedObjectViewModel>(allTestedObjects);
                }

                return Array.Empty<TestedObjectViewModel>();
            }
        }

        private TestedObjectViewModel? _selectedTestedObject;
        public TestedObjectViewModel? SelectedTestedObject
        {
            get => _selectedTestedObject;

            set
            {
                if (_selectedTestedObject != value)
                {
                    _selectedTestedObject = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Zero while no collection exists yet.
        /// </summary>
        public int SelectedTestedObjectsCount => allTestedObjects?.SelectedItems.Count() ?? 0;

        public bool EmptyTestedObjectsMessageVisible => this.IsNullOrEmpty<TestedObjectViewModel>(allTestedObjects); 

        private string? _searchTestedObjects;
        public string? SearchTestedObjects
        {
            get => _searchTestedObjects;

            set
            {
                // There is no equality check: every assignment, even of the same text, raises the
                // change and filters again.
                _searchTestedObjects = value;
                OnPropertyChanged();
                FilterTestedObjectsByName();
            }
        }

        private IRelayCommand _clearSearchTestedObjects = default!;

        public IRelayCommand ClearSearchTestedObjects => _clearSearchTestedObjects ??= new RelayCommand(ClearTestedObjectsSearchMethod);

        private void ClearTestedObjectsSearchMethod()
        {
            // Setting an empty search already refilters to the full list through the setter; the
            // call below then rebuilds once more from the site.
            SearchTestedObjects = string.Empty;
            if (SelectedSite is not null)
            {
                SetTestedObjects(SelectedSite.TestedObjects);
            }
        }

        private void SetTestedObjects(IEnumerable<TestedObject>? testedObjects)
        {
            // The factory wraps each model in its own TestedObjectViewModel.
            allTestedObjects = new SelectableCollection<TestedObject, TestedObjectViewModel>(m => new TestedObjectViewModel(m), testedObjects);
            allTestedObjects.PropertyChanged += OnSelectionChanged;
            allTestedObjects.CollectionChanged += OnCollectionChanged;
            OnPropertyChanged(nameof(SelectedTestedObjectsCount));
            OnPropertyChanged(nameof(EmptyTestedObjectsMessageVisible));
            OnPropertyChanged(nameof(TestedObjects));
            // Selects the first object of the new list, or null when the list is empty.
            SelectedTestedObject = TestedObjects.FirstOrDefault();
        }

        private void OnSelectionChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SelectedTestedObjectsCount));
            OnPropertyChanged(nameof(EmptyTestedObjectsMessageVisible));
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(EmptyTestedObjectsMessageVisible));
            OnPropertyChanged(nameof(TestedObjects));
        }

        private void FilterTestedObjectsByName()
        {
            if (SelectedSite is not null)
            {
                // Filters from the site's full list, not the current one, so each search starts
                // over. Example: "pump" keeps "Main PUMP" and drops "Valve"; an empty string keeps
                // everything because Contains of "" is true.
                var filteredTestedObjects = SelectedSite.TestedObjects.Where(t => t.Name.Contains(SearchTestedObjects!, StringComparison.OrdinalIgnoreCase));
                var testedObjects = filteredTestedObjects.ToArray();
                SetTestedObjects(testedObjects);
            }
        }
    }
}

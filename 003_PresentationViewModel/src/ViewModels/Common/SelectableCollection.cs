/*
 * Maps each entity to a view model made by the supplied wrapper and enumerates those view models.
 * It subscribes to each view model's PropertyChanged, so an IsSelected change raises
 * PropertyChanged for SelectedItems. Every structural change raises a Reset CollectionChanged
 * instead of per-item events. Add and Insert ignore entities already present.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Presentation.ViewModel.ViewModels.Common;

public class SelectableCollection<TEntity, TViewModel> : INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable<TViewModel>
    where TViewModel : SelectableData<TEntity>
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    #region Methods

    /// <summary>
    /// Other property changes on the view models are not forwarded.
    /// </summary>
    private void OnSelectionChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectableData<TEntity>.IsSelected))
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedItems)));
    }

    #endregion

    #region Properties

    public IEnumerable<TEntity> Collection => viewModels.Keys;
    public IEnumerable<TEntity> SelectedItems => GetSelectedItems();

    private Func<TEntity, TViewModel> EntityWrapper { get; }

    /// <summary>
    /// Evaluated lazily, so each enumeration reads the current selection again.
    /// </summary>
    private IEnumerable<TEntity> GetSelectedItems() =>
        from vm in viewModels.Values
        where vm.IsSelected
        select GetItemByViewModel(vm);

    /// <summary>
    /// Linear search over all entries; First throws InvalidOperationException if the view model is
    /// not in the collection.
    /// </summary>
    public TEntity GetItemByViewModel(TViewModel vm) =>
        (from entry in viewModels
         where entry.Value.Equals(vm)
         select entry).First().Key;

    /// <summary>
    /// Throws KeyNotFoundException for an entity that was never added.
    /// </summary>
    public TViewModel GetViewModelByItem(TEntity item) => viewModels[item];

    #endregion

    #region Methods

    private readonly Dictionary<TEntity, TViewModel> viewModels;

    public SelectableCollection(Func<TEntity, TViewModel> entityWrapper)
    {
        viewModels = new Dictionary<TEntity, TViewModel>();
        EntityWrapper = entityWrapper;
    }

    public SelectableCollection(Func<TEntity, TViewModel> entityWrapper, IEnumerable<TEntity>? entities) :
        this(entityWrapper)
    {
        if (entities is not null)
        {
            AddRange(entities);
        }
    }

    /// <summary>
    /// Only entities already held are touched. With {A, B, C} held and items {B, D}, B is selected,
    /// A and C are unselected and D is ignored.
    /// </summary>
    public void SelectItems(IEnumerable<TEntity> items)
    {
        foreach (var item in viewModels.Keys)
        {
            if (items.Contains(item)) SelectItem(item);
            else UnSelectItem(item);
        }
    }

    /// <summary>
    /// The setter raises a notification only on a real change, which the subscription turns into a
    /// SelectedItems notification.
    /// </summary>
    public void SelectItem(TEntity item) => viewModels[item].IsSelected = true;

    public void UnSelectItem(TEntity item) => viewModels[item].IsSelected = false;

    public void AddRange(IEnumerable<TEntity> entities)
    {
        foreach (var kvp in entities)
        {
            Add(kvp);
        }
    }

    public void Add(TEntity item)
    {
        if (viewModels.ContainsKey(item)) return;

        // The wrapper runs once per newly added entity.
        var vm = EntityWrapper.Invoke(item);
        vm.PropertyChanged += OnSelectionChanged;
        viewModels.Add(item, vm);
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    /// <summary>
    /// Puts the new entity first by clearing and re-adding everything. The wrapper builds fresh
    /// view models for the old entities, so their selection starts false again. With three entities
    /// held, one Clear and four Add calls raise five Reset events.
    /// </summary>
    public void Insert(TEntity item)
    {
        if (viewModels.ContainsKey(item)) return;
        var oldItems = new List<TEntity>(Collection);
        Clear();
        Add(item);
        AddRange(oldItems);
    }

    public void Remove(TEntity item)
    {
        // Reset is raised even if the entity was absent.
        viewModels.Remove(item);
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void Remove(TViewModel item)
    {
        // Throws InvalidOperationException through GetItemByViewModel if the view model is not
        // held.
        viewModels.Remove(GetItemByViewModel(item));
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void Clear()
    {
        viewModels.Clear();
        CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public IEnumerator<TViewModel> GetEnumerator() => viewModels.Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion
}

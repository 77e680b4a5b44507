/*
 * Holds the supplier list for a page. Load fills it from ISupplierService, Add opens the
 * new-supplier dialog, and each row wraps a Supplier together with the edit dialog. Afterwards the
 * list is kept in step through SupplierAddedEvent, SupplierEditedEvent and SupplierDeletedEvent
 * from the dialogs, not by reloading. Selecting a row updates a display name and publishes
 * SupplierSelectedEvent. Load must run before any supplier event arrives, since Suppliers is null
 * until then.
 */
#region Usings

using System;
using System.Linq;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Presentation.ViewModel.ViewModels.Common;
using Domain.Application.Services;
using Domain.Models;
using Domain.Exceptions;
using Presentation.ViewModel.Events;

#endregion

namespace Presentation.ViewModel.ViewModels;

public class SuppliersViewModel : ViewModel
{
    private readonly ISupplierService supplierService;
    private readonly INewSupplierDialog newSupplierDialog;
    private readonly IEditSupplierDialog editSupplierDialog;
    private readonly IUserInteraction userInteraction;
    private readonly IEventAggregator eventAggregator;

    private string _selectedSupplierName;
    private ObservableCollection<SupplierViewModel> _suppliers;
    private SupplierViewModel _selectedSupplier;
    private IRelayCommand? _add;
    
    public SuppliersViewModel(
        ISupplierService supplierService,
        INewSupplierDialog newSupplierDialog,
        IEditSupplierDialog editSupplierDialog,
        IUserInteraction userInteraction,
        IEventAggregator eventAggregator)
    {
        this.supplierService = supplierService ?? throw new ArgumentNullException(nameof(supplierService));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.newSupplierDialog = newSupplierDialog ?? throw new ArgumentNullException(nameof(newSupplierDialog));
        this.editSupplierDialog = editSupplierDialog ?? throw new ArgumentNullException(nameof(editSupplierDialog));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

        Subscribe();
    }
    
    #region Subscribe
    
    private void Subscribe()
    {
        eventAggregator.Subscribe<SupplierAddedEvent>(OnSupplierAdded);
        eventAggregator.Subscribe<SupplierEditedEvent>(OnSupplierEdited);
        eventAggregator.Subscribe<SupplierDeletedEvent>(OnSupplierDeleted);
    }

    #endregion

    public string SupplierText => Languages.Resources.Supplier;
    
    public string AddText => Languages.Resources.Add;
    
    public string SelectedSupplierName
    {
        get => _selectedSupplierName;
        // There is no equality check, so every assignment raises PropertyChanged.
        set
        {
            _selectedSupplierName = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<SupplierViewModel> Suppliers
    {
        get => _suppliers;
        set
        {
            if(Suppliers != value)
            {
                _suppliers = value;
                OnPropertyChanged();
            }
        }
    }

    public SupplierViewModel SelectedSupplier
    {
        get => _selectedSupplier;
        set
        {
            if(_selectedSupplier != value)
            {
                _selectedSupplier = value;
                OnPropertyChanged();
                // Example: selecting a supplier named "Acme" sets " * Acme", and clearing the
                // selection sets an empty string.
                SelectedSupplierName = _selectedSupplier != null ? " * " + _selectedSupplier.Name : "";
                // Published on every change, including a cleared selection, in which case the
                // event carries null.
                eventAggregator.Publish(new SupplierSelectedEvent(SelectedSupplier?.Supplier));
            }
        }
    }

    #region Commands
    
    public IRelayCommand Add => _add ??= new RelayCommand(AddSupplier);
    
    #region AddSupplier

    private void AddSupplier()
    {
        newSupplierDialog.Show();
    }
    
    #endregion

    #endregion
    
    #region Load

    public void Load()
    {
        TryLoadSuppliers();
    }

    /// <summary>
    /// Errors are logged and shown but not rethrown. Suppliers keeps its previous value, which is
    /// null after a failed first load.
    /// </summary>
    private void TryLoadSuppliers()
    {
        try
        {
            LoadSuppliers();
        }
        catch(DomainException exception)
        {
            Log.Critical("Domain Error occurred on loading suppliers", exception.Message);

            ShowExceptionOnDialog(exception);
        }
        catch(Exception exception)
        {
            Log.Critical("Error occurred on loading suppliers", exception.Message);

            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnLoadingSuppliers));
        }
    }

    private void LoadSuppliers()
    {
        // ToArray materializes the rows first. Replacing the whole collection raises one
        // PropertyChanged for Suppliers rather than one collection change per row.
        var suppliers = supplierService.GetAll()
                                       .Select(supplier => new SupplierViewModel(supplier, editSupplierDialog))
                                       .ToArray();
        Suppliers = new ObservableCollection<SupplierViewModel>(suppliers);
    }

    #endregion

    #region Supplier Events

    private void OnSupplierAdded(SupplierAddedEvent e)
    {
        if(e.Supplier != null)
        {
            var supplierViewModelToAdd = new SupplierViewModel(e.Supplier, editSupplierDialog);

            // Only the collection change goes through DispatcherInvoke, because the dialogs
            // publish this event from their worker threads.
            userInteraction.DispatcherInvoke(() =>
            {
                Suppliers.Add(supplierViewModelToAdd);
            });
        }
    }

    #region OnSupplierEdited

    private void OnSupplierEdited(SupplierEditedEvent e)
    {
        if(e.Supplier != null)
        {
            // Single throws unless exactly one row's Supplier equals the edited one. The row's
            // Supplier is then reassigned without DispatcherInvoke.
            var supplierViewModelToChange = Suppliers.Single(p => p.Supplier.Equals(e.Supplier));
            
            supplierViewModelToChange.Supplier = e.Supplier;
        }
    }

    #endregion 

    #region OnSupplierDeleted

    private void OnSupplierDeleted(SupplierDeletedEvent e)
    {
        if(e.Supplier != null)
        {
            // The lookup runs on the handler's thread and only the removal is dispatched. As with
            // edits, Single throws if the supplier is missing or matches more than one row.
            var supplierViewModelToRemove = Suppliers.Single(p => p.Supplier.Equals(e.Supplier));
            
            userInteraction.DispatcherInvoke(() =>
            {
                Suppliers.Remove(supplierViewModelToRemove);
            });
        }
    }

    #endregion 

    #endregion
    
    #region Show & Close

    private void ShowExceptionOnDialog(Exception ex)
    {
        userInteraction.ShowErrorMessageDialog(ex);
    }

    private static Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        return new Exception(message);
    }

    #endregion
}

/*
 * Backs a popup for editing one existing supplier. Show copies the supplier's values into bindable
 * properties, and every property change re-evaluates whether OK may run. OK writes the values back
 * and saves them on a worker thread while a waiting dialog is shown. Delete asks for confirmation
 * first and then removes the supplier on a worker thread the same way. Both paths close the popup
 * through the dispatcher and report success or an error through IUserInteraction. On success they
 * publish SupplierEditedEvent or SupplierDeletedEvent so other view models can update their lists.
 * currentSupplier is shared by all these paths and is set by Show before any command runs.
 */
#region Usings

using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Domain.Exceptions;
using Domain.Application.Services;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Helpers;

#endregion

namespace Presentation.ViewModel.ViewModels;

public class EditSupplierDialogViewModel : DialogViewModel, IEditSupplierDialog
{
    private readonly ISupplierService supplierService;
    private readonly IUserInteraction userInteraction;
    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// Assigned only in InitializeProperties and read by the change checks, the save and the delete
    /// paths, so it is null until Show has run.
    /// </summary>
    private Supplier currentSupplier;

    /// <summary>
    /// Backing values for the bound inputs. They may hold null when the stored supplier has null
    /// fields, because InitializeProperties copies them as they are.
    /// </summary>
    private string _name;
    private string _companyName;
    private string _streetAddress;
    private string _city;
    private string _country;
    private string _postalCode;
    private string _phoneNumber;
    private string _email;
    private string _fax;

    public EditSupplierDialogViewModel(
        ISupplierService supplierService,
        IUserInteraction userInteraction,
        IEventAggregator eventAggregator)
    {
        // Each dependency is checked once here, so later methods use the fields without null
        // checks.
        this.supplierService = supplierService ?? throw new ArgumentNullException(nameof(supplierService));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

        // Subscribed once per instance rather than per Show, so showing the popup again does not
        // add a second handler.
        Subscribe();
    }
    
    #region Subscribe
    
    private void Subscribe()
    {
        eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnectionEvent);
    }

    private void OnDeviceLostConnectionEvent(DeviceLostConnectionEvent @event)
    {
        // Closes the popup without saving. Input typed so far is dropped, because only the save
        // path writes into currentSupplier.
        CloseDialog();
    }
    
    #endregion 

    #region Icons

    public string TitleIcon => GetIcon("plus_323743.svg");
    public string BackIcon => GetIcon("arrow_left_9095A1.svg");
    public string OkIcon => GetIcon("check_584600.svg");

    #endregion

    #region Texts

    /// <summary>
    /// Localized strings are read from the resources on every get, so bindings receive the current
    /// text whenever they read.
    /// </summary>
    public string Title => Languages.Resources.EditSupplier;
    public string BackText => Languages.Resources.Back;
    public string OkText => Languages.Resources.OK;

    public string DeleteThisSupplierText => Languages.Resources.DeleteThisSupplier;
    public string NameText => Languages.Resources.Name;
    public string CompanyNameText => Languages.Resources.CompanyName;
    public string AddressText => Languages.Resources.Address;
    public string CityText => Languages.Resources.City;
    public string CountryText => Languages.Resources.Country;
    public string PostalCodeText => Languages.Resources.PostalCode;
    public string PhoneNumberText => Languages.Resources.PhoneNumber;
    public string EmailText => Languages.Resources.Email;
    public string FaxText => Languages.Resources.Fax;

    #endregion

    #region Fields

    public string Name
    {
        get => _name;
        set
        {
            // The equality check skips redundant events, so InitializeProperties raises nothing
            // for fields that already hold the same value.
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged();
                // Every input re-queries OK, because CanSave depends on Name, Email and
                // HasAnyChanges, which reads all fields.
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string CompanyName
    {
        get => _companyName; 
        set
        {
            if(_companyName != value)
            {
                _companyName = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string Address
    {
        get => _streetAddress;
        set
        {
            if(_streetAddress != value)
            {
                _streetAddress = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string City
    {
        get => _city; 
        set
        {
            if(_city != value)
            {
                _city = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string Country
    {
        get => _country;
        set
        {
            if(_country != value)
            {
                _country = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string PostalCode
    {
        get => _postalCode;
        set
        {
            if(_postalCode != value)
            {
                _postalCode = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string PhoneNumber
    {
        get => _phoneNumber; 
        set
        {
            if(_phoneNumber != value)
            {
                _phoneNumber = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string Email
    {
        get => _email; 
        set
        {
            if(_email != value)
            {
                _email = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    public string Fax
    {
        get => _fax; 
        set
        {
            if(_fax != value)
            {
                _fax = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }

    #endregion 

    #region HasChanged

    /// <summary>
    /// True when at least one field differs from the stored supplier. Clearing an optional field
    /// to blank counts as a change; a blank name does not.
    /// </summary>
    public bool HasAnyChanges => NameHasChanged()
                                 || CompanyNameHasChanged()
                                 || AddressHasChanged()
                                 || CountryHasChanged()
                                 || CityHasChanged()
                                 || PostalCodeHasChanged()
                                 || PhoneNumberHasChanged()
                                 || EmailHasChanged()
                                 || FaxHasChanged();

    /// <summary>
    /// Comparison is ordinal and case-sensitive: stored "Acme" against typed "acme" or "Acme "
    /// counts as a change. The whitespace test runs first, so currentSupplier is only dereferenced
    /// for a non-blank name.
    /// </summary>
    private bool NameHasChanged()
    {
        return !string.IsNullOrWhiteSpace(Name) && Name != currentSupplier.Name;
    }
    
    private bool CompanyNameHasChanged()
    {
        // Null and empty differ here. A stored null against an input cleared to "" counts as a
        // change, and that alone can enable OK.
        return CompanyName != currentSupplier.CompanyName;
    }
    
    private bool AddressHasChanged()
    {
        return Address != currentSupplier.Address;
    }
    
    private bool CountryHasChanged()
    {
        return Country != currentSupplier.Country;
    }
    
    private bool CityHasChanged()
    {
        return City != currentSupplier.City;
    }
    
    private bool PostalCodeHasChanged()
    {
        return PostalCode != currentSupplier.PostalCode;
    }
    
    private bool PhoneNumberHasChanged()
    {
        return PhoneNumber != currentSupplier.PhoneNumber;
    }
    
    private bool EmailHasChanged()
    {
        return Email != currentSupplier.Email;
    }
    
    private bool FaxHasChanged()
    {
        return Fax != currentSupplier.Fax;
    }
    
    #endregion

    #region Commands
  
    /// <summary>
    /// Commands are created lazily and cached, so the view and the property setters always use the
    /// same OK instance. NotifyCanExecuteChanged on a newly created command would not reach the
    /// bound button, and the toolkit calls CanSave when OK is queried afterwards.
    /// </summary>
    public IRelayCommand Close => _close ??= new RelayCommand(ClosePopup);
    public IRelayCommand OK => _ok ??= new RelayCommand(SaveSupplierAsync, CanSave);

    public ICommand Delete => _delete ??= new RelayCommand(ConfirmDelete);
    
    private void ClosePopup()
    {
        CloseDialog();
    }
    
    #endregion

    #region Page Initialization

    #region Show

    /// <summary>
    /// Explicit interface member, reachable only through IEditSupplierDialog. Properties are filled
    /// before the popup appears, so the view opens with the supplier's values and OK already
    /// evaluated.
    /// </summary>
    void IEditSupplierDialog.Show(Supplier supplier)
    {
        InitializeProperties(supplier);

        userInteraction.ShowPopup(this);
    }

    #endregion 

    private void InitializeProperties(Supplier supplier)
    {
        // Must come before the setters below, because each setter re-queries OK and CanSave
        // compares the inputs against currentSupplier.
        currentSupplier = supplier;
        Name = currentSupplier.Name;
        CompanyName = currentSupplier.CompanyName;
        Address = currentSupplier.Address;
        Country = currentSupplier.Country;
        City = currentSupplier.City;
        PostalCode = currentSupplier.PostalCode;
        PhoneNumber = currentSupplier.PhoneNumber;
        Email = currentSupplier.Email;
        Fax = currentSupplier.Fax;
    }

    #endregion
    
    #region CanSave

    /// <summary>
    /// OK is enabled only when three conditions hold: the name is non-blank, the email is empty or
    /// passes EmailValidator, and at least one field differs from the stored supplier. Example: the
    /// name "Acme" is unchanged and a stored email is cleared to "". Validation is skipped, the
    /// email counts as changed, and the result is true.
    /// </summary>
    private bool CanSave()
    {
        if(string.IsNullOrWhiteSpace(Name))
        {
            return false;
        }
        // IsNullOrEmpty, not IsNullOrWhiteSpace: an email made only of spaces goes to the
        // validator rather than being treated as absent.
        if(!string.IsNullOrEmpty(Email) && !IsEmailValid())
        {
            return false;
        }
        if(HasAnyChanges)
        {
            return true;
        }
            
        return false;
    }

    #region IsEmailValid

    private bool IsEmailValid()
    {
        return EmailValidator.IsValid(Email);
    }

    #endregion

    #endregion

    #region SaveSupplier

    /// <summary>
    /// Returns at once. The save runs on a new thread, while the calling thread only opens the
    /// waiting dialog.
    /// </summary>
    private void SaveSupplierAsync()
    {
        Log.Debug("Starting to edit supplier...");
        
        var newThread = new Thread(TrySaveSupplier);
        newThread.Start();
        
        ShowWaiting();
    }

    /// <summary>
    /// Runs on the worker thread in a fixed order: copy the inputs into currentSupplier, save,
    /// close the waiting dialog and the popup, show success, then publish. Listeners therefore only
    /// hear of edits the service accepted. UpdateCurrentSupplier runs before Save, so if Save
    /// throws, currentSupplier already holds the edited values.
    /// </summary>
    private void TrySaveSupplier()
    {
        try
        {
            UpdateCurrentSupplier();
            SaveSupplier();
            CloseWaiting();
            // Goes through the dispatcher because this method runs off the UI thread.
            CloseDialogFromNonUIThread();
            ShowSaveSucceedMessage();
            PublishSupplierEditedEvent(currentSupplier);
        }
        catch(DomainException exception)
        {
            // DomainException has to be caught before Exception. Its own message is shown to the
            // user, while any other exception is shown only as a localized generic message and its
            // details go to the log.
            CloseWaiting();
            CloseDialogFromNonUIThread();
            
            Log.Critical("Domain error occurred when saving supplier info", exception.Message);
            
            Log.Critical(exception, true);
            
            ShowExceptionOnDialog(exception);
        }
        catch(Exception exception)
        {
            CloseWaiting();
            CloseDialogFromNonUIThread();
            
            Log.Critical("Error occurred when saving supplier info", exception.Message);
            
            Log.Critical(exception, true);
            
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnSavingSupplier));
        }
    }

    /// <summary>
    /// Copies every input back, unchanged ones included, into the instance that is then saved and
    /// published.
    /// </summary>
    private void UpdateCurrentSupplier()
    {
        currentSupplier.Name = Name;
        currentSupplier.CompanyName = CompanyName;
        currentSupplier.Address = Address;
        currentSupplier.City = City;
        currentSupplier.Country = Country;
        currentSupplier.PostalCode = PostalCode;
        currentSupplier.PhoneNumber = PhoneNumber;
        currentSupplier.Email = Email;
        currentSupplier.Fax = Fax;
    }
    
    private void SaveSupplier()
    {
        supplierService.Save(currentSupplier);
    }
    
    private void ShowSaveSucceedMessage()
    {
        userInteraction.ShowMessageDialog(Languages.Resources.Success, Languages.Resources.SupplierEdited);
    }

    /// <summary>
    /// The parameter shadows the field of the same name; the caller passes that field.
    /// </summary>
    private void PublishSupplierEditedEvent(Supplier currentSupplier)
    {
        eventAggregator.Publish(new SupplierEditedEvent(currentSupplier));
    }

    #endregion
    
    #region DeleteSupplier

    /// <summary>
    /// Filled lazily by the command properties, so each command is created once per instance.
    /// </summary>
    private IRelayCommand? _close;
    private IRelayCommand? _ok;
    private ICommand? _delete;
    
    /// <summary>
    /// Only asks the user. The delete itself happens in DeleteIfRequired, when IUserInteraction
    /// calls back with the answer.
    /// </summary>
    private void ConfirmDelete()
    {
        Log.Debug($"Confirming delete for supplier '{currentSupplier.Name}'");
        
        userInteraction.Confirm(title: Languages.Resources.ConfirmDelete,
                                message: Languages.Resources.ConfirmDeleteSupplierMessage,
                                onConfirm: DeleteIfRequired);
    }

    private void DeleteIfRequired(bool confirmed)
    {
        // A false answer leaves the popup open and the supplier untouched.
        if(confirmed)
        {
            Log.Debug($"Delete confirmed for supplier '{currentSupplier.Name}'");
            
            DeleteSupplier();
        }
        else
        {
            Log.Debug($"Delete canceled for supplier '{currentSupplier.Name}'");
            
            // Do nothing
        }
    }
    
    /// <summary>
    /// Same threading pattern as saving: the work runs on a new thread, and the waiting dialog
    /// opens on the calling thread.
    /// </summary>
    private void DeleteSupplier()
    {
        Log.Debug($"Starting to delete supplier '{currentSupplier.Name}'...");

        var newThread = new Thread(TryDeleteSupplier);
        newThread.Start();
        
        ShowWaiting();
    }

    /// <summary>
    /// The event is published only after Delete returns, so SuppliersViewModel removes the row only
    /// after a successful delete. Unlike the save path, the error is shown before the popup closes,
    /// and only the message text is logged.
    /// </summary>
    private void TryDeleteSupplier()
    {
        try
        {
            Log.Debug("Trying to delete supplier " + currentSupplier.Name);
            supplierService.Delete(currentSupplier);
            Log.Debug("Supplier deleted successfully");
            
            CloseWaiting();
            CloseDialogFromNonUIThread();
            
            ShowDeleteSucceedMessage();
            
            PublishSupplierDeletedEvent(currentSupplier);
        }
        catch(DomainException exception)
        {
            CloseWaiting();
            
            Log.Critical("Domain error occurred on delete supplier", exception.Message);
            
            ShowExceptionOnDialog(exception);
            
            CloseDialogFromNonUIThread();
        }
        catch(Exception exception)
        {
            CloseWaiting();
            
            Log.Critical("Error occurred on delete supplier", exception.Message);
            
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnDeletingSupplier));
            
            CloseDialogFromNonUIThread();
        }
    }

    private void ShowDeleteSucceedMessage()
    {
        userInteraction.ShowMessageDialog(Languages.Resources.Success, Languages.Resources.SupplierDeleted);
    }

    private void PublishSupplierDeletedEvent(Supplier supplier)
    {
        eventAggregator.Publish(new SupplierDeletedEvent(supplier));
    }

    #endregion

    #region Show & Close

    /// <summary>
    /// DispatcherInvoke moves CloseDialog onto the UI thread. The worker methods call this instead
    /// of CloseDialog directly.
    /// </summary>
    private void CloseDialogFromNonUIThread()
    {
        userInteraction.DispatcherInvoke(CloseDialog);
    }

    private void ShowWaiting()
    {
        userInteraction.ShowWaitingDialog();
    }

    private void CloseWaiting()
    {
        userInteraction.CloseWaitingDialogIfOpened();
    }
    
    private void ShowExceptionOnDialog(Exception ex)
    {
        userInteraction.ShowErrorMessageDialog(ex);
    }

    /// <summary>
    /// Wraps a localized text in a plain Exception, so the error dialog receives that text instead
    /// of the original exception's message.
    /// </summary>
    private static Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        return new Exception(message);
    }

    #endregion
}

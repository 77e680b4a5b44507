/*
 * Backs a popup for creating a supplier. Show clears every input, the user fills them in, and OK
 * builds a Supplier from the inputs. The supplier is saved on a worker thread while a waiting
 * dialog is shown. On success the popup closes, a success message appears and SupplierAddedEvent
 * carries the new supplier to listeners. On failure the error is shown and the popup closes as
 * well. Each Show resets the inputs, so one instance can be shown repeatedly, and a
 * DeviceLostConnectionEvent closes the popup without saving.
 */
#region Usings

using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Domain.Application.Services;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Helpers;

#endregion

namespace Presentation.ViewModel.ViewModels;

public class NewSupplierDialogViewModel : DialogViewModel, INewSupplierDialog
{
    private readonly ISupplierService supplierService;
    private readonly IUserInteraction userInteraction;
    private readonly IEventAggregator eventAggregator;

    private string _name;
    private string _companyName;
    private string _streetAddress;
    private string _city;
    private string _country;
    private string _postalCode;
    private string _phoneNumber;
    private string _email;
    private string _fax;
    private IRelayCommand? _close;
    private IRelayCommand? _ok;

    public NewSupplierDialogViewModel(
        ISupplierService supplierService,
        IUserInteraction userInteraction,
        IEventAggregator eventAggregator)
    {
        this.supplierService = supplierService ?? throw new ArgumentNullException(nameof(supplierService));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

        // Subscribed once per instance, so repeated Show calls add no extra handlers.
        Subscribe();
    }
    
    #region Subscribe
    
    private void Subscribe()
    {
        eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnectionEvent);
    }

    private void OnDeviceLostConnectionEvent(DeviceLostConnectionEvent @event)
    {
        CloseDialog();
    }

    #endregion 

    #region Icons

    public string TitleIcon => GetIcon("plus_323743.svg");
    public string BackIcon => GetIcon("arrow_left_9095A1.svg");
    public string OkIcon => GetIcon("check_584600.svg");

    #endregion

    #region Texts

    public string Title => Languages.Resources.NewSupplier;
    public string BackText => Languages.Resources.Back;
    public string OkText => Languages.Resources.OK;
    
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

    /// <summary>
    /// Only Name and Email re-query OK. CanSave depends on nothing else, because once Name is
    /// non-blank HasAnyChanges is already true.
    /// </summary>
    public string Name
    {
        get => _name;
        set
        {
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged();
                OK.NotifyCanExecuteChanged();
            }
        }
    }
    

    /// <summary>
    /// Changing this value cannot change CanSave, so OK is not re-queried.
    /// </summary>
    public string CompanyName
    {
        get => _companyName;
        set
        {
            if (_companyName != value)
            {
                _companyName = value;
                OnPropertyChanged();
            }
        }
    }
    

    public string Address
    {
        get => _streetAddress;
        set
        {
            if (_streetAddress != value)
            {
                _streetAddress = value;
                OnPropertyChanged();
            }
        }
    }
    

    public string City
    {
        get => _city;
        set
        {
            if (_city != value)
            {
                _city = value;
                OnPropertyChanged();
            }
        }
    }
    

    public string Country
    {
        get => _country;
        set
        {
            if (_country != value)
            {
                _country = value;
                OnPropertyChanged();
            }
        }
    }
    

    public string PostalCode
    {
        get => _postalCode;
        set
        {
            if (_postalCode != value)
            {
                _postalCode = value;
                OnPropertyChanged();
            }
        }
    }
    

    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            if (_phoneNumber != value)
            {
                _phoneNumber = value;
                OnPropertyChanged();
            }
        }
    }
    

    public string Email
    {
        get => _email;
        set
        {
            if (_email != value)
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
            if (_fax != value)
            {
                _fax = value;
                OnPropertyChanged();
            }
        }
    }
    #endregion 

    #region Commands

    public IRelayCommand Close => _close ??= new RelayCommand(ClosePopup);
    public IRelayCommand OK => _ok ??= new RelayCommand(SaveSupplierAsync, CanSave);
    
    #endregion

    #region HasChanged

    /// <summary>
    /// There is no stored supplier to compare against, so "changed" means "holds non-whitespace
    /// text".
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
    /// Whitespace counts as empty: a name of "   " is not a change.
    /// </summary>
    private bool NameHasChanged()
    {
        return !string.IsNullOrWhiteSpace(Name);
    }
    
    private bool CompanyNameHasChanged()
    {
        return !string.IsNullOrWhiteSpace(CompanyName);
    }
    
    private bool AddressHasChanged()
    {
        return !string.IsNullOrWhiteSpace(Address);
    }

    private bool CountryHasChanged()
    {
        return !string.IsNullOrWhiteSpace(Country);
    }

    private bool CityHasChanged()
    {
        return !string.IsNullOrWhiteSpace(City);
    }

    private bool PostalCodeHasChanged()
    {
        return !string.IsNullOrWhiteSpace(PostalCode);
    }

    private bool PhoneNumberHasChanged()
    {
        return !string.IsNullOrWhiteSpace(PhoneNumber);
    }

    private bool EmailHasChanged()
    {
        return !string.IsNullOrWhiteSpace(Email);
    }

    private bool FaxHasChanged()
    {
        return !string.IsNullOrWhiteSpace(Fax);
    }
    
    #endregion

    #region Page Initialization

    #region Show

    /// <summary>
    /// Explicit interface member, reached through INewSupplierDialog. Inputs are reset before the
    /// popup opens, so a second Show does not display the previous entry.
    /// </summary>
    void INewSupplierDialog.Show()
    {
        InitializeProperties();

        userInteraction.ShowPopup(this);
    }

    #endregion 

    private void InitializeProperties()
    {
        // The setters skip values equal to the current one. On the first Show every field goes
        // from null to empty; on later Shows only fields the user had typed into raise
        // PropertyChanged.
        Name = string.Empty;
        CompanyName = string.Empty;
        Address = string.Empty;
        Country = string.Empty;
        City = string.Empty;
        PostalCode = string.Empty;
        PhoneNumber = string.Empty;
        Email = string.Empty;
        Fax = string.Empty;
    }

    #endregion
    
    #region CanSave

    /// <summary>
    /// Effectively: the name is non-blank and the email is empty or valid. The HasAnyChanges branch
    /// is always true when reached, since NameHasChanged repeats the non-blank test just passed.
    /// Example: Name "Acme" with Email "" gives true; Name " " with everything else filled gives
    /// false.
    /// </summary>
    private bool CanSave()
    {
        if(string.IsNullOrWhiteSpace(Name))
        {
            return false;
        }
        // An email made of spaces is not empty, so it goes to the validator.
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
    /// Returns immediately. The save runs on a new thread while the calling thread opens the
    /// waiting dialog.
    /// </summary>
    private void SaveSupplierAsync()
    {
        Log.Debug("Starting to add supplier...");
        
        var newThread = new Thread(TrySaveSupplier);
        newThread.Start();
        
        ShowWaiting();
    }

    /// <summary>
    /// Runs on the worker thread and reads the input properties there. The event is published last,
    /// after the service accepted the supplier and the popup closed, so the list only receives
    /// saved suppliers. On errors, the message is shown before the popup is closed.
    /// </summary>
    private void TrySaveSupplier()
    {
        try
        {
            // CreateNew takes the inputs in its own parameter order, with City before Country.
            var newSupplier = Supplier.CreateNew(Name, CompanyName, Address, City, Country, PostalCode, PhoneNumber,
                Email, Fax);
            
            SaveSupplier(newSupplier);
            CloseWaiting();
            CloseDialogFromNonUIThread();
            
            ShowSaveSucceedMessage();
            
            PublishSupplierEditedEvent(newSupplier);
        }
        catch(Domain.Exceptions.DomainException exception)
        {
            // DomainException messages reach the user unchanged. Other exceptions are replaced by
            // a localized generic message below.
            CloseWaiting();
            Log.Critical("Domain error occurred when saving supplier info", exception.Message);
            Log.Critical(exception, true);
            
            ShowExceptionOnDialog(exception);
            CloseDialogFromNonUIThread();
        }
        catch(Exception e)
        {
            CloseWaiting();
            Log.Critical("Error occurred when saving supplier info", e.Message);
            Log.Critical(e, true);
            
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnSavingSupplier));
            CloseDialogFromNonUIThread();
        }
    }

    private void SaveSupplier(Supplier supplier)
    {
        supplierService.Save(supplier);
    }

    /// <summary>
    /// Publishes SupplierAddedEvent, on which SuppliersViewModel appends the supplier to its list.
    /// </summary>
    private void PublishSupplierEditedEvent(Supplier supplier)
    {
        eventAggregator.Publish(new SupplierAddedEvent(supplier));
    }

    /// <summary>
    /// Marshals CloseDialog onto the UI thread, because TrySaveSupplier calls this from the worker
    /// thread.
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

    private void ShowSaveSucceedMessage()
    {
        userInteraction.ShowMessageDialog(Languages.Resources.Success, Languages.Resources.SupplierAdded);
    }

    private void ShowExceptionOnDialog(Exception ex)
    {
        userInteraction.ShowErrorMessageDialog(ex);
    }

    /// <summary>
    /// The localized text becomes the message of a plain Exception, so the error dialog receives it
    /// instead of the original exception's message.
    /// </summary>
    private static Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        return new Exception(message);
    }

    private void ClosePopup()
    {
        CloseDialog();
    }

    #endregion
}

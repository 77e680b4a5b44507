/*
 * Backs an edit-operator popup: Show copies an Operator's fields into bindable properties, and
 * each edit re-evaluates whether OK may run by comparing those properties with the operator kept
 * in currentOperator. OK and Delete each start the service call on a new background thread while
 * the caller shows a waiting dialog. The worker then closes the waiting dialog, closes this dialog
 * through the dispatcher, reports success or the error, and on success publishes an edited or
 * deleted event. A DeviceLostConnectionEvent closes the dialog whenever it arrives.
 */
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Threading;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels;

public class EditOperatorDialogViewModel : DialogViewModel, IEditOperatorDialog
{
  private readonly IOperatorService operatorService;
  private readonly IUserInteraction userInteraction;
  private readonly IEventAggregator eventAggregator;
  /// <summary>
  /// The operator passed to Show. The change checks compare against it, and save and delete write
  /// to it or act on it, so Show must run before any of them.
  /// </summary>
  private Operator currentOperator;

  public EditOperatorDialogViewModel(IOperatorService operatorService, IUserInteraction userInteraction, IEventAggregator eventAggregator)
  {
    this.operatorService = operatorService ?? throw new ArgumentNullException(nameof(operatorService));
    this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
    this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

    // The handler calls CloseDialog whenever the event arrives, with no check that the dialog is
    // currently open.
    Subscribe();
  }

  private void Subscribe()
  {
    eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnectionEvent);
  }

  private void OnDeviceLostConnectionEvent(DeviceLostConnectionEvent @event)
  {
    CloseDialog();
  }

  public string TitleIcon => GetIcon("plus_323743.svg");

  public string BackIcon => GetIcon("arrow_left_9095A1.svg");

  public string OkIcon => GetIcon("check_584600.svg");
  
  public string Title => Presentation.ViewModel.Languages.Resources.EditOperator;
  public string BackText => Presentation.ViewModel.Languages.Resources.Back;
  public string OkText => Presentation.ViewModel.Languages.Resources.OK;
  public string DeleteThisOperatorText => Presentation.ViewModel.Languages.Resources.DeleteThisOperator;
  public string NameText => Presentation.ViewModel.Languages.Resources.Name;
  public string CompanyNameText => Presentation.ViewModel.Languages.Resources.CompanyName;
  public string AddressText => Presentation.ViewModel.Languages.Resources.Address;
  public string CityText => Presentation.ViewModel.Languages.Resources.City;
  public string CountryText => Presentation.ViewModel.Languages.Resources.Country;
  public string PostalCodeText => Presentation.ViewModel.Languages.Resources.PostalCode;
  public string PhoneNumberText => Presentation.ViewModel.Languages.Resources.PhoneNumber;
  public string EmailText => Presentation.ViewModel.Languages.Resources.Email;
  public string FaxText => Presentation.ViewModel.Languages.Resources.Fax;

  private string _name;

  public string Name
  {
    get => _name;
    set
    {
      // Ordinal string equality, so assigning the same text again raises nothing and leaves OK's
      // enabled state as it was.
      if (_name != value)
      {
        _name = value;
        OnPropertyChanged(nameof(Name));
        // Name and Email are the only fields that CanSave checks directly, but every field's setter
        // refreshes OK because HasAnyChanges reads all of them.
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _companyName;

  public string CompanyName
  {
    get => _companyName;
    set
    {
      if (_companyName != value)
      {
        _companyName = value;
        OnPropertyChanged(nameof(CompanyName));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _address;

  public string Address
  {
    get => _address;
    set
    {
      if (_address != value)
      {
        _address = value;
        OnPropertyChanged(nameof(Address));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _city;

  public string City
  {
    get => _city;
    set
    {
      if (_city != value)
      {
        _city = value;
        OnPropertyChanged(nameof(City));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _country;

  public string Country
  {
    get => _country;
    set
    {
      if (_country != value)
      {
        _country = value;
        OnPropertyChanged(nameof(Country));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _postalCode;

  public string PostalCode
  {
    get => _postalCode;
    set
    {
      if (_postalCode != value)
      {
        _postalCode = value;
        OnPropertyChanged(nameof(PostalCode));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _phoneNumber;

  public string PhoneNumber
  {
    get => _phoneNumber;
    set
    {
      if (_phoneNumber != value)
      {
        _phoneNumber = value;
        OnPropertyChanged(nameof(PhoneNumber));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _email;

  public string Email
  {
    get => _email;
    set
    {
      if (_email != value)
      {
        _email = value;
        OnPropertyChanged(nameof(Email));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  private string _fax;

  public string Fax
  {
    get => _fax;
    set
    {
      if (_fax != value)
      {
        _fax = value;
        OnPropertyChanged(nameof(Fax));
        OK.NotifyCanExecuteChanged();
      }
    }
  }

  /// <summary>
  /// Clearing an optional field counts as a change, so blanking the fax alone enables OK. A blank
  /// name never counts as a change.
  /// </summary>
  public bool HasAnyChanges
  {
    get
    {
      // Each check uses plain !=, so null and an empty string differ: a stored Fax of null and a
      // Fax box set to "" counts as a change.
      return
        NameHasChanged() || CompanyNameHasChanged() || AddressHasChanged() || CountryHasChanged() ||
        CityHasChanged() || PostalCodeHasChanged() || PhoneNumberHasChanged() || EmailHasChanged() || FaxHasChanged();
    }
  }

  private bool NameHasChanged()
  {
    // Example: stored Name "Ann", typed "  " gives false, because whitespace fails the first test
    // before any comparison is made.
    return !string.IsNullOrWhiteSpace(Name) && Name != currentOperator.Name;
  }

  private bool CompanyNameHasChanged()
  {
    return CompanyName != currentOperator.CompanyName;
  }

  private bool AddressHasChanged()
  {
    return Address != currentOperator.Address;
  }

  private bool CountryHasChanged()
  {
    return Country != currentOperator.Country;
  }

  private bool CityHasChanged()
  {
    return City != currentOperator.City;
  }

  private bool PostalCodeHasChanged()
  {
    return PostalCode != currentOperator.PostalCode;
  }

  private bool PhoneNumberHasChanged()
  {
    return PhoneNumber != currentOperator.PhoneNumber;
  }

  private bool EmailHasChanged()
  {
    return Email != currentOperator.Email;
  }

  private bool FaxHasChanged()
  {
    return Fax != currentOperator.Fax;
  }

  private IRelayCommand _close;
  /// <summary>
  /// Commands are built on first read and reused, so the view and the setters'
  /// NotifyCanExecuteChanged calls reach the same instance.
  /// </summary>
  public IRelayCommand Close => _close ?? (_close = new RelayCommand(ClosePopup));

  private IRelayCommand _ok;
  /// <summary>
  /// CanSave is re-queried whenever a property setter calls NotifyCanExecuteChanged on this
  /// command.
  /// </summary>
  public IRelayCommand OK => _ok ?? (_ok = new RelayCommand(SaveOperatorAsync, CanSave));

  private ICommand _delete;

  public ICommand Delete
  {
    get
    {
      if (_delete == null)
        _delete = new RelayCommand(ConfirmDelete);
      return _delete;
    }
  }

  private void ClosePopup()
  {
    CloseDialog();
  }

  void IEditOperatorDialog.Show(Operator @operator)
  {
    // The properties are filled before ShowPopup, so the popup opens already showing the
    // operator's values.
    InitializeProperties(@operator);

    userInteraction.ShowPopup(this);
  }

  private void InitializeProperties(Operator @operator)
  {
    // Assigned before the setters run, because each setter calls OK.NotifyCanExecuteChanged, which
    // can lead into CanSave and HasAnyChanges reading currentOperator.
    currentOperator = @operator;

    Name = currentOperator.Name;
    CompanyName = currentOperator.CompanyName;
    Address = currentOperator.Address;
    Country = currentOperator.Country;
    City = currentOperator.City;
    PostalCode = currentOperator.PostalCode;
    PhoneNumber = currentOperator.PhoneNumber;
    Email = currentOperator.Email;
    Fax = currentOperator.Fax;
  }

  private bool CanSave()
  {
    // The checks run in order: a blank name fails first, then a non-empty email must pass
    // EmailValidator, while an empty email skips validation. Example: Name "Ann", an Email that
    // fails validation and a changed Fax gives false despite the change.
    if (string.IsNullOrWhiteSpace(Name))
      return false;
    if (!string.IsNullOrEmpty(Email) && !IsEmailValid())
      return false;
    if (HasAnyChanges)
      return true;
    return false;
  }

  private bool IsEmailValid()
  {
    return EmailValidator.IsValid(Email);
  }

  private void SaveOperatorAsync()
  {
    Log.Debug("Starting to edit operator...", "");
    // TrySaveOperator runs on this new thread rather than the UI thread, which is why it closes
    // the dialog through the dispatcher.
    Thread saveOperatorThread = new Thread(TrySaveOperator);
    saveOperatorThread.Start();
    ShowWaiting();
  }

  private void TrySaveOperator()
  {
    try
    {
      // The fields are copied into currentOperator before Save, so if Save throws, currentOperator
      // still holds the edited values.
      UpdateCurrentOperator();
      SaveOperator();

      // On success the waiting and edit dialogs close before the success message, and the edited
      // event goes out last, carrying the updated operator.
      CloseWaiting();
      CloseDialogFromNonUIThread();
      ShowSaveSucceedMessage();
      PublishOperatorEditedEvent(currentOperator);
    }
    catch (DomainException ex)
    {
      // Domain exceptions are shown with their own message. Any other exception is logged and then
      // replaced by the localized ErrorOnSavingOperator text.
      CloseWaiting();
      CloseDialogFromNonUIThread();
      Log.Critical("Domain error occurred when saving operator info", ex.Message);
      Log.Critical(ex, true);
      ShowExceptionOnDialog(ex);
    }
    catch (Exception ex)
    {
      CloseWaiting();
      CloseDialogFromNonUIThread();
      Log.Critical("Error occurred when saving operator info", ex.Message);
      Log.Critical(ex, true);
      ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Presentation.ViewModel.Languages.Resources.ErrorOnSavingOperator));
    }
  }

  private void UpdateCurrentOperator()
  {
    currentOperator.Name = Name;
    currentOperator.CompanyName = CompanyName;
    currentOperator.Address = Address;
    currentOperator.City = City;
    currentOperator.Country = Country;
    currentOperator.PostalCode = PostalCode;
    currentOperator.PhoneNumber = PhoneNumber;
    currentOperator.Email = Email;
    currentOperator.Fax = Fax;
  }

  private void SaveOperator()
  {
    operatorService.Save(currentOperator);
  }

  private void ShowSaveSucceedMessage()
  {
    userInteraction.ShowMessageDialog(Presentation.ViewModel.Languages.Resources.Success, Presentation.ViewModel.Languages.Resources.OperatorEdited);
  }

  private void PublishOperatorEditedEvent(Operator currentOperator)
  {
    eventAggregator.Publish(new OperatorEditedEvent(currentOperator));
  }

  private void ConfirmDelete()
  {
    Log.Debug("Confirming delete for operator '" + currentOperator.Name + "'", "");
    // DeleteIfRequired is passed as the callback, so the delete path continues only once the
    // confirmation reports its result.
    userInteraction.Confirm(Presentation.ViewModel.Languages.Resources.ConfirmDelete, Presentation.ViewModel.Languages.Resources.ConfirmDeleteOperatorMessage, DeleteIfRequired);
  }

  private void DeleteIfRequired(bool confirmed)
  {
    if (confirmed)
    {
      Log.Debug("Delete confirmed for operator '" + currentOperator.Name + "'", "");
      DeleteOperator();
    }
    else
    {
      Log.Debug("Delete canceled for operator '" + currentOperator.Name + "'", "");
    }
  }

  private void DeleteOperator()
  {
    Log.Debug("Starting to delete operator '" + currentOperator.Name + "'...", "");
    // This uses the same threading as save: the service call runs on a new thread, and the waiting
    // dialog is shown on the caller's thread.
    Thread deleteOperatorThread = new Thread(TryDeleteOperator);
    deleteOperatorThread.Start();
    ShowWaiting();
  }

  private void TryDeleteOperator()
  {
    try
    {
      Log.Debug("Trying to delete operator " + currentOperator.Name, "");
      
      operatorService.Delete(currentOperator);

      Log.Debug("Operator deleted successfully", "");

      CloseWaiting();
      CloseDialogFromNonUIThread();
      ShowDeleteSucceedMessage();
      // The deleted event is published after the success message, with the same operator instance
      // that was passed to Delete.
      PublishOperatorDeletedEvent(currentOperator);
    }
    catch (DomainException ex)
    {
      // Here the error is shown before the dialog is closed, the reverse of the save path, and
      // only the exception's message is logged.
      CloseWaiting();
      Log.Critical("Domain error occurred on delete operator", ex.Message);
      ShowExceptionOnDialog(ex);
      CloseDialogFromNonUIThread();
    }
    catch (Exception ex)
    {
      CloseWaiting();
      Log.Critical("Error occurred on delete operator", ex.Message);
      ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Presentation.ViewModel.Languages.Resources.ErrorOnDeletingOperator));
      CloseDialogFromNonUIThread();
    }
  }

  private void ShowDeleteSucceedMessage()
  {
    userInteraction.ShowMessageDialog(Presentation.ViewModel.Languages.Resources.Success, Presentation.ViewModel.Languages.Resources.OperatorDeleted);
  }

  private void PublishOperatorDeletedEvent(Operator @operator)
  {
    eventAggregator.Publish(new OperatorDeletedEvent(@operator));
  }

  private void CloseDialogFromNonUIThread()
  {
    // CloseDialog is run through the user-interaction dispatcher and not directly on the worker
    // thread that calls this method.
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

  private static Exception GetExceptionWithAdequateMessageToShow(string message)
  {
    // Builds a plain Exception carrying only the given text, so the error dialog shows that
    // message and none of the caught exception's details.
    return new Exception(message);
  }

}

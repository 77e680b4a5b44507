/*
 * Backs a popup for editing an existing client. Show copies the client's fields into bindable
 * properties, and every setter re-queries OK, so OK is enabled only when Contact is non-blank,
 * Email is empty or valid, and some field differs from the loaded client. OK and Delete each start
 * a worker thread that calls the client service while a waiting dialog is up. That thread closes
 * the waiting dialog and the popup, reports success or the error, and on success publishes
 * ClientEditedEvent or ClientDeletedEvent. currentClient is the shared state and must be set by
 * Show before the commands or HasAnyChanges are used.
 */
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Exceptions;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Threading;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Each Show call replaces currentClient and every field value, so one instance can be reused
    /// for different clients.
    /// </summary>
    public class EditClientDialogViewModel : DialogViewModel, IEditClientDialog
    {
        private readonly Domain.Application.Services.IClientService clientService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Set in InitializeProperties and read by each *HasChanged method. UpdateCurrentClient
        /// overwrites it, and it is then passed to Save, to Delete and to the published events.
        /// </summary>
        private Domain.Models.Client currentClient;

        private string _contact;
        private string _companyName;
        private string _address;
        private string _city;
        private string _country;
        private string _postalCode;
        private string _phoneNumber;
        private string _email;
        private string _fax;
        private string _comment;
        private IRelayCommand _close;
        private IRelayCommand _ok;

        /// <summary>
        /// Delete has no can-execute predicate, so nothing refreshes it; it is exposed as a plain
        /// ICommand.
        /// </summary>
        private ICommand _delete;

        public EditClientDialogViewModel(
            Domain.Application.Services.IClientService clientService, 
            IUserInteraction userInteraction,
            IEventAggregator eventAggregator)
        {
            this.clientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // The subscription is made once per instance, not per Show, so repeated Show calls add
            // no further handlers.
            Subscribe();
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnectionEvent);
        }

        private void OnDeviceLostConnectionEvent(DeviceLostConnectionEvent @event)
        {
            // Closes without saving. Edits left in the fields are overwritten by the next Show.
            CloseDialog();
        }

        #region UI stuff

        public string TitleIcon => ViewModel.GetIcon("plus_323743.svg");
        public string BackIcon => ViewModel.GetIcon("arrow_left_9095A1.svg");
        public string OkIcon => ViewModel.GetIcon("check_584600.svg");

        public string Title => Resources.EditClient;
        public string BackText => Resources.Back;
        public string OkText => Resources.OK;
        public string DeleteThisClientText => Resources.DeleteThisClient;

        public string ContactText => Resources.Contact;
        public string CompanyNameText => Resources.CompanyName;
        public string AddressText => Resources.Address;
        public string CityText => Resources.City;
        public string CountryText => Resources.Country;
        public string PostalCodeText => Resources.PostalCode;
        public string PhoneNumberText => Resources.PhoneNumber;
        public string EmailText => Resources.Email;
        public string FaxText => Resources.Fax;
        public string CommentText => Resources.Comment;

        public string Contact
        {
            get => _contact;
            set
            {
                // The equality guard means assigning an unchanged value raises neither
                // PropertyChanged nor a CanSave re-query.
                if (_contact != value)
                {
                    _contact = value;
                    OnPropertyChanged(nameof(Contact));

                    // Refreshing OK makes the view call CanSave again. Without it, the button
                    // would keep its old enabled state after typing.
                    OK.NotifyCanExecuteChanged();
                }
            }
        }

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

        public string Comment
        {
            get => _comment;
            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    OnPropertyChanged(nameof(Comment));

                    OK.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// True if at least one field differs from currentClient. Only a blank contact never counts
        /// as changed; clearing a saved Fax to "" does, so the removal can be saved.
        /// </summary>
        public bool HasAnyChanges => ContactHasChanged()
            || CompanyNameHasChanged()
            || AddressHasChanged()
            || CountryHasChanged()
            || CityHasChanged()
            || PostalCodeHasChanged()
            || PhoneNumberHasChanged()
            || EmailHasChanged()
            || FaxHasChanged()
            || CommentHasChanged();

        /// <summary>
        /// The null-or-whitespace test comes first, so a blank contact returns false before
        /// currentClient is read.
        /// </summary>
        private bool ContactHasChanged() => !string.IsNullOrWhiteSpace(Contact) &&
            Contact != currentClient.Contact;

        /// <summary>
        /// Plain string != is ordinal and case sensitive, and it treats null and "" as different. A
        /// saved null CompanyName with the field set to "" counts as a change, and so does "acme"
        /// against "Acme". The same holds for the comparisons below.
        /// </summary>
        private bool CompanyNameHasChanged() => CompanyName != currentClient.CompanyName;

        private bool AddressHasChanged() => Address != currentClient.Address;

        private bool CountryHasChanged() => Country != currentClient.Country;

        private bool CityHasChanged() => City != currentClient.City;

        private bool PostalCodeHasChanged() => PostalCode != currentClient.PostalCode;

        private bool PhoneNumberHasChanged() => PhoneNumber != currentClient.PhoneNumber;

        private bool EmailHasChanged() => Email != currentClient.Email;

        private bool FaxHasChanged() => Fax != currentClient.Fax;

        private bool CommentHasChanged() => Comment != currentClient.Comment;

        /// <summary>
        /// Created lazily on first read and cached. Closing leaves currentClient untouched.
        /// </summary>
        public IRelayCommand Close => _close ?? (_close = new RelayCommand(ClosePopup));

        /// <summary>
        /// CanSave is queried again only when a property setter calls NotifyCanExecuteChanged. Every
        /// field setter does this, so an edit to any field refreshes OK.
        /// </summary>
        public IRelayCommand OK => _ok ?? (_ok = new RelayCommand(SaveClientAsync, CanSave));

        /// <summary>
        /// Always executable, whatever the field values. It acts on currentClient rather than on
        /// the text in the form.
        /// </summary>
        public ICommand Delete => _delete ??= new RelayCommand(ConfirmDelete);

        private void ClosePopup()
        {
            CloseDialog();
        }

        #endregion

        void IEditClientDialog.Show(Client client)
        {
            // Fields are filled before the popup opens, so the view binds to the client's values.
            // Every field then equals currentClient, so HasAnyChanges is false and OK starts
            // disabled.
            InitializeProperties(client);
            userInteraction.ShowPopup(this);
        }

        private void InitializeProperties(Client client)
        {
            // Assigned before the setters run: each setter refreshes OK, and CanSave reads
            // currentClient through HasAnyChanges.
            currentClient = client;

            Contact = currentClient.Contact;
            CompanyName = currentClient.CompanyName;
            Address = currentClient.Address;
            Country = currentClient.Country;
            City = currentClient.City;
            PostalCode = currentClient.PostalCode;
            PhoneNumber = currentClient.PhoneNumber;
            Email = currentClient.Email;
            Fax = currentClient.Fax;
            Comment = currentClient.Comment;
        }

        /// <summary>
        /// Worked example: a client is loaded with Contact "Ann", Email "" and City "Rome".
        /// Changing City to "Roma" passes the Contact check, skips email validation and makes
        /// CityHasChanged true, so OK is enabled. Setting City back to "Rome" leaves no difference,
        /// so OK is disabled. Clearing Contact disables OK whatever else changed.
        /// </summary>
        private bool CanSave()
        {
            if (string.IsNullOrWhiteSpace(Contact)) return false;

            // Only a null or empty Email skips validation. A whitespace-only Email such as " " is
            // passed to EmailValidator.
            if (!string.IsNullOrEmpty(Email) && !IsEmailValid()) return false;

            if (HasAnyChanges) return true;

            return false;
        }

        private bool IsEmailValid() => Helpers.EmailValidator.IsValid(Email);


        /// <summary>
        /// Returns right after starting the worker thread. The UI thread then opens the waiting
        /// dialog, and the worker closes it once Save finishes or throws.
        /// </summary>
        private void SaveClientAsync()
        {
            Log.Debug("Starting to edit client...");

            var thread = new Thread(TrySaveClient);
            thread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Runs on the worker thread. The success message and the event are issued only after Save
        /// returns without throwing.
        /// </summary>
        private void TrySaveClient()
        {
            try
            {
                // The write-back happens before Save, so currentClient holds the edited values
                // whether Save succeeds or throws.
                UpdateCurrentClient();
                SaveClient();

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();

                // Published last, carrying the same currentClient object that was handed to Save.
                PublishClientEditedEvent(currentClient);
            }
            catch (DomainException ex)
            {
                CloseWaiting();
                CloseDialogFromNonUIThread();

                Log.Critical("Domain error occurred when saving client info", ex.Message);
                // The second call logs the exception object itself, flagged that the user is told
                // through the error dialog.
                Log.Critical(ex, isUserNotified: true);

                ShowExceptionOnDialog(ex);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                CloseDialogFromNonUIThread();

                Log.Critical("Error occurred when saving client info", ex.Message);
                Log.Critical(ex, isUserNotified: true);

                // Only the localized ErrorOnSavingClient text is shown; the technical details go
                // to the log alone.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingClient));
            }
        }

        /// <summary>
        /// Copies all ten fields. A new form field must be added here, in InitializeProperties and
        /// in HasAnyChanges, or it will not be saved, loaded or detected as changed.
        /// </summary>
        private void UpdateCurrentClient()
        {
            currentClient.Contact = Contact;
            currentClient.CompanyName = CompanyName;
            currentClient.Address = Address;
            currentClient.City = City;
            currentClient.Country = Country;
            currentClient.PostalCode = PostalCode;
            currentClient.PhoneNumber = PhoneNumber;
            currentClient.Email = Email;
            currentClient.Fax = Fax;
            currentClient.Comment = Comment;
        }

        private void SaveClient()
        {
            clientService.Save(currentClient);
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ClientEdited);
        }

        private void PublishClientEditedEvent(Client currentClient)
        {
            eventAggregator.Publish(new ClientEditedEvent(currentClient));
        }

        /// <summary>
        /// The answer comes back through the DeleteIfRequired callback, and only true starts the
        /// deletion.
        /// </summary>
        private void ConfirmDelete()
        {
            Log.Debug($"Confirming delete for client '{currentClient}'");

            userInteraction.Confirm(Resources.ConfirmDelete, Resources.ConfirmDeleteClientMessage, DeleteIfRequired);
        }

        private void DeleteIfRequired(bool confirmed)
        {
            // When the user cancels, the code only logs, and the popup stays open with its current
            // field values.
            if (confirmed)
            {
                Log.Debug($"Delete confirmed for client '{currentClient}'");

                DeleteClient();
            }
            else
            {
                Log.Debug($"Delete canceled for client '{currentClient}'");
            }
        }

        /// <summary>
        /// Follows the same pattern as SaveClientAsync: a worker thread for the service call and a
        /// waiting dialog on the calling thread.
        /// </summary>
        private void DeleteClient()
        {
            Log.Debug($"Starting to delete client '{currentClient}'...");

            var thread = new Thread(TryDeleteClient);
            thread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Runs on the worker thread. Its failure paths log only the message, not the exception
        /// object, and they show the error before closing the popup.
        /// </summary>
        private void TryDeleteClient()
        {
            try
            {
                Log.Debug($"Trying to delete client {currentClient}");

                clientService.Delete(currentClient);

                Log.Debug("Client deleted successfully");

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowDeleteSucceedMessage();

                // Reached only when Delete returned without throwing.
                PublishClientDeletedEvent(currentClient);
            }
            catch (DomainException ex)
            {
                CloseWaiting();

                Log.Critical("Domain error occurred on delete client", ex.Message);

                ShowExceptionOnDialog(ex);

                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical("Error occurred on delete client", ex.Message);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDeletingClient));

                CloseDialogFromNonUIThread();
            }
        }

        private void ShowDeleteSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ClientDeleted);
        }

        private void PublishClientDeletedEvent(Client client)
        {
            eventAggregator.Publish(new ClientDeletedEvent(client));
        }

        /// <summary>
        /// Called from the worker threads; DispatcherInvoke hands CloseDialog to the UI dispatcher.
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
        /// Wraps a localized resource text so the error dialog shows it instead of the caught
        /// exception's own message.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }
    }
}

/*
 * Backs a popup for adding a client. Show clears every field, and OK builds a client with
 * Client.CreateNew, saves it on a worker thread behind a waiting dialog and publishes
 * ClientAddedEvent. OK is enabled when Contact is non-blank and Email is empty or valid. A
 * non-blank Contact alone makes HasAnyChanges true, so the change check adds no further condition.
 * On failure the waiting dialog closes, the error is shown and the popup closes.
 */
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Exceptions;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Threading;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// No client object is kept between uses. All state lives in the ten string fields, which
    /// InitializeProperties resets on each Show.
    /// </summary>
    public class NewClientDialogViewModel : DialogViewModel, INewClientDialog
    {
        private readonly Domain.Application.Services.IClientService clientService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;

        private string _contact;
        private string _companyName;
        private string _streetAddress;
        private string _city;
        private string _country;
        private string _postalCode;
        private string _phoneNumber;
        private string _email;
        private string _fax;
        private string _comment;
        private IRelayCommand _close;
        private IRelayCommand _ok;

        public NewClientDialogViewModel(
            Domain.Application.Services.IClientService clientService, 
            IUserInteraction userInteraction,
            IEventAggregator eventAggregator)
        {
            this.clientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // Subscribed once per instance in the constructor, so a lost connection closes the
            // popup whenever it is open.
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

        #region UI stuff

        public string TitleIcon => ViewModel.GetIcon("plus_323743.svg");
        public string BackIcon => ViewModel.GetIcon("arrow_left_9095A1.svg");
        public string OkIcon => ViewModel.GetIcon("check_584600.svg");
        public string Title => Resources.NewClient;
        public string BackText => Resources.Back;
        public string OkText => Resources.OK;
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
                if (_contact != value)
                {
                    _contact = value;
                    OnPropertyChanged(nameof(Contact));

                    // Only the Contact, Email and Comment setters refresh OK. CanSave's result
                    // depends on Contact and Email alone, because HasAnyChanges is already true
                    // whenever Contact passes.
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
                    OnPropertyChanged(nameof(Address));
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
        /// Created lazily on first read and cached. Closing discards whatever was typed until the
        /// next Show clears it.
        /// </summary>
        public IRelayCommand Close => _close ?? (_close = new RelayCommand(ClosePopup));

        public IRelayCommand OK => _ok ?? (_ok = new RelayCommand(SaveClientAsync, CanSave));

        /// <summary>
        /// Here a "change" means a non-blank field, not a difference from saved data. Comment is
        /// not checked. Worked example: Contact "Ann" with every other field empty makes
        /// NameHasChanged true, so HasAnyChanges is true.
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

        private bool NameHasChanged() => !string.IsNullOrWhiteSpace(Contact);

        private bool CompanyNameHasChanged() => !string.IsNullOrWhiteSpace(CompanyName);

        private bool AddressHasChanged() => !string.IsNullOrWhiteSpace(Address);

        private bool CountryHasChanged() => !string.IsNullOrWhiteSpace(Country);

        private bool CityHasChanged() => !string.IsNullOrWhiteSpace(City);

        private bool PostalCodeHasChanged() => !string.IsNullOrWhiteSpace(PostalCode);

        private bool PhoneNumberHasChanged() => !string.IsNullOrWhiteSpace(PhoneNumber);

        private bool EmailHasChanged() => !string.IsNullOrWhiteSpace(Email);

        private bool FaxHasChanged() => !string.IsNullOrWhiteSpace(Fax);

        #endregion

        void INewClientDialog.Show()
        {
            InitializeProperties();
            // Fields are cleared before the popup opens, so the form never shows values from an
            // earlier use.
            userInteraction.ShowPopup(this);
        }

        /// <summary>
        /// Comment is reset here too, so text from an earlier use of this instance does not stay
        /// in the form.
        /// </summary>
        private void InitializeProperties()
        {
            // Each setter goes through its equality guard, so fields already "" raise nothing and
            // only fields still holding text notify. Contact is left empty, so the refreshed OK
            // ends disabled.
            Contact = string.Empty;
            CompanyName = string.Empty; ;
            Address = string.Empty; ;
            Country = string.Empty;
            City = string.Empty;
            PostalCode = string.Empty;
            PhoneNumber = string.Empty;
            Email = string.Empty;
            Fax = string.Empty;
            Comment = string.Empty;
        }

        /// <summary>
        /// Worked example: Contact "Ann" with Email "" enables OK, and Contact "Ann" with Email
        /// "ann@" depends on EmailValidator. Contact "  " disables OK whatever else is filled in.
        /// Once Contact passes, the HasAnyChanges check cannot return false.
        /// </summary>
        private bool CanSave()
        {
            if (string.IsNullOrWhiteSpace(Contact)) return false;

            // Only a null or empty Email skips validation. A whitespace-only value is still passed
            // to EmailValidator.
            if (!string.IsNullOrEmpty(Email) && !IsEmailValid()) return false;

            if (HasAnyChanges) return true;

            return false;
        }

        private bool IsEmailValid() => Helpers.EmailValidator.IsValid(Email);


        /// <summary>
        /// Returns after starting the worker thread. The waiting dialog opens on the calling
        /// thread, and the worker closes it.
        /// </summary>
        private void SaveClientAsync()
        {
            Log.Debug("Starting to add client...");

            var thread = new Thread(TrySaveClient);
            thread.Start();

            ShowWaiting();
        }

        private void TrySaveClient()
        {
            try
            {
                // The client is built on the worker thread from the current field values. An
                // exception from CreateNew goes to the same catch blocks as one from Save.
                var client = Domain.Models.Client.CreateNew(Contact, CompanyName, Address, City, Country, PostalCode,
                    PhoneNumber, Email, Fax, Comment);

                SaveClient(client);

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();
                // Publishes a ClientAddedEvent carrying the newly created client. It is reached
                // only when Save returned without throwing.
                PublishClientEditedEvent(client);
            }
            catch (DomainException ex)
            {
                Log.Critical("Domain error occurred when saving client info", ex.Message);
                Log.Critical(ex, isUserNotified: true);

                // In both failure paths the waiting dialog closes first, then the error is shown,
                // then the popup closes.
                CloseWaiting();
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred when saving client info", ex.Message);
                Log.Critical(ex, isUserNotified: true);

                CloseWaiting();
                // Other exceptions are replaced by the localized ErrorOnSavingClient text, and
                // their details go only to the log.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingClient));
                CloseDialogFromNonUIThread();
            }
        }

        private void SaveClient(Domain.Models.Client client)
        {
            clientService.Save(client);
        }

        private void PublishClientEditedEvent(Domain.Models.Client client)
        {
            eventAggregator.Publish(new ClientAddedEvent(client));
        }

        private void CloseDialogFromNonUIThread()
        {
            // Called from the worker thread; DispatcherInvoke hands CloseDialog to the UI
            // dispatcher.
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
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ClientAdded);
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            // Wraps a localized resource text so the error dialog shows it instead of the caught
            // exception's own message.
            return new Exception(message);
        }

        private void ClosePopup()
        {
            CloseDialog();
        }
    }
}

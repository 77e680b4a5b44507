/*
 * Backs two dialogs and a list for managing operators. NewOperatorDialogViewModel collects the
 * fields for a new operator and saves it through the operator service on a worker thread. After a
 * successful save it publishes OperatorAddedEvent. OperatorsViewModel fills its Operators
 * collection from the service when Load is called, then keeps that collection current from the
 * added, edited and deleted events on the event aggregator. Each OperatorViewModel wraps one
 * domain operator, derives the display name and company from it, and opens the edit dialog for it.
 */
using Common.Logging;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Collections.ObjectModel;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Single dialog instance that is reused: Show blanks every field before it opens the popup, so
    /// values from an earlier use do not carry over.
    /// </summary>
    public class NewOperatorDialogViewModel : DialogViewModel, INewOperatorDialog
    {
        private readonly Domain.Application.Services.IOperatorService operatorService;
        private readonly IUserInteraction userInteraction;
        private readonly Events.IEventAggregator eventAggregator;

        private string _name;
        private string _companyName;
        private string _streetAddress;
        private string _city;
        private string _country;
        private string _postalCode;
        private string _phoneNumber;
        private string _email;
        private string _fax;

        private CommunityToolkit.Mvvm.Input.IRelayCommand _close;
        private CommunityToolkit.Mvvm.Input.IRelayCommand _ok;

        #region Constructor

        public NewOperatorDialogViewModel(Domain.Application.Services.IOperatorService operatorService, IUserInteraction userInteraction, Events.IEventAggregator eventAggregator)
        {
            this.operatorService = operatorService ?? throw new ArgumentNullException(nameof(operatorService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            // From construction on, a DeviceLostConnectionEvent closes this dialog whether or not
            // it is open or a save is running.
            Subscribe();
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<Events.DeviceLostConnectionEvent>(OnDeviceLostConnectionEvent);
        }

        private void OnDeviceLostConnectionEvent(Events.DeviceLostConnectionEvent @event)
        {
            CloseDialog();
        }

        #endregion Constructor

        #region Attributes

        public string TitleIcon => GetIcon("plus_323743.svg");
        public string BackIcon => GetIcon("arrow_left_9095A1.svg");
        public string OkIcon => GetIcon("check_584600.svg");

        public string Title => Resources.NewOperator;
        public string BackText => Resources.Back;
        public string OkText => Resources.OK;
        public string NameText => Languages.Resources.Name;
        public string CompanyNameText => Resources.CompanyName;
        public string AddressText => Resources.Address;
        public string CityText => Resources.City;
        public string CountryText => Resources.Country;
        public string PostalCodeText => Resources.PostalCode;
        public string PhoneNumberText => Resources.PhoneNumber;
        public string EmailText => Resources.Email;
        public string FaxText => Resources.Fax;

        /// <summary>
        /// Name and Email feed CanSave, so their setters re-evaluate whether OK is enabled; the
        /// other fields only raise their own change notification.
        /// </summary>
        public string Name
        { get => _name; set { if (_name != value) { _name = value; OnPropertyChanged(nameof(Name)); OK.NotifyCanExecuteChanged(); } } }

        public string CompanyName
        { get => _companyName; set { if (_companyName != value) { _companyName = value; OnPropertyChanged(nameof(CompanyName)); } } }

        public string Address
        { get => _streetAddress; set { if (_streetAddress != value) { _streetAddress = value; OnPropertyChanged(nameof(Address)); } } }

        public string City
        { get => _city; set { if (_city != value) { _city = value; OnPropertyChanged(nameof(City)); } } }

        public string Country
        { get => _country; set { if (_country != value) { _country = value; OnPropertyChanged(nameof(Country)); } } }

        public string PostalCode
        { get => _postalCode; set { if (_postalCode != value) { _postalCode = value; OnPropertyChanged(nameof(PostalCode)); } } }

        public string PhoneNumber
        { get => _phoneNumber; set { if (_phoneNumber != value) { _phoneNumber = value; OnPropertyChanged(nameof(PhoneNumber)); } } }

        public string Email
        { get => _email; set { if (_email != value) { _email = value; OnPropertyChanged(nameof(Email)); OK.NotifyCanExecuteChanged(); } } }

        public string Fax
        { get => _fax; set { if (_fax != value) { _fax = value; OnPropertyChanged(nameof(Fax)); } } }

        /// <summary>
        /// Both commands are created on first access and then cached, so NotifyCanExecuteChanged in
        /// the setters always targets the same OK instance the view is bound to.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.IRelayCommand Close => _close ?? (_close = new CommunityToolkit.Mvvm.Input.RelayCommand(ClosePopup));

        public CommunityToolkit.Mvvm.Input.IRelayCommand OK => _ok ?? (_ok = new CommunityToolkit.Mvvm.Input.RelayCommand(SaveOperatorAsync, CanSave));

        #endregion Attributes

        #region Methods

        /// <summary>
        /// A blank or whitespace Name disables OK. An Email is validated only when it is non-empty:
        /// Name "Op1" with Email "" passes, while Name "Op1" with an Email that EmailValidator
        /// rejects fails.
        /// </summary>
        private bool CanSave()
        {
            if (string.IsNullOrWhiteSpace(Name))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Email) && !IsEmailValid())
            {
                return false;
            }
            if (HasAnyChanges)
            {
                return true;
            }

            return false;
        }

        private bool IsEmailValid()
        {
            return Helpers.EmailValidator.IsValid(Email);
        }

        /// <summary>
        /// Each *HasChanged check is true when its field holds non-whitespace text, so this is true
        /// as soon as any one field has content.
        /// </summary>
        public bool HasAnyChanges => NameHasChanged() || CompanyNameHasChanged() || AddressHasChanged() || CountryHasChanged() || CityHasChanged() || PostalCodeHasChanged() ||
            PhoneNumberHasChanged() || EmailHasChanged() || FaxHasChanged();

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

        /// <summary>
        /// The fields are reset before the popup is shown, so the view opens on empty values. Going
        /// from null to empty on first use raises change notifications, and the Name and Email
        /// setters refresh OK.
        /// </summary>
        void INewOperatorDialog.Show()
        {
            InitializeProperties();

            userInteraction.ShowPopup(this);
        }

        private void InitializeProperties()
        {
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

        /// <summary>
        /// The save runs on a new thread so the UI thread is free to show the waiting dialog right
        /// after the thread starts; TrySaveOperator closes that dialog on every path.
        /// </summary>
        private void SaveOperatorAsync()
        {
            Log.Debug($"Starting to add operator...");

            var saveThread = new Thread(TrySaveOperator);
            saveThread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Runs on the worker thread. On success the order is: close waiting, close the dialog
        /// through the dispatcher, show success, then publish OperatorAddedEvent so list views add
        /// the new operator. The event is published only after Save returns without throwing.
        /// </summary>
        private void TrySaveOperator()
        {
            try
            {
                Domain.Models.Operator @operator = Domain.Models.Operator.CreateNew(Name, CompanyName, Address, City, Country, PostalCode, PhoneNumber, Email, Fax);

                SaveOperator(@operator);

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();
                PublishOperatorEditedEvent(@operator);
            }
            catch (Domain.Exceptions.DomainException ex)
            {
                CloseWaiting();
                Log.Critical($"Domain error occurred when saving operator info", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical($"Error occurred when saving operator info", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingOperator));
                CloseDialogFromNonUIThread();
            }
        }

        private void SaveOperator(Domain.Models.Operator @operator)
        {
            operatorService.Save(@operator);
        }

        private void PublishOperatorEditedEvent(Domain.Models.Operator @operator)
        {
            eventAggregator.Publish(new Events.OperatorAddedEvent(@operator));
        }

        /// <summary>
        /// The dialog is closed through the dispatcher because this is called from the save thread,
        /// not the UI thread.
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
            userInteraction.ShowMessageDialog(Resources.Success, Resources.OperatorAdded);
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        private void ClosePopup()
        {
            CloseDialog();
        }

        #endregion Methods
    }

    /// <summary>
    /// Operators stays null until Load runs, and the added, edited and deleted handlers all
    /// dereference it, so Load must run before those events arrive.
    /// </summary>
    public class OperatorsViewModel : ViewModel
    {
        private readonly Domain.Application.Services.IOperatorService operatorService;
        private readonly INewOperatorDialog newOperatorDialog;
        private readonly IEditOperatorDialog editOperatorDialog;
        private readonly IUserInteraction userInteraction;
        private readonly Events.IEventAggregator eventAggregator;
        private string _selectedOperatorName;
        private ObservableCollection<OperatorViewModel> _operators;
        private OperatorViewModel _selectedOperator;

        private CommunityToolkit.Mvvm.Input.IRelayCommand _add;

        public OperatorsViewModel(Domain.Application.Services.IOperatorService operatorService, 
            INewOperatorDialog newOperatorDialog, 
            IEditOperatorDialog editOperatorDialog, 
            IUserInteraction userInteraction, 
            Events.IEventAggregator eventAggregator)
        {
            this.operatorService = operatorService ?? throw new ArgumentNullException(nameof(operatorService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.newOperatorDialog = newOperatorDialog ?? throw new ArgumentNullException(nameof(newOperatorDialog));
            this.editOperatorDialog = editOperatorDialog ?? throw new ArgumentNullException(nameof(editOperatorDialog));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));

            Subscribe();
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<Events.OperatorAddedEvent>(OnOperatorAdded);
            eventAggregator.Subscribe<Events.OperatorEditedEvent>(OnOperatorEdited);
            eventAggregator.Subscribe<Events.OperatorDeletedEvent>(OnOperatorDeleted);
        }


        public string OperatorText => Languages.Resources.Operator;
        public string AddText => Languages.Resources.Add;


        /// <summary>
        /// Display string derived from SelectedOperator; it is set by that property's setter rather
        /// than by the view.
        /// </summary>
        public string SelectedOperatorName
        {
            get => _selectedOperatorName;
            set
            {
                _selectedOperatorName = value;
                OnPropertyChanged(nameof(SelectedOperatorName));
            }
        }

        public ObservableCollection<OperatorViewModel> Operators
        {
            get => _operators;
            set
            {
                if (Operators != value)
                {
                    _operators = value;
                    OnPropertyChanged(nameof(Operators));
                }
            }
        }

        public OperatorViewModel SelectedOperator
        {
            get => _selectedOperator;
            // When a different operator is selected, this also updates the display name and
            // publishes OperatorSelectedEvent. Selecting an operator named "Op1" gives " * Op1";
            // clearing the selection gives "" and publishes the event with a null operator.
            set
            {
                if (_selectedOperator != value)
                {
                    _selectedOperator = value;
                    OnPropertyChanged(nameof(SelectedOperator));
                    SelectedOperatorName = _selectedOperator != null ? " * " + _selectedOperator.Name : "";
                    eventAggregator.Publish(new Events.OperatorSelectedEvent(SelectedOperator?.Operator));
                }
            }
        }

        public CommunityToolkit.Mvvm.Input.IRelayCommand Add => _add ?? (_add = new CommunityToolkit.Mvvm.Input.RelayCommand(AddOperator));

        private void AddOperator()
        {
            newOperatorDialog.Show();
        }

        public void Load()
        {
            TryLoadOperators();
        }

        /// <summary>
        /// Failures are logged and reported in a dialog instead of being thrown, so Operators keeps
        /// its previous value (null on a first load that fails).
        /// </summary>
        private void TryLoadOperators()
        {
            try
            {
                LoadOperators();
            }
            catch (Domain.Exceptions.DomainException ex)
            {
                Log.Critical($"Domain Error occurred on loading operators", ex.Message);
                ShowExceptionOnDialog(ex);
            }
            catch (Exception ex)
            {
                Log.Critical($"Error occurred on loading operators", ex.Message);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingOperators));
            }
        }

        /// <summary>
        /// The results are built into an array first and then replace the whole collection, which
        /// raises one Operators change instead of one notification per item.
        /// </summary>
        private void LoadOperators()
        {
            var loadedOperators = operatorService.GetAll()
                                                 .Select(@operator => new OperatorViewModel(@operator, editOperatorDialog))
                                                 .ToArray();
            Operators = new ObservableCollection<OperatorViewModel>(loadedOperators);
        }

        /// <summary>
        /// The view model is built on the publishing thread, but the collection is changed only
        /// through the dispatcher because the publisher may be a worker thread, as in
        /// NewOperatorDialogViewModel.
        /// </summary>
        private void OnOperatorAdded(Events.OperatorAddedEvent e)
        {
            if (e.Operator != null)
            {
                var operatorViewModelToAdd = new OperatorViewModel(e.Operator, editOperatorDialog);
                userInteraction.DispatcherInvoke(() =>
                {
                    Operators.Add(operatorViewModelToAdd);
                });
            }
        }

        /// <summary>
        /// Matching uses Operator.Equals. Single throws if no entry or more than one matches.
        /// Assigning Operator makes the matched view model recompute its Name and CompanyName.
        /// </summary>
        private void OnOperatorEdited(Events.OperatorEditedEvent e)
        {
            if (e.Operator != null)
            {
                Operators.Single(p => p.Operator.Equals(e.Operator)).Operator = e.Operator;
            }
        }

        private void OnOperatorDeleted(Events.OperatorDeletedEvent e)
        {
            if (e.Operator != null)
            {
                // The matching entry is found on the calling thread, and only the removal is
                // dispatched. Single throws when there is no match or more than one.
                OperatorViewModel operatorViewModelToRemove = Operators.Single(p => p.Operator.Equals(e.Operator));

                userInteraction.DispatcherInvoke(() =>
                {
                    Operators.Remove(operatorViewModelToRemove);
                });
            }
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }
    }

    /// <summary>
    /// Wraps one domain operator for a list row. Name and CompanyName are copies that are refreshed
    /// whenever Operator is assigned.
    /// </summary>
    public class OperatorViewModel : ViewModel
    {
        private readonly IEditOperatorDialog editOperatorDialog;
        private Domain.Models.Operator _operator;
        private string _name;
        private string _companyName;

        private CommunityToolkit.Mvvm.Input.IRelayCommand _edit;

        public OperatorViewModel(Domain.Models.Operator @operator, IEditOperatorDialog editOperatorDialog)
        {
            Operator = @operator ?? throw new ArgumentNullException(nameof(@operator));
            this.editOperatorDialog = editOperatorDialog ?? throw new ArgumentNullException(nameof(editOperatorDialog));
        }

        public Domain.Models.Operator Operator
        {
            get => _operator;
            // There is no equality check here, so assigning even the same instance raises the
            // change and recomputes the derived display fields.
            set
            {
                _operator = value;
                OnPropertyChanged(nameof(Operator));
                UpdateProperties();
            }
        }

        private void UpdateProperties()
        {
            Name = Operator.Name;
            // A null or empty company shows the localized UndefinedCompany text: CompanyName ""
            // displays UndefinedCompany, while "Contoso" displays as is.
            CompanyName = string.IsNullOrEmpty(Operator.CompanyName) ? Languages.Resources.UndefinedCompany : Operator.CompanyName;
        }


        public string EditIcon => GetIcon("boxicons_edit.svg");

        public string EditTooltip => Languages.Resources.EditOperator;

        public string Name
        { get => _name; set { if (_name != value) { _name = value; OnPropertyChanged(nameof(Name)); } } }

        public string CompanyName
        { get => _companyName; set { if (_companyName != value) { _companyName = value; OnPropertyChanged(nameof(CompanyName)); } } }

        public CommunityToolkit.Mvvm.Input.IRelayCommand Edit => _edit ?? _edit ?? (_edit = new CommunityToolkit.Mvvm.Input.RelayCommand(EditOperator));

        /// <summary>
        /// Passes the wrapped operator to the edit dialog. That dialog's changes return through
        /// OperatorEditedEvent, which OperatorsViewModel handles.
        /// </summary>
        private void EditOperator()
        {
            editOperatorDialog.Show(Operator);
        }

    }
}

/*
 * Backs the add-device page: the user picks USB or Wi-Fi, enters an IP address and an alias, and
 * Save connects to and stores the device. Choosing a mode also sets the IP field, and each edit to
 * the address or alias re-queries SaveCanExecute so the button follows the input. Saving runs on a
 * separate thread while a waiting dialog is shown. TrySaveMethod validates, connects and saves,
 * then reports success or error through IUserInteraction and publishes events that announce the
 * device and navigate to the device list. Show and a successful save both reset the form to USB
 * with an empty alias.
 */
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Application.Validators;
using Domain.Exceptions;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using System;
using System.Net;
using System.Threading;

namespace Presentation.ViewModel.ViewModels
{
    public class NewDeviceViewModel : Common.PageViewModel, INewDeviceDialog
    {
        private readonly IEventPublisher eventPublisher;
        private readonly IDeviceService deviceService;
        private readonly IDeviceConnectionService deviceConnectionService;
        private readonly Common.IUserInteraction userInteraction;
        private readonly IIpAddressValiditor iPAddressValiditor;
        private readonly IDeviceValidator deviceValidator;

        private readonly ViewModelInfo newDeviceMenuViewModel;
        private readonly ViewModelInfo myDevicesMenuViewModel;

        /// <summary>
        /// Address pre-filled for USB mode; Wi-Fi mode starts with an empty address instead.
        /// </summary>
        private const string DefaultIpAddress = "169.254.100.20";
        private const string IconsPath = "pack://application:,,,/Themes/Icons/";
        private const string ConnectionIconName = "link_normal_lightgrey.png";
        private const string UsbIconName = "usb_lightgrey.png";
        private const string WifiIconName = "wifi_lightgrey.png";
        private const string IpAddressIconName = "tree_darkgrey.png";
        private const string AliasIconName = "tag_darkgrey.png";
        private const string AddIconName = "add_darkgrey.png";
        private const string BackIconName = "back.png";

        #region Properties and accesspors


        public string ConnectionIcon { get => IconsPath + ConnectionIconName; }
        public string UsbIcon { get => IconsPath + UsbIconName; }
        public string WifiIcon { get => IconsPath + WifiIconName; }
        public string IpAddressIcon { get => IconsPath + IpAddressIconName; }
        public string AliasIcon { get => IconsPath + AliasIconName; }
        public string AddIcon { get => IconsPath + AddIconName; }
        public string IconBack { get => IconsPath + BackIconName; }

        public string ConnectionModeTitle { get => Resources.ConnectionMode; }
        public string UsbConnection { get => Resources.EthernetOverUSB; }
        public string UsbDescription { get => Resources.EthernetDescription; }
        public string WifiConnection { get => Resources.Wifi; }
        public string WifiDescription { get => Resources.WifiDescription; }

        public string IpAddressTitle { get => Resources.DeviceIpAddress; }
        /// <summary>
        /// Depends on ConnectionMode, so the ConnectionMode setter raises the change notification
        /// for this property.
        /// </summary>
        public string IpAddressDescription => ConnectionMode == Domain.Models.ConnectionMode.Usb
            ? Resources.DeviceDefaultIpAddressDescription
            : Resources.DeviceIpAddressDescription;

        public string DeviceAliasTitle { get => Resources.DeviceAlias; }
        public string DeviceAliasDescription { get => Resources.DeviceAliasDescription; }

        public string AddDeviceText { get => Resources.AddThisDevice; }
        public string BackText { get => Resources.Back; }

        private Domain.Models.ConnectionMode _connectionMode;
        public Domain.Models.ConnectionMode ConnectionMode
        {
            get => _connectionMode;
            set
            {
                if (_connectionMode != value)
                {
                    _connectionMode = value;
                    OnPropertyChanged(nameof(IsWifiConnection));
                    OnPropertyChanged(nameof(IpAddressDescription));
                    OnPropertyChanged(nameof(ConnectionMode));
                    IpAddress = _connectionMode == Domain.Models.ConnectionMode.Usb
                        ? DefaultIpAddress
                        : string.Empty;
                }
            }
        }

        public bool IsWifiConnection => ConnectionMode == Domain.Models.ConnectionMode.Wifi;

        private string _ipAddress;
        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    OnPropertyChanged(nameof(IpAddress));
                    // Save's availability depends on this value, so the command must re-evaluate
                    // SaveCanExecute after each change.
                    Save.NotifyCanExecuteChanged();
                }
            }
        }

        private string _deviceAlias;
        public string DeviceAlias
        {
            get => _deviceAlias;
            set
            {
                if (_deviceAlias != value)
                {
                    _deviceAlias = value;
                    OnPropertyChanged(nameof(DeviceAlias));
                    // Same re-evaluation as for IpAddress, because an empty alias disables Save.
                    Save.NotifyCanExecuteChanged();
                }
            }
        }

        private IRelayCommand _save;
        /// <summary>
        /// Created lazily on first access, so the setters can call Save.NotifyCanExecuteChanged
        /// even when the command has not been read yet.
        /// </summary>
        public IRelayCommand Save
        {
            get
            {
                if (_save == null)
                    _save = new RelayCommand(SaveMethodAsync, SaveCanExecute);

                return _save;
            }
        }

        private IRelayCommand _back;

        public IRelayCommand Back
        {
            get
            {
                if (_back == null)
                    _back = new RelayCommand(BackMethod);
                return _back;
            }
        }

        /// <summary>
        /// Leaves the page without saving by navigating to the device list; the form keeps its
        /// current values.
        /// </summary>
        private void BackMethod()
        {
            PublishMyDevicesMenuViewModel();
        }

        #endregion

        #region Constructors

        public NewDeviceViewModel(
            string title,
            string description,
            string iconFileName,
            IIpAddressValiditor iPAddressValiditor,
            IDeviceService deviceService,
            Common.IUserInteraction userInteraction,
            IEventPublisher eventPublisher,
            ViewModelInfo newDeviceMenuViewModel,
            ViewModelInfo myDevicesMenuViewModel,
            IDeviceConnectionService deviceConnectionService,
            IDeviceValidator deviceValidator) : base(title, description, iconFileName)
        {
            this.eventPublisher = eventPublisher ?? throw new ArgumentNullException(nameof(eventPublisher));
            this.deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.newDeviceMenuViewModel = newDeviceMenuViewModel ?? throw new ArgumentNullException(nameof(newDeviceMenuViewModel));
            this.myDevicesMenuViewModel = myDevicesMenuViewModel ?? throw new ArgumentNullException(nameof(myDevicesMenuViewModel));
            this.iPAddressValiditor = iPAddressValiditor ?? throw new ArgumentNullException(nameof(iPAddressValiditor));
            this.deviceConnectionService = deviceConnectionService ?? throw new ArgumentNullException(nameof(deviceConnectionService));
            this.deviceValidator = deviceValidator ?? throw new ArgumentNullException(nameof(deviceValidator));

            // Starts the form in USB mode with an empty alias, so Save is disabled until an alias
            // is entered.
            ResetProperties();
        }

        #endregion

        #region Validations

        /// <summary>
        /// Save is enabled only when the injected validator accepts IpAddress and the alias is
        /// non-empty. For example, USB mode's default address with an empty alias stays disabled.
        /// </summary>
        private bool SaveCanExecute() => iPAddressValiditor.IsValid(IpAddress) && !string.IsNullOrEmpty(DeviceAlias);

        #endregion

        #region Public methods

        /// <summary>
        /// Resets mode and alias before publishing the menu change that navigates to this page.
        /// </summary>
        void INewDeviceDialog.Show()
        {
            ResetProperties();
            eventPublisher.Publish(new MenuChangedEvent(newDeviceMenuViewModel));
        }

        #endregion

        #region SaveMethod

        /// <summary>
        /// Starts TrySaveMethod on a new thread, then opens the waiting dialog on the calling
        /// thread. TrySaveMethod closes that dialog on every path, success or failure.
        /// </summary>
        private void SaveMethodAsync()
        {
            Log.Debug("Starting to add new device ...");

            var saveMethodThread = new Thread(TrySaveMethod);
            saveMethodThread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Runs off the UI thread. The steps stop at the first exception, so a failed validation,
        /// connection or save skips the success message, the reset and both events.
        /// </summary>
        private void TrySaveMethod()
        {
            try
            {
                Log.Debug("Trying to add new device");

                ValidateIpAddress();
                var device = GetDevice();

                SaveMethod(device);
                // The waiting dialog is closed before the success message is shown.
                CloseWaiting();
                ShowMessageDialog();
                // Goes through userInteraction.DispatcherInvoke because this method runs on a
                // worker thread and the reset changes bound properties.
                ResetPropertiesAsync();
                // Announces the new device, then switches the menu to the device list, the same
                // target as Back.
                PublishDeviceAddEvent(device);
                PublishMyDevicesMenuViewModel();
            }
            catch (DomainException dex)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred on save device", dex.Message);
                Log.Critical(dex);
                // Domain exceptions are shown with their own message, such as the invalid-IP
                // message thrown by ValidateIpAddress.
                ShowExceptionOnDialog(dex);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred on save device", ex.Message);
                Log.Critical(ex);
                // Other exceptions are logged in full, but the user sees only the generic
                // saving-error text, wrapped in a new Exception.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingDevice));
            }
        }

        private void ValidateIpAddress()
        {
            // Only Wi-Fi addresses are parsed here with IPAddress.TryParse; in USB mode the
            // address is checked only by the injected validator through SaveCanExecute.
            if (IsWifiConnection && !IPAddress.TryParse(IpAddress, out _))
                throw new DomainException(Resources.EnterValidIpAddressValue);
        }

        private void SaveMethod(Device device)
        {
            // The alias is checked before connecting, because connecting already stores the device.
            // Connects next, so a device that cannot be reached is never saved.
            deviceValidator.Validate(device);
            deviceConnectionService.Connect(device);
            deviceService.Save(device);
        }

        /// <summary>
        /// Builds the device from the form's values at the moment of saving.
        /// </summary>
        private Domain.Models.Device GetDevice() => new Domain.Models.Device(ConnectionMode, IpAddress, DeviceAlias);

        private void ResetPropertiesAsync() => userInteraction.DispatcherInvoke(() => ResetProperties());

        private void ResetProperties()
        {
            // Setting the mode refills IpAddress only when the mode actually changes; if it is
            // already Usb, the address is left as it is.
            ConnectionMode = Domain.Models.ConnectionMode.Usb;
            DeviceAlias = string.Empty;
        }

        private void PublishDeviceAddEvent(Device device) => eventPublisher.Publish(new DeviceAddedEvent(device));

        private void PublishMyDevicesMenuViewModel() => eventPublisher.Publish(new MenuChangedEvent(myDevicesMenuViewModel));

        private void ShowExceptionOnDialog(Exception ex) => userInteraction.ShowErrorMessageDialog(ex);

        /// <summary>
        /// Wraps a user-facing message so that ShowExceptionOnDialog can display it.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message) => new Exception(message);

        #endregion

        #region Dialogs

        private void ShowMessageDialog() => userInteraction.ShowMessageDialog(Resources.AddDevice, Resources.DeviceAdded);
        private void ShowWaiting() => userInteraction.ShowWaitingDialog();
        private void CloseWaiting() => userInteraction.CloseWaitingDialogIfOpened();

        #endregion
    }
}

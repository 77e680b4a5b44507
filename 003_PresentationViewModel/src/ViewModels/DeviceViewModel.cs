/*
 * Wraps one Device for a device list, exposing the text, icon paths and commands the view binds
 * to. Connect and Disconnect start a new thread for the connection service call while a waiting
 * dialog is shown. The worker raises change notifications, updates selection and publishes events
 * through the event aggregator. Aggregator events can trigger a disconnect from outside. The
 * service's ConnectionStatusChanged event is handled from a successful connect until a disconnect,
 * and a dropped link is reported as DeviceLostConnectionEvent. A one-second timer re-announces the
 * last-connection text so the view re-reads it.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Humanizers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels;

public class DeviceViewModel : ViewModel
{
    private readonly IDeviceConnectionService deviceConnectionService;
    private readonly IEventAggregator eventAggregator;
    private readonly IUserInteraction userInteraction;
    private readonly IDeviceUpdateDialog deviceUpdateDialog;
    private readonly IDeviceVersionChecker deviceVersionChecker;
    private readonly IDeviceVersionCheckerContext context;
    private readonly IDateTimeHumanizer dateTimeFormatter;
    private readonly IRemoteDisplayDialog remoteDisplayDialog;
    private readonly IDeviceSettingsDialog deviceSettingsDialog;
    private readonly IEditDeviceDialog editDeviceDialog;
    /// <summary>
    /// Published in a MenuChangedEvent after every successful disconnect to send the user back to
    /// this menu.
    /// </summary>
    private readonly ViewModelInfo myDevicesMenuViewModel;
    /// <summary>
    /// Held in a field so the timer stays referenced while this view model exists.
    /// </summary>
    private readonly Timer timer;
    /// <summary>
    /// Set true when a connect starts and false when a disconnect starts. While true, a reported
    /// disconnection counts as a lost connection.
    /// </summary>
    private bool deviceDisconnectedImplicitly = false;
    /// <summary>
    /// Icon file names; GetIcon prefixes each with the shared icons folder.
    /// </summary>
    private const string AliasTagIconFileName = "tag_darkgrey.png";
    private const string ConnectedIconFileName = "link_small_green.png";
    private const string DisconnectedIconFileName = "unlink_normal_lightgrey.png";
    private const string DisconnectedRedIconFileName = "unlink_normal_red.png";
    private const string IpAddressIconFileName = "tree_darkgrey.png";
    private const string SharedScreenIconFileName = "screen_share_darkgrey.png";
    private const string SelectedIconFileName = "shrink_darkgrey.png";
    private const string ClockIconFileName = "historytime_darkgrey.png";
    private const string SettingsIconFileName = "setting_darkgrey.png";
    private const string EditIconFileName = "edit_darkgrey_normal.png";
    private Device _device;
    private bool _isSelected;
    private ICommand _connect;
    private ICommand _disconnect;
    private ICommand _select;
    private ICommand _ShowRemoteDisplay;
    private ICommand _showSettings;
    private ICommand _showEdit;

    public DeviceViewModel(
        Device device,
        IDeviceConnectionService deviceConnectionService,
        IEventAggregator eventAggregator,
        IUserInteraction userInteraction,
        IDateTimeHumanizer dateTimeFormatter,
        IRemoteDisplayDialog remoteDisplayDialog,
        IDeviceSettingsDialog deviceSettingsDialog,
        IEditDeviceDialog editDeviceDialog,
        ViewModelInfo myDevicesMenuViewModel,
        IDeviceVersionCheckerContext context,
        IDeviceVersionChecker deviceVersionChecker,
        IDeviceUpdateDialog deviceUpdateDialog)
    {
        // Assigned through the property, so the full set of change notifications is raised here
        // too.
        Device = device ?? throw new ArgumentNullException(nameof(device));
        this.deviceConnectionService = deviceConnectionService ?? throw new ArgumentNullException(nameof(deviceConnectionService));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.dateTimeFormatter = dateTimeFormatter ?? throw new ArgumentNullException(nameof(dateTimeFormatter));
        this.remoteDisplayDialog = remoteDisplayDialog ?? throw new ArgumentNullException(nameof(remoteDisplayDialog));
        this.deviceSettingsDialog = deviceSettingsDialog ?? throw new ArgumentNullException(nameof(deviceSettingsDialog));
        this.editDeviceDialog = editDeviceDialog ?? throw new ArgumentNullException(nameof(editDeviceDialog));
        this.myDevicesMenuViewModel = myDevicesMenuViewModel ?? throw new ArgumentNullException(nameof(myDevicesMenuViewModel));
        this.context = context ?? throw new ArgumentNullException(nameof(context));
        this.deviceVersionChecker = deviceVersionChecker ?? throw new ArgumentNullException(nameof(deviceVersionChecker));
        this.deviceUpdateDialog = deviceUpdateDialog ?? throw new ArgumentNullException(nameof(deviceUpdateDialog));
        Subscribe();
        // Due time 0 and period 1000 ms: the first tick is immediate, then one per second. The
        // callback runs on a thread-pool thread.
        timer = new Timer(UpdateLastConnectionDate, null, 0, 1000);
    }

    private void Subscribe()
    {
        eventAggregator.Subscribe<DisconnectDeviceEvent>(OnDisconnectDevicePublished);
        eventAggregator.Subscribe<DeviceUpdateStartingEvent>(OnDeviceUpdateStartingPublished);
    }

    /// <summary>
    /// Reacts only when the published device matches this one by Equals. It then runs the full
    /// threaded disconnect with a waiting dialog.
    /// </summary>
    private void OnDisconnectDevicePublished(DisconnectDeviceEvent e)
    {
        if (this.Device.Equals(e.Device))
        {
            DisconnectDeviceAsync();
        }
    }

    private void OnDeviceUpdateStartingPublished(DeviceUpdateStartingEvent e)
    {
        if (this.Device.Equals(e.Device))
        {
            // Runs synchronously on the publisher's thread. With performWithPopup false, a
            // successful disconnect does not close the waiting dialog.
            TryDisconnectDevice(false);
        }
    }

    /// <summary>
    /// The timer's state argument is ignored. Raising the notification makes bindings re-read the
    /// humanized text.
    /// </summary>
    private void UpdateLastConnectionDate(object? state)
    {
        OnPropertyChanged(nameof(LastConnectionHumanizedDate));
    }

    public string AliasIcon
    {
        get
        {
            return GetIcon(AliasTagIconFileName);
        }
    }

    public string ConnectedIcon
    {
        get
        {
            return GetIcon(ConnectedIconFileName);
        }
    }

    public string DisconnectedIcon
    {
        get
        {
            return GetIcon(DisconnectedIconFileName);
        }
    }

    /// <summary>
    /// Chooses between the connected and disconnected icon paths from the device's current
    /// IsConnected value.
    /// </summary>
    public string ConnectionStatusIcon
    {
        get
        {
            if (!IsConnected)
            {
                return DisconnectedIcon;
            }

            return ConnectedIcon;
        }
    }

    public string DisconnectedRedIcon
    {
        get
        {
            return GetIcon(DisconnectedRedIconFileName);
        }
    }

    public string IpAddressIcon
    {
        get
        {
            return GetIcon(IpAddressIconFileName);
        }
    }

    public string RemoteDisplayIcon
    {
        get
        {
            return GetIcon(SharedScreenIconFileName);
        }
    }

    public string SelectedIcon
    {
        get
        {
            return GetIcon(SelectedIconFileName);
        }
    }

    public string LastConnectionDateIcon
    {
        get
        {
            return GetIcon(ClockIconFileName);
        }
    }

    public string SettingsIcon
    {
        get
        {
            return GetIcon(SettingsIconFileName);
        }
    }

    public string EditIcon
    {
        get
        {
            return GetIcon(EditIconFileName);
        }
    }

    /// <summary>
    /// Replacing the device raises notifications for every property derived from it, so bindings
    /// refresh after an edit.
    /// </summary>
    public Device Device
    {
        get
        {
            return _device;
        }
        set
        {
            _device = value;
            OnPropertyChanged("Device");
            OnPropertyChanged(nameof(DeviceModelName));
            OnPropertyChanged(nameof(DeviceAlias));
            OnPropertyChanged(nameof(IsConnected));
            OnPropertyChanged(nameof(ConnectionStatus));
            OnPropertyChanged(nameof(ConnectionStatusIcon));
            OnPropertyChanged(nameof(AliasIcon));
            OnPropertyChanged(nameof(SerialNumber));
            OnPropertyChanged(nameof(DeviceIpAddress));
            OnPropertyChanged(nameof(LastConnectionHumanizedDate));
        }
    }

    public Guid Id
    {
        get
        {
            return Device.Id;
        }
    }

    public string DeviceModelName
    {
        get
        {
            return Device.ModelName;
        }
    }

    public string SerialNumberAbbreviation
    {
        get
        {
            return Resources.SerialNumberAbbreviation;
        }
    }

    public string SerialNumber
    {
        get
        {
            return Device.SerialNumber;
        }
    }

    public string DeviceAlias
    {
        get
        {
            return GetDeviceAlias();
        }
    }

    /// <summary>
    /// An empty alias is replaced by the localized placeholder, and the result is passed to Shorten
    /// with a limit of 36.
    /// </summary>
    private string GetDeviceAlias()
    {
        var alias = Device.Alias != string.Empty ? Device.Alias : Resources.WithoutAlias;
        return alias.Shorten(36);
    }

    public bool IsConnected
    {
        get
        {
            return Device.IsConnected;
        }
    }

    public string ConnectionStatus
    {
        get
        {
            return GetConnectionStatus();
        }
    }

    private string GetConnectionStatus()
    {
        if (!IsConnected)
        {
            return Resources.Disconnected;
        }

        return Resources.Connected;
    }

    public string DeviceIpAddress
    {
        get
        {
            return Device.IpAddress;
        }
    }

    public string LastConnectionHumanizedDate
    {
        get
        {
            return GetLastConnectionHumanizedDate();
        }
    }

    /// <summary>
    /// A missing last-connection date falls back to the current time. The result is the localized
    /// prefix plus the humanized text, separated by one space.
    /// </summary>
    private string GetLastConnectionHumanizedDate()
    {
        var lastConnectionDate = Device.LastConnectionDate ?? DateTime.Now;
        var humanizedDate = GetHumanizedDate(lastConnectionDate);

        return $"{Resources.LastConnection} {humanizedDate}";
    }

    /// <summary>
    /// Setting the same value does nothing. Only a change to false publishes DeviceSelectionEvent
    /// here; selection to true is published by SelectDevice instead.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                if (!_isSelected)
                {
                    eventAggregator.Publish(new DeviceSelectionEvent(Device, IsSelected));
                }
                OnPropertyChanged();
            }
        }
    }

    public string DeviceDetailsText
    {
        get
        {
            return Resources.DeviceDetails;
        }
    }

    public string SelectedStatus
    {
        get
        {
            return Resources.Selected;
        }
    }

    public string SelectText
    {
        get
        {
            return Resources.Select;
        }
    }

    public string ConnectText
    {
        get
        {
            return Resources.Connect;
        }
    }

    public string DisconnectText
    {
        get
        {
            return Resources.Disconnect;
        }
    }

    public string RemoteDisplayText
    {
        get
        {
            return Resources.RemoteDisplay;
        }
    }

    /// <summary>
    /// Each command is created on first read and cached in its backing field.
    /// </summary>
    public ICommand Connect
    {
        get
        {
            if (_connect == null)
                _connect = new RelayCommand(ConnectDeviceAsync);

            return _connect;
        }
    }

    public ICommand Disconnect
    {
        get
        {
            if (_disconnect == null)
                _disconnect = new RelayCommand(DisconnectDeviceAsync);

            return _disconnect;
        }
    }

    public ICommand Select
    {
        get
        {
            if (_select == null)
                _select = new RelayCommand(SelectDevice);

            return _select;
        }
    }

    public ICommand ShowRemoteDisplay
    {
        get
        {
            if (_ShowRemoteDisplay == null)
                _ShowRemoteDisplay = new RelayCommand(StartRemoteDisplay);

            return _ShowRemoteDisplay;
        }
    }

    public ICommand ShowSettings
    {
        get
        {
            if (_showSettings == null)
                _showSettings = new RelayCommand(ShowSettingsDevice);

            return _showSettings;
        }
    }

    public ICommand ShowEdit
    {
        get
        {
            if (_showEdit == null)
                _showEdit = new RelayCommand(ShowEditDevice);

            return _showEdit;
        }
    }

    /// <summary>
    /// Starts TryConnectDevice on a new thread and then shows the waiting dialog on the calling
    /// thread. The worker closes that dialog.
    /// </summary>
    private void ConnectDeviceAsync()
    {
        Log.Debug("Starting to connect device...");
        Thread thread = new(TryConnectDevice);
        thread.Start();
        ShowWaiting();
    }

    /// <summary>
    /// Steps in order: connect, subscribe to status changes, close the waiting dialog, then check
    /// the firmware. Any failure closes the waiting dialog and shows an error. A DomainException is
    /// shown as it is; any other exception is replaced by a localized generic message.
    /// </summary>
    private void TryConnectDevice()
    {
        try
        {
            Log.Debug($"Trying to connect the device {Device}");
            ConnectDevice();
            Log.Debug("Device connected successfully");
            // Subscribing only after Connect returns means a failed attempt leaves no handler
            // attached.
            SubscribeToConnectionStatusChanged();
            CloseWaiting();
            ShowUpdateRequiredAlert();
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical("Domain error occurred on connecting device", ex.Message);
            Log.Critical(ex, true);
            ShowExceptionOnDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("Error occurred on connecting device", ex.Message);
            Log.Critical(ex, true);
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnConnectDevice));
        }
    }

    /// <summary>
    /// When the checker reports that an update is needed, the message is built from the context's
    /// minimum firmware version. ShowUpdateDialog is passed as the dialog's action.
    /// </summary>
    private void ShowUpdateRequiredAlert()
    {
        if (deviceVersionChecker.ShouldUpdate(Device))
        {
            Log.Debug($"Device {Device} requires an update");
            var message = string.Format(Resources.MinimumVersionFirmwareRequired, context.MinimumRequiredFrimwareVersion);
            userInteraction.ShowDirectiveDialog(Resources.DeviceUpdateRequired, message, ShowUpdateDialog);
        }
    }

    private void ShowUpdateDialog()
    {
        // forceUpdate is true because this path is reached only when the checker requires an
        // update.
        deviceUpdateDialog.Show(Device, forceUpdate: true);
    }

    /// <summary>
    /// The flag is set before Connect, so a drop reported from then on is treated as a lost
    /// connection. SelectDevice then publishes a selection event for this device.
    /// </summary>
    private void ConnectDevice()
    {
        deviceDisconnectedImplicitly = true;
        deviceConnectionService.Connect(Device);
        SelectDevice();
        OnPropertyChanged(nameof(IsConnected));
        OnPropertyChanged(nameof(ConnectionStatus));
        OnPropertyChanged(nameof(ConnectionStatusIcon));
        OnPropertyChanged(nameof(AliasIcon));

    }

    /// <summary>
    /// Same pattern as connecting: a new thread runs TryDisconnectDevice with the popup flag at its
    /// default of true, and the waiting dialog is shown here.
    /// </summary>
    private void DisconnectDeviceAsync()
    {
        Log.Debug("Starting to disconnect the device...");
        Thread thread = new(() => TryDisconnectDevice());
        thread.Start();
        ShowWaiting();
    }

    /// <summary>
    /// Steps in order: disconnect, unsubscribe, return to the devices menu, then close the waiting
    /// dialog only when performWithPopup is true. Errors always close it and show a message.
    /// </summary>
    private void TryDisconnectDevice(bool performWithPopup = true)
    {
        try
        {
            Log.Debug($"Trying to disconnect the device {Device}");
            DisconnectDevice();
            UnsubscribeToConnectionStatusChanged();
            ReturnToMyDevicesMenu();
            if (performWithPopup)
                CloseWaiting();
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical(ex, false);
            ShowExceptionOnDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical(ex, false);
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDisconnectDevice));
        }
    }

    private void DisconnectDevice()
    {
        // Cleared before Disconnect, so the status change this causes is not published as a lost
        // connection.
        deviceDisconnectedImplicitly = false;
        deviceConnectionService.Disconnect(Device);
        OnPropertyChanged(nameof(IsConnected));
        OnPropertyChanged(nameof(ConnectionStatus));
        OnPropertyChanged(nameof(ConnectionStatusIcon));
        OnPropertyChanged(nameof(AliasIcon));
        // If the device was selected, setting IsSelected to false publishes DeviceSelectionEvent
        // through the property setter.
        UnselectDevice();
    }

    private void SelectDevice()
    {
        Log.Debug($"Select the device '{Device}'...");
        IsSelected = true;
        eventAggregator.Publish(new DeviceSelectionEvent(Device, IsSelected));
        Log.Debug("The device is selected");
    }

    private void UnselectDevice()
    {
        Log.Debug($"Unselect the device '{Device}'...");
        IsSelected = false;
        Log.Debug("The device is unselected");
    }

    private void SubscribeToConnectionStatusChanged()
    {
        // The handler is attached on every successful connect and detached only in
        // TryDisconnectDevice.
        deviceConnectionService.ConnectionStatusChanged += OnConnectionStatusChanged;
    }

    private void UnsubscribeToConnectionStatusChanged()
    {
        deviceConnectionService.ConnectionStatusChanged -= OnConnectionStatusChanged;
    }

    /// <summary>
    /// Sends the stored menu entry through the aggregator so the view switches back to the devices
    /// menu.
    /// </summary>
    private void ReturnToMyDevicesMenu()
    {
        eventAggregator.Publish(new MenuChangedEvent(myDevicesMenuViewModel));
    }

    /// <summary>
    /// Events for other devices are filtered out by Id, not Equals. Only disconnections are
    /// handled; connect notifications are ignored.
    /// </summary>
    private void OnConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
    {
        if (e.Device.Id != Device.Id) return;

        if (!e.Device.IsConnected)
        {
            UnselectDevice();
            OnPropertyChanged(nameof(IsConnected));
            OnPropertyChanged(nameof(ConnectionStatus));
            OnPropertyChanged(nameof(ConnectionStatusIcon));
            OnPropertyChanged(nameof(AliasIcon));
            PublishIfConnectionLost(e.Device);
        }
    }

    /// <summary>
    /// Clearing the flag first makes the loss publish once per connect. A later disconnect report
    /// waits for the next connect.
    /// </summary>
    private void PublishIfConnectionLost(Device device)
    {
        if (deviceDisconnectedImplicitly)
        {
            deviceDisconnectedImplicitly = false;
            eventAggregator.Publish(new DeviceLostConnectionEvent(device));
        }
    }

    /// <summary>
    /// Passes this device to the settings dialog interface.
    /// </summary>
    private void ShowSettingsDevice()
    {
        Log.Debug($"Show the settings dialog for the device '{Device}'...");
        deviceSettingsDialog.Show(Device);
    }

    private void StartRemoteDisplay()
    {
        Log.Debug($"Show the remote display for the device '{Device}'...");
        remoteDisplayDialog.Show(Device);
    }

    private void ShowEditDevice()
    {
        Log.Debug($"Show the Edit dialog for the device '{Device}'...");
        editDeviceDialog.Show(Device);
    }

    private void ShowExceptionOnDialog(Exception ex)
    {
        userInteraction.ShowErrorMessageDialog(ex);
    }

    /// <summary>
    /// Only the localized message reaches the dialog; the original exception was logged before this
    /// is called.
    /// </summary>
    private static Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        return new Exception(message);
    }

    /// <summary>
    /// Display and closing of the waiting dialog are both delegated to the user-interaction
    /// service.
    /// </summary>
    private void ShowWaiting()
    {
        userInteraction.ShowWaitingDialog();
    }

    private void CloseWaiting()
    {
        userInteraction.CloseWaitingDialogIfOpened();
    }

    /// <summary>
    /// Formatting is delegated to the injected humanizer.
    /// </summary>
    private string GetHumanizedDate(DateTime lastConnectionDate)
    {
        return dateTimeFormatter.Humanize(lastConnectionDate);
    }
}

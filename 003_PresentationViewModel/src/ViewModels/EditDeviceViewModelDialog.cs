/*
 * Edits a device in a popup dialog by working on a clone, so the device object passed in is left
 * as is until a save succeeds. Show stores the device, clones it, copies the clone's mode, address
 * and alias into bindable properties, and opens the popup. Each property setter writes straight
 * through to the clone and refreshes whether Save is enabled. Save and Delete each start a new
 * thread that calls the device services. That thread then closes the waiting indicator, shows a
 * result or error message, publishes an edited or deleted event on success, and closes the dialog
 * in every outcome.
 */
using System;
using System.Net;
using System.Threading;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using Domain.Application.Validators;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class EditDeviceViewModelDialog : DialogViewModel, IEditDeviceDialog
    {
        /// <summary>
        /// Address put into IpAddress whenever the connection mode changes to Usb; a change to any
        /// other mode clears the address instead.
        /// </summary>
        const string DefaultIpAddress = "169.254.100.20";

        readonly IDeviceService deviceService;
        readonly IDeviceConnectionService deviceConnectionService;
        readonly IUserInteraction userInteraction;
        readonly IEventPublisher eventPublisher;
        readonly IIpAddressValiditor iPAddressValiditor;

        /// <summary>
        /// The device passed to Show. Delete acts on this reference, and a successful save replaces
        /// it with the clone.
        /// </summary>
        Device device;
        /// <summary>
        /// Working copy behind the form. The ConnectionMode, IpAddress and DeviceAlias setters
        /// change it, and it is what gets connected and saved.
        /// </summary>
        Device clonedDevice;

        const string ConnectionIconName = "link_normal_lightgrey.png";
        const string UsbIconName = "usb_lightgrey.png";
        const string WifiIconName = "wifi_lightgrey.png";
        const string IpAddressIconName = "tree_darkgrey.png";
        const string AliasIconName = "tag_darkgrey.png";
        const string SaveIconName = "Edit_darkgrey.png";
        const string IconBackName = "back.png";

        public EditDeviceViewModelDialog(IUserInteraction userInteraction,
                                         IEventPublisher eventPublisher,
                                         IIpAddressValiditor iPAddressValiditor,
                                         IDeviceService deviceService,
                                         IDeviceConnectionService deviceConnectionService)
        {
            this.deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            this.deviceConnectionService = deviceConnectionService ?? throw new ArgumentNullException(nameof(deviceConnectionService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventPublisher = eventPublisher ?? throw new ArgumentNullException(nameof(eventPublisher));
            this.iPAddressValiditor = iPAddressValiditor ?? throw new ArgumentNullException(nameof(iPAddressValiditor));
        }

        /// <summary>
        /// Must run before any bound property or command is used, because the setters and
        /// IsConnectionModeEditable dereference clonedDevice. Because the form edits a clone,
        /// closing with Close leaves the caller's device unchanged.
        /// </summary>
        void IEditDeviceDialog.Show(Device device)
        {
            this.device = device;
            clonedDevice = device.Clone();
            SetProperties();
            userInteraction.ShowPopup(this);
        }

        void SetProperties()
        {
            // Read before the mode is set, because a mode change resets the clone's address.
            var ipAddress = clonedDevice.IpAddress;
            ConnectionMode = clonedDevice.ConnectionMode;
            IpAddress = ipAddress;
            DeviceAlias = clonedDevice.Alias;
        }

        public string Icon
        {
            get => "pack://application:,,,/Themes/Icons/edit_darkgrey_normal.png";
        }

        public string Title
        {
            get => Resources.Details;
        }

        public string ConnectionIcon
        {
            get => "pack://application:,,,/Themes/Icons/link_normal_lightgrey.png";
        }

        public string UsbIcon
        {
            get => "pack://application:,,,/Themes/Icons/usb_lightgrey.png";
        }

        public string WifiIcon
        {
            get => "pack://application:,,,/Themes/Icons/wifi_lightgrey.png";
        }

        public string IpAddressIcon
        {
            get => "pack://application:,,,/Themes/Icons/tree_darkgrey.png";
        }

        public string AliasIcon
        {
            get => "pack://application:,,,/Themes/Icons/tag_darkgrey.png";
        }

        public string SaveIcon
        {
            get => "pack://application:,,,/Themes/Icons/Edit_darkgrey.png";
        }

        public string IconBack
        {
            get => "pack://application:,,,/Themes/Icons/back.png";
        }

        public string ConnectionModeTitle
        {
            get => Resources.ConnectionMode;
        }

        public string UsbConnection
        {
            get => Resources.EthernetOverUSB;
        }

        public string UsbDescription
        {
            get => Resources.EthernetDescription;
        }

        public string WifiConnection
        {
            get => Resources.Wifi;
        }

        public string WifiDescription
        {
            get => Resources.WifiDescription;
        }

        public string IpAddressTitle
        {
            get => Resources.DeviceIpAddress;
        }

        /// <summary>
        /// On Usb the address is fixed to the default and cannot be edited, so the default-address
        /// text is shown. Every other mode uses the editable-address text.
        /// </summary>
        public string IpAddressDescription
        {
            get => ConnectionMode != ConnectionMode.Usb
                    ? Resources.DeviceIpAddressDescription
                    : Resources.DeviceDefaultIpAddressDescription;
        }

        public string DeviceAliasTitle
        {
            get => Resources.DeviceAlias;
        }

        public string DeviceAliasDescription
        {
            get => Resources.DeviceAliasDescription;
        }

        public string DeleteThisDeviceText
        {
            get => Resources.DeleteThisDevice;
        }

        public string SaveText
        {
            get => Resources.Save;
        }

        public string BackText
        {
            get => Resources.Back;
        }

        /// <summary>
        /// Only a device that is not connected may change mode. IsIpAddressEditable builds on this
        /// value.
        /// </summary>
        public bool IsConnectionModeEditable => !clonedDevice.IsConnected;

        ConnectionMode _connectionMode;
        /// <summary>
        /// Because of the equality guard, assigning the current mode does nothing, not even the
        /// address reset. On a real change the clone is updated, the dependent properties are
        /// announced, and the address is reset. Switching to Usb sets DefaultIpAddress. Switching
        /// to Wifi sets "", so the user must type an address, and Save stays disabled until the
        /// validator accepts it.
        /// </summary>
        public ConnectionMode ConnectionMode
        {
            get => _connectionMode;
            set
            {
                if (_connectionMode != value)
                {
                    _connectionMode = value;
                    clonedDevice.ConnectionMode = value;
                    OnPropertyChanged(nameof(IsWifiConnection));
                    OnPropertyChanged(nameof(IpAddressDescription));
                    OnPropertyChanged(nameof(IsIpAddressEditable));
                    OnPropertyChanged(nameof(ConnectionMode));
                    IpAddress = _connectionMode == ConnectionMode.Usb ? DefaultIpAddress : "";
                }
            }
        }

        public bool IsWifiConnection => ConnectionMode == ConnectionMode.Wifi;

        /// <summary>
        /// The address can be edited only on Wifi and only while the device is not connected.
        /// </summary>
        public bool IsIpAddressEditable => IsConnectionModeEditable && IsWifiConnection;

        string _ipAddress;
        /// <summary>
        /// Each real change is copied to the clone and re-evaluates SaveCanExecute. The guard skips
        /// both when the same string is assigned again.
        /// </summary>
        public string IpAddress
        {
            get => _ipAddress;
            set
            {
                if (_ipAddress != value)
                {
                    _ipAddress = value;
                    clonedDevice.IpAddress = value;
                    OnPropertyChanged(nameof(IpAddress));
                    Save.NotifyCanExecuteChanged();
                }
            }
        }

        string _deviceAlias;
        public string DeviceAlias
        {
            get => _deviceAlias;
            set
            {
                if (_deviceAlias != value)
                {
                    _deviceAlias = value;
                    clonedDevice.Alias = value;
                    OnPropertyChanged(nameof(DeviceAlias));
                    Save.NotifyCanExecuteChanged();
                }
            }
        }

        IRelayCommand _save;
        /// <summary>
        /// The command is created lazily on first use. That first use can come from the IpAddress
        /// or DeviceAlias setters inside SetProperties, before the view binds.
        /// </summary>
        public IRelayCommand Save => _save ??= new RelayCommand(SaveMethodAsync, SaveCanExecute);

        ICommand _delete;
        public ICommand Delete => _delete ??= new RelayCommand(ConfirmDelete);

        ICommand _close;
        public ICommand Close => _close ??= new RelayCommand(CloseWindow);

        void CloseWindow()
        {
            Log.Debug("Closing EditDeviceDialog");
            CloseDialog();
        }

        /// <summary>
        /// Save is enabled only when the injected validator accepts the current address and the
        /// alias is neither null nor empty. For example, alias "Lab" with address "" leaves Save
        /// disabled.
        /// </summary>
        bool SaveCanExecute()
        {
            return iPAddressValiditor.IsValid(IpAddress) && !string.IsNullOrEmpty(DeviceAlias);
        }

        /// <summary>
        /// Runs the save on a new thread and returns at once, so the calling thread can show the
        /// waiting dialog while the services run.
        /// </summary>
        void SaveMethodAsync()
        {
            Log.Debug("Starting to edit device ...");
            var thread = new Thread(TrySaveMethod);
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// On success the steps run in this order: validate, connect and save, close the waiting
        /// dialog, show the success message, then publish the event. Listeners therefore only hear
        /// of saves that completed. A DomainException is shown with its own message. Any other
        /// exception is logged and replaced by a generic localized message. The finally block
        /// closes this dialog in every outcome through userInteraction.DispatcherInvoke.
        /// </summary>
        void TrySaveMethod()
        {
            try
            {
                Log.Debug($"Trying to edit device {device}");
                ValidateIpAddress();
                SaveMethod();
                CloseWaiting();
                ShowMessageDialog(Resources.DeviceEditing, Resources.DeviceEdited);
                PublishDeviceEditedEvent();
            }
            catch (DomainException ex)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred on save device", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(ex);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred on save device", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingDevice));
            }
            finally
            {
                userInteraction.DispatcherInvoke(CloseDialog);
            }
        }

        /// <summary>
        /// Only Wifi addresses are checked again, here with IPAddress.TryParse. This check is
        /// separate from the injected validator that enables the Save button. A string such as
        /// "abc" fails and throws a DomainException, so the user sees the localized message.
        /// </summary>
        void ValidateIpAddress()
        {
            if (IsWifiConnection)
            {
                if (!IPAddress.TryParse(IpAddress, out _))
                {
                    Log.Debug("Invalid IP address: " + IpAddress);
                    throw new DomainException(Resources.EnterValidIpAddressValue);
                }
            }
        }

        /// <summary>
        /// A clone that is not connected is connected before it is saved. If Connect throws,
        /// deviceService.Save is never reached and the exception goes to TrySaveMethod's handlers.
        /// </summary>
        void SaveMethod()
        {
            Log.Debug("Saving device: " + device);
            if (!clonedDevice.IsConnected)
            {
                deviceConnectionService.Connect(clonedDevice);
            }
            deviceService.Save(clonedDevice);
            EditDevice();
        }

        /// <summary>
        /// Replaces the reference rather than copying values, so the published event carries the
        /// saved clone. The object originally passed to Show is not modified.
        /// </summary>
        void EditDevice()
        {
            Log.Debug("Editing device properties");
            device = clonedDevice;
        }

        void PublishDeviceEditedEvent()
        {
            Log.Debug("Publishing DeviceEditedEvent for device: " + device);
            eventPublisher.Publish(new DeviceEditedEvent(device));
        }

        void ConfirmDelete()
        {
            Log.Debug("Confirming delete for device: " + device);
            // DeleteIfRequired receives the user's answer as a callback. Nothing is deleted unless
            // it is called with true.
            userInteraction.Confirm(Resources.ConfirmDelete, Resources.ConfirmDeleteDeviceMessage, DeleteIfRequired);
        }

        void DeleteIfRequired(bool confirmed)
        {
            if (confirmed)
            {
                Log.Debug("Delete confirmed for device: " + device);
                DeleteMethodAsync();
            }
            else
            {
                Log.Debug("Delete canceled for device: " + device);
            }
        }

        /// <summary>
        /// Same pattern as SaveMethodAsync: the work runs on a new thread while the caller shows
        /// the waiting dialog.
        /// </summary>
        void DeleteMethodAsync()
        {
            Log.Debug("Starting to delete device ...");
            var thread = new Thread(TryDeleteMethod);
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// Mirrors TrySaveMethod. The deleted event is published only after the service call and
        /// the success message. On error the message is shown and nothing is published. The dialog
        /// closes in every outcome.
        /// </summary>
        void TryDeleteMethod()
        {
            try
            {
                Log.Debug($"Trying to delete device {device}");
                DeleteMethod();
                CloseWaiting();
                ShowMessageDialog(Resources.DeviceDeleting, Resources.DeviceDeleted);
                PublishDeviceDeletedEvent();
            }
            catch (DomainException ex)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred on delete device", ex.Message);
                ShowExceptionOnDialog(ex);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred on delete device", ex.Message);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDeletingDevice));
            }
            finally
            {
                userInteraction.DispatcherInvoke(CloseDialog);
            }
        }

        void DeleteMethod()
        {
            Log.Debug("Deleting device: " + device);
            // Passes the object given to Show, not the clone, so unsaved form edits play no part
            // in the delete.
            deviceService.Delete(device);
        }

        void PublishDeviceDeletedEvent()
        {
            Log.Debug("Publishing DeviceDeletedEvent for device: " + device);
            eventPublisher.Publish(new DeviceDeletedEvent(device));
        }

        void ShowWaiting()
        {
            Log.Debug("Showing waiting dialog");
            userInteraction.ShowWaitingDialog();
        }

        void CloseWaiting()
        {
            Log.Debug("Closing waiting dialog if opened");
            userInteraction.CloseWaitingDialogIfOpened();
        }

        void ShowMessageDialog(string title, string message)
        {
            userInteraction.ShowMessageDialog(title, message);
        }

        void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// The returned exception carries only the localized message. The caller logs the original
        /// exception, which is not attached here.
        /// </summary>
        static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }
    }
}

/*
 * Keeps the page's list of device view models in step with the device service and with device
 * events. The constructor subscribes to selection, added, edited and deleted events. It then loads
 * every device from the service and wraps each one in a DeviceViewModel that shares this page's
 * services and dialogs. From then on, event handlers add, replace, remove or select single entries
 * by matching Id. Added and deleted events change the collection through
 * userInteraction.DispatcherInvoke, while selection and edit events update entries on the thread
 * that raised them.
 */
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Languages;
using Domain.Application.Humanizers;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class MyDevicesViewModel : PageViewModel
    {
        readonly IDeviceService deviceService;
        readonly IDeviceConnectionService deviceConnectionService;
        readonly IUserInteraction userInteraction;
        readonly INewDeviceDialog newDeviceView;
        readonly IEventAggregator eventAggregator;
        readonly IDateTimeHumanizer dateTimeFormatter;
        readonly IRemoteDisplayDialog deviceScreenShareDialog;
        readonly IDeviceSettingsDialog deviceSettingsDialog;
        readonly IEditDeviceDialog editDeviceDialog;
        readonly ViewModelInfo myDevicesMenuViewModelInfo;
        readonly IDeviceVersionChecker deviceVersionChecker;
        readonly IDeviceUpdateDialog deviceUpdateDialog;
        readonly IDeviceVersionCheckerContext deviceVersionCheckerContext;

        public MyDevicesViewModel(string title,
                                  string description,
                                  string icon,
                                  IDeviceService deviceService,
                                  IDeviceConnectionService deviceConnectionService,
                                  IUserInteraction userInteraction,
                                  INewDeviceDialog newDeviceView,
                                  IEventAggregator eventAggregator,
                                  IDateTimeHumanizer dateTimeFormatter,
                                  IRemoteDisplayDialog deviceScreenShareDialog,
                                  IDeviceSettingsDialog deviceSettingsDialog,
                                  IEditDeviceDialog editDeviceDialog,
                                  ViewModelInfo myDevicesMenuViewModelInfo,
                                  IDeviceVersionChecker deviceVersionChecker,
                                  IDeviceUpdateDialog deviceUpdateDialog,
                                  IDeviceVersionCheckerContext deviceVersionCheckerContext)
            : base(title, description, icon)
        {
            this.deviceService = deviceService ?? throw new ArgumentNullException(nameof(deviceService));
            this.deviceConnectionService = deviceConnectionService ?? throw new ArgumentNullException(nameof(deviceConnectionService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.newDeviceView = newDeviceView ?? throw new ArgumentNullException(nameof(newDeviceView));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.dateTimeFormatter = dateTimeFormatter ?? throw new ArgumentNullException(nameof(dateTimeFormatter));
            this.deviceScreenShareDialog = deviceScreenShareDialog ?? throw new ArgumentNullException(nameof(deviceScreenShareDialog));
            this.deviceSettingsDialog = deviceSettingsDialog ?? throw new ArgumentNullException(nameof(deviceSettingsDialog));
            this.editDeviceDialog = editDeviceDialog ?? throw new ArgumentNullException(nameof(editDeviceDialog));
            this.myDevicesMenuViewModelInfo = myDevicesMenuViewModelInfo ?? throw new ArgumentNullException(nameof(myDevicesMenuViewModelInfo));
            this.deviceVersionChecker = deviceVersionChecker ?? throw new ArgumentNullException(nameof(deviceVersionChecker));
            this.deviceUpdateDialog = deviceUpdateDialog ?? throw new ArgumentNullException(nameof(deviceUpdateDialog));
            this.deviceVersionCheckerContext = deviceVersionCheckerContext ?? throw new ArgumentNullException(nameof(deviceVersionCheckerContext));

            // If loading fails, the exception propagates out of the constructor and no page
            // instance is created.
            Subscribe();
            TryLoadDevices();
        }

        void Subscribe()
        {
            eventAggregator.Subscribe<DeviceSelectionEvent>(OnSelectedDeviceChanged);
            eventAggregator.Subscribe<DeviceAddedEvent>(OnDeviceAddedEvent);
            eventAggregator.Subscribe<DeviceEditedEvent>(OnDeviceEditedEvent);
            eventAggregator.Subscribe<DeviceDeletedEvent>(OnDeviceDeletedEvent);
        }

        public string AddDeviceText
        {
            get => Resources.NewDevice;
        }

        ObservableCollection<DeviceViewModel> _devices;
        /// <summary>
        /// Replacing the collection raises both Devices and DevicesCount. The handlers that Add or
        /// Remove in place raise both by hand, because DevicesCount is this view model's own
        /// property.
        /// </summary>
        public ObservableCollection<DeviceViewModel> Devices
        {
            get => _devices;

            set
            {
                if (_devices != value)
                {
                    _devices = value;
                    OnPropertyChanged(nameof(Devices));
                    OnPropertyChanged(nameof(DevicesCount));
                }
            }
        }

        /// <summary>
        /// Reads Devices.Count, so it depends on TryLoadDevices having set Devices.
        /// </summary>
        public int DevicesCount
        {
            get => Devices.Count;
        }

        ICommand _addNewDevice;
        public ICommand AddNewDevice => _addNewDevice ??= new RelayCommand(ShowNewDeviceView);

        /// <summary>
        /// Clears every entry, then applies the event's flag to the entry with the same Id. With
        /// entries A, B and C, an event for B with IsSelected true leaves A and C false and B true.
        /// With IsSelected false, all three end false. Single throws if no entry, or more than one
        /// entry, has that Id.
        /// </summary>
        void OnSelectedDeviceChanged(DeviceSelectionEvent e)
        {
            foreach (var item in Devices)
            {
                item.IsSelected = false;
            }

            var deviceViewModel = Devices
                .Single(d => d.Id == e.Device.Id);
            deviceViewModel.IsSelected = e.IsSelected;
        }

        /// <summary>
        /// Builds the view model the same way as the initial load and appends it, so a new device
        /// goes to the end of the list.
        /// </summary>
        void OnDeviceAddedEvent(DeviceAddedEvent e)
        {
            userInteraction.DispatcherInvoke(() =>
            {
                var deviceViewModel = CreateDeviceViewModel(e.Device);
                Devices.Add(deviceViewModel);
                OnPropertyChanged(nameof(Devices));
                OnPropertyChanged(nameof(DevicesCount));
            });
        }

        /// <summary>
        /// Swaps the Device on the matching entry instead of creating a new view model, so the
        /// entry keeps its place in the list. Single throws if the Id is not in the list.
        /// </summary>
        void OnDeviceEditedEvent(DeviceEditedEvent e)
        {
            Devices.Single(p => p.Id.Equals(e.Device.Id)).Device = e.Device;
        }

        void OnDeviceDeletedEvent(DeviceDeletedEvent @event)
        {
            userInteraction.DispatcherInvoke(() =>
            {
                DeleteDevice(@event.Device);
            });
        }

        /// <summary>
        /// Clears IsSelected on the entry before removing it. Single throws if the device is not in
        /// the list.
        /// </summary>
        void DeleteDevice(Device device)
        {
            var deviceViewModel = Devices.Single(d => d.Id == device.Id);
            if (deviceViewModel.IsSelected)
            {
                deviceViewModel.IsSelected = false;
            }
            Devices.Remove(deviceViewModel);
            OnPropertyChanged(nameof(Devices));
            OnPropertyChanged(nameof(DevicesCount));
        }

        /// <summary>
        /// A DomainException is rethrown unchanged. Any other exception is logged and replaced by a
        /// plain Exception with a localized message, without the original as its cause.
        /// </summary>
        void TryLoadDevices()
        {
            try
            {
                Log.Debug("Trying to load devices");
                var devices = GetDevices();
                SetDevices(devices);
            }
            catch (DomainException ex)
            {
                Log.Critical("Domain Error occurred on loading devices", ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred on loading devices", ex.Message);
                throw GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingDevices);
            }
        }

        IEnumerable<Device> GetDevices()
        {
            var devices = deviceService.GetAll();
            return devices;

        }

        void SetDevices(IEnumerable<Device> devices)
        {
            // ToList enumerates the service's sequence once before the collection is built.
            var devieViewModelList = devices.Select(CreateDeviceViewModel).ToList();
            Devices = new ObservableCollection<DeviceViewModel>(devieViewModelList);
        }

        void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        void ShowNewDeviceView()
        {
            newDeviceView.Show();
        }

        void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }

        /// <summary>
        /// Every entry gets the same service, aggregator and dialog instances that this page holds.
        /// For example, every entry opens the same editDeviceDialog.
        /// </summary>
        DeviceViewModel CreateDeviceViewModel(Device device)
        {
            return new DeviceViewModel(device,
                                       deviceConnectionService,
                                       eventAggregator,
                                       userInteraction,
                                       dateTimeFormatter,
                                       deviceScreenShareDialog,
                                       deviceSettingsDialog,
                                       editDeviceDialog,
                                       myDevicesMenuViewModelInfo,
                                       deviceVersionCheckerContext,
                                       deviceVersionChecker,
                                       deviceUpdateDialog);
        }
    }

    /// <summary>
    /// Event payload carrying the added device. OnDeviceAddedEvent reads Device to create a new
    /// list entry.
    /// </summary>
    public class DeviceAddedEvent
    {
        public DeviceAddedEvent(Device device)
        {
            Device = device;
        }

        public Device Device { get; }
    }
}

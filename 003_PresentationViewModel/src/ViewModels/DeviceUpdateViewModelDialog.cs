/*
 * Runs a firmware update dialog for one device. Show stores the device and the force flag, resets
 * what the dialog displays, starts a background check for a network update unless one is already
 * known, and then opens the popup. Checks and updates run on new threads that call the firmware
 * update service, and each property change they cause is sent back through
 * userInteraction.DispatcherInvoke. Outcomes go out through the event aggregator. The same
 * aggregator delivers device selection, lost connection and new-update events that clear or fill
 * the network-update state, and the source commands enable themselves from the properties whose
 * setters re-query them.
 */
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services.Update;
using Domain.Exceptions;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.Update;
using System;
using System.Threading;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// One instance serves repeated Show calls. It subscribes once in its constructor, and
    /// IsNewUpdateAvailableFromNetwork carries over from one Show to the next, so a known update
    /// skips the next check.
    /// </summary>
    public class DeviceUpdateViewModelDialog : DialogViewModel, IDeviceUpdateDialog
    {
        private readonly IFirmwareUpdateService firmwareUpdateService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        private readonly IDeviceUpdateContext context;
        private readonly IOpenFileDialog openFileDialog;

        /// <summary>
        /// Set by Show and read by the worker threads, the published events and Disconnect. It
        /// stays null until the first Show.
        /// </summary>
        private Device currentDevice;

        private string _currentVersion;
        private string _latestVersion;

        private bool _isNetworkSourceSelected;
        private bool _isLocalSourceSelected;

        private bool _isCheckingForUpdates;
        private bool _isDeviceUpToDateAfterCheck;
        private bool _isNewUpdateAvailableFromNetwork;

        private string _localUpdatePath;

        /// <summary>
        /// Backing field for ShouldForceToUpdate, despite the different name.
        /// </summary>
        private bool _shouldForceToUpToDate;

        /// <summary>
        /// All five dependencies are required. Subscribing here lets the instance receive events
        /// before its first Show.
        /// </summary>
        public DeviceUpdateViewModelDialog(IFirmwareUpdateService firmwareUpdateService, IUserInteraction userInteraction, IEventAggregator eventAggregator, IDeviceUpdateContext context, IOpenFileDialog openFileDialog)
        {
            this.firmwareUpdateService = firmwareUpdateService ?? throw new ArgumentNullException(nameof(firmwareUpdateService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));

            Subscribe();
        }

        /// <summary>
        /// These labels read the resource strings on each get rather than caching them.
        /// </summary>
        public string EmbeddedSoftwareUpdateText => Resources.EmbeddedSoftwareUpdate;
        public string YourCurrentVersionText => Resources.YourCurrentVersion;
        public string UpdateSourceText => Resources.UpdateSource;
        public string InternetText => Resources.Internet;
        public string MyComputerText => Resources.MyComputer;
        public string VersionOnMiriFenServersText => Resources.VersionOnGarlevoQualevelServers;
        public string VerificationInProgressText => Resources.VerificationInProgress;
        public string DownloadAndUpdateText => Resources.DownloadAndUpdate;
        public string YourEmbeddedSoftwareIsAlreadyUpToDateText => Resources.YourEmbeddedSoftwareIsAlreadyUpToDate;
        public string UpdatePathText => Resources.UpdatePath;
        public string UpdateText => Resources.Update;
        public string BackText => Resources.Back;
        public string DisconnectText => Resources.Disconnect;
        public string RetryText => Resources.Retry;

        /// <summary>
        /// Pack URIs pointing at SVG files under Themes/Icons in the application assembly.
        /// </summary>
        public string FirmwareUpdateIcon => "pack://application:,,,/Themes/Icons/patch_darkgrey.svg";
        public string NetworkDarkIcon => "pack://application:,,,/Themes/Icons/globe_darkgrey.svg";
        public string NetworkLightIcon => "pack://application:,,,/Themes/Icons/globe_lightgrey.svg";
        public string ComputerDarkIcon => "pack://application:,,,/Themes/Icons/monitor_darkgrey.svg";
        public string ComputerLightIcon => "pack://application:,,,/Themes/Icons/monitor_lightgrey.svg";
        public string CheckIcon => "pack://application:,,,/Themes/Icons/circlecheck_darkgreen.svg";
        public string BackIcon => "pack://application:,,,/Themes/Icons/arrow_left_9095A1.svg";
        public string DownloadIcon => "pack://application:,,,/Themes/Icons/arrowdown_brown.svg";
        public string RetryIcon => "pack://application:,,,/Themes/Icons/refresh-clockwise_lightgrey.svg";
        public string UpdateIcon => "pack://application:,,,/Themes/Icons/check_584600.svg";
        public string DisconnectIcon => "pack://application:,,,/Themes/Icons/linkslash_red.svg";

        /// <summary>
        /// This setter, like the others below, raises PropertyChanged only when the value really
        /// changes, so assigning the same value again notifies nothing.
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                return _currentVersion;
            }
            set
            {
                if (_currentVersion != value)
                {
                    _currentVersion = value;
                    OnPropertyChanged(nameof(CurrentVersion));
                }
            }
        }

        public string LatestVersion
        {
            get
            {
                return _latestVersion;
            }
            set
            {
                if (_latestVersion != value)
                {
                    _latestVersion = value;
                    OnPropertyChanged(nameof(LatestVersion));
                }
            }
        }

        /// <summary>
        /// Only InitializeProperties writes this pair here, setting network true and local false;
        /// later changes arrive through the binding.
        /// </summary>
        public bool IsNetworkSourceSelected
        {
            get
            {
                return _isNetworkSourceSelected;
            }
            set
            {
                if (_isNetworkSourceSelected != value)
                {
                    _isNetworkSourceSelected = value;
                    OnPropertyChanged(nameof(IsNetworkSourceSelected));
                }
            }
        }

        public bool IsLocalSourceSelected
        {
            get
            {
                return _isLocalSourceSelected;
            }
            set
            {
                if (_isLocalSourceSelected != value)
                {
                    _isLocalSourceSelected = value;
                    OnPropertyChanged(nameof(IsLocalSourceSelected));
                }
            }
        }

        /// <summary>
        /// True from the moment a check starts until its worker thread reports a result or an error
        /// on the dispatcher.
        /// </summary>
        public bool IsCheckingForUpdates
        {
            get
            {
                return _isCheckingForUpdates;
            }
            set
            {
                if (_isCheckingForUpdates != value)
                {
                    _isCheckingForUpdates = value;
                    OnPropertyChanged(nameof(IsCheckingForUpdates));
                }
            }
        }

        public bool IsDeviceUpToDateAfterCheck
        {
            get
            {
                return _isDeviceUpToDateAfterCheck;
            }
            set
            {
                if (_isDeviceUpToDateAfterCheck != value)
                {
                    _isDeviceUpToDateAfterCheck = value;
                    OnPropertyChanged(nameof(IsDeviceUpToDateAfterCheck));
                }
            }
        }

        /// <summary>
        /// Also re-queries UpdateFromNetworkSource, because CanUpdateFromNetworkSource returns this
        /// flag; without that call the button would keep its old enabled state.
        /// </summary>
        public bool IsNewUpdateAvailableFromNetwork
        {
            get
            {
                return _isNewUpdateAvailableFromNetwork;
            }
            set
            {
                if (_isNewUpdateAvailableFromNetwork != value)
                {
                    _isNewUpdateAvailableFromNetwork = value;
                    OnPropertyChanged(nameof(IsNewUpdateAvailableFromNetwork));
                    UpdateFromNetworkSource.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Re-queries UpdateFromLocalSource so the button follows the path. An empty or
        /// whitespace-only path leaves it disabled.
        /// </summary>
        public string LocalUpdatePath
        {
            get
            {
                return _localUpdatePath;
            }
            set
            {
                if (_localUpdatePath != value)
                {
                    _localUpdatePath = value;
                    OnPropertyChanged(nameof(LocalUpdatePath));
                    UpdateFromLocalSource.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Drives Disconnect, which is enabled only in forced mode, and blocks Close through
        /// CloseDialogIfNotInForceUpdateMode.
        /// </summary>
        public bool ShouldForceToUpdate
        {
            get
            {
                return _shouldForceToUpToDate;
            }
            set
            {
                if (_shouldForceToUpToDate != value)
                {
                    _shouldForceToUpToDate = value;
                    OnPropertyChanged(nameof(ShouldForceToUpdate));
                    Disconnect.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Each command is created on first get and cached, so the setters' NotifyCanExecuteChanged
        /// calls reach the same instance the view is bound to.
        /// </summary>
        private ICommand _close;
        public ICommand Close
        {
            get
            {
                if (_close == null)
                {
                    _close = new RelayCommand(CloseDialogIfNotInForceUpdateMode);
                }

                return _close;
            }
        }

        private IRelayCommand _updateFromNetworkSource;
        public IRelayCommand UpdateFromNetworkSource
        {
            get
            {
                if (_updateFromNetworkSource == null)
                {
                    _updateFromNetworkSource = new RelayCommand(UpdateFromNetworkSourceMethod, CanUpdateFromNetworkSource);
                }

                return _updateFromNetworkSource;
            }
        }

        private IRelayCommand _updateFromLocalSource;
        public IRelayCommand UpdateFromLocalSource
        {
            get
            {
                if (_updateFromLocalSource == null)
                {
                    _updateFromLocalSource = new RelayCommand(UpdateFromLocalSourceMethod, CanUpdateFromLocalSource);
                }

                return _updateFromLocalSource;
            }
        }

        private ICommand _retryCheckForNetworkUpdate;
        public ICommand RetryCheckForNetworkUpdate
        {
            get
            {
                if (_retryCheckForNetworkUpdate == null)
                {
                    // Retry calls CheckForNetworkUpdate directly. Unlike VerifyNetworkUpdate it
                    // neither clears LatestVersion nor looks at the availability flag, so a check
                    // runs every time.
                    _retryCheckForNetworkUpdate = new RelayCommand(CheckForNetworkUpdate);
                }

                return _retryCheckForNetworkUpdate;
            }
        }

        private IRelayCommand _selectUpdatePath;
        public IRelayCommand SelectUpdatePath
        {
            get
            {
                if (_selectUpdatePath == null)
                {
                    _selectUpdatePath = new RelayCommand(SelectUpdatePathMethod);
                }

                return _selectUpdatePath;
            }
        }

        private IRelayCommand _disconnect;
        public IRelayCommand Disconnect
        {
            get
            {
                if (_disconnect == null)
                {
                    _disconnect = new RelayCommand(DisconnectDeviceMethod, CanDisconnectDevice);
                }

                return _disconnect;
            }
        }

        private void Subscribe()
        {
            eventAggregator.Subscribe<DeviceSelectionEvent>(OnDeviceSelectionEvent);
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnectionEvent);
            eventAggregator.Subscribe<NewDeviceUpdateAvailableEvent>(OnNewDeviceUpdateAvailableEvent);
        }

        /// <summary>
        /// Clearing the flag on a device selection makes the next Show run a fresh check instead of
        /// reusing an earlier device's result.
        /// </summary>
        private void OnDeviceSelectionEvent(DeviceSelectionEvent e)
        {
            userInteraction.DispatcherInvoke(() =>
            {
                ClearLatestVersionPorperties();
            });
        }

        private void ClearLatestVersionPorperties()
        {
            IsNewUpdateAvailableFromNetwork = false;
        }

        /// <summary>
        /// A lost connection both forgets the known update and closes the dialog, even in forced
        /// mode.
        /// </summary>
        private void OnDeviceLostConnectionEvent(DeviceLostConnectionEvent e)
        {
            userInteraction.DispatcherInvoke(() =>
            {
                ClearLatestVersionPorperties();
                CloseDialogFromNonUIThread();
            });
        }

        /// <summary>
        /// Applies the update to this dialog without comparing e's device with currentDevice. It
        /// also runs for the events this instance publishes itself, re-applying the values just
        /// set.
        /// </summary>
        private void OnNewDeviceUpdateAvailableEvent(NewDeviceUpdateAvailableEvent e)
        {
            userInteraction.DispatcherInvoke(() =>
            {
                IsDeviceUpToDateAfterCheck = false;
                IsNewUpdateAvailableFromNetwork = true;
                LatestVersion = e.NewFirmwareVersion;
            });
        }

        /// <summary>
        /// The order matters: currentDevice must be set before InitializeProperties reads its
        /// FirmwareVersion and before the check thread reads it. The check starts before the popup
        /// is shown.
        /// </summary>
        public void Show(Device device, bool forceUpdate = false)
        {
            ShouldForceToUpdate = forceUpdate;
            currentDevice = device;
            InitializeProperties();
            VerifyNetworkUpdate();
            userInteraction.ShowPopup(this);
        }

        /// <summary>
        /// LatestVersion is left alone here; VerifyNetworkUpdate decides whether to keep it.
        /// </summary>
        private void InitializeProperties()
        {
            CurrentVersion = currentDevice.FirmwareVersion;
            IsNetworkSourceSelected = true;
            IsLocalSourceSelected = false;
            IsCheckingForUpdates = false;
            IsDeviceUpToDateAfterCheck = false;
            LocalUpdatePath = string.Empty;
        }

        /// <summary>
        /// When an update is already known, from an earlier check or a
        /// NewDeviceUpdateAvailableEvent, the stored LatestVersion is kept and no check starts.
        /// Otherwise the old version text is cleared before checking.
        /// </summary>
        private void VerifyNetworkUpdate()
        {
            if (!IsNewUpdateAvailableFromNetwork)
            {
                LatestVersion = string.Empty;
                CheckForNetworkUpdate();
            }
        }

        private void CheckForNetworkUpdate()
        {
            Log.Debug($"Starting to check for network update...");

            // Set before the thread starts, so the reset made by even a very fast check comes
            // after it.
            IsCheckingForUpdates = true;

            // A new thread starts for each call, so a Retry pressed while a check is running
            // starts a second, concurrent check.
            Thread checkForUpdatesThread = new Thread(TryCheckForNetworkUpdate);
            checkForUpdatesThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread and blocks on GetLatestUpdate. Both error branches reset
        /// IsCheckingForUpdates on the dispatcher, log, and show an error. A DomainException is
        /// shown as it is, while any other exception is replaced by the generic
        /// ErrorOnUpdatingDevice text.
        /// </summary>
        private void TryCheckForNetworkUpdate()
        {
            try
            {
                Log.Debug($"Trying to check for network update");

                FirmwareUpdateInfo updateInfo = firmwareUpdateService.GetLatestUpdate(currentDevice);

                Log.Debug($"Device is up to date: {updateInfo.IsUpToDate}");

                UpdateCheckingUpdateStatus(updateInfo);
            }
            catch (DomainException ex)
            {
                userInteraction.DispatcherInvoke(() =>
                {
                    IsCheckingForUpdates = false;
                });

                Log.Critical($"Domain error occurred when checking for network update", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(ex);
            }
            catch (Exception ex)
            {
                userInteraction.DispatcherInvoke(() =>
                {
                    IsCheckingForUpdates = false;
                });

                Log.Critical($"Error occurred when checking for network update", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnUpdatingDevice));
            }
        }

        /// <summary>
        /// The properties are set on the dispatcher, but the event is published from the worker
        /// thread. For example, IsUpToDate false with Version "2.1" gives
        /// IsDeviceUpToDateAfterCheck false, LatestVersion "2.1" and an enabled network command,
        /// then publishes "2.1".
        /// </summary>
        private void UpdateCheckingUpdateStatus(FirmwareUpdateInfo updateInfo)
        {
            userInteraction.DispatcherInvoke(() =>
            {
                IsCheckingForUpdates = false;
                IsDeviceUpToDateAfterCheck = updateInfo.IsUpToDate;
                LatestVersion = updateInfo.Version;
                IsNewUpdateAvailableFromNetwork = !updateInfo.IsUpToDate; // Doit être mis à jour après IsDeviceUpToDate sinon pas réinitilalisée correctement
            });

            if (!updateInfo.IsUpToDate)
            {
                PublishNewDeviceUpdateAvailableEvent(updateInfo);
            }
        }

        private void PublishNewDeviceUpdateAvailableEvent(FirmwareUpdateInfo updateInfo)
        {
            eventAggregator.Publish(new NewDeviceUpdateAvailableEvent(currentDevice, updateInfo.Version));
        }

        /// <summary>
        /// The worker starts first, then the waiting dialog is shown from the command's thread.
        /// </summary>
        private void UpdateFromNetworkSourceMethod()
        {
            Log.Debug($"Starting to update device from network source...");

            Thread updateThread = new Thread(TryUpdateFromNetworkSource);
            updateThread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// On success the steps run in order: announce the start, call the service, forget the
        /// known update, close the waiting dialog, close this dialog, show the success message,
        /// then publish DeviceUpdatedEvent. On failure the availability flag is kept, so the next
        /// Show skips the check and the network command stays enabled.
        /// </summary>
        private void TryUpdateFromNetworkSource()
        {
            try
            {
                Log.Debug($"Trying to update device from network source");

                PublishDeviceUpdateStartingEvent();
                firmwareUpdateService.UpdateFromNetwork(currentDevice);

                Log.Debug($"Device update requested successfully");

                ResetUpdateAvailability();
                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowUpdateSucceedMessage();

                PublishDeviceUpdatedEvent();
            }
            catch (DomainException dex)
            {
                CloseWaiting();

                Log.Critical($"Domain error occurred when updating device from network", dex.Message);
                Log.Critical(dex, true);

                ShowExceptionOnDialog(dex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical($"Error occurred when updating device from network", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnUpdatingDevice));
                CloseDialogFromNonUIThread();
            }
        }

        /// <summary>
        /// Clearing the flag on the dispatcher means the next Show runs a fresh check.
        /// </summary>
        private void ResetUpdateAvailability()
        {
            userInteraction.DispatcherInvoke(() =>
            {
                IsNewUpdateAvailableFromNetwork = false;
            });
        }

        private void UpdateFromLocalSourceMethod()
        {
            Log.Debug($"Starting to update device from local source...");

            Thread updateThread = new Thread(TryUpdateFromLocalSource);
            updateThread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Mirrors TryUpdateFromNetworkSource but calls UpdateFromLocal with LocalUpdatePath, which
        /// is read on the worker thread. A successful local update also clears the network
        /// availability flag.
        /// </summary>
        private void TryUpdateFromLocalSource()
        {
            try
            {
                Log.Debug($"Trying to update device from local source : '{LocalUpdatePath}'");

                PublishDeviceUpdateStartingEvent();
                firmwareUpdateService.UpdateFromLocal(currentDevice, LocalUpdatePath);

                Log.Debug($"Device update requested successfully");

                ResetUpdateAvailability();
                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowUpdateSucceedMessage();

                PublishDeviceUpdatedEvent();
            }
            catch (DomainException dex)
            {
                CloseWaiting();

                Log.Critical($"Domain error occurred when updating device from network", dex.Message);
                Log.Critical(dex, true);

                ShowExceptionOnDialog(dex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical($"Error occurred when updating device from network", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnUpdatingDevice));
                CloseDialogFromNonUIThread();
            }
        }

        private void PublishDeviceUpdateStartingEvent()
        {
            eventAggregator.Publish(new DeviceUpdateStartingEvent(currentDevice));
        }

        private void ShowUpdateSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.UpdateSentToDevice);
        }

        private void PublishDeviceUpdatedEvent()
        {
            eventAggregator.Publish(new DeviceUpdatedEvent(currentDevice));
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps the resource text in a plain Exception so the error dialog shows that text instead
        /// of the original exception's message.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        private bool CanUpdateFromNetworkSource()
        {
            return IsNewUpdateAvailableFromNetwork;
        }

        /// <summary>
        /// For example, a path of "   " returns false, while "C:\fw.bin" returns true.
        /// </summary>
        private bool CanUpdateFromLocalSource()
        {
            return !string.IsNullOrWhiteSpace(LocalUpdatePath);
        }

        /// <summary>
        /// When the picker returns no value, LocalUpdatePath keeps its earlier value.
        /// </summary>
        private void SelectUpdatePathMethod()
        {
            var newUpdatePath = openFileDialog.OpenFileDialog(Resources.SelectAnUpdate, Resources.UpdateFile, context.DefaultFileLocation, context.AllowedFileExtensions);

            if (newUpdatePath.HasValue)
            {
                LocalUpdatePath = newUpdatePath.Value;
            }
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }

        /// <summary>
        /// Marshals CloseDialog onto the dispatcher for the worker threads. The lost-connection
        /// handler also calls it from code that already runs there.
        /// </summary>
        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(() =>
            {
                CloseDialog();
            });
        }

        /// <summary>
        /// Runs as a command, so CloseDialog is called directly without the dispatcher.
        /// CanDisconnectDevice makes it available only in forced mode.
        /// </summary>
        private void DisconnectDeviceMethod()
        {
            Log.Debug($"Publish device disconnection event for: {currentDevice}");

            eventAggregator.Publish(new DisconnectDeviceEvent(currentDevice));
            CloseDialog();
        }

        private bool CanDisconnectDevice() => ShouldForceToUpdate;

        /// <summary>
        /// In forced mode Close does nothing. The ways out shown here are then Disconnect, an
        /// update that finishes or fails, or a lost-connection event.
        /// </summary>
        private void CloseDialogIfNotInForceUpdateMode()
        {
            if (!ShouldForceToUpdate)
            {
                CloseDialog();
            }
        }
    }
}

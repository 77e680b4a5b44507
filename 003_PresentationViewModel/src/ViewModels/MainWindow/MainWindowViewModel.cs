/*
 * Drives the application shell: the device status area, three menu groups, the shown page, and the
 * dialog commands. The constructor subscribes to the event aggregator, loads the menus and selects
 * the default menu, in that order. Only after that does it start the update checker, whose update
 * event this class handles. Device selection, loss of connection, and update availability arrive
 * as events. They update the `device` field and the bound status properties, and they enable or
 * disable menu groups. Menu change events route through SetCurrentViewModel. That method unselects
 * every menu, marks the chosen one, hides the old page, and shows the page the view model provider
 * returns.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModelProvider;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.Update;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels.MainWindow
{
	public class MainWindowViewModel : ViewModel
	{
		private readonly IViewModelProvider viewModelProvider;
		private readonly IEventAggregator eventAggregator;
		private readonly ISystemContext systemContext;
		private readonly IUserInteraction userInteraction;
		private readonly IDeviceUpdateDialog deviceUpdateDialog;
		private readonly ISoftwareSettingsDialog softwareSettingsDialog;
		private readonly ISoftwareInformationDialog softwareInformationDialog;

		/// <summary>
		/// Last device reported by a selection event; compared with Equals against the device
		/// carried by later events so that events for other devices are ignored.
		/// </summary>
		private Device device;
		private bool _isDeviceSelected;
		private string _selectedDeviceName;
		private string _selectedDeviceAlias;
		private PageViewModel _currentPageViewModel;
		private IEnumerable<MenuViewModel> _deviceMenus;
		private IEnumerable<MenuViewModel> _measuresMenus;
		private IEnumerable<MenuViewModel> _settingsMenus;
		private bool _isDeviceUpdateAvailable;
		private string _deviceUpdateStatus;
		private string _notificationInfos;
		private ICommand _disconnect;
		private IRelayCommand _openDeviceUpdateDialog;
		private IRelayCommand _openSoftwareSettingsDialog;
		private IRelayCommand _openSoftwareInformationDialog;

		public MainWindowViewModel(
			IViewModelProvider viewModelProvider,
			IEventAggregator eventAggregator,
			ISystemContext systemContext,
			IUserInteraction userInteraction,
			IDeviceUpdateChecker deviceUpdateChecker,
			IDeviceUpdateDialog deviceUpdateDialog,
			ISoftwareSettingsDialog softwareSettingsDialog,
			ISoftwareInformationDialog softwareInformationDialog)
		{
			this.viewModelProvider = viewModelProvider ?? throw new ArgumentNullException(nameof(viewModelProvider));
			this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
			this.systemContext = systemContext ?? throw new ArgumentNullException(nameof(systemContext));
			this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
			this.deviceUpdateDialog = deviceUpdateDialog ?? throw new ArgumentNullException(nameof(deviceUpdateDialog));
			this.softwareSettingsDialog = softwareSettingsDialog ?? throw new ArgumentNullException(nameof(softwareSettingsDialog));
			this.softwareInformationDialog = softwareInformationDialog ?? throw new ArgumentNullException(nameof(softwareInformationDialog));
			// Menus are filled before SetDefaultSelectedMenu because UnSelectAllMenus concatenates
			// all three menu collections and would fail on an unset one.
			Subscribe();
			InitializeProperties();
			SetDefaultSelectedMenu();
			deviceUpdateChecker.Start();
		}

		/// <summary>
		/// WPF pack URIs resolve icons from resources compiled into the application.
		/// </summary>
		public string Icon => "pack://application:,,,/Themes/Icons/logo.ico";
		public string Title => Resources.ApplicationName;
		public string TitlePart1 => Resources.ApplicationNamePart1;
		public string TitlePart2 => Resources.ApplicationNamePart2;
		public string Device => Resources.Device;
		public string Measures => Resources.Measures;
		public string Settings => Resources.Settings;
		public string SoftwareSettings => Resources.Parameters;
		public string Information => Resources.EndUserLicenseAgreement;
		public string MinimizeText => Resources.Minimize;
		public string MaximizeText => Resources.Maximize;
		public string RestoreDownText => Resources.RestoreDown;
		public string CloseText => Resources.Close;
		public string Version => systemContext.Version;

		public string ConnectIcon => "pack://application:,,,/Themes/Icons/link_white.svg";
		public string DisconnectActionIcon => "pack://application:,,,/Themes/Icons/linkslash_yellow.svg";
		public string DisconnectStateIcon => "pack://application:,,,/Themes/Icons/linkslash_darkgrey.svg";
		public string NotificationIcon => "pack://application:,,,/Themes/Icons/bell_darkgrey.svg";
		public string NotificationHoverIcon => "pack://application:,,,/Themes/Icons/bell_lightgrey.svg";
		public string NotificationDeviceUpdateAvailableIcon => "pack://application:,,,/Themes/Icons/bell_yellow.svg";
		public string HelpIcon => "pack://application:,,,/Themes/Icons/alertquestion_darkgrey.svg";
		public string HelpHoverIcon => "pack://application:,,,/Themes/Icons/alertquestion_lightgrey.svg";
		public string SettingIcon => "pack://application:,,,/Themes/Icons/gear_white.svg";
		public string InfoIcon => "pack://application:,,,/Themes/Icons/circleinfo_white.svg";
		public string UpdateIcon => "pack://application:,,,/Themes/Icons/patch_white.svg";

		public string ConnectedText => Resources.Connected;
		public string HelpCommingSoonText => Resources.HelpCommingSoon;
		public string DisconnectText => Resources.DisconnectDevice;
		public string NoConnectedDeviceText => Resources.NoConnectedDevice;

		public bool IsDeviceSelected
		{
			get => _isDeviceSelected;
			set
			{
				if (_isDeviceSelected != value)
				{
					_isDeviceSelected = value;
					OnPropertyChanged();

					// Re-evaluates CanOpenDeviceUpdateDialog through the UI dispatcher, so the
					// update dialog command's enabled state follows the selection.
					userInteraction.DispatcherInvoke(() => OpenDeviceUpdateDialog.NotifyCanExecuteChanged());
				}
			}
		}

		public string SelectedDeviceName
		{
			get => _selectedDeviceName;
			set
			{
				if (_selectedDeviceName != value)
				{
					_selectedDeviceName = value;
					OnPropertyChanged();
				}
			}
		}

		public string SelectedDeviceAlias
		{
			get => _selectedDeviceAlias;
			set
			{
				if (_selectedDeviceAlias != value)
				{
					_selectedDeviceAlias = value;
					OnPropertyChanged();
				}
			}
		}

		public PageViewModel CurrentPageViewModel
		{
			get => _currentPageViewModel;
			set
			{
				if (_currentPageViewModel != value)
				{
					_currentPageViewModel = value;
					OnPropertyChanged();
				}
			}
		}

		public IEnumerable<MenuViewModel> DeviceMenus
		{
			get => _deviceMenus;
			set
			{
				if (_deviceMenus != value)
				{
					_deviceMenus = value;
					OnPropertyChanged();
				}
			}
		}

		public IEnumerable<MenuViewModel> MeasuresMenus
		{
			get => _measuresMenus;
			set
			{
				if (_measuresMenus != value)
				{
					_measuresMenus = value;
					OnPropertyChanged();
				}
			}
		}

		public IEnumerable<MenuViewModel> SettingsMenus
		{
			get => _settingsMenus;
			set
			{
				if (_settingsMenus != value)
				{
					_settingsMenus = value;
					OnPropertyChanged();
				}
			}
		}

		public bool IsDeviceUpdateAvailable
		{
			get => _isDeviceUpdateAvailable;
			set
			{
				if (_isDeviceUpdateAvailable != value)
				{
					_isDeviceUpdateAvailable = value;
					OnPropertyChanged();
				}
			}
		}

		public string DeviceUpdateStatus
		{
			get => _deviceUpdateStatus;
			set
			{
				if (_deviceUpdateStatus != value)
				{
					_deviceUpdateStatus = value;
					OnPropertyChanged();
				}
			}
		}

		public string NotificationInfos
		{
			get => _notificationInfos;
			set
			{
				if (_notificationInfos != value)
				{
					_notificationInfos = value;
					OnPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The ??= caches each command, so bindings and NotifyCanExecuteChanged always act on the
		/// same instance.
		/// </summary>
		public ICommand Disconnect => _disconnect ??= new RelayCommand(PublishDisconnectDevice);

		public IRelayCommand OpenDeviceUpdateDialog => _openDeviceUpdateDialog ??= new RelayCommand(OpenDeviceUpdateDialogMethod, CanOpenDeviceUpdateDialog);

		public IRelayCommand OpenSoftwareSettingsDialog => _openSoftwareSettingsDialog ??= new RelayCommand(OpenParametersDialogMethod);

		public IRelayCommand OpenSoftwareInformationDialog => _openSoftwareInformationDialog ??= new RelayCommand(OpenInformationDialogMethod);

		private void Subscribe()
		{
			eventAggregator.Subscribe<MenuChangedEvent>(OnMenuChangedEvent);
			eventAggregator.Subscribe<DeviceSelectionEvent>(OnSelectedDeviceChangedEvent);
			eventAggregator.Subscribe<DeviceEditedEvent>(OnDeviceEditedEvent);
			eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceDisconnectedEvent);
			eventAggregator.Subscribe<NewDeviceUpdateAvailableEvent>(OnNewDeviceUpdateAvailableEvent);
			eventAggregator.Subscribe<DeviceUpdatedEvent>(OnDeviceUpdatedEvent);
		}

		private void OnSelectedDeviceChangedEvent(DeviceSelectionEvent e)
		{
			// IsDeviceSelected is set first so the command refresh happens even when the rest of
			// the handler only changes text.
			IsDeviceSelected = e.IsSelected;
			device = e.Device;
			if (IsDeviceSelected)
			{
				EnableMenusIfRequired();
				SelectedDeviceName = e.Device.ModelName;
				SelectedDeviceAlias = e.Device.Alias;
				DeviceUpdateStatus = Resources.FirmwareUpToDate;
			}
			else
			{
				DisableMenusIfRequired();
				SelectedDeviceName = string.Empty;
				SelectedDeviceAlias = string.Empty;
				DeviceUpdateStatus = Resources.NoConnectedDevice;
				NotificationInfos = Resources.NoNotification;
			}
			// Any selection change, including switching to another device, clears the update flag
			// until the checker reports again for the new device.
			IsDeviceUpdateAvailable = false;
		}

		private void EnableMenusIfRequired()
		{
			// All is used only as a loop; the lambda returns true so every item is visited.
			DeviceMenus.All(item =>
			{
				item.IsEnabled = true;
				return true;
			});

			// Once a device is selected, every menu in all three groups is enabled.
			bool isEnabled = true;
			MeasuresMenus.All(item =>
			{
				item.IsEnabled = isEnabled;
				return true;
			});

			SettingsMenus.All(item =>
			{
				item.IsEnabled = isEnabled;
				return true;
			});
		}

		private void DisableMenusIfRequired()
		{
			DeviceMenus.All(item =>
			{
				item.IsEnabled = true;
				return true;
			});

			bool isEnabled = false;
			MeasuresMenus.All(item =>
			{
				// Without a device, measure menus stay disabled except the one whose localized
				// name equals Resources.Backups. Settings menus are all disabled, and device menus
				// stay enabled in both states.
				item.IsEnabled = item.Name == Resources.Backups || isEnabled;
				return true;
			});

			SettingsMenus.All(item =>
			{
				item.IsEnabled = isEnabled;
				return true;
			});
		}

		private void OnDeviceEditedEvent(DeviceEditedEvent e)
		{
			// Name and alias are refreshed only when the edited device is the one currently
			// selected.
			if (e.Device.Equals(device) && IsDeviceSelected)
			{
				SelectedDeviceName = e.Device.ModelName;
				SelectedDeviceAlias = e.Device.Alias;
			}
		}

		private void OnDeviceDisconnectedEvent(DeviceLostConnectionEvent e)
		{
			if (e.Device.Equals(device))
			{
				// Clearing the selection disables the update command. The name, alias and status
				// text are left as they were. SetDefaultSelectedMenu is handed to the error dialog
				// call to return to the default page.
				IsDeviceSelected = false;
				DisableMenusIfRequired();
				userInteraction.ShowErrorMessageDialog(Resources.Error, Resources.ItAppearsThatTheDeviceHasBeenDisconnected, SetDefaultSelectedMenu);
			}
		}

		private void OnNewDeviceUpdateAvailableEvent(NewDeviceUpdateAvailableEvent e)
		{
			// Events for devices other than the tracked one are ignored, so a stale check cannot
			// raise the notification.
			if (e.Device.Equals(device))
			{
				IsDeviceUpdateAvailable = true;
				DeviceUpdateStatus = Resources.NewEmbeddedSoftwareVersionAvailable;
				NotificationInfos = Resources.NewEmbeddedSoftwareVersionAvailable;
			}
		}

		private void OnDeviceUpdatedEvent(DeviceUpdatedEvent e)
		{
			if (e.Device.Equals(device))
			{
				IsDeviceUpdateAvailable = false;
				DeviceUpdateStatus = Resources.FirmwareUpToDate;
				NotificationInfos = Resources.NoNotification;
			}
		}

		private void InitializeProperties()
		{
			IsDeviceUpdateAvailable = false;
			DeviceUpdateStatus = Resources.NoConnectedDevice;
			NotificationInfos = Resources.NoNotification;
			FillMenus();
		}

		private void FillMenus()
		{
			DeviceMenus = viewModelProvider.GetDeviceMenusViewModels();
			MeasuresMenus = viewModelProvider.GetMeasuresMenusViewModels();
			SettingsMenus = viewModelProvider.GetSettingsMenusViewModels();
			DisableMenusIfRequired();
		}

		private void SetDefaultSelectedMenu()
		{
			// The global qualifier reaches the Common.Logging namespace, since a bare Common would
			// resolve against Presentation.ViewModel.ViewModels.Common.
			global::Common.Logging.Log.Debug("Set default selected menu");
			MenuViewModel defaultMenu = viewModelProvider.MyDevicesMenuViewModel;
			SetCurrentViewModel(defaultMenu);
		}

		private void OnMenuChangedEvent(MenuChangedEvent e)
		{
			ViewModelInfo viewModelInfo = e.ViewModelInfo;
			SetCurrentViewModel(viewModelInfo);
		}

		/// <summary>
		/// Menu view models are passed here as ViewModelInfo. Selection is marked on the info
		/// object, and the provider maps the same info to its page.
		/// </summary>
		private void SetCurrentViewModel(ViewModelInfo viewModelInfo)
		{
			SelectCurrentMenu(viewModelInfo);
			ShownCurrentPage(viewModelInfo);
		}

		private void SelectCurrentMenu(ViewModelInfo viewModelInfo)
		{
			UnSelectAllMenus();
			viewModelInfo.IsSelected = true;
		}

		private void ShownCurrentPage(ViewModelInfo viewModelInfo)
		{
			// The old page is hidden before the lookup. If the provider returns null,
			// CurrentPageViewModel keeps the old page, now with IsShown false.
			HideCurrentPage();
			PageViewModel pageViewModel = viewModelProvider.GetViewModelByInfo(viewModelInfo);
			ShowNewPage(pageViewModel);
		}

		private void HideCurrentPage()
		{
			if (CurrentPageViewModel != null)
			{
				CurrentPageViewModel.IsShown = false;
			}
		}

		private void ShowNewPage(PageViewModel newPage)
		{
			if (newPage != null)
			{
				newPage.IsShown = true;
				CurrentPageViewModel = newPage;
			}
		}

		private void UnSelectAllMenus()
		{
			// Clears selection across all three groups, so exactly the item chosen afterwards is
			// marked selected.
			DeviceMenus.Concat(MeasuresMenus).Concat(SettingsMenus).All(item =>
			{
				item.IsSelected = false;
				return true;
			});
		}

		private void PublishDisconnectDevice()
		{
			// Publishes the tracked device even if it is null.
			eventAggregator.Publish(new DisconnectDeviceEvent(device));
		}

		private void OpenDeviceUpdateDialogMethod()
		{
			// The second argument is passed as false.
			deviceUpdateDialog.Show(device, false);
		}

		private bool CanOpenDeviceUpdateDialog()
		{
			return IsDeviceSelected;
		}

		private void OpenParametersDialogMethod()
		{
			softwareSettingsDialog.Show();
		}

		private void OpenInformationDialogMethod()
		{
			softwareInformationDialog.Show();
		}
	}
}

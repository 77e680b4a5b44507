/*
 * Periodically asks the firmware update service whether the selected device has newer firmware,
 * and publishes an event when it does. Start must be called once before use: it subscribes to
 * selection and connection-loss events and creates the timer, without starting it. Selecting a
 * device runs an immediate check and starts the repeating timer. Deselection and connection loss
 * stop it. Checks from the timer run on System.Timers thread-pool threads and share the
 * `currentDevice` field with the event handlers.
 */
using Common.Logging;
using Domain.Application.Services.Update;
using Domain.Models;
using Presentation.ViewModel.Events;
using System;
using Timer = System.Timers.Timer;

namespace Presentation.ViewModel.ViewModels.Update
{
	public class DeviceUpdateChecker : IDeviceUpdateChecker
	{
		private IEventAggregator eventAggregator;
		private readonly IFirmwareUpdateService firmwareUpdateService;
		private readonly IDeviceUpdateContext context;

		private Device currentDevice;

		private Timer updateCheckTimer;

		public DeviceUpdateChecker(IEventAggregator eventAggregator, IFirmwareUpdateService firmwareUpdateService, IDeviceUpdateContext context)
		{
			this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
			this.firmwareUpdateService = firmwareUpdateService ?? throw new ArgumentNullException(nameof(firmwareUpdateService));
			this.context = context ?? throw new ArgumentNullException(nameof(context));
		}

		public void Start()
		{
			Subscribe();

			SetTimer();
		}

		private void Subscribe()
		{
			eventAggregator.Subscribe<DeviceSelectionEvent>(OnDeviceSelection);
			eventAggregator.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnection);
		}

		private void SetTimer()
		{
			updateCheckTimer = new Timer();
			updateCheckTimer.Elapsed += OnUpdateCheckTimedEvent;
			// Seconds are converted to the timer's milliseconds, for example 60 becomes 60000.
			updateCheckTimer.Interval = context.CheckIntervalInSeconds * 1000d;
			updateCheckTimer.AutoReset = true;
		}

		private void OnDeviceSelection(DeviceSelectionEvent e)
		{
			if (e.IsSelected)
			{
				currentDevice = e.Device;
				StartUpdateCheck();
			}
			else
			{
				StopUpdateCheck();
			}
		}

		private void OnDeviceLostConnection(DeviceLostConnectionEvent e)
		{
			// Stops checking on a lost connection for any device, not only the current one.
			updateCheckTimer.Stop();
		}

		private void StartUpdateCheck()
		{
			CheckForDeviceUpdates();
			updateCheckTimer.Start();
		}

		private void StopUpdateCheck()
		{
			updateCheckTimer.Stop();
		}

		private void OnUpdateCheckTimedEvent(object sender, System.Timers.ElapsedEventArgs _)
		{
			CheckForDeviceUpdates();
		}

		private void CheckForDeviceUpdates()
		{
			try
			{
				// The device is copied before the service call. The result is published only if
				// currentDevice is still that same reference, so a check finishing after a device
				// change is discarded.
				Device device = currentDevice;
				Log.Trace($"Checking firmware updates for device: {device}");
				FirmwareUpdateInfo updateInfo = firmwareUpdateService.GetLatestUpdate(device);
				Log.Trace($"Device is up to date: {updateInfo.IsUpToDate}");
				if (ReferenceEquals(device, currentDevice))
				{
					PublishNewDeviceUpdateAvailable(updateInfo);
				}
			}
			catch (Exception e)
			{
				// Exceptions are logged and swallowed, so a failed check does not escape the timer
				// thread and the next tick retries.
				Log.Critical("Failed to check for device updates", e.Message);
				Log.Critical(e, true);
			}
		}

		private void PublishNewDeviceUpdateAvailable(FirmwareUpdateInfo updateInfo)
		{
			if (!updateInfo.IsUpToDate)
			{
				Log.Trace($"Publish new firmware version '{updateInfo.Version}' is available for device: {currentDevice}");
				NewDeviceUpdateAvailableEvent e = new NewDeviceUpdateAvailableEvent(currentDevice, updateInfo.Version);
				eventAggregator.Publish(e);
			}
		}
	}
}

/*
 * Exercises firmware updates through the device update dialog on a connected device, using the
 * TestApp's firmware server and the device's firmware folder. FirmwareJobTests covers the
 * newer-version notice, the up-to-date case, and uploads from a local file and from the server.
 * FirmwareRulesTests covers what happens when the server is gone or the chosen local file does not
 * exist. After an upload the tests look for a single .swu file in app.Device.FirmwareFolder,
 * expect RequestFirmwareUpdate as the last command received, and expect the device to be
 * disconnected.
 */
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;
using Texts = Presentation.ViewModel.Languages.Resources;

namespace Tests.Jobs;

public class FirmwareJobTests
{
    [Fact]
    public void A_newer_version_on_the_update_server_is_published_and_the_same_version_is_up_to_date()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var available = new List<NewDeviceUpdateAvailableEvent>();
        // Subscribed before connecting so the update check that follows a connect is caught.
        app.Get<IEventAggregator>().Subscribe<NewDeviceUpdateAvailableEvent>(available.Add);

        var row = DeviceSteps.AddAndConnect(app, main);

        TestApp.WaitUntil(() => available.Count > 0);
        // The event names the connected row's device and the version the TestApp server offers.
        Assert.Equal((row.Device, TestApp.FirmwareVersionOnServer), (available[0].Device, available[0].NewFirmwareVersion));
        Assert.True(main.IsDeviceUpdateAvailable);

        // Giving the device the server's version and reconnecting makes the next check find
        // nothing newer.
        DeviceSteps.SetFirmwareVersionOnDevice(app, TestApp.FirmwareVersionOnServer);
        row.Connect.Execute(null);
        TestApp.WaitUntil(() => row.Device.FirmwareVersion == TestApp.FirmwareVersionOnServer && main.IsDeviceSelected);
        // Emptied so that an event raised by the retried check would fail the Empty assertion
        // below.
        available.Clear();
        main.OpenDeviceUpdateDialog.Execute(null);
        var dialog = app.UserInteraction.LastPopup<DeviceUpdateViewModelDialog>();
        dialog.RetryCheckForNetworkUpdate.Execute(null);

        TestApp.WaitUntil(() => dialog.IsDeviceUpToDateAfterCheck && !dialog.IsCheckingForUpdates);
        // With the device up to date, updating from the network must not be possible.
        Assert.False(dialog.UpdateFromNetworkSource.CanExecute(null));
        Assert.Empty(available);
        Assert.False(main.IsDeviceUpdateAvailable);
    }

    [Fact]
    public void A_local_image_reaches_the_device_over_the_firmware_account_which_is_asked_to_update_and_disconnected()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var row = DeviceSteps.AddAndConnect(app, main);
        // A GUID in the temp file name keeps repeated runs from sharing an image.
        var image = Path.Combine(Path.GetTempPath(), $"update-{Guid.NewGuid():N}.swu");
        File.WriteAllText(image, "local firmware image");
        main.OpenDeviceUpdateDialog.Execute(null);
        var dialog = app.UserInteraction.LastPopup<DeviceUpdateViewModelDialog>();
        // Queued before SelectUpdatePath, whose file dialog takes this answer as the chosen image.
        app.FileDialogs.Answers.Enqueue(image);

        dialog.SelectUpdatePath.Execute(null);
        dialog.UpdateFromLocalSource.Execute(null);

        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Texts.UpdateSentToDevice));
        var uploaded = Assert.Single(Directory.GetFiles(app.Device.FirmwareFolder, "*.swu"));
        Assert.Equal("local firmware image", File.ReadAllText(uploaded));
        // The update request must be the last command, after the upload, and the device is
        // disconnected afterwards.
        Assert.Equal("RequestFirmwareUpdate", app.Device.ReceivedCommands.Last());
        Assert.False(row.IsConnected);
        Assert.False(main.IsDeviceSelected);
    }

    [Fact]
    public void The_network_update_sends_the_image_from_the_server_zip()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var row = DeviceSteps.AddAndConnect(app, main);
        main.OpenDeviceUpdateDialog.Execute(null);
        var dialog = app.UserInteraction.LastPopup<DeviceUpdateViewModelDialog>();
        // The network update can only run once the dialog's check has found the server version.
        TestApp.WaitUntil(() => dialog.UpdateFromNetworkSource.CanExecute(null));

        dialog.UpdateFromNetworkSource.Execute(null);

        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Texts.UpdateSentToDevice));
        var uploaded = Assert.Single(Directory.GetFiles(app.Device.FirmwareFolder, "*.swu"));
        // The uploaded image carries version= with the server's version, which shows it came from
        // the server's zip and not from a local file.
        Assert.Contains($"version={TestApp.FirmwareVersionOnServer}", File.ReadAllText(uploaded));
        Assert.Equal("RequestFirmwareUpdate", app.Device.ReceivedCommands.Last());
        Assert.False(row.IsConnected);
    }
}

/// <summary>
/// The error paths under the firmware jobs.
/// </summary>
public class FirmwareRulesTests
{
    [Fact]
    public void An_unreachable_update_server_or_a_missing_local_image_shows_the_update_error()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var updated = new List<DeviceUpdatedEvent>();
        app.Get<IEventAggregator>().Subscribe<DeviceUpdatedEvent>(updated.Add);
        // Disposing the server before connecting makes both the check on connect and the dialog's
        // check fail.
        app.FirmwareServer.Dispose();
        DeviceSteps.AddAndConnect(app, main);

        main.OpenDeviceUpdateDialog.Execute(null);
        var dialog = app.UserInteraction.LastPopup<DeviceUpdateViewModelDialog>();
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Texts.ErrorOnUpdatingDevice));
        // No server version was found, so the network update stays disabled and no update is
        // flagged.
        Assert.False(dialog.UpdateFromNetworkSource.CanExecute(null));
        Assert.False(main.IsDeviceUpdateAvailable);

        // A fresh GUID name that is never created, so the local update has no file to send.
        app.FileDialogs.Answers.Enqueue(Path.Combine(Path.GetTempPath(), $"missing-{Guid.NewGuid():N}.swu"));
        dialog.SelectUpdatePath.Execute(null);
        dialog.UpdateFromLocalSource.Execute(null);

        // Two update errors: the first from the failed server check, the second from the missing
        // file.
        TestApp.WaitUntil(() => app.UserInteraction.Messages.Count(m => m.Contains(Texts.ErrorOnUpdatingDevice)) == 2);
        Assert.Empty(Directory.GetFiles(app.Device.FirmwareFolder));
        Assert.DoesNotContain("RequestFirmwareUpdate", app.Device.ReceivedCommands);
        // Nothing reached the device: no file, no update request and no DeviceUpdatedEvent.
        Assert.Empty(updated);
    }
}

/*
 * Drives the device jobs the way a user would, through the view models of a fresh TestApp built in
 * each test's using, so no stored device, setting or message carries over between tests.
 * DeviceSteps fills the New device page, saves it and polls until the app either returns to My
 * devices or shows one more error, so later steps such as connect, select, edit or remote display
 * can work on the returned row. DevicesJobTests checks the normal paths against the view models,
 * the stored devices, the shown messages and the commands app.Device received. DevicesRulesTests
 * checks refusals and failed connections. Outcomes are polled with TestApp.WaitUntil rather than
 * read right after each Execute.
 */
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Infrastructure.RemoteDisplays;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.MainWindow;
using Tests.Harness;
using Xunit;
using DomainTexts = Domain.Languages.Resources;
using Texts = Presentation.ViewModel.Languages.Resources;

namespace Tests.Jobs;

/// <summary>
/// Steps the device and firmware jobs share: the user adds the stand-in device from My devices.
/// </summary>
internal static class DeviceSteps
{
    /// <summary>
    /// Casts the current page to My devices, so it must be called while that page is shown. It
    /// returns null through LastOrDefault when the save is refused, for example for a duplicated
    /// alias, which lets the refusal tests call it too.
    /// </summary>
    public static DeviceViewModel AddDevice(TestApp app, MainWindowViewModel main, string alias = "Bench", string ipAddress = "127.0.0.1")
    {
        var myDevices = (MyDevicesViewModel)main.CurrentPageViewModel;
        myDevices.AddNewDevice.Execute(null);
        var page = (NewDeviceViewModel)main.CurrentPageViewModel;
        page.IpAddress = ipAddress;
        page.DeviceAlias = alias;
        // The error count is taken before saving so the wait can tell a new refusal from an older
        // one: with one earlier error, the wait ends when the count reaches 2.
        var errors = Errors(app);

        page.Save.Execute(null);

        // A successful save leads back to My devices; a refused one stays on the New device page.
        // Without the error branch, a refusal would never meet the first condition.
        TestApp.WaitUntil(() => main.CurrentPageViewModel == myDevices || Errors(app) > errors);
        return myDevices.Devices.LastOrDefault(d => d.Device.Alias == alias);
    }

    /// <summary>
    /// Errors are recognised only by the "error:" prefix on the recorded messages, the same prefix
    /// the duplicate-alias assertion expects.
    /// </summary>
    private static int Errors(TestApp app) => app.UserInteraction.Messages.Count(message => message.StartsWith("error:"));

    public static DeviceViewModel AddAndConnect(TestApp app, MainWindowViewModel main)
    {
        var row = AddDevice(app, main);
        row.Connect.Execute(null);
        TestApp.WaitUntil(() => row.IsSelected && main.IsDeviceSelected);
        return row;
    }

    public static void SetFirmwareVersionOnDevice(TestApp app, string version)
        => File.WriteAllText(Path.Combine(app.Device.RootFolder, "IDs", "Ids.json"),
            $$"""{ "Model Number": "100", "Fabrication ID": "SN-0001-STANDIN", "Display Software Version": " {{version}} " }""");
}

public class DevicesJobTests
{
    [Fact]
    public void Adding_a_device_connects_it_fills_it_from_the_device_stores_it_and_lists_it()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;

        var row = DeviceSteps.AddDevice(app, main);

        Assert.NotNull(row);
        // Model name, serial number and firmware version come from the device on connect; the user
        // only typed the alias and the IP address.
        Assert.Equal(("CA 100", "SN-0001-STANDIN", "0.1.4.2"), (row.DeviceModelName, row.SerialNumber, row.Device.FirmwareVersion));
        Assert.Contains($"{Texts.AddDevice}: {Texts.DeviceAdded}", app.UserInteraction.Messages);
        // Adding a device also sends the clock to it, as a command beginning "SetDateTime ".
        Assert.Contains(app.Device.ReceivedCommands, command => command.StartsWith("SetDateTime "));
        var stored = Assert.Single(app.Get<IDeviceService>().GetAll());
        // The mode is Usb although only an IP address was typed, because the page's connection
        // mode was never changed.
        Assert.Equal(("Bench", ConnectionMode.Usb, "127.0.0.1", "SN-0001-STANDIN"), (stored.Alias, stored.ConnectionMode, stored.IpAddress, stored.SerialNumber));
    }

    [Fact]
    public void Selecting_a_listed_device_enables_the_measure_and_settings_menus_and_shows_its_alias()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var row = DeviceSteps.AddDevice(app, main);

        // Select alone, without Connect, is expected to enable every measure and settings menu.
        row.Select.Execute(null);

        Assert.True(row.IsSelected);
        Assert.Equal("Bench", main.SelectedDeviceAlias);
        Assert.All(main.MeasuresMenus.Concat(main.SettingsMenus), menu => Assert.True(menu.IsEnabled));
    }

    [Fact]
    public void An_edited_alias_is_kept_and_a_delete_answered_no_keeps_the_device()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var row = DeviceSteps.AddDevice(app, main);
        row.ShowEdit.Execute(null);
        // The edit popup opens filled with the stored IP address.
        var edit = app.UserInteraction.LastPopup<EditDeviceViewModelDialog>();
        Assert.Equal("127.0.0.1", edit.IpAddress);

        edit.DeviceAlias = "Bench 2";
        edit.Save.Execute(null);
        TestApp.WaitUntil(() => row.DeviceAlias == "Bench 2");
        // The next confirmation is answered no, so the delete must leave the device stored and
        // listed, and exactly one confirmation must have been asked.
        app.UserInteraction.ConfirmAnswer = false;
        row.ShowEdit.Execute(null);
        // Delete is called on the dialog taken after the first ShowEdit, not on one fetched after
        // the second.
        edit.Delete.Execute(null);

        Assert.Equal("Bench 2", Assert.Single(app.Get<IDeviceService>().GetAll()).Alias);
        Assert.Single(app.UserInteraction.Confirmations);
        Assert.Equal(1, ((MyDevicesViewModel)main.CurrentPageViewModel).DevicesCount);
    }

    [Fact]
    public void Connect_then_disconnect_from_the_main_window_and_a_stopped_device_is_noticed_as_lost()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var lost = new List<DeviceLostConnectionEvent>();
        // Subscribed before connecting, so the Empty assertion shows that disconnecting and
        // reconnecting by hand raise no lost-connection event.
        app.Get<IEventAggregator>().Subscribe<DeviceLostConnectionEvent>(lost.Add);
        var row = DeviceSteps.AddAndConnect(app, main);

        main.Disconnect.Execute(null);
        // Disconnect opens a waiting dialog; waiting for it to close as well keeps the reconnect
        // from starting while it is still open.
        TestApp.WaitUntil(() => !app.UserInteraction.IsWaitingDialogOpen && !main.IsDeviceSelected);
        row.Connect.Execute(null);
        TestApp.WaitUntil(() => row.IsConnected && main.IsDeviceSelected);
        Assert.Empty(lost);
        // Disposing app.Device stops the device side without any call into the app, which has to
        // notice the loss on its own; the wait below passes 30 as its bound.
        app.Device.Dispose();

        // Exactly one lost event is expected, and the row must show itself disconnected.
        TestApp.WaitUntil(() => lost.Count == 1 && !row.IsConnected, 30);
        Assert.False(main.IsDeviceSelected);
        Assert.All(main.SettingsMenus, menu => Assert.False(menu.IsEnabled));
        Assert.Contains(Texts.ItAppearsThatTheDeviceHasBeenDisconnected, app.UserInteraction.AllMessages());
    }

    [Fact]
    public void The_remote_display_shows_the_device_frames_and_closing_it_stops_the_stream()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var row = DeviceSteps.AddAndConnect(app, main);
        // The frame file the device writes for the stream; closing the display must remove it.
        var frame = Path.Combine(app.Device.RootFolder, "remote", "Stream.jpg");

        row.ShowRemoteDisplay.Execute(null);
        var display = app.UserInteraction.LastPopup<RemoteDisplayViewModelDialog>();
        TestApp.WaitUntil(() => display.RemoteDisplayImage != null);
        // The display holds the frame as the Base64 text of the file's bytes.
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(frame)), display.RemoteDisplayImage);
        // Another device losing its connection leaves this display running.
        app.Get<IEventAggregator>().Publish(new DeviceLostConnectionEvent(new Device(ConnectionMode.Usb, "127.0.0.1", "Other")));
        // The event names another device (alias "Other"), so no StopStream may be sent for it.
        Assert.DoesNotContain("StopStream", app.Device.ReceivedCommands);
        // Opening and closing twice must send StopStream once per close, 2 in all.
        display.Close.Execute(null);
        row.ShowRemoteDisplay.Execute(null);
        display.Close.Execute(null);

        Assert.Equal(2, app.Device.ReceivedCommands.Count(command => command == "StopStream"));
        Assert.False(File.Exists(frame));
        // Each opening must not add another frame handler to the shared remote display.
        var handlers = typeof(RemoteDisplay).GetField(nameof(RemoteDisplay.RemoteDisplayImageChanged), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!;
        Assert.Single(((Delegate)handlers.GetValue(app.Get<IRemoteDisplay>())!).GetInvocationList());
    }
}

/// <summary>
/// The rules and error paths under the device jobs.
/// </summary>
public class DevicesRulesTests
{
    [Fact]
    public void A_second_device_with_the_same_alias_and_an_invalid_ip_address_are_refused()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        DeviceSteps.AddDevice(app, main);

        // Second add with the same alias "Bench": AddDevice returns null and its wait ends on the
        // new error message.
        DeviceSteps.AddDevice(app, main);
        Assert.Contains($"error: {DomainTexts.DuplicatedDeviceAlias}", app.UserInteraction.Messages);
        Assert.Single(app.Get<IDeviceService>().GetAll());

        // After the refusal the New device page is still the current page; here it is reached
        // through the last device menu.
        var page = (NewDeviceViewModel)app.ViewModels.GetViewModelByInfo(main.DeviceMenus.Last());
        page.IpAddress = "300.1.1.1";
        page.DeviceAlias = "Bench 2";
        // 300 is outside 0 to 255, so with the default connection mode Save cannot run at all.
        Assert.False(page.Save.CanExecute(null));
        // Under Wifi the same address reaches Save and is refused with a message instead; the
        // address is set again after the mode switch.
        page.ConnectionMode = ConnectionMode.Wifi;
        page.IpAddress = "300.1.1.1";
        page.Save.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Texts.EnterValidIpAddressValue));
        Assert.Single(app.Get<IDeviceService>().GetAll());
    }

    [Fact]
    public void A_device_whose_firmware_is_below_the_minimum_opens_the_forced_update()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var row = DeviceSteps.AddDevice(app, main);
        // The add connected with the normal version; the lower one written here is read only on
        // the next Connect.
        DeviceSteps.SetFirmwareVersionOnDevice(app, "0.1.3.9");

        row.Connect.Execute(null);

        TestApp.WaitUntil(() => app.UserInteraction.Popups.OfType<DeviceUpdateViewModelDialog>().Any());
        var update = app.UserInteraction.LastPopup<DeviceUpdateViewModelDialog>();
        Assert.True(update.ShouldForceToUpdate);
        Assert.Equal("0.1.3.9", update.CurrentVersion);
        Assert.True(update.Disconnect.CanExecute(null));
    }

    [Fact]
    public void Connecting_fills_the_device_from_the_stand_in_and_a_port_where_nothing_listens_fails()
    {
        using var app = new TestApp();
        var service = app.Get<IDeviceConnectionService>();
        var changes = new List<Device>();
        // Records every status change so the failed connect below can be shown to raise none.
        service.ConnectionStatusChanged += (_, e) => changes.Add(e.Device);
        var device = new Device(ConnectionMode.Usb, "127.0.0.1", "Bench");

        // The service is called directly, and its results are read as soon as Connect returns.
        service.Connect(device);

        Assert.Equal(("CA 100", "SN-0001-STANDIN", "0.1.4.2", true), (device.ModelName, device.SerialNumber, device.FirmwareVersion, device.IsConnected));
        Assert.Equal([device], changes);

        var unreachable = new Device(ConnectionMode.Usb, "127.0.0.1", "Nowhere");
        // Binding port 0 lets the operating system pick a free port; once the listener stops,
        // nothing listens on it, so the device connection on that port fails.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        app.Settings.DeviceFtpPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The failure comes back as a DomainException with the failed-to-connect text; the device
        // keeps no serial number and stays disconnected.
        var exception = Assert.Throws<DomainException>(() => service.Connect(unreachable));
        Assert.Equal(DomainTexts.ErrorFailedToConnect, exception.Message);
        Assert.False(unreachable.IsConnected);
        Assert.Null(unreachable.SerialNumber);
        Assert.Single(changes);
    }
}

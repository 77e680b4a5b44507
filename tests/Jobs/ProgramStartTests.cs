/*
 * These tests check start-up and the main window: the menus and page switching, how the menus
 * follow the connected device, the language settings, the licence text and the plain dialogs.
 * Without a selected device, only the device menus and the last measures menu, used here as the
 * backups page, can be opened. Selecting a device enables every menu, and losing it returns them
 * to that start state. Tests that change process-wide state, such as the current directory or the
 * UI culture, restore it in finally blocks.
 */
using System.Globalization;
using Domain.Application.Services.SoftwareSettings;
using Microsoft.Extensions.Configuration;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.UnhandledException;
using Presentation.WPF;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs;

public class ProgramStartTests
{
    [Fact]
    public void Start_shows_my_devices_with_menus_disabled_until_a_device_is_selected()
    {
        using var app = new TestApp();

        var main = app.ViewModels.MainWindowViewModel;
        var myDevices = app.ViewModels.MyDevicesMenuViewModel;
        // The last measures menu is the one entry outside the device menus that stays usable
        // without a device.
        var backups = app.ViewModels.GetMeasuresMenusViewModels().Last();

        // The three menu groups hold seven entries between them.
        Assert.Equal(7, main.DeviceMenus.Count() + main.MeasuresMenus.Count() + main.SettingsMenus.Count());
        Assert.True(myDevices.IsSelected);
        // My devices is the start page: its menu is selected and its page is current and shown.
        Assert.Same(app.ViewModels.GetViewModelByInfo(myDevices), main.CurrentPageViewModel);
        Assert.True(main.CurrentPageViewModel.IsShown);
        Assert.All(main.DeviceMenus, menu => Assert.True(menu.IsEnabled));
        // Among the measures and settings menus, only the backups entry is enabled before any
        // device is selected.
        Assert.All(main.MeasuresMenus.Concat(main.SettingsMenus), menu => Assert.Equal(menu == backups, menu.IsEnabled));

        // ChangeMenu takes the menu itself as its argument. Switching hides the previous page and
        // moves the selection mark.
        backups.ChangeMenu.Execute(backups);

        Assert.Same(app.ViewModels.GetViewModelByInfo(backups), main.CurrentPageViewModel);
        Assert.True(main.CurrentPageViewModel.IsShown);
        Assert.False(app.ViewModels.GetViewModelByInfo(myDevices).IsShown);
        Assert.True(backups.IsSelected);
        Assert.False(myDevices.IsSelected);
    }

    [Fact]
    public void Selecting_a_device_enables_every_menu_and_losing_it_disables_them_again()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        var backups = app.ViewModels.GetMeasuresMenusViewModels().Last();
        var device = app.AddDevice();

        // Connecting completes later than Execute returns, so the test waits for IsDeviceSelected.
        device.Connect.Execute(null);
        TestApp.WaitUntil(() => main.IsDeviceSelected);

        Assert.All(main.DeviceMenus.Concat(main.MeasuresMenus).Concat(main.SettingsMenus), menu => Assert.True(menu.IsEnabled));
        Assert.Equal("CA 100", main.SelectedDeviceName);

        // Leaving the start page first lets the test see the window return to My devices when the
        // device is lost.
        backups.ChangeMenu.Execute(backups);

        // The device goes silent; the gateway's 5 s poll notices it once the NOOP goes unanswered.
        app.Device.Dispose();
        var myDevicesPage = app.ViewModels.GetViewModelByInfo(app.ViewModels.MyDevicesMenuViewModel);
        // This wait gets a longer limit than the default, so the poll has time to notice the
        // silence.
        TestApp.WaitUntil(() => main.CurrentPageViewModel == myDevicesPage, 40);

        Assert.Contains(Resources.ItAppearsThatTheDeviceHasBeenDisconnected, app.UserInteraction.AllMessages());
        Assert.False(main.IsDeviceSelected);
        Assert.False(device.IsConnected);
        // After the loss, the device reports itself disconnected and the menus fall back to their
        // start state, with backups still enabled.
        Assert.All(main.MeasuresMenus.Concat(main.SettingsMenus), menu => Assert.Equal(menu == backups, menu.IsEnabled));
    }

    [Fact]
    public void Language_dialog_marks_the_current_language_and_applies_the_chosen_one()
    {
        using var app = new TestApp();
        var main = app.ViewModels.MainWindowViewModel;
        // The current language is set before the dialog opens, because the dialog reads it when it
        // is built.
        app.LanguageService.Current = "fr";

        main.OpenSoftwareSettingsDialog.Execute(null);
        var dialog = app.UserInteraction.LastPopup<SoftwareSettingsViewModelDialog>();

        Assert.Equal(17, dialog.Languages.Count());
        Assert.Equal("fr", dialog.SelectedLanguage.LanguageCode);
        // A warning text about changing the language is always present.
        Assert.False(string.IsNullOrEmpty(dialog.LanguageSelectionIndecation.LanguageSelectionWarningMessage));

        dialog.SelectedLanguage = dialog.Languages.Single(language => language.LanguageCode == "de");
        dialog.ApplyChangeLanguage.Execute(null);

        // Applying passes the chosen code straight to the language service.
        Assert.Equal("de", app.LanguageService.Current);
    }

    [Fact]
    public void Stored_language_code_matching_no_language_falls_back_to_the_first()
    {
        using var app = new TestApp();
        // "en-US" matches no listed code exactly, so the dialog falls back to the first entry,
        // "en", without showing a message.
        app.LanguageService.Current = "en-US";

        app.ViewModels.MainWindowViewModel.OpenSoftwareSettingsDialog.Execute(null);

        Assert.Equal("en", app.UserInteraction.LastPopup<SoftwareSettingsViewModelDialog>().SelectedLanguage.LanguageCode);
        Assert.Empty(app.UserInteraction.Messages);
    }

    [Fact]
    public void Language_code_set_through_the_context_is_stored_in_appsettings_for_the_next_start()
    {
        using var app = new TestApp();
        var previousDirectory = Directory.GetCurrentDirectory();
        var workingDirectory = Directory.CreateTempSubdirectory("tester-settings-").FullName;
        // The settings file is written to the current directory, so the test points that at a
        // temporary folder and restores the directory afterwards.
        try
        {
            Directory.SetCurrentDirectory(workingDirectory);

            app.Get<ILanguageServiceContext>().LanguageCode = "de";

            // Read back as App.GetAppSettings reads it at start.
            var stored = new ConfigurationBuilder().SetBasePath(workingDirectory).AddJsonFile("appsettings.json").Build();
            Assert.Equal("de", stored["Culture"]);
            // Writing the culture also writes DeviceFtpPort and RemoteWorkspacePath from the
            // running app, so the other start-up settings are not lost.
            Assert.Equal(app.Device.FtpPort.ToString(), stored["DeviceFtpPort"]);
            Assert.Equal(app.Settings.RemoteWorkspacePath, stored["RemoteWorkspacePath"]);
        }
        finally
        {
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(workingDirectory, true);
        }
    }

    [Fact]
    public void Licence_dialog_shows_the_english_agreement_and_an_unknown_code_falls_back_to_it()
    {
        using var app = new TestApp();
        var previousCulture = CultureInfo.CurrentUICulture;
        try
        {
            // An English UI culture makes the dialog pick the English agreement; the previous
            // culture is restored in finally.
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");

            app.ViewModels.MainWindowViewModel.OpenSoftwareInformationDialog.Execute(null);
            var shown = new StreamReader(app.UserInteraction.LastPopup<SoftwareInformationViewModelDialog>().LicenseAgreementStream).ReadToEnd();

            Assert.StartsWith("END-USER LICENCE AGREEMENT", shown);
            // The unknown code "xx" falls back to the same English text.
            Assert.Equal(shown, new StreamReader(app.Get<IEndUserLicenseAgreementProvider>().GetLicenseAgreementBy("xx")).ReadToEnd());
        }
        finally
        {
            CultureInfo.CurrentUICulture = previousCulture;
        }
    }

    [Fact]
    public void Unhandled_error_dialog_is_an_error_that_tells_the_application_will_close()
    {
        // This dialog needs no TestApp: it is built straight from an exception.
        var dialog = new UnhandledExceptionViewModel(new InvalidOperationException("disk on fire"));
        var closed = false;
        dialog.OnCloseDialog += () => closed = true;

        Assert.True(dialog.IsError);
        Assert.Equal(Resources.Oops, dialog.MessageTitle);
        Assert.Equal(Resources.UnhandledExceptionAppClose, dialog.MessageText);

        dialog.Close.Execute(null);

        Assert.True(closed);
    }

    [Fact]
    public void Device_settings_dialog_opens_from_a_device_and_closes()
    {
        using var app = new TestApp();
        // The main window view model is read so that it exists before the device is added.
        _ = app.ViewModels.MainWindowViewModel;
        var device = app.AddDevice();

        device.ShowSettings.Execute(null);
        var dialog = app.UserInteraction.LastPopup<DeviceSettingsViewModelDialog>();
        var closed = false;
        dialog.OnCloseDialog += () => closed = true;
        // Close raises OnCloseDialog, which the handler records.
        dialog.Close.Execute(null);

        Assert.True(closed);
    }
}

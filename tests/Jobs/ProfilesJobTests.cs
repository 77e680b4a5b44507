/*
 * Drives measure profiles on the connected device through the profiles page and checks each result
 * both in the view models and in the device's files under profilemanagement: profilelist.json
 * holds the names in list order, and profiles holds one PROF_nnn.json per profile. ProfilesSteps
 * opens the page by adding and connecting the device and choosing the first settings menu, reloads
 * and waits for the list to be replaced, picks single-test view models, and reads device files as
 * JSON. Dialog actions are confirmed by waiting for their localized messages before the device
 * files are read, because the tests expect them to have been written by then.
 */
using System.Text.Json.Nodes;
using Domain.Models;
using Domain.Models.SingleTests;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;
using Resources = Presentation.ViewModel.Languages.Resources;

namespace Tests.Jobs;

/// <summary>
/// Measure profiles on the stand-in device, driven through the profiles page that ViewModelProvider
/// builds, after adding and connecting the device as a user would.
/// </summary>
public class ProfilesJobTests
{
    [Fact]
    public void The_page_lists_the_device_profiles_in_list_order_shows_the_selected_one_and_reloads()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);

        // The page lists profiles in the order of the device's profile list.
        Assert.Equal(new[] { "Workshop", "Site audit" }, page.Profiles.Select(p => p.Name));

        page.SelectedProfile = page.Profiles[1];

        // Selecting a profile fills the edit container with that profile's measures, starting on
        // its continuity socket view model.
        var measures = (EditMeasuresProfileViewModel)page.EditProfileContainer;
        Assert.True(measures.IsVisible);
        Assert.True(measures.ContinuitySocketIsSelected);
        Assert.Same(page.Profiles[1].ContinuitySocketViewModel, measures.CurrentSingleTestViewModel);

        // The names are swapped in the device list file only; the reload must show the new order.
        File.WriteAllText(ProfilesSteps.DevicePath(app, "profilemanagement/profilelist.json"), """{ "Profile List": [ "Site audit", "Workshop" ] }""");
        ProfilesSteps.Reload(page);

        Assert.Equal(new[] { "Site audit", "Workshop" }, page.Profiles.Select(p => p.Name));
    }

    [Fact]
    public void Adding_a_profile_writes_a_new_profile_file_lists_it_and_tells_the_device()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);

        page.AddNewProfile.Execute(null);
        var dialog = app.UserInteraction.LastPopup<AddProfileViewModelDialog>();
        dialog.Name = "Kitchen";
        dialog.Description = "Kettles and toasters";
        // Brightness 7 and alarm Activated are expected in the file as 7 and "ON" under Setup.
        dialog.SelectedBrightness = 7;
        dialog.SelectedAlarmStatus = Resources.Activated;
        dialog.Ok.Execute(null);

        TestApp.WaitUntil(() => page.SelectedProfile?.Name == "Kitchen");
        Assert.Equal(3, page.Profiles.Count);
        // Two profiles exist, so the new one is written as PROF_003.
        var file = ProfilesSteps.DeviceJson(app, "profilemanagement/profiles/PROF_003.json");
        Assert.Equal("Kitchen", (string)file["Profile Name"]);
        Assert.Equal("Kettles and toasters", (string)file["Profile Description"]);
        Assert.Equal(7, (int)file["Profile Settings"]["Setup"]["Brightness"]);
        Assert.Equal("ON", (string)file["Profile Settings"]["Setup"]["Alarm"]);
        Assert.Contains("Kitchen", ProfilesSteps.DeviceProfileList(app));
        // After writing the files, the device is told with the UpdateProfiles command.
        Assert.Contains("UpdateProfiles", app.Device.ReceivedCommands);
    }

    [Fact]
    public void A_device_without_profiles_takes_its_first_profile_as_profile_one()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        // Emptying the profile folder and the list makes the device hold no profiles, which the
        // reload below shows.
        foreach (var file in Directory.GetFiles(ProfilesSteps.DevicePath(app, "profilemanagement/profiles")))
            File.Delete(file);
        File.WriteAllText(ProfilesSteps.DevicePath(app, "profilemanagement/profilelist.json"), """{ "Profile List": [] }""");
        page.ReloadProfiles.Execute(null);
        TestApp.WaitUntil(() => page.Profiles.Count == 0);

        page.AddNewProfile.Execute(null);
        var dialog = app.UserInteraction.LastPopup<AddProfileViewModelDialog>();
        dialog.Name = "Kitchen";
        dialog.Ok.Execute(null);

        TestApp.WaitUntil(() => page.SelectedProfile?.Name == "Kitchen");
        // With no profiles, the first one is written as PROF_001.
        Assert.Equal("Kitchen", (string)ProfilesSteps.DeviceJson(app, "profilemanagement/profiles/PROF_001.json")["Profile Name"]);
    }

    [Fact]
    public void An_exported_profile_is_imported_back_under_the_next_free_name()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        // A GUID in the name keeps runs apart; the file is deleted at the end of the test.
        var archive = Path.Combine(Path.GetTempPath(), $"profiles-{Guid.NewGuid():N}.mtprofile");

        page.Profiles[0].Edit.Execute(null);
        app.FileDialogs.Answers.Enqueue(archive);
        // The queued path answers the save dialog that Export opens.
        app.UserInteraction.LastPopup<EditProfileViewModelDialog>().Export.Execute(null);
        ProfilesSteps.WaitForMessage(app, Resources.ProfileExportedSuccessfully);
        Assert.True(File.Exists(archive));

        page.AddNewProfile.Execute(null);
        app.FileDialogs.Answers.Enqueue(archive);
        app.UserInteraction.LastPopup<AddProfileViewModelDialog>().Import.Execute(null);

        // Importing "Workshop" while that name exists gives "Workshop (2)", appended at the end of
        // both the page list and the device list.
        TestApp.WaitUntil(() => page.SelectedProfile?.Name == "Workshop (2)");
        Assert.Equal(new[] { "Workshop", "Site audit", "Workshop (2)" }, page.Profiles.Select(p => p.Name));
        Assert.Equal(new[] { "Workshop", "Site audit", "Workshop (2)" }, ProfilesSteps.DeviceProfileList(app));
        // The imported copy keeps the exported profile's description.
        Assert.Equal(page.Profiles[0].Description, page.Profiles[2].Description);
        File.Delete(archive);
    }

    [Fact]
    public void Editing_a_profile_renames_it_on_the_device_and_deleting_asks_first()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);

        page.Profiles[0].Edit.Execute(null);
        var edit = app.UserInteraction.LastPopup<EditProfileViewModelDialog>();
        edit.Name = "Workshop North";
        edit.Description = "Machines of the north hall";
        edit.Ok.Execute(null);
        ProfilesSteps.WaitForMessage(app, Resources.ProfileEdited);

        // Reloading reads the edit back from the device rather than from the dialog's objects.
        ProfilesSteps.Reload(page);
        Assert.Equal("Workshop North", page.Profiles[0].Name);
        Assert.Equal("Machines of the north hall", page.Profiles[0].Description);

        page.Profiles[1].Edit.Execute(null);
        // Deleting asks exactly one confirmation, then removes PROF_002.json and the name from the
        // device list.
        app.UserInteraction.LastPopup<EditProfileViewModelDialog>().Delete.Execute(null);

        TestApp.WaitUntil(() => page.Profiles.Count == 1);
        Assert.Single(app.UserInteraction.Confirmations);
        Assert.False(File.Exists(ProfilesSteps.DevicePath(app, "profilemanagement/profiles/PROF_002.json")));
        Assert.Equal(new[] { "Workshop North" }, ProfilesSteps.DeviceProfileList(app));
    }

    [Fact]
    public void Single_test_settings_are_saved_into_the_device_profile_and_shown_again_after_reload()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        page.SelectedProfile = page.Profiles[0];
        var measures = (EditMeasuresProfileViewModel)page.EditProfileContainer;

        // Each Select returns the view model now shown for that single test, so later changes go
        // into the selected profile.
        var continuity = ProfilesSteps.Select<ContinuitySocketViewModel>(measures, SingleTestType.ContinuitySocket);
        continuity.Is10ASelected = true;
        continuity.Is200mASelected = false;

        var insulation = ProfilesSteps.Select<InsulationSocketViewModel>(measures, SingleTestType.InsulationSocket);
        insulation.Is1000VSelected = true;
        insulation.Is500VSelected = false;
        // Limits typed in megohms are stored in ohms: 2 MΩ as 2000000 and 200 MΩ as 200000000,
        // each followed by a space and a unit.
        insulation.SelectedLowResistanceUnit = Resources.MegaOhmAbbreviation;
        insulation.LowResistanceValue = "2";
        insulation.IsHighResistanceChecked = true;
        insulation.SelectedHighResistanceUnit = Resources.MegaOhmAbbreviation;
        insulation.HighResistanceValue = "200";

        var rcd = ProfilesSteps.Select<RCDNoTripViewModel>(measures, SingleTestType.RCDNoTrip);
        rcd.IsTrippingCurrent_Ivar_Selected = true;
        rcd.IsTrippingCurrent_I10mA_Selected = false;
        // 300 mA is stored as 0.3 followed by a space, which is the value in amperes.
        rcd.NominalTrippingCurrentValueInmA = "300";

        var loop = ProfilesSteps.Select<LoopImpedanceViewModel>(measures, SingleTestType.LoopImpedance);
        loop.IsIscSelected = true;
        loop.IsZsSelected = false;
        loop.SelectedFuseDelay = "5 s";
        loop.SelectedFuseType = "gG";
        // The fuse is chosen as the one whose text starts with "16".
        loop.SelectedFuse = loop.Fuses.Single(f => f.StartsWith("16"));

        var substitution = ProfilesSteps.Select<LeakageSubstitutionViewModel>(measures, SingleTestType.LeakageSubstitution);
        substitution.HighThresholdCurrentValueInmA = "2.5";

        measures.Save.Execute(null);
        ProfilesSteps.WaitForMessage(app, Resources.SingleTestsProfileEdited);

        // Only the fields below are read back from PROF_001.json; the leakage substitution value
        // is checked in the view model after the reload.
        var settings = ProfilesSteps.DeviceJson(app, "profilemanagement/profiles/PROF_001.json")["Profile Settings"];
        Assert.Equal("10 A", (string)settings["Continuity"]["Iout Socket"]);
        Assert.Equal("1000 V", (string)settings["Insulation"]["Unom Socket"]);
        Assert.StartsWith("2000000 ", (string)settings["Insulation"]["R Low Socket"]);
        Assert.StartsWith("200000000 ", (string)settings["Insulation"]["R High Socket"]);
        Assert.StartsWith("0.3 ", (string)settings["RCD No Trip"]["Idn-var"]);
        Assert.Equal("Isc", (string)settings["Loop Impedance"]["Limit Selection"]);

        // Reload replaces the profiles, so the profile is selected again and every single-test
        // view model is fetched anew before reading it.
        ProfilesSteps.Reload(page);
        page.SelectedProfile = page.Profiles[0];
        continuity = ProfilesSteps.Select<ContinuitySocketViewModel>(measures, SingleTestType.ContinuitySocket);
        insulation = ProfilesSteps.Select<InsulationSocketViewModel>(measures, SingleTestType.InsulationSocket);
        rcd = ProfilesSteps.Select<RCDNoTripViewModel>(measures, SingleTestType.RCDNoTrip);
        loop = ProfilesSteps.Select<LoopImpedanceViewModel>(measures, SingleTestType.LoopImpedance);
        substitution = ProfilesSteps.Select<LeakageSubstitutionViewModel>(measures, SingleTestType.LeakageSubstitution);
        Assert.True(continuity.Is10ASelected);
        Assert.True(insulation.Is1000VSelected);
        // The stored ohm values come back in the chosen unit as "2" and "200".
        Assert.Equal(("2", "200"), (insulation.LowResistanceValue, insulation.HighResistanceValue));
        Assert.Equal("300", rcd.NominalTrippingCurrentValueInmA);
        Assert.True(loop.IsIscSelected);
        Assert.Equal(("5 s", "gG"), (loop.SelectedFuseDelay, loop.SelectedFuseType));
        Assert.StartsWith("16", loop.SelectedFuse);
        Assert.Equal("2.5", substitution.HighThresholdCurrentValueInmA);
    }
}

internal static class ProfilesSteps
{
    /// <summary>
    /// Adds the stand-in as a new device, connects it from My devices and opens the profiles page.
    /// </summary>
    public static ProfilesViewModel OpenProfilesPage(TestApp app)
    {
        // The main window is what turns menu changes into shown pages; the program builds it once.
        var main = app.ViewModels.MainWindowViewModel;
        var device = app.AddDevice();
        device.Connect.Execute(null);
        TestApp.WaitUntil(() => device.IsSelected);

        // The profiles menu is taken as the first of the settings menus.
        var profilesMenu = app.ViewModels.GetSettingsMenusViewModels().First();
        profilesMenu.ChangeMenu.Execute(profilesMenu);
        // The page is the view model GetViewModelByInfo returns for that menu.
        var page = (ProfilesViewModel)app.ViewModels.GetViewModelByInfo(profilesMenu);
        // Profiles is null until the first load, hence the null-conditional count.
        TestApp.WaitUntil(() => page.Profiles?.Count > 0);
        return page;
    }

    /// <summary>
    /// Reloads and waits for the new list: the old one stays in place until the reload replaces it.
    /// </summary>
    public static void Reload(ProfilesViewModel page)
    {
        var before = page.Profiles;
        page.ReloadProfiles.Execute(null);
        // The wait also needs the same count as before, so Reload suits only reloads that keep the
        // number of profiles, as the reorder, rename and settings tests do.
        TestApp.WaitUntil(() => page.Profiles != before && page.Profiles.Count == before.Count);
    }

    public static T Select<T>(EditMeasuresProfileViewModel measures, SingleTestType type)
    {
        measures.SelectSingleTest.Execute(type);
        // The cast goes through object because T is not known to be related to the type of
        // CurrentSingleTestViewModel; a wrong T throws here.
        return (T)(object)measures.CurrentSingleTestViewModel;
    }

    public static void WaitForMessage(TestApp app, string text)
        => TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(text));

    public static string DevicePath(TestApp app, string path) => Path.Combine(app.Device.RootFolder, path);

    /// <summary>
    /// Throws if the file is missing or is not valid JSON.
    /// </summary>
    public static JsonNode DeviceJson(TestApp app, string path) => JsonNode.Parse(File.ReadAllText(DevicePath(app, path)))!;

    /// <summary>
    /// Returns the names in the file's order, so callers can check list order.
    /// </summary>
    public static string[] DeviceProfileList(TestApp app)
        => DeviceJson(app, "profilemanagement/profilelist.json")["Profile List"]!.AsArray().Select(n => (string)n!).ToArray();
}

/*
 * Each test opens the profiles page through a fresh TestApp, selects a profile and drives the
 * single-test editors through ProfilesSteps.Select. It then checks the confirmations, popups and
 * messages recorded by app.UserInteraction, and the profile files left on the test device.
 * ConfirmAnswer sets what the next confirmation returns, so it must be set before the selection
 * that triggers it. Save results and refusals come back as messages, so the tests poll for them
 * with TestApp.WaitUntil or ProfilesSteps.WaitForMessage instead of asserting right after Execute.
 */
using Domain.Models.SingleTests;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;
using DomainResources = Domain.Languages.Resources;
using Resources = Presentation.ViewModel.Languages.Resources;

namespace Tests.Jobs;

/// <summary>
/// The rules the profile jobs rest on: confirmation before another profile replaces unsaved
/// edits, name checks, limits of the single-test editors and the fuse choice from the device's
/// fuse table.
/// </summary>
public class ProfilesRuleTests
{
    /// <summary>
    /// The edit switches the continuity socket to 10 A and turns off 200 mA, so the first profile
    /// now differs from what was stored.
    /// </summary>
    [Fact]
    public void Choosing_another_profile_asks_first_a_refusal_keeps_the_edits_and_a_consent_drops_them()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        var measures = (EditMeasuresProfileViewModel)page.EditProfileContainer;
        page.SelectedProfile = page.Profiles[0];
        var continuity = ProfilesSteps.Select<ContinuitySocketViewModel>(measures, SingleTestType.ContinuitySocket);
        continuity.Is10ASelected = true;
        continuity.Is200mASelected = false;

        // A refused confirmation must undo the change of selection that raised it.
        app.UserInteraction.ConfirmAnswer = false;
        page.SelectedProfile = page.Profiles[1];

        // Exactly one question is asked. The selection, both IsSelected flags and the shown editor
        // stay on the first profile, and the 10 A edit survives.
        Assert.Single(app.UserInteraction.Confirmations);
        Assert.Same(page.Profiles[0], page.SelectedProfile);
        Assert.True(page.Profiles[0].IsSelected);
        Assert.False(page.Profiles[1].IsSelected);
        Assert.Same(continuity, measures.CurrentSingleTestViewModel);
        Assert.True(continuity.Is10ASelected);

        // With consent, the second profile's continuity editor becomes the current one.
        app.UserInteraction.ConfirmAnswer = true;
        page.SelectedProfile = page.Profiles[1];
        Assert.Same(page.Profiles[1].ContinuitySocketViewModel, measures.CurrentSingleTestViewModel);
        // Returning to the first profile reloads it from storage: the same continuity object now
        // shows 200 mA again, so the unsaved 10 A edit is gone.
        page.SelectedProfile = page.Profiles[0];

        Assert.True(continuity.Is200mASelected);
        Assert.False(continuity.Is10ASelected);
    }

    [Fact]
    public void A_blank_name_or_one_already_on_the_device_is_refused_when_adding_or_renaming()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        // A recorded refusal has the form "error: " followed by the domain's duplicate-name text,
        // and the test counts that exact string.
        var duplicate = $"error: {DomainResources.ErrorDuplicateProfileName}";

        page.AddNewProfile.Execute(null);
        var add = app.UserInteraction.LastPopup<AddProfileViewModelDialog>();
        // A name made only of spaces counts as blank, so Ok cannot run.
        add.Name = "   ";
        Assert.False(add.Ok.CanExecute(null));
        // "site AUDIT" differs from the existing "Site audit" only in letter case, yet it is still
        // refused as a duplicate.
        add.Name = "site AUDIT";
        add.Ok.Execute(null);
        // The refusal arrives later than Execute returns, so the test polls for the message.
        TestApp.WaitUntil(() => app.UserInteraction.Messages.Contains(duplicate));

        // Renaming the first profile to the second one's name is refused too; the duplicate
        // message count reaching two shows this second refusal.
        page.Profiles[0].Edit.Execute(null);
        var edit = app.UserInteraction.LastPopup<EditProfileViewModelDialog>();
        edit.Name = "";
        Assert.False(edit.Ok.CanExecute(null));
        edit.Name = "Site audit";
        edit.Ok.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.Messages.Count(m => m == duplicate) == 2);

        // Neither attempt changed anything: the page, the device's list and its two profile files
        // still hold only the original pair, and no UpdateProfiles command was sent.
        Assert.Equal(new[] { "Workshop", "Site audit" }, page.Profiles.Select(p => p.Name));
        Assert.Equal(new[] { "Workshop", "Site audit" }, ProfilesSteps.DeviceProfileList(app));
        Assert.Equal(2, Directory.GetFiles(ProfilesSteps.DevicePath(app, "profilemanagement/profiles")).Length);
        Assert.DoesNotContain("UpdateProfiles", app.Device.ReceivedCommands);
    }

    [Fact]
    public void Save_refuses_a_limit_out_of_range_or_a_high_limit_not_above_the_low_one_and_shows_the_faulty_test()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        var measures = (EditMeasuresProfileViewModel)page.EditProfileContainer;
        page.SelectedProfile = page.Profiles[0];
        // This is a snapshot of the stored profile, used at the end to show that both refused
        // saves wrote nothing.
        var stored = File.ReadAllText(ProfilesSteps.DevicePath(app, "profilemanagement/profiles/PROF_001.json"));

        var continuity = ProfilesSteps.Select<ContinuitySocketViewModel>(measures, SingleTestType.ContinuitySocket);
        continuity.Is10ASelected = true;
        continuity.Is200mASelected = false;
        // With 10 A chosen, a high limit of 0.8 is refused as out of range.
        continuity.HighResistanceValue = "0.8";
        // Moving to the insulation editor before saving shows that a refused save brings the
        // faulty editor back into view.
        var insulation = ProfilesSteps.Select<InsulationSocketViewModel>(measures, SingleTestType.InsulationSocket);
        measures.Save.Execute(null);

        ProfilesSteps.WaitForMessage(app, string.Format(Resources.InvalidFieldInSingleTest, Resources.HighLimitResistance, Resources.ContinuitySocket));
        // The page returns to the continuity editor and marks its tab as selected.
        TestApp.WaitUntil(() => measures.CurrentSingleTestViewModel == continuity && measures.ContinuitySocketIsSelected);

        // 0.5 is accepted, so the next refusal comes from the insulation test alone.
        continuity.HighResistanceValue = "0.5";
        ProfilesSteps.Select<InsulationSocketViewModel>(measures, SingleTestType.InsulationSocket);
        // The units are compared after conversion: a low limit of 1000 kΩ and a high limit of 1 MΩ
        // are the same value. Because the high limit is not strictly above the low one, the save
        // is refused.
        insulation.SelectedLowResistanceUnit = Resources.KiloOhmAbbreviation;
        insulation.LowResistanceValue = "1000";
        insulation.IsHighResistanceChecked = true;
        insulation.SelectedHighResistanceUnit = Resources.MegaOhmAbbreviation;
        insulation.HighResistanceValue = "1";
        // Continuity is the shown editor at save time, so the switch to insulation can be seen.
        ProfilesSteps.Select<ContinuitySocketViewModel>(measures, SingleTestType.ContinuitySocket);
        measures.Save.Execute(null);

        ProfilesSteps.WaitForMessage(app, string.Format(Resources.InvalidFieldXGreaterThanFieldYInSingleTest, Resources.HighLimitResistance, Resources.LowLimitResistance, Resources.InsulationSocket));
        TestApp.WaitUntil(() => measures.CurrentSingleTestViewModel == insulation && measures.InsulationSocketIsSelected);
        Assert.False(measures.ContinuitySocketIsSelected);
        // The stored profile text is unchanged after both refusals.
        Assert.Equal(stored, File.ReadAllText(ProfilesSteps.DevicePath(app, "profilemanagement/profiles/PROF_001.json")));
    }

    [Fact]
    public void The_user_defined_RCD_pulse_current_is_held_to_the_range_of_the_chosen_factor()
    {
        using var app = new TestApp();
        var page = ProfilesSteps.OpenProfilesPage(app);
        var measures = (EditMeasuresProfileViewModel)page.EditProfileContainer;
        page.SelectedProfile = page.Profiles[0];

        var pulse = ProfilesSteps.Select<RCDPulseViewModel>(measures, SingleTestType.RCDPulse);
        // Choosing the variable tripping current instead of 10 mA makes the user value subject to
        // NominalTrippingCurrentThresholdMaxInmA.
        pulse.IsTrippingCurrent_Ivar_Selected = true;
        pulse.IsTrippingCurrent_I10mA_Selected = false;
        // The maximum is 1000 mA before the factor changes. With x2 selected it drops to 500 mA,
        // which is 1000 divided by 2.
        Assert.Equal(1000, pulse.NominalTrippingCurrentThresholdMaxInmA);
        pulse.IsCurrentFactor_x2_Selected = true;
        Assert.Equal(500, pulse.NominalTrippingCurrentThresholdMaxInmA);
        // 600 is above the 500 mA maximum. The test then moves to another editor, so it can check
        // that the refused save shows the pulse editor again.
        pulse.NominalTrippingCurrentValueInmA = "600";
        ProfilesSteps.Select<RCDNoTripViewModel>(measures, SingleTestType.RCDNoTrip);
        measures.Save.Execute(null);

        ProfilesSteps.WaitForMessage(app, string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDPulse));
        TestApp.WaitUntil(() => measures.CurrentSingleTestViewModel == pulse);

        // 500 equals the maximum and is accepted, so the bound includes its end value.
        pulse.NominalTrippingCurrentValueInmA = "500";
        measures.Save.Execute(null);
        ProfilesSteps.WaitForMessage(app, Resources.SingleTestsProfileEdited);
        // The saved profile keeps the factor as "x2" and writes the 500 mA current as "0.5 "
        // followed by a unit.
        var saved = ProfilesSteps.DeviceJson(app, "profilemanagement/profiles/PROF_001.json")["Profile Settings"]!["RCD Pulse"]!;
        Assert.Equal("x2", (string)saved["I Factor"]!);
        Assert.StartsWith("0.5 ", (string)saved["Idn-var"]!);
    }

    [Fact]
    public void Fuses_are_chosen_from_the_device_fuse_table_and_a_stored_fuse_it_lacks_is_reported()
    {
        using var app = new TestApp();
        var fuseTable = ProfilesSteps.DevicePath(app, "profilemanagement/fusetable.json");
        // The device's fuse table has its "82 A" entry renamed to "85 A" before the page loads, so
        // the fuse stored in the second profile is no longer found.
        File.WriteAllText(fuseTable, File.ReadAllText(fuseTable).Replace("\"82 A\"", "\"85 A\""));
        var page = ProfilesSteps.OpenProfilesPage(app);
        var measures = (EditMeasuresProfileViewModel)page.EditProfileContainer;

        page.SelectedProfile = page.Profiles[1];
        var stale = ProfilesSteps.Select<LoopImpedanceViewModel>(measures, SingleTestType.LoopImpedance);
        // Opening that profile's loop editor reports the missing fuse and leaves SelectedFuse null
        // instead of picking a replacement.
        Assert.Contains(Resources.FuseNotFoundInDeviceFuseTable, app.UserInteraction.AllMessages());
        Assert.Null(stale.SelectedFuse);

        page.SelectedProfile = page.Profiles[0];
        var loop = ProfilesSteps.Select<LoopImpedanceViewModel>(measures, SingleTestType.LoopImpedance);
        // FuseDelays offers only the delays present in the device's table.
        Assert.Equal(new[] { "0.4 s", "5 s" }, loop.FuseDelays);
        // After switching from Zs to Isc, saving is refused on the fuse delay until one is chosen.
        loop.IsIscSelected = true;
        loop.IsZsSelected = false;
        ProfilesSteps.Select<RCDNoTripViewModel>(measures, SingleTestType.RCDNoTrip);
        measures.Save.Execute(null);

        ProfilesSteps.WaitForMessage(app, string.Format(Resources.InvalidFieldInSingleTest, Resources.FuseDelay, Resources.LoopImpedance));
        TestApp.WaitUntil(() => measures.CurrentSingleTestViewModel == loop);
        // The choices narrow in turn: the delay limits FuseTypes, the type limits Fuses, and when
        // only one fuse remains it is selected by itself.
        loop.SelectedFuseDelay = "5 s";
        Assert.Equal(new[] { "gG", "C" }, loop.FuseTypes);
        loop.SelectedFuseType = "C";
        Assert.Equal(new[] { "10 A : 100 A" }, loop.Fuses);
        Assert.Equal("10 A : 100 A", loop.SelectedFuse);
    }
}

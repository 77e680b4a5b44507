/*
 * Tests drive the visual inspections settings page through its view models and check what ends up
 * in the inspection JSON files under the device's root folder. Each test creates a TestApp,
 * selects a device, then shows the page and waits until an inspection and its instructions are
 * loaded before acting. Commands finish asynchronously, so each test waits on user messages,
 * collection counts or names before asserting. Helpers read the written JSON straight from disk to
 * confirm each change reached the right file and key.
 */
using System.Text.Json.Nodes;
using Domain.Models;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs;

public class VisualInspectionsTests
{
    /// <summary>
    /// Device-relative path of the one inspection file present at start; ReadDeviceJson strips the
    /// leading slash before combining.
    /// </summary>
    private const string SeedInspection = "/definitions/visual_inspections/VID_001.json";

    [Fact]
    public void Page_lists_the_device_inspection_and_saves_an_instruction_with_two_sub_levels()
    {
        using var app = new TestApp();
        var device = SelectDevice(app);
        var page = ShowInspectionsPage(app);
        Assert.Equal("Machine visual check", page.SelectedVisualInspection.Name);
        // The seeded inspection holds three instructions, so an instruction added here becomes the
        // fourth and is stored as "Check 004".
        Assert.Equal(["Enclosure", "Supply cord undamaged", "Plug and strain relief"], page.Instructions.Select(i => i.Name));

        // The new instruction is appended at the end; each item's Save commits its EditedName, and
        // page.Save then writes the whole inspection to its file.
        page.AddNewInstruction.Execute(null);
        var first = page.Instructions.Last();
        first.EditedName = "Earth terminal";
        first.Save.Execute(null);
        first.AddNewSubInstruction.Execute(null);
        var second = first.SubInstructions.Single();
        second.EditedName = "Screw";
        second.Save.Execute(null);
        second.AddNewSubInstruction.Execute(null);
        var third = second.SubInstructions.Single();
        third.EditedName = "Tight and marked";
        third.Save.Execute(null);
        page.Save.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.VisualInspectionEdited));

        // Nested levels are stored as objects inside their parent, each numbered from 001 within
        // that parent: "Check 004" holds "Sub-check 001", which holds "Sub-sub-check 001".
        var check = ReadDeviceJson(app, SeedInspection)["Settings"]!["Check 004"]!;
        Assert.Equal("Earth terminal", (string)check["QUESTION"]!);
        Assert.Equal("Tight and marked", (string)check["Sub-check 001"]!["Sub-sub-check 001"]!["QUESTION"]!);
        // Joining all received commands lets one substring check cover the whole command history.
        Assert.Contains("UpdateVisualInspections", string.Join("\n", app.Device.ReceivedCommands));

        // Hiding the page and selecting the device again makes the page reload; waiting for a
        // different object than before proves the list was rebuilt from the file rather than kept
        // from memory.
        var before = page.SelectedVisualInspection;
        page.IsShown = false;
        device.Select.Execute(null);
        page.IsShown = true;
        TestApp.WaitUntil(() => page.SelectedVisualInspection != before && page.Instructions.Count == 4);
        var readBack = page.Instructions.Last();
        Assert.Equal("Earth terminal", readBack.Name);
        Assert.Equal("Tight and marked", readBack.SubInstructions.Single().SubInstructions.Single().Name);
    }

    [Fact]
    public void Inspection_is_added_edited_exported_imported_under_the_next_free_name_and_deleted()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowInspectionsPage(app);

        page.AddNewVisualInspection.Execute(null);
        var add = app.UserInteraction.LastPopup<NewVisualInspectionViewModelDialog>();
        add.Name = "Cable reel";
        add.Description = "Fully unwound";
        add.Ok.Execute(null);
        // Two entries means the seeded inspection plus the new one, whose file takes the next
        // number, VID_002.
        TestApp.WaitUntil(() => page.VisualInspections.Count == 2);
        Assert.Equal("Cable reel", InspectionName(app, "VID_002.json"));

        page.EditVisualInspection.Execute(page.VisualInspections.Last());
        var edit = app.UserInteraction.LastPopup<EditVisualInspectionViewModelDialog>();
        edit.Name = "Cable drum";
        edit.Ok.Execute(null);
        TestApp.WaitUntil(() => page.VisualInspections.Last().Name == "Cable drum");
        Assert.Equal("Cable drum", InspectionName(app, "VID_002.json"));

        // A fresh temp folder keeps runs apart; queued answers are handed to the next file dialog,
        // so the export writes to this path.
        var archive = Path.Combine(Directory.CreateTempSubdirectory().FullName, "drum.mtinspection");
        app.FileDialogs.Answers.Enqueue(archive);
        edit.Export.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.VisualInspectionExportedSuccessfully));
        Assert.True(File.Exists(archive));

        page.AddNewVisualInspection.Execute(null);
        app.FileDialogs.Answers.Enqueue(archive);
        app.UserInteraction.LastPopup<NewVisualInspectionViewModelDialog>().Import.Execute(null);
        // Importing the archive whose name is already taken stores it as "Cable drum (2)" in the
        // next free file, VID_003; this wait is given a longer limit than the default.
        TestApp.WaitUntil(() => page.SelectedVisualInspection.Name == "Cable drum (2)", 10);
        Assert.Equal("Cable drum (2)", InspectionName(app, "VID_003.json"));

        page.EditVisualInspection.Execute(page.VisualInspections.Single(v => v.Name == "Cable drum"));
        edit.Delete.Execute(null);
        TestApp.WaitUntil(() => page.VisualInspections.Count == 2);
        // Deleting removes VID_002 and leaves the gap, while VID_003 stays.
        Assert.False(File.Exists(Path.Combine(app.Device.RootFolder, "definitions/visual_inspections/VID_002.json")));
        // Order() makes the comparison independent of the list's display order.
        Assert.Equal(["Cable drum (2)", "Machine visual check"], page.VisualInspections.Select(v => v.Name).Order());
    }

    [Fact]
    public void Blank_names_cannot_be_saved_and_a_taken_name_is_refused_by_the_validator()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowInspectionsPage(app);

        page.AddNewInstruction.Execute(null);
        var blank = page.Instructions.Last();
        // Whitespace-only text counts as blank, so Save stays disabled.
        blank.EditedName = "   ";
        Assert.False(blank.Save.CanExecute(null));
        // Discarding the unsaved new instruction drops it, leaving the three seeded ones.
        blank.IgnoreEdit.Execute(null);
        Assert.Equal(3, page.Instructions.Count);

        page.EditVisualInspection.Execute(page.VisualInspections.Single());
        var edit = app.UserInteraction.LastPopup<EditVisualInspectionViewModelDialog>();
        edit.Name = " ";
        Assert.False(edit.Ok.CanExecute(null));

        page.AddNewVisualInspection.Execute(null);
        var add = app.UserInteraction.LastPopup<NewVisualInspectionViewModelDialog>();
        // Ok is disabled while the new dialog's name is still empty.
        Assert.False(add.Ok.CanExecute(null));
        // This name differs from the seeded one only by letter case, so it is refused as a
        // duplicate with a message from the domain layer and no file is written.
        add.Name = "machine VISUAL check";
        add.Ok.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Domain.Languages.Resources.ErrorDuplicateVisualInspectionName));
        Assert.Single(Directory.GetFiles(Path.Combine(app.Device.RootFolder, "definitions/visual_inspections")));
    }

    [Fact]
    public void A_file_that_is_not_an_export_archive_is_not_imported()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowInspectionsPage(app);
        var notAnArchive = Path.Combine(Directory.CreateTempSubdirectory().FullName, "notes.mtinspection");
        // Plain text under the export extension, so the import has to fail on the contents rather
        // than the file name.
        File.WriteAllText(notAnArchive, "not a zip");

        page.AddNewVisualInspection.Execute(null);
        app.FileDialogs.Answers.Enqueue(notAnArchive);
        app.UserInteraction.LastPopup<NewVisualInspectionViewModelDialog>().Import.Execute(null);

        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.ErrorOnImportVisualInspection));
        // Only the seeded file remains, so nothing partial was written.
        Assert.Single(Directory.GetFiles(Path.Combine(app.Device.RootFolder, "definitions/visual_inspections")));
    }

    [Fact]
    public void The_inspection_chosen_in_the_list_shows_its_instructions_and_saves_to_its_own_file()
    {
        using var app = new TestApp();
        // A second inspection with one check is written before the device is selected, so it is
        // present when the page first loads.
        var second = ReadDeviceJson(app, SeedInspection);
        second["Header"]!["Visual Inspection Name"] = "Ladder check";
        second["Header"]!["Number Of Checks"] = 1;
        second["Settings"] = new JsonObject { ["Check 001"] = new JsonObject { ["QUESTION"] = "Rungs" } };
        File.WriteAllText(Path.Combine(app.Device.RootFolder, "definitions/visual_inspections/VID_002.json"), second.ToJsonString());
        SelectDevice(app);
        var page = ShowInspectionsPage(app);

        // Selecting another inspection replaces the instruction list with that inspection's
        // checks.
        page.SelectedVisualInspection = page.VisualInspections.Single(v => v.Name == "Ladder check");
        Assert.Equal(["Rungs"], page.Instructions.Select(i => i.Name));
        page.AddNewInstruction.Execute(null);
        page.Instructions.Last().EditedName = "Feet";
        page.Instructions.Last().Save.Execute(null);
        page.Save.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.VisualInspectionEdited));

        var settings = ReadDeviceJson(app, "/definitions/visual_inspections/VID_002.json")["Settings"]!;
        // The added instruction follows the single existing one as "Check 002", and the seeded
        // file stays untouched.
        Assert.Equal("Feet", (string)settings["Check 002"]!["QUESTION"]!);
        Assert.Null(ReadDeviceJson(app, SeedInspection)["Settings"]!["Check 004"]);
    }

    [Fact]
    public void A_description_edited_after_the_automatic_scripts_page_was_shown_is_saved()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowInspectionsPage(app);
        // The automatic scripts page is shown and hidden between two showings of this page before
        // the description is edited.
        page.IsShown = false;
        AutomaticScriptsTests.ShowPage(app).IsShown = false;
        page.IsShown = true;

        page.EditVisualInspection.Execute(page.VisualInspections.Single());
        var edit = app.UserInteraction.LastPopup<EditVisualInspectionViewModelDialog>();
        edit.Description = "After unplugging";
        // This snapshot is compared against later results to tell when the save has reported
        // something.
        var messagesBefore = app.UserInteraction.AllMessages();
        edit.Ok.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages() != messagesBefore);

        Assert.Contains(Resources.VisualInspectionEdited, app.UserInteraction.AllMessages());
        // The description is stored under the file's Header next to the name.
        Assert.Equal("After unplugging", (string)ReadDeviceJson(app, SeedInspection)["Header"]!["Description"]!);
    }

    /// <summary>
    /// Reads the stored display name from an inspection file's Header.
    /// </summary>
    private static string InspectionName(TestApp app, string fileName)
        => (string)ReadDeviceJson(app, "/definitions/visual_inspections/" + fileName)["Header"]!["Visual Inspection Name"]!;

    // Adds the stand-in device through the New device page and selects it on My devices, as a user would.
    internal static DeviceViewModel SelectDevice(TestApp app)
    {
        var device = app.AddDevice();
        device.Select.Execute(null);
        return device;
    }

    /// <summary>
    /// The leading slash is trimmed because Path.Combine drops the root folder when its second
    /// argument is rooted.
    /// </summary>
    private static JsonNode ReadDeviceJson(TestApp app, string devicePath)
        => JsonNode.Parse(File.ReadAllText(Path.Combine(app.Device.RootFolder, devicePath.TrimStart('/'))))!;

    internal static VisualInspectionsPageViewModel ShowInspectionsPage(TestApp app)
    {
        // The inspections page is taken as the second settings menu entry; a change in menu order
        // would break the cast.
        var page = (VisualInspectionsPageViewModel)app.ViewModels.GetViewModelByInfo(app.ViewModels.GetSettingsMenusViewModels().ElementAt(1));
        page.IsShown = true;
        // Waiting until an inspection is selected and has instructions keeps callers from acting
        // on a page that has not loaded yet.
        TestApp.WaitUntil(() => page.SelectedVisualInspection != null && page.Instructions.Count > 0);
        return page;
    }
}

/*
 * Tests the automatic-scripts settings page against the device's definitions/sequences folder,
 * where each script has a SequenceN folder holding an SQD_00N.json file. The tests add, edit,
 * export, import and delete scripts, build, save and re-read step lists, and check the dialogs'
 * input rules. Each test starts by selecting the device and showing the page, which lists one
 * script, "Machine check", with three steps. ShowPage, OpenSteps, SequencesFolder and ScriptHeader
 * are internal static helpers that other test classes reach through using static.
 */
using System.Text.Json.Nodes;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Presentation.ViewModel.ViewModels.AutomaticScripts.Steps;
using Tests.Harness;
using Xunit;
using static Tests.Jobs.VisualInspectionsTests;

namespace Tests.Jobs;

public class AutomaticScriptsTests
{
    [Fact]
    public void Script_is_listed_added_edited_exported_imported_and_deleted_in_the_sequences_folder()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowPage(app);
        Assert.Equal("Machine check", page.AutomaticScripts.Single().Name);

        page.AddNewAutomaticScript.Execute(null);
        var add = app.UserInteraction.LastPopup<AddAutomaticScriptViewModelDialog>();
        add.Name = "Kettle check";
        add.Description = "Before lending";
        add.Ok.Execute(null);
        TestApp.WaitUntil(() => page.AutomaticScripts.Count == 2);
        // The second script lands in Sequence2/SQD_002.json, and its Header stores the name under
        // "Sequence Name".
        Assert.Equal("Kettle check", ScriptHeader(app, "Sequence2/SQD_002.json")["Sequence Name"]!.GetValue<string>());

        page.AutomaticScripts.Last().Edit.Execute(null);
        var edit = app.UserInteraction.LastPopup<EditAutomaticScriptViewModelDialog>();
        edit.Description = "After repair";
        edit.Ok.Execute(null);
        // The edit is awaited through its confirmation message before the header's Description is
        // read.
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.AutomaticScriptEdited));
        Assert.Equal("After repair", ScriptHeader(app, "Sequence2/SQD_002.json")["Description"]!.GetValue<string>());

        var archive = Path.Combine(Directory.CreateTempSubdirectory().FullName, "kettle.mtscript");
        // File dialog answers are queued. Export takes this path, and the import below queues the
        // same path, so the archive written here is the one read back.
        app.FileDialogs.Answers.Enqueue(archive);
        edit.Export.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.AutomaticScriptExportedSuccessfully));

        page.AddNewAutomaticScript.Execute(null);
        app.FileDialogs.Answers.Enqueue(archive);
        app.UserInteraction.LastPopup<AddAutomaticScriptViewModelDialog>().Import.Execute(null);
        // Importing a name that already exists gives "Kettle check (2)" and the next folder,
        // Sequence3.
        TestApp.WaitUntil(() => page.SelectedAutomaticScript?.Name == "Kettle check (2)", 10);
        Assert.Equal("After repair", ScriptHeader(app, "Sequence3/SQD_003.json")["Description"]!.GetValue<string>());

        page.AutomaticScripts.Single(s => s.Name == "Kettle check").Edit.Execute(null);
        edit.Delete.Execute(null);
        TestApp.WaitUntil(() => page.AutomaticScripts.Count == 2);
        // Sequence2 is gone and Sequence3 keeps its number, so folder numbers are not closed up
        // after a delete. Order makes the check independent of directory listing order.
        Assert.Equal(["Sequence1", "Sequence3"], Directory.GetDirectories(SequencesFolder(app)).Select(Path.GetFileName).Order());
        // The device is sent UpdateAutomaticScripts as part of these changes.
        Assert.Contains("UpdateAutomaticScripts", app.Device.ReceivedCommands);
    }

    [Fact]
    public void Steps_are_added_edited_deleted_saved_and_read_back_in_order()
    {
        using var app = new TestApp();
        var device = SelectDevice(app);
        var page = ShowPage(app);
        var steps = OpenSteps(page);
        Assert.Equal([Resources.ContinuityExternal, Resources.Message, "Machine visual check"], steps.Steps.Select(s => s.Name));

        steps.AddLastStep.Execute(null);
        var add = app.UserInteraction.LastPopup<AddAutomaticScriptStepViewModelDialog>();
        // Two increments take the count of the default continuity socket step from 1 to 3.
        add.IncrementExecutionCount.Execute(null);
        add.IncrementExecutionCount.Execute(null);
        add.Ok.Execute(null);

        // The test keeps using the dialog captured first, so it relies on AddLastStep showing the
        // same dialog instance each time.
        steps.AddLastStep.Execute(null);
        // Each time, the default continuity socket selection is cleared before another step type
        // is chosen.
        add.ContinuitySocketIsSelected = false;
        add.MessageStepIsSelected = true;
        add.SelectStep.Execute(FlattenStepType.Message);
        ((MessageStepViewModel)add.MessageStepViewModel).Message = "Unplug the kettle";
        add.Ok.Execute(null);

        steps.AddLastStep.Execute(null);
        add.ContinuitySocketIsSelected = false;
        add.ImageStepIsSelected = true;
        add.SelectStep.Execute(FlattenStepType.Image);
        // The queued path answers the file dialog opened by SelectImagePath.
        app.FileDialogs.Answers.Enqueue(WritePng());
        ((ImageStepViewModel)add.ImageStepViewModel).SelectImagePath.Execute(null);
        add.Ok.Execute(null);

        // Adding before step 0 puts the visual inspection step at the head of the list.
        steps.AddStepBefore.Execute(steps.Steps[0]);
        add.ContinuitySocketIsSelected = false;
        add.SelectedVisualInspection = add.VisualInspections.Single();
        add.SelectStep.Execute(FlattenStepType.VisualInspection);
        add.Ok.Execute(null);

        // The list is now: visual inspection, continuity external, message, machine visual check,
        // continuity socket, message, image. Index 2 is the seeded message, which is edited, and
        // index 3 is the seeded visual check, which is deleted.
        steps.EditStep.Execute(steps.Steps[2]);
        var edit = app.UserInteraction.LastPopup<EditAutomaticScriptStepViewModelDialog>();
        ((MessageStepViewModel)edit.MessageStepViewModel).Message = "Clip the lead to the frame";
        edit.Ok.Execute(null);
        steps.EditStep.Execute(steps.Steps[3]);
        edit.DeleteStep.Execute(null);
        string[] expected = ["Machine visual check", Resources.ContinuityExternal, Resources.Message, Resources.ContinuitySocket, Resources.Message, Resources.Image];
        Assert.Equal(expected, steps.Steps.Select(s => s.Name));

        steps.Save.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.AutomaticScriptStepsEdited));
        Assert.Equal(8, ScriptHeader(app, "Sequence1/SQD_001.json")["Number of Tests"]!.GetValue<int>());
        // Saving copies the picked picture into the script's images folder, which then holds one
        // file.
        Assert.Single(Directory.GetFiles(Path.Combine(SequencesFolder(app), "Sequence1", "images")));

        // Hiding the page, reselecting the device and showing it again makes the steps come from
        // what was saved, not from the list held in memory.
        page.IsShown = false;
        device.Select.Execute(null);
        page = ShowPage(app);
        steps = OpenSteps(page);
        Assert.Equal(expected, steps.Steps.Select(s => s.Name));
        // The 2 is the seeded continuity external step's count, and the 3 is the socket step
        // raised twice from 1.
        Assert.Equal([1, 2, 1, 3, 1, 1], steps.Steps.Select(s => s.Step.ExecutionCount));
        Assert.Equal("Clip the lead to the frame", steps.Steps[2].Step.GetStep<Domain.Models.AutomaticScripts.MessageStep>().Message);
        Assert.Equal("Unplug the kettle", steps.Steps[4].Step.GetStep<Domain.Models.AutomaticScripts.MessageStep>().Message);
    }

    [Fact]
    public void An_rcd_step_with_a_variable_current_shows_that_current_when_edited()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var steps = OpenSteps(ShowPage(app));

        foreach (var type in new[] { FlattenStepType.RCDNoTrip, FlattenStepType.RCDPulse, FlattenStepType.RCDRamp })
        {
            steps.AddLastStep.Execute(null);
            var add = app.UserInteraction.LastPopup<AddAutomaticScriptStepViewModelDialog>();
            add.ContinuitySocketIsSelected = false;
            // The selection flag is found by reflection from the enum name; RCDPulse, for example,
            // sets RCDPulseIsSelected.
            typeof(AddAutomaticScriptStepViewModelDialog).GetProperty($"{type}IsSelected")!.SetValue(add, true);
            add.SelectStep.Execute(type);
            // dynamic lets one loop set same-named properties on the view models of the three RCD
            // step types.
            dynamic rcd = add.CurrentStepViewModel;
            rcd.IsTrippingCurrent_I10mA_Selected = false;
            rcd.IsTrippingCurrent_Ivar_Selected = true;
            rcd.NominalTrippingCurrentValueInmA = "25";
            add.Ok.Execute(null);

            // ^1 picks the step that was just added at the end.
            steps.EditStep.Execute(steps.Steps[^1]);
            dynamic edited = app.UserInteraction.LastPopup<EditAutomaticScriptStepViewModelDialog>().CurrentStepViewModel;
            // The variable current comes back as the same string "25" in the edit dialog.
            Assert.Equal("25", (string)edited.NominalTrippingCurrentValueInmA);
        }
    }

    [Fact]
    public void Script_dialogs_refuse_blank_or_unchanged_input_and_a_declined_delete_keeps_the_script()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowPage(app);

        page.AddNewAutomaticScript.Execute(null);
        var add = app.UserInteraction.LastPopup<AddAutomaticScriptViewModelDialog>();
        add.Name = "  ";
        Assert.False(add.Ok.CanExecute(null));
        add.Name = new string('n', 45);
        // A 45-character name is cut to 40 characters.
        Assert.Equal(40, add.Name.Length);

        page.AutomaticScripts.Single().Edit.Execute(null);
        var edit = app.UserInteraction.LastPopup<EditAutomaticScriptViewModelDialog>();
        // An unchanged script cannot be confirmed, and neither can a blank name.
        Assert.False(edit.Ok.CanExecute(null));
        edit.Name = " ";
        Assert.False(edit.Ok.CanExecute(null));

        app.UserInteraction.ConfirmAnswer = false;
        edit.Delete.Execute(null);
        Assert.Single(app.UserInteraction.Confirmations);
        // A declined delete records one confirmation and leaves both the Sequence1 folder and the
        // list entry in place.
        Assert.True(Directory.Exists(Path.Combine(SequencesFolder(app), "Sequence1")));
        Assert.Single(page.AutomaticScripts);
    }

    [Fact]
    public void Step_dialog_keeps_the_count_within_1_to_100_and_refuses_a_step_without_its_input()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var steps = OpenSteps(ShowPage(app));
        steps.AddLastStep.Execute(null);
        var add = app.UserInteraction.LastPopup<AddAutomaticScriptStepViewModelDialog>();

        add.DecrementExecutionCount.Execute(null);
        add.ExecutionCount = "x";
        // Text that is not a number does not stay in the field; the count reads "1".
        Assert.Equal("1", add.ExecutionCount);
        add.ExecutionCount = "100";
        add.IncrementExecutionCount.Execute(null);
        // Incrementing at 100 keeps the count at 100.
        Assert.Equal("100", add.ExecutionCount);
        add.ExecutionCount = "150";
        // A typed 150 is held in the field, but Ok refuses it with the invalid-count notice.
        add.Ok.Execute(null);
        Assert.Contains(Resources.InvalidExecuteTheStepField, app.UserInteraction.AllMessages());

        add.ContinuitySocketIsSelected = false;
        add.ImageStepIsSelected = true;
        add.SelectStep.Execute(FlattenStepType.Image);
        // An image step forces the count to 1 and disables the field.
        Assert.Equal("1", add.ExecutionCount);
        Assert.False(add.ExecutionCountIsEnabled);
        add.Ok.Execute(null);
        Assert.Contains(Resources.InvalidImageField, app.UserInteraction.AllMessages());
        // With no image picked, Ok shows the invalid-image notice and the list keeps its three
        // steps.
        Assert.Equal(3, steps.Steps.Count);
    }

    [Fact]
    public void A_step_whose_visual_inspection_was_deleted_shows_the_mismatch_and_cannot_be_confirmed()
    {
        using var app = new TestApp();
        SelectDevice(app);
        var page = ShowPage(app);
        var steps = OpenSteps(page);
        var inspections = ShowInspectionsPage(app);
        var shownSteps = steps.Steps;

        inspections.EditVisualInspection.Execute(inspections.VisualInspections.Single());
        app.UserInteraction.LastPopup<EditVisualInspectionViewModelDialog>().Delete.Execute(null);
        // Deleting the inspection makes the steps page swap in a new list, detected as a changed
        // collection reference.
        TestApp.WaitUntil(() => steps.Steps != shownSteps);
        Assert.Empty(page.VisualInspections);

        // Index 2 is the seeded step tied to the inspection that was just deleted.
        steps.EditStep.Execute(steps.Steps[2]);
        var edit = app.UserInteraction.LastPopup<EditAutomaticScriptStepViewModelDialog>();
        Assert.True(edit.VisualInspectionNotExistingMessageVisible);
        // The mismatch message is formatted with the name of the missing inspection.
        Assert.Equal(string.Format(Resources.InspectionMismatchMessage, "Machine visual check"), edit.VisualInspectionNotExistingMessage);
        Assert.False(edit.Ok.CanExecute(null));
    }

    internal static EditAutomaticScriptStepsViewModel OpenSteps(AutomaticScriptsViewModel page)
    {
        page.SelectedAutomaticScript = page.AutomaticScripts.Single(s => s.Name == "Machine check");
        // Selecting the script makes the steps editor the page's container, which is then cast.
        return (EditAutomaticScriptStepsViewModel)page.EditAutomaticScriptContainer;
    }

    // A 1x1 PNG in a temporary folder, standing for the picture the user picks.
    private static string WritePng()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "frame.png");
        File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
        return path;
    }

    internal static AutomaticScriptsViewModel ShowPage(TestApp app)
    {
        // The automatic-scripts page is the third entry of the settings menus, at index 2.
        var page = (AutomaticScriptsViewModel)app.ViewModels.GetViewModelByInfo(app.ViewModels.GetSettingsMenusViewModels().ElementAt(2));
        var before = page.AutomaticScripts;
        page.IsShown = true;
        // After IsShown is set, the test waits for a new, non-empty script collection and for the
        // visual inspections, because both fill in after the setter returns.
        TestApp.WaitUntil(() => page.AutomaticScripts != before && page.AutomaticScripts.Count > 0 && page.VisualInspections.Count > 0);
        return page;
    }

    internal static string SequencesFolder(TestApp app) => Path.Combine(app.Device.RootFolder, "definitions", "sequences");

    /// <summary>
    /// The file is parsed and its Header object is returned. If Header is absent the result is
    /// null, and the caller's indexer fails.
    /// </summary>
    internal static JsonNode ScriptHeader(TestApp app, string file)
        => JsonNode.Parse(File.ReadAllText(Path.Combine(SequencesFolder(app), file)))!["Header"]!;
}

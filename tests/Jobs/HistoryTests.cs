/*
 * Exercises the History and Backups pages on the tests recorded on the device, whose files sit
 * under app.Device.RootFolder in a tests folder per site. OpenHistory adds and connects the
 * device, opens History from the measures menus and waits for a first selected result. Selecting a
 * site or tested object starts a load that finishes later, so Settled and Reloading poll for its
 * end. Settled recognises a finished load by the expected result count per object (Drill press 7,
 * Kettle 4, Printer 1), so those counts must follow the device's files. The tests cover detail
 * view models, export to and import from history archives into TestApp.LocalDatabaseDirectory,
 * searches and filters, and screenshot capture.
 */
using Domain.Models.History;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs;

public class HistoryTests
{
    [Fact]
    public void History_lists_sites_objects_and_results_of_the_device_and_shows_their_details()
    {
        using var app = new TestApp();
        var history = OpenHistory(app).HistoryViewModel;

        // Site names are sorted before comparing because the list's own order is not part of the
        // check.
        Assert.Equal(new[] { "Office Building", "Workshop" }, history.Sites.Select(s => s.Name).OrderBy(n => n));

        // Selecting a site starts a load; Settled waits until its selected object's results are in
        // and one is shown.
        history.SelectedSite = history.Sites.Single(s => s.Name == "Workshop");
        TestApp.WaitUntil(() => Settled(history));
        var drillPress = history.SelectedTestedObject.TestedObject;
        Assert.Equal("Drill press", drillPress.Name);
        Assert.Equal("DP-0042", drillPress.Barcode.Value);

        // A single test: its values as the file holds them.
        history.SelectedMeasureResult = history.MeasuresResultViewModels.Single(m => m.Description == "PE to frame");
        var continuity = Assert.IsType<ContinuityExternalResultViewModel>(history.CurrentMeasureResultDetailsViewModel);
        // The resistance is matched by containing "45" rather than by an exact formatted value.
        Assert.Contains(continuity.OrdredResults, r => r.Name == Resources.Resistance && r.Value.Contains("45"));

        // A sequence: its steps in the details dialog.
        history.SelectedMeasureResult = history.MeasuresResultViewModels.Single(m => m.MeasureResult.Type == MeasureType.AutomaticScript);
        var sequence = Assert.IsType<AutomaticScriptResultViewModel>(history.CurrentMeasureResultDetailsViewModel);
        Assert.Equal("Machine check", sequence.Name);
        sequence.ShowDetails.Execute(null);
        var steps = app.UserInteraction.LastPopup<AutomaticScriptResultDetailsDialog>();
        // The steps are sorted by ExecutedAt, so the expected order is the order in which they
        // ran.
        Assert.Equal(new[] { "Protective conductor", "Look before testing" }, steps.MeasuresResultViewModels.OrderBy(m => m.MeasureResult.ExecutedAt).Select(m => m.Description));

        // A visual inspection: its checks, three levels deep.
        history.SelectedMeasureResult = history.MeasuresResultViewModels.Single(m => m.Description == "Before electrical tests");
        var inspection = Assert.IsType<VisualInpectionResultViewModel>(history.CurrentMeasureResultDetailsViewModel);
        inspection.ShowDetails.Execute(null);
        var checks = app.UserInteraction.LastPopup<VisualInpectionResultDetailsDialog>().InstructionsResults;
        Assert.Equal(new[] { "Enclosure", "Supply cord undamaged", "Plug and strain relief" }, checks.Select(c => c.Name));
        // checks[0] is Enclosure; index 1 of its sub-checks, then index 1 of that check's
        // sub-checks, reaches the third level.
        Assert.Equal("Warning labels present", checks[0].SubInstructions[1].SubInstructions[1].Name);
    }

    [Fact]
    public void History_exported_from_the_device_and_imported_is_listed_on_the_backups_page()
    {
        using var app = new TestApp();
        var page = OpenHistory(app);
        // A fresh temporary folder per run, so an archive from an earlier run cannot be found by
        // mistake.
        var archive = Path.Combine(Directory.CreateTempSubdirectory("history-").FullName, "bench.mthistory");

        // The queued path answers the save dialog that ExportHistory opens.
        app.FileDialogs.Answers.Enqueue(archive);
        page.ExportHistory.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.HistoryExported));
        Assert.True(File.Exists(archive));

        var main = app.ViewModels.MainWindowViewModel;
        var menu = main.MeasuresMenus.Single(m => m.Name == Resources.Backups);
        // Switching the main window to Backups makes it the current page.
        menu.ChangeMenu.Execute(menu);
        var backups = (HistoryPageViewModel)main.CurrentPageViewModel;
        // Nothing has been imported yet, so no history can be loaded.
        Assert.False(backups.CanLoadHistory);
        app.FileDialogs.Answers.Enqueue(archive);
        backups.ImportHistory.Execute(null);

        var local = backups.HistoryViewModel;
        // Sites is null until the import has loaded, hence the null-conditional count.
        TestApp.WaitUntil(() => local.Sites?.Count() == 2 && local.SelectedMeasureResult != null);
        Assert.True(backups.CanLoadHistory);
        // The description names the device alias "Bench" the archive was exported from.
        Assert.Contains("Bench", backups.Description);
        Assert.Equal(page.HistoryViewModel.Sites.Select(s => s.Name).OrderBy(n => n), local.Sites.Select(s => s.Name).OrderBy(n => n));
        local.SelectedSite = local.Sites.Single(s => s.Name == "Workshop");
        TestApp.WaitUntil(() => Settled(local));
        // The import writes the results into the local database folder; VI_001.json is searched
        // for in every subfolder.
        Assert.True(Directory.EnumerateFiles(TestApp.LocalDatabaseDirectory, "VI_001.json", SearchOption.AllDirectories).Any());
    }

    [Fact]
    public void History_searches_and_filters_narrow_the_lists_and_clearing_restores_them()
    {
        using var app = new TestApp();
        var history = OpenHistory(app).HistoryViewModel;

        // The site search ignores case, and the list narrows at once, before any wait.
        history.SearchSites = "WORK";
        Assert.Equal("Workshop", Assert.Single(history.Sites).Name);
        TestApp.WaitUntil(() => Settled(history));
        // Newest first: the sequence of 2 May heads the list.
        Assert.Equal("Machine check", history.SelectedMeasureResult.Name);

        // Filters add up: the inspection filter alone gives 1 result, adding the script filter
        // gives 2.
        history.VisualInpectionsFilter = true;
        Assert.Equal("Before electrical tests", Assert.Single(history.MeasuresResultViewModels).Description);
        history.AutomaticScriptsMeasuresFilter = true;
        Assert.Equal(2, history.MeasuresResultViewModels.Count);
        // The inspection fails through its failed sub-sub-check, whatever its header says.
        history.FailedMeasuresFilter = true;
        Assert.Equal("Before electrical tests", Assert.Single(history.MeasuresResultViewModels).Description);
        // Single tests are on and the failed filter is still on; no single test of this object
        // failed, so the empty message shows.
        history.SingleTestsFilter = true;
        history.VisualInpectionsFilter = false;
        history.AutomaticScriptsMeasuresFilter = false;
        Assert.True(history.EmptyMeasuresResultMessageVisible);
        history.ClearFilter.Execute(null);
        history.SearchMeasures = "LOOP";
        // After ClearFilter the measure search "LOOP" is matched in any case and leaves the loop
        // impedance result alone.
        Assert.Equal(Resources.LoopImpedance, Assert.Single(history.MeasuresResultViewModels).Name);
        history.ClearSearchMeasures.Execute(null);
        // Clearing the search brings back all 7 results, the Drill press count Settled expects.
        Assert.Equal(7, history.MeasuresResultViewModels.Count);

        history.ClearSearchSites.Execute(null);
        Assert.Equal(2, history.Sites.Count());
        history.SelectedSite = history.Sites.Single(s => s.Name == "Office Building");
        TestApp.WaitUntil(() => Settled(history));
        // Printer has results but no object.json.
        Reloading(history, () => history.SearchTestedObjects = "print");
        var printer = Assert.Single(history.TestedObjects).TestedObject;
        Assert.False(printer.Barcode.HasValue);
        // The result selected for the printer is a failed one.
        Assert.Equal(MeasureStatus.Failed, history.SelectedMeasureResult.MeasureResult.Status);
        Reloading(history, () => history.ClearSearchTestedObjects.Execute(null));
        // Clearing the object search brings back both objects of Office Building.
        Assert.Equal(new[] { "Kettle", "Printer" }, history.TestedObjects.Select(t => t.Name).OrderBy(n => n));
    }

    [Fact]
    public void History_capture_hands_the_element_to_the_screenshot_saver_and_without_a_result_shows_an_error()
    {
        using var app = new TestApp();
        var history = OpenHistory(app).HistoryViewModel;
        var element = new object();

        history.Capture.Execute(element);

        // Capture hands the element given to the command, together with the selected result's
        // name, to the screenshot saver.
        Assert.Equal((element, history.SelectedMeasureResult.Name), Assert.Single(app.ScreenshotSaver.Saved));

        history.SelectedMeasureResult = null;
        // With no result selected, nothing more is saved and the screenshot error is shown
        // instead.
        history.Capture.Execute(element);

        Assert.Single(app.ScreenshotSaver.Saved);
        Assert.Contains(Resources.ErrorOnSavingScreenShoot, app.UserInteraction.AllMessages());
    }

    [Fact]
    public void History_imported_again_replaces_the_listed_backup_and_a_broken_archive_shows_the_error_and_keeps_it()
    {
        using var app = new TestApp();
        var page = OpenHistory(app);
        var folder = Directory.CreateTempSubdirectory("history-").FullName;
        var (full, workshop, broken) = (Path.Combine(folder, "full.mthistory"), Path.Combine(folder, "workshop.mthistory"), Path.Combine(folder, "broken.mthistory"));
        app.FileDialogs.Answers.Enqueue(full);
        page.ExportHistory.Execute(null);
        TestApp.WaitUntil(() => File.Exists(full) && app.UserInteraction.AllMessages().Contains(Resources.HistoryExported));
        // Removing the Office Building folder on the device makes the second export hold only
        // Workshop.
        Directory.Delete(Path.Combine(app.Device.RootFolder, "tests", "Office Building"), true);
        app.FileDialogs.Answers.Enqueue(workshop);
        page.ExportHistory.Execute(null);
        // Waits for a second success message, since the first one stays in the list.
        TestApp.WaitUntil(() => app.UserInteraction.Messages.Count(m => m.Contains(Resources.HistoryExported)) == 2);
        var main = app.ViewModels.MainWindowViewModel;
        // The Backups page is taken through GetViewModelByInfo without switching the main window
        // to it.
        var backups = (HistoryPageViewModel)app.ViewModels.GetViewModelByInfo(main.MeasuresMenus.Single(m => m.Name == Resources.Backups));

        app.FileDialogs.Answers.Enqueue(full);
        backups.ImportHistory.Execute(null);
        var local = backups.HistoryViewModel;
        TestApp.WaitUntil(() => local.Sites?.Count() == 2 && local.SelectedMeasureResult != null);
        // Kept to tell the reload after the second import from this first one.
        var shown = local.SelectedMeasureResult;
        app.FileDialogs.Answers.Enqueue(workshop);
        backups.ImportHistory.Execute(null);
        // Importing the Workshop archive replaces the listed backup: one site remains and another
        // result is shown.
        TestApp.WaitUntil(() => local.Sites.Count() == 1 && local.SelectedMeasureResult != shown && local.SelectedMeasureResult != null);

        // Plain text with the archive extension, so the import fails.
        File.WriteAllText(broken, "not an archive");
        app.FileDialogs.Answers.Enqueue(broken);
        backups.ImportHistory.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.ErrorOnImportHistory));
        // The backup imported before is kept.
        Assert.True(Directory.EnumerateFiles(TestApp.LocalDatabaseDirectory, "VI_001.json", SearchOption.AllDirectories).Any());
    }

    // The selected object's results are loaded and one of them is shown (filters cleared).
    private static bool Settled(HistoryViewModel history)
        => history.SelectedTestedObject is { } shown && history.SelectedMeasureResult is { } result
            && history.MeasuresResultViewModels.Contains(result)
            && history.MeasuresResultViewModels.Count == new Dictionary<string, int> { ["Drill press"] = 7, ["Kettle"] = 4, ["Printer"] = 1 }[shown.Name];

    // A step that selects a tested object anew, then its results loaded.
    private static void Reloading(HistoryViewModel history, Action step)
    {
        // The result shown before the step; the wait ends only on a different one, so the step's
        // own reload must have finished.
        var shown = history.SelectedMeasureResult;
        step();
        TestApp.WaitUntil(() => history.SelectedMeasureResult is { } result && result != shown);
    }

    // Adds the stand-in device, connects it and opens the History page on it.
    internal static HistoryPageViewModel OpenHistory(TestApp app)
    {
        var main = app.ViewModels.MainWindowViewModel;
        // Connects from the row that TestApp.AddDevice returns, then waits until the main window
        // has a device selected.
        app.AddDevice().Connect.Execute(null);
        TestApp.WaitUntil(() => main.IsDeviceSelected);
        var menu = main.MeasuresMenus.Single(m => m.Name == Resources.History);
        menu.ChangeMenu.Execute(menu);
        var page = (HistoryPageViewModel)main.CurrentPageViewModel;
        // The page is returned only after a first result is selected, so callers start from a
        // loaded history.
        TestApp.WaitUntil(() => page.HistoryViewModel.SelectedMeasureResult != null);
        return page;
    }
}

/*
 * Two tests drive the history page in report mode and its generation dialog; the third calls the
 * generator from IReportGeneratorFactory directly with a ReportGenerationInfo. ReadReport opens
 * each written .docx with the Open XML SDK and flattens it into paragraph text, the first cell of
 * every table and the page orientation, for the assertions. MachineCulture pins the default
 * culture given to new threads for the length of a test, because the report template is chosen
 * from it.
 */
using System.Globalization;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Domain.Application.Services;
using Domain.Models;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs;

public class ReportsTests
{
    [Fact]
    public void Reports_generate_a_docx_of_the_ticked_objects_with_the_chosen_parties_and_orientation()
    {
        using var app = new TestApp();
        using var culture = new MachineCulture("en-US");
        // One operator, one supplier and one client are saved so that each list holds exactly one
        // entry for Single() to pick.
        app.Get<IOperatorService>().Save(Operator.CreateNew("Olga Operator", "Checks Ltd", "1 Test Road", "Testville", "UK", "T1 1TT", "0100", "olga@checks.test", ""));
        app.Get<ISupplierService>().Save(Supplier.CreateNew("Sam Supplier", "Parts Inc", "2 Part Street", "Partstown", "UK", "P2 2PP", "0200", "sam@parts.test", ""));
        app.Get<IClientService>().Save(Client.CreateNew("Carla Client", "Office Corp", "3 Desk Lane", "Deskton", "UK", "D3 3DD", "0300", "carla@office.test", "", "Front desk"));
        var page = HistoryTests.OpenHistory(app);
        page.ReportMode = true;
        var report = page.ReportViewModel;
        // Sites and clients load in the background, so the test waits for both sites and the one
        // client.
        TestApp.WaitUntil(() => report.Sites?.Count() == 2 && report.ClientsViewModel.Clients?.Count == 1);

        report.SelectedSite = report.Sites.Single(s => s.Name == "Office Building");
        // Every object of the chosen site is ticked, which gives the two objects counted below.
        foreach (var testedObject in report.TestedObjects)
            testedObject.IsSelected = true;
        report.OperatorsViewModel.SelectedOperator = report.OperatorsViewModel.Operators.Single();
        report.SuppliersViewModel.SelectedSupplier = report.SuppliersViewModel.Suppliers.Single();
        report.ClientsViewModel.SelectedClient = report.ClientsViewModel.Clients.Single();
        report.InspectionDetailsViewModel.Description = "Yearly appliance check";
        report.InspectionDetailsViewModel.ControlType = ControlType.Periodic;
        report.InspectionDetailsViewModel.Interval = "1";
        Assert.Equal(2, report.SelectedTestedObjectsCount);

        report.Generate.Execute(null);
        var dialog = app.UserInteraction.LastPopup<ReportGenerationViewModelDialog>();
        var path = Path.Combine(Directory.CreateTempSubdirectory("report-").FullName, "office.docx");
        // The queued answer is what the file dialog returns when SelectSavePath runs, and it
        // becomes the save path.
        app.FileDialogs.Answers.Enqueue(path);
        dialog.SelectSavePath.Execute(null);
        dialog.IsLandscape = true;
        dialog.Generate.Execute(null);
        // Generation ends with a message rather than on return, so the test waits for it.
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.ReportGenerated));

        var written = ReadReport(path);
        Assert.Equal(PageOrientationValues.Landscape, written.Orientation);
        // The expected text includes the parties, the description, the ticked box before Periodic,
        // one "Object:" line per ticked object and the device name.
        foreach (var expected in new[] { "Olga Operator", "Parts Inc", "Carla Client", "Front desk", "Yearly appliance check", "☒ Periodic", "Object: Kettle", "Object: Printer", "CA 100" })
            Assert.Contains(expected, written.Text);
        // No "{S:" or "{T:Measurements}" markers are left, so all of the template's placeholders
        // were replaced.
        Assert.DoesNotContain("{S:", written.Text);
        Assert.DoesNotContain("{T:Measurements}", written.Text);
    }

    [Fact]
    public void Reports_without_a_ticked_object_are_still_written_and_without_a_template_for_the_culture_show_the_error()
    {
        using var app = new TestApp();
        using var culture = new MachineCulture("en-US");
        var page = HistoryTests.OpenHistory(app);
        page.ReportMode = true;
        var report = page.ReportViewModel;
        // Objects and clients load in the background, so the test waits until both are present.
        TestApp.WaitUntil(() => report.TestedObjects.Any() && report.ClientsViewModel.Clients != null);
        var folder = Directory.CreateTempSubdirectory("report-").FullName;

        report.Generate.Execute(null);
        var dialog = app.UserInteraction.LastPopup<ReportGenerationViewModelDialog>();
        // The proposed file name starts with the localised "Report" followed by two underscores.
        Assert.StartsWith($"{Resources.Report}__", Path.GetFileName(dialog.SavePath));
        dialog.SavePath = Path.Combine(folder, "empty.docx");
        dialog.Generate.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.ReportGenerated));
        // A report with nothing ticked is still written, but it holds no object section.
        Assert.DoesNotContain("Object:", ReadReport(dialog.SavePath).Text);

        // Only an English template ships; a German machine finds none.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        // The culture object created above restores the earlier default when it is disposed, so
        // this direct change does not outlast the test.
        report.Generate.Execute(null);
        dialog.SavePath = Path.Combine(folder, "german.docx");
        dialog.Generate.Execute(null);
        TestApp.WaitUntil(() => app.UserInteraction.AllMessages().Contains(Resources.ErrorOnGeneratingReport));
        // The failed generation leaves no file behind.
        Assert.False(File.Exists(dialog.SavePath));
    }

    [Fact]
    public void Reports_from_device_history_hold_each_tested_object_with_a_table_per_result_kind()
    {
        using var app = new TestApp();
        // A power test stopped by hand has no duration, and an inspection may hold no instruction.
        var drillPress = Path.Combine(app.Device.RootFolder, "tests", "Workshop", "Drill press");
        var kettle = Path.Combine(app.Device.RootFolder, "tests", "Office Building", "Kettle");
        // The kettle gets a copy of the drill press's power result, with its stop criterion
        // changed from Timer to Manual.
        File.WriteAllText(Path.Combine(kettle, "PWR_001.json"), File.ReadAllText(Path.Combine(drillPress, "PWR_001.json"))
            .Replace("\"Stop Criterion Socket\": \"Timer\"", "\"Stop Criterion Socket\": \"Manual\""));
        // This visual inspection has an empty description and no settings.
        File.WriteAllText(Path.Combine(kettle, "VI_001.json"), """
            { "Header": { "File Type": "Visual Inspection", "Function Name": "Visual Inspection", "Visual Inspection Name": "Empty check",
              "Description": "", "Status": "Passed", "Date Time": "2024-05-03 09:00:00" }, "Settings": {} }
            """);
        var history = HistoryTests.OpenHistory(app).HistoryViewModel;
        // Only these two objects, picked by name from all sites, go into the report.
        var objects = history.Sites.SelectMany(s => s.TestedObjects).Where(t => t.Name is "Drill press" or "Kettle").ToArray();
        var folder = Directory.CreateTempSubdirectory("report-").FullName;
        // The English template is used, as a machine with an en-US culture would choose.
        var template = app.Get<IReportTemplatesStore>().GetTemplate(new CultureInfo("en-US"));
        // The inspection details and all three parties are defaults, and the single known device
        // is the one reported.
        var info = new ReportGenerationInfo(app.Get<IDeviceService>().GetAll().Single(), objects, InspectionDetails.CreateDefault(), Operator.CreateDefault(), Supplier.CreateDefault(), Client.CreateDefault())
        {
            TemplateFilePath = template,
            DestinationFilePath = Path.Combine(folder, "two.docx"),
        };
        var generator = app.Get<IReportGeneratorFactory>().CreateFTP();

        // Generate runs synchronously here, so the file can be read as soon as it returns.
        generator.Generate(info);

        var report = ReadReport(info.DestinationFilePath);
        // "Manual" and "Empty check" come from the two files written above, and the rest from the
        // device's stored results.
        foreach (var expected in new[] { "Object: Drill press", "Object: Kettle", "DP-0042", "Manual", "Empty check", "R = 45 mΩ", "Rotation = 1-2-3", "I = 2.1 mA", "1.2.2. Warning labels present", "Description: Protective conductor" })
            Assert.Contains(expected, report.Text);
        // Each table's first cell starts with the localised name of its result kind, read from the
        // infrastructure resources, so each kind must have produced its own table.
        var R = Infrastructure.Languages.Resources.ResourceManager;
        foreach (var kind in new[] { "SingleTests", "VisualInspections", "AutomaticScripts", "Continuity", "Insulation", "RCD", "Impedance", "Power", "Dielectric", "Leakage", "TouchLeakage", "PhaseRotation" })
            Assert.Contains(report.TableHeads, head => head.StartsWith(R.GetString(kind)!));

        // The builder wants the measurements marker once: a template holding it twice is refused.
        info.TemplateFilePath = Path.Combine(folder, "twice.docx");
        // The copy gets a second measurements marker, placed at the very start of its body.
        File.Copy(template, info.TemplateFilePath);
        // Disposing the document at the end of this using saves the change before generation runs.
        using (var document = WordprocessingDocument.Open(info.TemplateFilePath, true))
            document.MainDocumentPart!.Document.Body!.PrependChild(new Paragraph(new Run(new Text("{T:Measurements}"))));
        info.DestinationFilePath = Path.Combine(folder, "twice-report.docx");

        // The template with the doubled marker is refused with a DomainException carrying the
        // generic failure text, and no report file is created.
        var error = Assert.Throws<Domain.Exceptions.DomainException>(() => generator.Generate(info));

        Assert.Equal(Domain.Languages.Resources.FailedToGenerateReport, error.Message);
        Assert.False(File.Exists(info.DestinationFilePath));
    }

    // The body's text, the first cell of each table and the orientation of the last section.
    private static (string Text, string[] TableHeads, PageOrientationValues Orientation) ReadReport(string path)
    {
        using var document = WordprocessingDocument.Open(path, false);
        var body = document.MainDocumentPart!.Document.Body!;
        // Paragraph texts are joined with line breaks. Orientation comes from the last section and
        // counts as Portrait when its PageSize or Orient is absent. First() throws if a table has
        // no cells.
        return (string.Join("\n", body.Descendants<Paragraph>().Select(p => p.InnerText)),
            body.Descendants<Table>().Select(t => t.Descendants<TableCell>().First().InnerText).ToArray(),
            body.Elements<SectionProperties>().Last().GetFirstChild<PageSize>()?.Orient?.Value ?? PageOrientationValues.Portrait);
    }

    // Worker threads take the machine's culture, which picks the report template.
    private sealed class MachineCulture : IDisposable
    {
        /// <summary>
        /// The field initialiser runs before the constructor body, so this captures the default as
        /// it was before the new culture is set; it may be null.
        /// </summary>
        private readonly CultureInfo? previous = CultureInfo.DefaultThreadCurrentCulture;

        public MachineCulture(string name) => CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(name);

        /// <summary>
        /// Restoring null returns new threads to the system culture.
        /// </summary>
        public void Dispose() => CultureInfo.DefaultThreadCurrentCulture = previous;
    }
}

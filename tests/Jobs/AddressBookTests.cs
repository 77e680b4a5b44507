/*
 * Drives the address-book part of the history report through its view models the way a user would,
 * with every dialog caught as a popup by the harness's user-interaction recorder. The first test
 * creates one operator, one supplier and one client, edits each one, selects each into the report,
 * reloads all three from their folders under the local database directory and then deletes them.
 * At each stage it checks both the lists and the files on disk. The second test seeds one entry of
 * each kind through the domain services and checks when each new and edit dialog lets its OK
 * command run. Both tests rely on a dialog being the latest popup of its type right after the
 * command that opens it.
 */
using Domain.Application.Services;
using Domain.Models;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels;
using Tests.Harness;
using Xunit;

namespace Tests.Jobs;

public class AddressBookTests
{
    [Fact]
    public void AddressBook_entries_are_added_edited_selected_and_deleted_and_kept_on_disk()
    {
        // The using declaration disposes the app when the method ends; each test builds its own
        // instance.
        using var app = new TestApp();
        // OpenReport switches the history page into report mode and waits for the lists, so the
        // three Add commands have collections to fill.
        var report = OpenReport(app);
        var (operators, suppliers, clients) = (report.OperatorsViewModel, report.SuppliersViewModel, report.ClientsViewModel);

        // Add opens a dialog; LastPopup hands it back so the test can fill its fields and press
        // OK.
        operators.Add.Execute(null);
        var newOperator = app.UserInteraction.LastPopup<NewOperatorDialogViewModel>();
        newOperator.Name = "Olga";
        newOperator.Email = "olga@checks.test";
        newOperator.OK.Execute(null);
        suppliers.Add.Execute(null);
        // LastPopup is called again for each step because it returns the most recent popup of the
        // given type, which is still the supplier dialog here.
        app.UserInteraction.LastPopup<NewSupplierDialogViewModel>().Name = "Sam";
        app.UserInteraction.LastPopup<NewSupplierDialogViewModel>().OK.Execute(null);
        clients.Add.Execute(null);
        app.UserInteraction.LastPopup<NewClientDialogViewModel>().Contact = "Carla";
        app.UserInteraction.LastPopup<NewClientDialogViewModel>().OK.Execute(null);
        // Saving may finish after OK returns, so the test polls until each list holds exactly one
        // entry instead of asserting at once.
        TestApp.WaitUntil(() => operators.Operators.Count == 1 && suppliers.Suppliers.Count == 1 && clients.Clients.Count == 1);

        operators.Operators[0].Edit.Execute(null);
        var editOperator = app.UserInteraction.LastPopup<EditOperatorDialogViewModel>();
        // The edit dialog is filled from the stored entry, which the email check shows before
        // anything is changed.
        Assert.Equal("olga@checks.test", editOperator.Email);
        editOperator.CompanyName = "Checks Ltd";
        editOperator.OK.Execute(null);
        suppliers.Suppliers[0].Edit.Execute(null);
        app.UserInteraction.LastPopup<EditSupplierDialogViewModel>().CompanyName = "Parts Inc";
        app.UserInteraction.LastPopup<EditSupplierDialogViewModel>().OK.Execute(null);
        clients.Clients[0].Edit.Execute(null);
        app.UserInteraction.LastPopup<EditClientDialogViewModel>().CompanyName = "Office Corp";
        app.UserInteraction.LastPopup<EditClientDialogViewModel>().OK.Execute(null);
        // Edits are awaited the same way, by polling the company names shown in the three lists.
        TestApp.WaitUntil(() => operators.Operators[0].CompanyName == "Checks Ltd" && suppliers.Suppliers[0].CompanyName == "Parts Inc" && clients.Clients[0].CompanyName == "Office Corp");

        operators.SelectedOperator = operators.Operators[0];
        suppliers.SelectedSupplier = suppliers.Suppliers[0];
        clients.SelectedClient = clients.Clients[0];
        // Selecting an entry in each address-book view model is expected to carry through to the
        // report's selected operator, supplier and client; the tuple checks all three in one
        // assertion.
        Assert.Equal(("Olga", "Sam", "Carla"), (report.SelectedOperator.Name, report.SelectedSupplier.Name, report.SelectedClient.Contact));

        // Read back from the address-book folders.
        operators.Load();
        suppliers.Load();
        clients.Load();
        // Single fails unless each reload yields exactly one entry, so an edit that added a second
        // record instead of replacing the first would be caught.
        Assert.Equal(("Checks Ltd", "Parts Inc", "Office Corp"), (operators.Operators.Single().CompanyName, suppliers.Suppliers.Single().CompanyName, clients.Clients.Single().CompanyName));
        // One entry per kind must leave exactly one file in each of the operators, suppliers and
        // clients folders.
        Assert.All(new[] { "operators", "suppliers", "clients" }, folder => Assert.Single(Directory.GetFiles(Path.Combine(TestApp.LocalDatabaseDirectory, folder))));

        // Declining the confirmation keeps the entry; accepting removes it from the list and the disk.
        app.UserInteraction.ConfirmAnswer = false;
        operators.Operators[0].Edit.Execute(null);
        editOperator.Delete.Execute(null);
        Assert.Single(operators.Operators);
        app.UserInteraction.ConfirmAnswer = true;
        editOperator.Delete.Execute(null);
        suppliers.Suppliers[0].Edit.Execute(null);
        app.UserInteraction.LastPopup<EditSupplierDialogViewModel>().Delete.Execute(null);
        clients.Clients[0].Edit.Execute(null);
        app.UserInteraction.LastPopup<EditClientDialogViewModel>().Delete.Execute(null);
        TestApp.WaitUntil(() => operators.Operators.Count + suppliers.Suppliers.Count + clients.Clients.Count == 0);
        // Four confirmations: the declined operator delete, the accepted one, and one each for the
        // supplier and the client.
        Assert.Equal(4, app.UserInteraction.Confirmations.Count);
        // Empty folders show the deletes reached the disk and not only the lists.
        Assert.All(new[] { "operators", "suppliers", "clients" }, folder => Assert.Empty(Directory.GetFiles(Path.Combine(TestApp.LocalDatabaseDirectory, folder))));
    }

    [Fact]
    public void AddressBook_dialogs_refuse_a_missing_name_a_bad_email_and_an_unchanged_entry_and_take_an_edit_or_a_clearing_of_any_field()
    {
        using var app = new TestApp();
        // Seeding goes straight through the services, bypassing the dialogs, so each list has an
        // entry to edit later on.
        app.Get<IOperatorService>().Save(Operator.CreateNew("Olga", "", "", "", "", "", "", "olga@checks.test", "0101"));
        app.Get<ISupplierService>().Save(Supplier.CreateNew("Sam", "", "", "", "", "", "", "", "0201"));
        app.Get<IClientService>().Save(Client.CreateNew("Carla", "", "", "", "", "", "", "", "0301", ""));
        // Single throws unless exactly one measures menu carries the History name.
        var menu = app.ViewModels.MainWindowViewModel.MeasuresMenus.Single(m => m.Name == Resources.History);
        var report = ((HistoryPageViewModel)app.ViewModels.GetViewModelByInfo(menu)).ReportViewModel;

        report.OperatorsViewModel.Add.Execute(null);
        var newOperator = app.UserInteraction.LastPopup<NewOperatorDialogViewModel>();
        newOperator.Email = "olga@checks.test";
        // An email alone is not enough; OK stays disabled until a name is set.
        Assert.False(newOperator.OK.CanExecute(null));
        newOperator.Name = "Olga";
        Assert.True(newOperator.OK.CanExecute(null));
        newOperator.Email = "olga@checks";
        // A domain with no dot is refused even though the name is now filled in.
        Assert.False(newOperator.OK.CanExecute(null));
        report.SuppliersViewModel.Add.Execute(null);
        var newSupplier = app.UserInteraction.LastPopup<NewSupplierDialogViewModel>();
        (newSupplier.Name, newSupplier.Email) = ("Sam", ".sam@parts.test");
        // The supplier email starts with a dot and the client email has a space and no at sign;
        // both keep OK disabled.
        Assert.False(newSupplier.OK.CanExecute(null));
        report.ClientsViewModel.Add.Execute(null);
        var newClient = app.UserInteraction.LastPopup<NewClientDialogViewModel>();
        (newClient.Contact, newClient.Email) = ("Carla", "carla office.test");
        Assert.False(newClient.OK.CanExecute(null));

        // Load pulls the entries seeded through the services into the list, so entry 0 and its
        // Edit command exist.
        report.OperatorsViewModel.Load();
        report.OperatorsViewModel.Operators[0].Edit.Execute(null);
        var editOperator = app.UserInteraction.LastPopup<EditOperatorDialogViewModel>();
        // An edit dialog on an unchanged entry keeps OK disabled.
        Assert.False(editOperator.OK.CanExecute(null));
        // Setting Fax to an empty string counts as a change, just as setting City does.
        Assert.True(EnablesOk(editOperator.OK, () => editOperator.Fax = ""));
        Assert.True(EnablesOk(editOperator.OK, () => editOperator.City = "Testville"));
        editOperator.Email = "olga@new.checks.test";
        Assert.True(editOperator.OK.CanExecute(null));
        editOperator.Email = "olga@@checks.test";
        // A doubled at sign is refused.
        Assert.False(editOperator.OK.CanExecute(null));
        report.SuppliersViewModel.Load();
        report.SuppliersViewModel.Suppliers[0].Edit.Execute(null);
        var editSupplier = app.UserInteraction.LastPopup<EditSupplierDialogViewModel>();
        Assert.False(editSupplier.OK.CanExecute(null));
        Assert.True(EnablesOk(editSupplier.OK, () => editSupplier.Fax = ""));
        Assert.True(EnablesOk(editSupplier.OK, () => editSupplier.CompanyName = "Parts Inc"));
        // A top-level part of one letter is refused.
        editSupplier.Email = "sam@parts.t";
        Assert.False(editSupplier.OK.CanExecute(null));
        report.ClientsViewModel.Load();
        report.ClientsViewModel.Clients[0].Edit.Execute(null);
        var editClient = app.UserInteraction.LastPopup<EditClientDialogViewModel>();
        Assert.False(editClient.OK.CanExecute(null));
        Assert.True(EnablesOk(editClient.OK, () => editClient.Fax = ""));
        Assert.True(EnablesOk(editClient.OK, () => editClient.City = "Deskton"));
        editClient.Email = "carla@office";
        Assert.False(editClient.OK.CanExecute(null));
        editClient.Email = "carla@office.test";
        // The same address with a dotted domain is accepted.
        Assert.True(editClient.OK.CanExecute(null));
    }

    // What a bound button sees: the command tells it to ask again, and the answer is yes.
    private static bool EnablesOk(System.Windows.Input.ICommand ok, Action edit)
    {
        var told = false;
        // The handler has to be attached before edit runs; otherwise the event raised by the
        // setter is missed and told stays false.
        ok.CanExecuteChanged += (_, _) => told = true;
        edit();
        // Both parts are needed: a command that turns executable without raising the event would
        // leave a bound button disabled.
        return told && ok.CanExecute(null);
    }

    private static ReportViewModel OpenReport(TestApp app)
    {
        var page = HistoryTests.OpenHistory(app);
        page.ReportMode = true;
        // A non-null client collection is taken as the sign that report mode has finished loading.
        TestApp.WaitUntil(() => page.ReportViewModel.ClientsViewModel.Clients != null);
        return page.ReportViewModel;
    }
}

/*
 * Backs the popup that creates a visual inspection for a device, either from a typed name and
 * description or by importing a file. Show stores the device, clears both fields and opens the
 * popup. The Ok and Import commands then hand the service call to a new thread while the UI shows
 * a waiting dialog. On success the worker closes the waiting dialog and the popup, shows a message
 * and publishes an added or imported event for other view models. A failed save also closes the
 * popup, while a failed import leaves it open, and a lost device connection closes it at any time.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Events;
using Common.Logging;
using Presentation.ViewModel.ViewModels.Common;
using Common;
using Domain.Exceptions;
using Domain.Models;
using Domain.Application.Services;

namespace Presentation.ViewModel.ViewModels;

public class NewVisualInspectionViewModelDialog : DialogViewModel, INewVisualInspectionDialog
{
    private readonly IVisualInspectionService visualInspectionService;
    private readonly IImportExportVisualInspectionContext importExportVisualInspectionContext;
    private readonly IOpenFileDialog openFileDialog;
    private readonly IDeviceImportService importService;
    private readonly IEventAggregator eventAggregator;
    private readonly IUserInteraction userInteraction;

    /// <summary>
    /// Device passed to Show. Saves and imports both target it, so Show must run before either
    /// command is used.
    /// </summary>
    private Device device;
    private Device clonedDevice;

    public NewVisualInspectionViewModelDialog(IVisualInspectionService visualInspectionService, IUserInteraction userInteraction, IEventAggregator eventAggregator, IImportExportVisualInspectionContext importExportVisualInspectionContext, IOpenFileDialog openFileDialog, IDeviceImportService importService)
    {
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.visualInspectionService = visualInspectionService ?? throw new ArgumentNullException(nameof(visualInspectionService));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        this.importExportVisualInspectionContext = importExportVisualInspectionContext ?? throw new ArgumentNullException(nameof(importExportVisualInspectionContext));
        this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
        this.importService = importService ?? throw new ArgumentNullException(nameof(importService));
        // The subscription is made at construction, so a lost connection closes the popup from
        // then on, whether it is shown or not.
        Subscribe();
    }

    private void Subscribe()
    {
        // Closing goes through the dispatcher helper, which lets this event be published from any
        // thread.
        eventAggregator.Subscribe<DeviceLostConnectionEvent>(_ =>
        {
            CloseDialogFromNonUIThread();
        });
    }

    public string Icon => GetIcon("add_darkgrey_small.png");

    public string Title => Languages.Resources.NewInspection;

    public string NameText => Languages.Resources.Name;
    public string DescriptionText => Languages.Resources.Description;

    public string IconOK => GetIcon("check_brown.png");
    public string OkText => Languages.Resources.AddThisVisualInspection;

    public string IconBack => GetIcon("back.png");
    public string BackText => Languages.Resources.Back;

    public string IgnoreText => Languages.Resources.Ignore;
    public string ImportVisualInspectionText => Languages.Resources.ImportFromFile;
    public string IconImport => "pack://application:,,,/Themes/Icons/download_565D6D.svg";

    private string _name;
    public string Name
    {
        get => _name;
        set
        {
            // Only a real change notifies. Each change re-queries Ok, so the button becomes
            // enabled once Name has non-whitespace text.
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
                Ok.NotifyCanExecuteChanged();
            }
        }
    }

    private string _description;
    public string Description
    {
        get => _description;
        set
        {
            // HasAnyChanges depends on Description, so its change is raised here as well.
            if (_description != value)
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(HasAnyChanges));
            }
        }
    }

    /// <summary>
    /// True when either field has non-whitespace text. For example, Name "  " with Description ""
    /// gives false, and Name "" with Description "x" gives true.
    /// </summary>
    public bool HasAnyChanges => !string.IsNullOrWhiteSpace(Name) || !string.IsNullOrWhiteSpace(Description);

    private ICommand _import;
    public ICommand Import
    {
        get
        {
            // Built on the first read and reused after that.
            _import ??= new RelayCommand(ImportVisualInspection);
            return _import;
        }
    }

    private IRelayCommand _ok;
    public IRelayCommand Ok
    {
        get
        {
            // The save runs only while CanExecute holds, and the Name setter is what makes the
            // command re-check it.
            _ok ??= new RelayCommand(AddNewVisualInspectionAsync, CanExecute);
            return _ok;
        }
    }

    private bool CanExecute()
    {
        return !string.IsNullOrWhiteSpace(Name);
    }

    private IRelayCommand _close;
    public IRelayCommand Close
    {
        get
        {
            _close ??= new RelayCommand(CloseMethod);
            return _close;
        }
    }

    /// <summary>
    /// Explicit interface member, so callers reach it only through INewVisualInspectionDialog. Both
    /// fields are reset before the popup opens, so an earlier entry does not reappear.
    /// </summary>
    void INewVisualInspectionDialog.Show(Device device)
    {
        this.device = device;
        clonedDevice = device.Clone();
        InitializeProperties();
        userInteraction.ShowPopup(this);
    }

    private void InitializeProperties()
    {
        // Assigning through the properties rather than the fields raises the notifications and
        // re-queries Ok, which stays disabled while the name is empty.
        Name = string.Empty;
        Description = string.Empty;
    }

    private void AddNewVisualInspectionAsync()
    {
        Log.Debug("Starting to add visual inspection...");
        // The save runs on a new thread, so the UI thread stays free to show the waiting dialog
        // that is started next.
        var thread = new System.Threading.Thread(TryAddNewVisualInspection);
        thread.Start();
        ShowWaiting();
    }

    /// <summary>
    /// Runs on the worker thread. On success the order is: close the waiting dialog, close the
    /// popup through the dispatcher, show the success message, then publish the added event with
    /// the saved object. Both failure branches log the error, show it and close the popup, so the
    /// entered text is not kept.
    /// </summary>
    private void TryAddNewVisualInspection()
    {
        try
        {
            Log.Debug("Trying to add new visual inspection");
            var visualInspection = GetVisualInspection();
            visualInspectionService.Save(visualInspection, device);
            Log.Debug("Visual inspection added successfully");
            CloseWaiting();
            CloseDialogFromNonUIThread();
            ShowSaveSucceedMessage();
            PublishVisualInspectionAddedEvent(visualInspection);
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical("Domain error occurred when saving visual inspection info", ex.Message);
            Log.Critical(ex, true);
            // A domain error is shown with its own message, as it is.
            ShowExceptionOnDialog(ex);
            CloseDialogFromNonUIThread();
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("Error occurred when saving visual inspection info", ex.Message);
            Log.Critical(ex, true);
            // Any other error is logged in detail, but the user sees only a generic localized save
            // message.
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnSavingVisualInspection));
            CloseDialogFromNonUIThread();
        }
    }

    private Domain.Models.VisualInspections.VisualInspection GetVisualInspection()
    {
        // A new inspection starts with no instructions; instructions are added afterwards on the
        // inspections page.
        return new Domain.Models.VisualInspections.VisualInspection(Name, Description, Array.Empty<Domain.Models.VisualInspections.FirstLevelInstruction>());
    }

    private void ShowSaveSucceedMessage()
    {
        userInteraction.ShowMessageDialog(Languages.Resources.Success, Languages.Resources.VisualInspectionAdded);
    }

    private void PublishVisualInspectionAddedEvent(Domain.Models.VisualInspections.VisualInspection visualInspection)
    {
        eventAggregator.Publish(new VisualInspectionAddedEvent(visualInspection));
    }

    private void CloseDialogFromNonUIThread()
    {
        // Marshals CloseDialog onto the UI thread. Worker threads and event handlers call this
        // method rather than CloseDialog.
        userInteraction.DispatcherInvoke(CloseDialog);
    }

    private void ShowExceptionOnDialog(Exception ex)
    {
        userInteraction.ShowErrorMessageDialog(ex);
    }

    private void ImportVisualInspection()
    {
        // No value means the user cancelled the file picker, and then nothing else happens.
        Maybe<string> importFile = GetImportVisualInspectionFile();

        if (importFile.HasValue)
        {
            Log.Debug($"Importing visual inspection from {importFile.Value}...");
            ImportVisualInspectionAsync(importFile.Value);
        }
        else
        {
            Log.Debug("Import visual inspection has been canceled...");
        }
    }

    private Maybe<string> GetImportVisualInspectionFile()
    {
        // The picker opens in the context's default folder and filters on the single extension the
        // context provides.
        return openFileDialog.OpenFileDialog(Languages.Resources.SelectVisualInspectionImportFile, Languages.Resources.VisualInspectionFile, importExportVisualInspectionContext.DefaultFileLocation, [importExportVisualInspectionContext.FileExtension]);
    }

    private void ImportVisualInspectionAsync(string filePath)
    {
        Log.Debug($"Starting to import visual inspection from {filePath}...");
        // Import runs on its own thread, like save, and the waiting dialog is shown in the
        // meantime.
        var thread = new System.Threading.Thread(() => TryToImportVisualInspection(filePath));
        thread.Start();
        ShowWaiting();
    }

    private void TryToImportVisualInspection(string filePath)
    {
        try
        {
            Log.Debug("Trying to import visual inspection...");
            // The service returns through the out parameter the name of the inspection it
            // imported. The published event carries that name, so the page can find and select the
            // inspection.
            importService.Import(filePath, device, out string importedVisualInspectionName);
            Log.Debug($"Visual inspection imported successfully.");
            CloseWaiting();
            // Unlike save, the success message here is shown before the popup closes.
            ShowImportVisualInspectionSuccessMessage();
            CloseDialogFromNonUIThread();
            PublishVisualInspectionImportedEvent(importedVisualInspectionName);
        }
        catch (DomainException ex)
        {
            // Neither failure branch closes the popup, so the user can pick another file or type
            // an inspection instead.
            CloseWaiting();
            Log.Critical("Domain error occurred when importing a visual inspection", ex.Message);
            userInteraction.ShowErrorMessageDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("An error occurred when importing a visual inspection", ex.Message);
            userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnImportVisualInspection));
        }
    }

    private void ShowImportVisualInspectionSuccessMessage()
    {
        userInteraction.ShowMessageDialog(Languages.Resources.Success, Languages.Resources.VisualInspectionImportedSuccessfully);
    }

    private void PublishVisualInspectionImportedEvent(string importedVisualInspectionName)
    {
        VisualInspectionImportedEvent deviceImportedEvent = new VisualInspectionImportedEvent(importedVisualInspectionName);
        eventAggregator.Publish(deviceImportedEvent);
    }

    private static Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        // Wraps a localized message in a plain Exception, because the error dialog takes an
        // exception.
        return new Exception(message);
    }

    private void ShowWaiting()
    {
        userInteraction.ShowWaitingDialog();
    }

    private void CloseWaiting()
    {
        userInteraction.CloseWaitingDialogIfOpened();
    }

    private void CloseMethod()
    {
        // The Close command runs from the UI, so it closes the dialog directly without the
        // dispatcher.
        CloseDialog();
    }
}

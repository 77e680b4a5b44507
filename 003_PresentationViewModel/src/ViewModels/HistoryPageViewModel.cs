namespace Presentation.ViewModel.ViewModels;

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.Input;
using Common;
using global::Common;
using global::Common.Helpers;
using global::Common.Logging;
using Domain.Application.Mappers;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.History;
using Events;
using Languages;

/// <summary>
/// Gets the history page view model.
/// </summary>
public class HistoryPageViewModel : PageViewModel
{
    private const string HistoryExtension = ".mthistory";
    private readonly IEventAggregator eventAggregator;
    private readonly IUserInteraction userInteraction;
    private readonly ISaveFileDialog saveFileDialog;
    private readonly IOpenFileDialog openFileDialog;
    private readonly IExportService<HistoryDeviceMarker> historyExporter;
    private readonly IImportService importService;
    private readonly ILocalHistoryContext localHistoryContext;
    private readonly IDeviceSerializer deviceSerializer;
    private Device currentDevice;
    private bool hasBackup;
    private bool _reportMode;
    private bool _isLocalHistory;
    private IRelayCommand _exportHistory;
    private IRelayCommand _importHistory;

    /// <summary>
    /// Initializes a new instance of the <see cref="HistoryPageViewModel"/> class.
    /// </summary>
    /// <param name="title">The title.</param>
    /// <param name="description">The description.</param>
    /// <param name="iconFileName">The icon file name.</param>
    /// <param name="historyViewModel">The history view model.</param>
    /// <param name="reportViewModel">The report view model.</param>
    /// <param name="userInteraction">The user interaction.</param>
    /// <param name="eventAggregator">The event aggregator.</param>
    /// <param name="historyExporter">The history exporter.</param>
    /// <param name="importService">The import service.</param>
    /// <param name="saveFileDialog">The save file dialog.</param>
    /// <param name="openFileDialog">The open file dialog.</param>
    /// <param name="localHistoryContext">The local history context.</param>
    /// <param name="serializer">The device Json serializer.</param>
    /// <param name="useLocalHistory">Attribute to know if we want to load the history on a backup or not.</param>
    /// <exception cref="ArgumentNullException">
    /// historyViewModel
    /// or
    /// reportViewModel
    /// or
    /// userInteraction
    /// or
    /// eventAggregator
    /// or
    /// historyExporter
    /// or
    /// importService
    /// or
    /// saveFileDialog
    /// or
    /// openFileDialog
    /// or
    /// localHistoryContext
    /// or
    /// serializer.
    /// </exception>
    public HistoryPageViewModel(
        string title,
        string description,
        string iconFileName,
        HistoryViewModel historyViewModel,
        ReportViewModel reportViewModel,
        IUserInteraction userInteraction,
        IEventAggregator eventAggregator,
        IExportService<HistoryDeviceMarker> historyExporter,
        IImportService importService,
        ISaveFileDialog saveFileDialog,
        IOpenFileDialog openFileDialog,
        ILocalHistoryContext localHistoryContext,
        IDeviceSerializer serializer,
        bool useLocalHistory = false)
        : base(title, description, iconFileName, Resources.WaitingForMapping)
    {
        // Every dependency is mandatory. A null argument fails here instead of later, in a
        // background thread.
        HistoryViewModel = historyViewModel ?? throw new ArgumentNullException(nameof(historyViewModel));
        ReportViewModel = reportViewModel ?? throw new ArgumentNullException(nameof(reportViewModel));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.historyExporter = historyExporter ?? throw new ArgumentNullException(nameof(historyExporter));
        this.importService = importService ?? throw new ArgumentNullException(nameof(importService));
        this.saveFileDialog = saveFileDialog ?? throw new ArgumentNullException(nameof(saveFileDialog));
        this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
        this.localHistoryContext = localHistoryContext ?? throw new ArgumentNullException(nameof(localHistoryContext));
        deviceSerializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        IsLocalHistory = useLocalHistory;

        // Order matters here. SetHasBackup must run before SetLocalHistoryDevice, which reads
        // hasBackup. SetDescription runs last so it can set the generic text without overwriting
        // the device description that SetCurrentDevice builds.
        Initialize();
    }

    /// <summary>
    /// Gets the reload icon.
    /// </summary>
    /// <value>
    /// The reload icon.
    /// </value>
    public string ReloadIcon => ViewModel.GetIcon("refresh_clockwise_9095A1.svg");

    /// <summary>
    /// Gets the export icon.
    /// </summary>
    /// <value>
    /// The export icon.
    /// </value>
    public string ExportIcon => ViewModel.GetIcon("upload_565D6D.svg");

    /// <summary>
    /// Gets the import icon.
    /// </summary>
    /// <value>
    /// The import icon.
    /// </value>
    public string ImportIcon => ViewModel.GetIcon("download_584600.svg");

    /// <summary>
    /// Gets the import another icon.
    /// </summary>
    /// <value>
    /// The import another icon.
    /// </value>
    public string ImportAnotherIcon => ViewModel.GetIcon("download_565D6D.svg");

    /// <summary>
    /// Gets the reload history tooltip.
    /// </summary>
    /// <value>
    /// The reload history tooltip.
    /// </value>
    public string ReloadHistoryTooltip => Resources.ReloadHistory;

    /// <summary>
    /// Gets the export history tooltip.
    /// </summary>
    /// <value>
    /// The export history tooltip.
    /// </value>
    public string ExportTooltip => Resources.ExportHistory;

    /// <summary>
    /// Gets the import another history tooltip.
    /// </summary>
    /// <value>
    /// The import another history tooltip.
    /// </value>
    public string ImportAnotherTooltip => Resources.ImportAnotherHistory;

    /// <summary>
    /// Gets the import history text.
    /// </summary>
    /// <value>
    /// The import history text.
    /// </value>
    public string ImportText => Resources.ImportHistory;

    /// <summary>
    /// Gets the report mode text.
    /// </summary>
    /// <value>
    /// The report mode text.
    /// </value>
    public string ReportModeText => Resources.ReportMode;

    /// <summary>
    /// Gets a value indicating whether this instance is shown.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is shown; otherwise, <c>false</c>.
    /// </value>
    public override bool IsShown
    {
        get => base.IsShown;
        set
        {
            // The guard means that setting true again while already shown does not reload the
            // history.
            if (base.IsShown != value)
            {
                base.IsShown = value;

                if (value)
                {
                    ShowHistory();
                    // This resets the toggle so the page always opens in history mode.
                    ReportMode = false;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [report mode].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [report mode]; otherwise, <c>false</c>.
    /// </value>
    public bool ReportMode
    {
        get => _reportMode;
        set
        {
            if (_reportMode != value)
            {
                _reportMode = value;
                OnPropertyChanged();

                if (value)
                {
                    ShowReport();
                }
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this holds the local history or the connected device one.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is local history; otherwise, <c>false</c>.
    /// </value>
    public bool IsLocalHistory
    {
        get => _isLocalHistory;
        set
        {
            if (_isLocalHistory != value)
            {
                _isLocalHistory = value;
                OnPropertyChanged();
                // CanLoadHistory is derived from IsLocalHistory, so its binding has to be
                // refreshed too.
                OnPropertyChanged(nameof(CanLoadHistory));
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance can load history.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance can load history; otherwise, <c>false</c>.
    /// </value>
    public bool CanLoadHistory => !IsLocalHistory || (IsLocalHistory && hasBackup);

    /// <summary>
    /// Gets the history view model.
    /// </summary>
    /// <value>
    /// The history view model.
    /// </value>
    public HistoryViewModel HistoryViewModel { get; }

    /// <summary>
    /// Gets the report view model.
    /// </summary>
    /// <value>
    /// The report view model.
    /// </value>
    public ReportViewModel ReportViewModel { get; }

    /// <summary>
    /// Gets the export history.
    /// </summary>
    /// <value>
    /// The export history.
    /// </value>
    public IRelayCommand ExportHistory =>
        _exportHistory ??= new RelayCommand(ExportHistoryMethod);

    /// <summary>
    /// Gets the import history.
    /// </summary>
    /// <value>
    /// The import history.
    /// </value>
    public IRelayCommand ImportHistory =>
        _importHistory ??= new RelayCommand(ImportHistoryMethod);

    private void Initialize()
    {
        Subscribe();
        SetHasBackup();
        SetLocalHistoryDevice();
        SetDescription();
    }

    private void SetLocalHistoryDevice()
    {
        if (hasBackup && IsLocalHistory)
        {
            SetCurrentDevice();
        }
    }

    private void SetCurrentDevice()
    {
        try
        {
            // This expects exactly one .json file in the backup directory. Any failure is only
            // logged as a warning. In that case currentDevice and Description keep their previous
            // values.
            var path = DirectoryHelper.GetSingleFileByExtension(localHistoryContext.LocalHistoryDirectory, ".json");
            currentDevice = deviceSerializer.DeserializeFile(path);

            Description = $"{currentDevice.Alias} • {currentDevice.ModelName} • {Resources.SerialNumberAbbreviation} {currentDevice.SerialNumber}";
        }
        catch (Exception ex)
        {
            Log.Warning(ex.ToString());
        }
    }

    private void SetHasBackup()
    {
        try
        {
            // Any entry counts as a backup, whether a file or a subfolder. A missing or unreadable
            // directory throws, and that is treated as having no backup.
            hasBackup = Directory.EnumerateFileSystemEntries(localHistoryContext.LocalHistoryDirectory).Any();
        }
        catch (Exception)
        {
            hasBackup = false;
        }
        finally
        {
            // This runs in finally so bindings are notified even when enumeration fails and
            // hasBackup falls back to false.
            OnPropertyChanged(nameof(CanLoadHistory));
        }
    }

    private void SetDescription()
    {
        if (!IsLocalHistory)
        {
            Description = Resources.HistoryDescription;
            return;
        }

        // A local page that has a backup is deliberately left alone here. Its Description was
        // already built from the deserialized device and must not be replaced.
        if (IsLocalHistory && !hasBackup)
        {
            Description = Resources.BackupsDescription;
        }
    }

    private void Subscribe()
    {
        // Only a page backed by a connected device follows selection. A local page gets its device
        // from the backup file instead.
        if (!IsLocalHistory)
        {
            eventAggregator.Subscribe<DeviceSelectionEvent>(OnDeviceSelection);
        }
    }

    private void OnDeviceSelection(DeviceSelectionEvent e)
    {
        // A selection event with a null device keeps the last selected device rather than clearing
        // it.
        if (e.Device is not null)
        {
            currentDevice = e.Device;
        }
    }

    private void ShowHistory()
    {
        if (CanLoadHistory)
        {
            HistoryViewModel.Show(currentDevice);
        }
    }

    private void ShowReport()
    {
        if (CanLoadHistory)
        {
            ReportViewModel.Show(currentDevice);
        }
    }

    private void ExportHistoryMethod()
    {
        var destinationPath = GetDestinationPath();

        // An empty result means the user cancelled the dialog, so nothing is exported.
        if (!destinationPath.HasValue)
        {
            Log.Debug("Export history has been canceled...");
            return;
        }

        Log.Debug("Destination folder '" + destinationPath.Value + "' selected...");

        ExportHistoryAsync(destinationPath.Value);
    }

    private Maybe<string> GetDestinationPath()
    {
        var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var fileName = GetExportFileName();
        // The dialog starts in the user's Documents folder and is limited to the archive
        // extension.
        var settings = new SaveFileSettings(Resources.SelectDestinationHistoryExportFolder, path, fileName, Resources.Archive, new[] { HistoryExtension });

        return saveFileDialog.SaveFileDialog(settings);
    }

    private string GetExportFileName()
    {
        var culture = CultureInfo.CurrentCulture;
        var date = DateTime.Now.ToLocalizedTimeStamp(culture);
        // This reads currentDevice.Alias when a device has been selected or loaded; otherwise the
        // alias part is left out. For example, an alias of "Lab" gives "History <localized timestamp> (Lab)".
        return currentDevice is null ? $"{Resources.History} {date}" : $"{Resources.History} {date} ({currentDevice.Alias})";
    }

    private void ExportHistoryAsync(string destinationPath)
    {
        Log.Debug("Starting to export history to " + destinationPath + "...");

        // The export runs on its own thread so the calling thread stays free to show the waiting
        // dialog. Every outcome in TryToExportHistory closes that dialog again.
        var thread = new Thread(() =>
        {
            TryToExportHistory(destinationPath);
        });

        thread.Start();
        ShowWaiting();
    }

    private void TryToExportHistory(string destinationPath)
    {
        try
        {
            Log.Debug("Trying to export history...");

            historyExporter.Export(null, currentDevice, destinationPath);

            Log.Debug("History exported");

            // The waiting dialog is closed before the result dialog, so the two are never shown on
            // top of each other.
            CloseWaiting();

            userInteraction.ShowMessageDialog(Resources.Success, Resources.HistoryExported);
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical("Domain error occurred when exporting the history", ex.Message);
            userInteraction.ShowErrorMessageDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("An error occurred when exporting the history", ex.Message);
            userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnExportHistory));
        }
    }

    private void ImportHistoryMethod()
    {
        var sourcePath = GetSourcePath();

        // An empty result means the user cancelled the dialog, so nothing is imported.
        if (!sourcePath.HasValue)
        {
            Log.Debug("Import history has been canceled...");
            return;
        }

        Log.Debug("Source folder '" + sourcePath.Value + "' selected...");

        ImportHistoryAsync(sourcePath.Value);
    }

    private Maybe<string> GetSourcePath()
    {
        var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        return openFileDialog.OpenFileDialog(Resources.SelectSourceHistoryImportFolder, Resources.Archive, path, new[] { HistoryExtension });
    }

    private void ImportHistoryAsync(string sourcePath)
    {
        Log.Debug("Starting to import history from " + sourcePath + "...");

        // This mirrors the export path. The import runs on a background thread while the waiting
        // dialog is shown.
        var thread = new Thread(() =>
        {
            TryToImportHistory(sourcePath);
        });

        thread.Start();
        ShowWaiting();
    }

    private void TryToImportHistory(string sourcePath)
    {
        try
        {
            Log.Debug("Trying to import history...");

            importService.Import(sourcePath);

            // This repeats the Initialize sequence in the same order so the page reflects the
            // newly imported backup. hasBackup is refreshed first because the two calls after it
            // depend on it.
            SetHasBackup();
            SetLocalHistoryDevice();
            SetDescription();

            Log.Debug("History imported");

            CloseWaiting();
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical("Domain error occurred when importing the history", ex.Message);
            userInteraction.ShowErrorMessageDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("An error occurred when importing the history", ex.Message);
            userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnImportHistory));
        }
        finally
        {
            // This runs on success and on failure alike. If the import fails or no device file can
            // be read, currentDevice keeps its previous value, which may be null.
            HistoryViewModel.Show(currentDevice);
        }
    }

    /// <summary>
    /// This wraps only the message, so the error dialog shows the localized text and not the
    /// original exception.
    /// </summary>
    private static Exception GetExceptionWithAdequateMessageToShow(string message) => new(message);

    private void ShowWaiting() => userInteraction.ShowWaitingDialog();

    private void CloseWaiting() => userInteraction.CloseWaitingDialogIfOpened();
}

/*
 * A popup dialog view model that creates an automatic script for a device, either from a typed
 * name and description or by importing a file. Show stores the device, resets the fields and opens
 * the popup. Ok and Import each start a background thread that calls a domain service while a
 * waiting dialog is shown. That thread then closes the waiting dialog, reports the outcome, closes
 * the popup through the dispatcher and, on success, publishes an added or imported event. A
 * DeviceLostConnectionEvent subscription made in the constructor closes the popup whenever that
 * event arrives.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
    public class AddAutomaticScriptViewModelDialog : DialogViewModel, IAddAutomaticScriptDialog
    {
        private readonly IAutomaticScriptService automaticScriptService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        private readonly IImportExportAutomaticScriptContext importExportAutomaticScriptContext;
        private readonly IOpenFileDialog openFileDialog;
        private readonly IDeviceImportService importService;
        
        /// <summary>
        /// Set only by Show and read by both the save and the import threads, so Show must run
        /// before either command is used; until then it is null.
        /// </summary>
        private Device currentDevice;
        private string _name;
        private string _description;

        public AddAutomaticScriptViewModelDialog(IAutomaticScriptService automaticScriptService, IUserInteraction userInteraction, IEventAggregator eventAggregator,
            IImportExportAutomaticScriptContext importExportAutomaticScriptContext,
            IOpenFileDialog openFileDialog,
            IDeviceImportService importService)
        {
            this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException(nameof(automaticScriptService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.importExportAutomaticScriptContext = importExportAutomaticScriptContext ?? throw new ArgumentNullException(nameof(importExportAutomaticScriptContext));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
            this.importService = importService ?? throw new ArgumentNullException(nameof(importService));
            Subscribe();
        }

        public string Title =>Resources.NewAutomaticScript;

        public string Icon => "pack://application:,,,/Themes/Icons/add_darkgrey_small.png";

        public string IconBack => "pack://application:,,,/Themes/Icons/back.png";

        public string IconOK => "pack://application:,,,/Themes/Icons/check_brown.png";

        public string IconImport => "pack://application:,,,/Themes/Icons/download_565D6D.svg";

        public string OKText => Resources.OK;

        public string BackText => Resources.Back;
        public string IgnoreText => Resources.Ignore;

        public string NameText => Resources.Name;
        public string DescriptionText => Resources.Description;

        public string ImportAutomaticScriptText => Resources.ImportFromFile;

        public string Name { get { return _name; }
            set
            {
                if (_name != value)
                {
                    // The stored value is cut to 40 characters, so a pasted 45-character name
                    // keeps its first 40. The check above compares the untrimmed value, so setting
                    // the same long text again still reassigns and raises notifications.
                    _name = TrimInputToMaxLength(value, 40);
                    OnPropertyChanged(nameof(Name));

                    // HasAnyChanges and the Ok command's CanExecute both read Name, so they are
                    // re-raised here. Without NotifyCanExecuteChanged the OK button would keep its
                    // old enabled state after typing.
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    // Same trimming rule as Name, with a 250-character limit.
                    _description = TrimInputToMaxLength(value, 250);
                    OnPropertyChanged(nameof(Description));

                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Counts a field as changed only when it holds non-whitespace text. For example, Name "  "
        /// with an empty Description gives false.
        /// </summary>
        public bool HasAnyChanges => NameHasChanged() || DescriptionHasChanged();

        /// <summary>
        /// Created lazily on first read and cached in the backing field, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand Import
        {
            get
            {
                if (_import == null)
                {
                    _import = new RelayCommand(ImportAutomaticScript);
                }
                return _import;
            }
        }
        public ICommand Close
        {
            get
            {
                if (_close == null)
                {
                    _close = new RelayCommand(CloseDialog);
                }
                return _close;
            }
        }
        /// <summary>
        /// Exposed as IRelayCommand rather than ICommand so the Name and Description setters can
        /// call NotifyCanExecuteChanged on it.
        /// </summary>
        public IRelayCommand Ok
        {
            get
            {
                if (_Ok == null)
                {
                    _Ok = new RelayCommand(AddNewAutomaticScript, OkCanExecute);
                }
                return _Ok;
            }
        }

        private ICommand _import;
        private ICommand _close;
        private IRelayCommand _Ok;

        private void Subscribe()
        {
            // The event payload is ignored, and closing goes through the dispatcher because the
            // event may be published off the UI thread.
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(_ => CloseDialogFromNonUIThread());
        }

        public void Show(Device device)
        {
            // Overwrites any device from an earlier Show, so the dialog instance can be reused
            // across devices.
            currentDevice = device;
            InitializeProperties();
            userInteraction.ShowPopup(this);
        }

        public void Hide()
        {
            // Routed through the dispatcher, so callers on any thread can hide the popup.
            CloseDialogFromNonUIThread();
        }

        private void InitializeProperties()
        {
            // Resetting through the setters rather than the fields raises change notifications and
            // re-evaluates Ok, so the button starts disabled on each Show.
            Name = string.Empty;
            Description = string.Empty;
        }

        private bool NameHasChanged()
        {
            return !string.IsNullOrWhiteSpace(Name);
        }
        private bool DescriptionHasChanged()
        {
            return !string.IsNullOrWhiteSpace(Description);
        }

        /// <summary>
        /// Only Name is required; a script may have an empty description.
        /// </summary>
        private bool OkCanExecute()
        {
            return NameHasChanged();
        }

        private void AddNewAutomaticScript()
        {
            Log.Debug("Starting to add automatic script...");
            // Saving runs on its own thread so the UI thread stays free to display the waiting
            // dialog opened after Start.
            System.Threading.Thread saveThread = new System.Threading.Thread(TryAddNewAutomaticScript);
            saveThread.Start();
            ShowWaiting();
        }

        private void TryAddNewAutomaticScript()
        {
            try
            {
                Log.Debug("Trying to add new automatic script");
                var automaticScript = GetAutomaticScript();

                automaticScriptService.Save(automaticScript, currentDevice);

                Log.Debug("Automatic script added successfully");
                // Order on success: close the waiting dialog, queue the popup close on the UI
                // thread, show the success message, then publish, so subscribers hear of the
                // script after the popup has been asked to close.
                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();
                PublishAutomaticScriptAddedEvent(automaticScript);
            }
            catch (DomainException e)
            {
                // A DomainException is shown to the user as-is, while any other exception is
                // replaced by a generic localized message. Both failure paths close the popup, so
                // the entered text is discarded.
                CloseWaiting();
                Log.Critical("Domain error occurred when saving automatic script info", e.Message);
                Log.Critical(e);
                ShowExceptionOnDialog(e);
                CloseDialogFromNonUIThread();
            }
            catch (Exception e)
            {
                CloseWaiting();
                Log.Critical("Error occurred when saving automatic script info", e.Message);
                Log.Critical(e);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingAutomaticScript));
                CloseDialogFromNonUIThread();
            }
        }

        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }

        private AutomaticScript GetAutomaticScript()
        {
            // A newly added script always starts with no steps.
            return new AutomaticScript(Name, Description, System.Linq.Enumerable.Empty<AutomaticScriptStep>());
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.AutomaticScriptAdded);
        }

        private void PublishAutomaticScriptAddedEvent(AutomaticScript automaticScript)
        {
            eventAggregator.Publish(new AutomaticScriptAddedEvent(automaticScript));
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Only the localized message is carried; the original exception is logged by the caller
        /// but not shown.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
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

        private string TrimInputToMaxLength(string input, int maxInputLength)
        {
            // With null input, the null-conditional length comparison is false, so null is
            // returned unchanged. With a limit of 250, a 300-character description keeps
            // characters 0 to 249.
            return input?.Length > maxInputLength ?
                input.Substring(0, maxInputLength) :
                input;
        }

        private void ImportAutomaticScript()
        {
            Maybe<string> optionalFile = GetImportAutomaticScriptFile();
            // The Maybe is empty when the user cancels the file dialog, and then only a log line
            // is written.
            if (optionalFile.HasValue)
            {
                Log.Debug("Importing automaticScript from " + optionalFile.Value + "...");
                ImportAutomaticScriptAsync(optionalFile.Value);
                return;
            }
            Log.Debug("Import automaticScript has been canceled...");
        }

        private Maybe<string> GetImportAutomaticScriptFile()
        {
            // The picker opens at the context's default location and is filtered to its single
            // automatic-script extension.
            return openFileDialog.OpenFileDialog(Resources.SelectAutomaticScriptImportFile, Resources.AutomaticScriptFile, importExportAutomaticScriptContext.DefaultFileLocation, [importExportAutomaticScriptContext.FileExtension]);
        }

        /// <summary>
        /// Receives the file path chosen in the open-file dialog, not a folder.
        /// </summary>
        private void ImportAutomaticScriptAsync(string folderPath)
        {
            Log.Debug("Starting to import automaticScript from " + folderPath + "...");
            System.Threading.Thread importThread = new System.Threading.Thread(() =>
                TryToImportAutomaticScript(folderPath));
            importThread.Start();
            ShowWaiting();
        }
        private void TryToImportAutomaticScript(string filePath)
        {
            try
            {
                Log.Debug("Trying to import automatic script...");
                string importedAutomaticScriptName;
                // The import service returns the imported script's name through the out parameter,
                // and that name is what the published event carries.
                importService.Import(filePath, currentDevice, out importedAutomaticScriptName);
                Log.Debug("Automatic script imported successfully.");
                CloseWaiting();
                ShowImportAutomaticScriptSuccessMessage();
                // Unlike the save path, the success message is shown before the popup close is
                // queued.
                CloseDialogFromNonUIThread();
                PublishAutomaticScriptImportedEvent(importedAutomaticScriptName);
            }
            catch (DomainException e)
            {
                // Unlike save failures, import failures leave the popup open, so the user can pick
                // another file or fill in the fields.
                CloseWaiting();
                Log.Critical("Domain error occurred when importing a automatic script", e.Message);
                userInteraction.ShowErrorMessageDialog(e);
            }
            catch (Exception e)
            {
                CloseWaiting();
                Log.Critical("An error occurred when importing a automatic script", e.Message);
                userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnImportAutomaticScript));
            }
        }

        private void ShowImportAutomaticScriptSuccessMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.AutomaticScriptImportedSuccessfully);
        }

        private void PublishAutomaticScriptImportedEvent(string importedAutomaticScriptName)
        {
            eventAggregator.Publish(new AutomaticScriptImportedEvent(importedAutomaticScriptName));
        }
    }
}

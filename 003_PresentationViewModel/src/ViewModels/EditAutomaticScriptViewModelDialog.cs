/*
 * A dialog view model lets the user edit the name and description of one automatic script on a
 * device, delete it, or export it to a file. Show records the device and script, snapshots the
 * original values, copies them into the bindable Name and Description, then opens the popup. The
 * Ok, Delete and Export commands each run their service call on a new thread while a waiting
 * dialog is shown. The worker closes the waiting dialog, closes the edit dialog through the
 * dispatcher for edit and delete, and reports success or the error. Successful edits and deletes
 * are published as events, and a lost device connection closes the dialog.
 */
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Threading;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class EditAutomaticScriptViewModelDialog : DialogViewModel, IEditAutomaticScriptDialog
    {
        private readonly IAutomaticScriptService automaticScriptService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        private readonly IImportExportAutomaticScriptContext importExportAutomaticScriptContext;
        private readonly ISaveFileDialog saveFileDialog;
        private readonly IExportService<AutomaticScript> exportService;

        /// <summary>
        /// Set only by Show, so the commands and property comparisons depend on Show having run
        /// first.
        /// </summary>
        private Device currentDevice;
        private AutomaticScript currentAutomaticScript;

        /// <summary>
        /// Snapshot taken before the properties are filled, used both to detect changes and to roll
        /// the model back after a failed save.
        /// </summary>
        private string initialName;
        private string initialDescription;

        public EditAutomaticScriptViewModelDialog(IAutomaticScriptService automaticScriptService,
            IUserInteraction userInteraction,
            IEventAggregator eventAggregator,
            IImportExportAutomaticScriptContext importExportAutomaticScriptContext,
            ISaveFileDialog saveFileDialog,
            IExportService<AutomaticScript> exportService)
        {
            this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException(nameof(automaticScriptService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.importExportAutomaticScriptContext = importExportAutomaticScriptContext ?? throw new ArgumentNullException(nameof(importExportAutomaticScriptContext));
            this.saveFileDialog = saveFileDialog ?? throw new ArgumentNullException(nameof(saveFileDialog));
            this.exportService = exportService ?? throw new ArgumentNullException(nameof(exportService));

            // Subscribing here rather than in Show means repeated Show calls on the same instance
            // do not stack extra handlers.
            Subscribe();
        }

        public string Title => Resources.Details;
        public string Icon => @"pack://application:,,,/Themes/Icons/edit_grey.png";
        public string IconBack => @"pack://application:,,,/Themes/Icons/back.png";
        public string IconOK => @"pack://application:,,,/Themes/Icons/check_brown.png";
        public string IconExport => @"pack://application:,,,/Themes/Icons/upload_565D6D.svg";

        public string OKText => Resources.OK;
        public string BackText => Resources.Back;
        public string IgnoreText => Resources.Ignore;
        public string NameText => Resources.Name;
        public string DescriptionText => Resources.Description;
        public string DeleteThisAutomaticScriptText => Resources.DeleteThisAutomaticScript;
        public string ExportAutomaticScriptText => Resources.Export;

        /// <summary>
        /// Editing this property does not touch the script model; the model only receives the value
        /// in UpdateCurrentAutomaticScript when Ok runs.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                // The comparison uses the untrimmed value, so setting the same over-long text
                // again repeats the trim and the notifications.
                if (_name != value)
                {
                    // For example, a 45-character entry is stored as its first 40 characters.
                    _name = TrimInputToMaxLength(value, 40);
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(HasNameChanged));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    // Ok must re-query OkCanExecute here, otherwise the button keeps the enabled
                    // state it had before this edit.
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private string _name;

        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    // For example, a 260-character entry keeps only its first 250 characters.
                    _description = TrimInputToMaxLength(value, 250);
                    OnPropertyChanged(nameof(Description));
                    // HasNameChanged is not raised because it depends on the name alone.
                    OnPropertyChanged(nameof(HasAnyChanges));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private string _description;

        /// <summary>
        /// These are computed on every read and have no backing field, so the setters must raise
        /// their change notifications explicitly.
        /// </summary>
        public bool HasNameChanged => NameHasChanged();
        public bool HasAnyChanges => NameHasChanged() || DescriptionHasChanged();

        /// <summary>
        /// The command is created on first access and the same instance is returned afterwards, so
        /// every binding shares one command.
        /// </summary>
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
        private ICommand _close;

        /// <summary>
        /// Exposed as IRelayCommand rather than ICommand so the property setters can call
        /// NotifyCanExecuteChanged.
        /// </summary>
        public IRelayCommand Ok
        {
            get
            {
                if (_Ok == null)
                {
                    _Ok = new RelayCommand(EditAutomaticScript, OkCanExecute);
                }

                return _Ok;
            }
        }
        private IRelayCommand _Ok;

        public ICommand Delete
        {
            get
            {
                if (_delete == null)
                {
                    _delete = new RelayCommand(ConfirmDelete);
                }

                return _delete;
            }
        }
        private ICommand _delete;

        public ICommand Export
        {
            get
            {
                if (_export == null)
                {
                    _export = new RelayCommand(ExportAutomaticScript);
                }

                return _export;
            }
        }
        private ICommand _export;

        private void Subscribe()
        {
            // The event can arrive on a non-UI thread, so the close is routed through the
            // dispatcher.
            eventAggregator.Subscribe<DeviceLostConnectionEvent>((DeviceLostConnectionEvent _) =>
            {
                CloseDialogFromNonUIThread();
            });
        }

        /// <summary>
        /// SetInitialValues must run before InitializeProperties. For example, with a name of
        /// "Pump", initialName becomes "Pump" before Name is set, so HasAnyChanges reads false and
        /// Ok starts disabled. A stored name longer than 40 characters is trimmed on assignment,
        /// differs from initialName, and so enables Ok at once.
        /// </summary>
        public void Show(Device device, AutomaticScript automaticScript)
        {
            currentDevice = device;
            SetInitialValues(automaticScript);
            InitializeProperties();

            userInteraction.ShowPopup(this);
        }

        /// <summary>
        /// Goes through the dispatcher, so it can be called from any thread.
        /// </summary>
        public void Hide()
        {
            CloseDialogFromNonUIThread();
        }

        private void SetInitialValues(AutomaticScript automaticScript)
        {
            currentAutomaticScript = automaticScript;
            initialName = automaticScript.Name;
            initialDescription = automaticScript.Description;
        }

        private void InitializeProperties()
        {
            Name = currentAutomaticScript.Name;
            Description = currentAutomaticScript.Description;
        }

        /// <summary>
        /// A name made only of spaces counts as empty and keeps Ok disabled.
        /// </summary>
        private bool NameIsNotEmpty() => !string.IsNullOrWhiteSpace(Name);

        private bool NameHasChanged() => Name != initialName;

        private bool DescriptionHasChanged() => Description != initialDescription;

        /// <summary>
        /// Both parts must hold. A changed description with a non-empty name enables Ok, while
        /// clearing the name disables it even though that is a change.
        /// </summary>
        private bool OkCanExecute() => NameIsNotEmpty() && HasAnyChanges;

        /// <summary>
        /// The save runs on its own thread so the UI thread stays free to show the waiting dialog;
        /// the worker closes that dialog itself when done.
        /// </summary>
        private void EditAutomaticScript()
        {
            Log.Debug($"Starting to edit automatic script {currentAutomaticScript.Name}...");

            Thread thread = new Thread(TryEditAutomaticScript);
            thread.Start();

            ShowWaiting();
        }

        private void TryEditAutomaticScript()
        {
            try
            {
                Log.Debug($"Trying to edit automatic script {currentAutomaticScript.Name}");

                // The dialog's values are written into the shared script object before Save, so
                // the service receives them; the catch blocks put the snapshot back.
                UpdateCurrentAutomaticScript();
                automaticScriptService.Save(currentAutomaticScript, currentDevice);

                Log.Debug($"Automatic script edited successfully");

                // The waiting dialog is closed before the result message appears, and the edited
                // event is published only after the success message has been requested.
                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();
                PublishAutomaticScriptEditedEvent(currentAutomaticScript);
            }
            catch (DomainException domainException)
            {
                // Only the model is rolled back, not the Name and Description properties; the
                // dialog is closed afterwards.
                RestoreInitialValues();
                CloseWaiting();
                Log.Critical("Domain error occurred when editing automatic script info", domainException.Message);
                Log.Critical(domainException, isUserNotified: true);
                ShowExceptionOnDialog(domainException);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                RestoreInitialValues();
                CloseWaiting();
                Log.Critical("Error occurred when editing automatic script info", ex.Message);
                Log.Critical(ex, isUserNotified: true);
                // Non-domain exceptions are replaced by a generic localized message, while domain
                // exceptions are shown as thrown.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnEditingAutomaticScript));
                CloseDialogFromNonUIThread();
            }
        }

        /// <summary>
        /// Worker threads call this, so CloseDialog is invoked on the UI thread through the
        /// dispatcher.
        /// </summary>
        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }

        private void UpdateCurrentAutomaticScript()
        {
            currentAutomaticScript.Name = Name;
            currentAutomaticScript.Description = Description;
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.AutomaticScriptEdited);
        }

        private void PublishAutomaticScriptEditedEvent(AutomaticScript automaticScript)
        {
            eventAggregator.Publish(new AutomaticScriptEditedEvent(automaticScript));
        }

        private void RestoreInitialValues()
        {
            currentAutomaticScript.Name = initialName;
            currentAutomaticScript.Description = initialDescription;
        }

        /// <summary>
        /// Deletion proceeds only through the confirmation callback, which receives whether the
        /// user agreed.
        /// </summary>
        private void ConfirmDelete()
        {
            Log.Debug($"Confirming delete for automatic script '{currentAutomaticScript.Name}'");

            userInteraction.Confirm(
                title: Resources.ConfirmDelete,
                message: Resources.ConfirmDeleteAutomaticScriptMessage,
                onConfirm: DeleteIfRequired
            );
        }

        private void DeleteIfRequired(bool confirmed)
        {
            if (confirmed)
            {
                Log.Debug($"Delete confirmed for automatic script '{currentAutomaticScript.Name}'");
                DeleteAutomaticScript();
            }
            else
            {
                Log.Debug($"Delete canceled for automatic script '{currentAutomaticScript.Name}'");
            }
        }

        private void DeleteAutomaticScript()
        {
            Log.Debug($"Starting to delete automatic script '{currentAutomaticScript.Name}'...");

            Thread thread = new Thread(TryDeleteAutomaticScript);
            thread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Nothing on the model was changed before Delete, so unlike the edit path there is no
        /// rollback, and only the message text is logged.
        /// </summary>
        private void TryDeleteAutomaticScript()
        {
            try
            {
                Log.Debug($"Trying to delete automatic script {currentAutomaticScript.Name}");

                automaticScriptService.Delete(currentAutomaticScript, currentDevice);

                Log.Debug($"Automatic script deleted successfully");

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowDeleteSucceedMessage();
                PublishAutomaticScriptDeletedEvent(currentAutomaticScript);
            }
            catch (DomainException domainException)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred on delete automatic script", domainException.Message);
                ShowExceptionOnDialog(domainException);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred on delete automatic script", ex.Message);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDeletingAutomaticScript));
                CloseDialogFromNonUIThread();
            }
        }

        private void ShowDeleteSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.AutomaticScriptDeleted);
        }

        private void PublishAutomaticScriptDeletedEvent(AutomaticScript automaticScript)
        {
            eventAggregator.Publish(new AutomaticScriptDeletedEvent(automaticScript));
        }

        /// <summary>
        /// The Maybe is empty when the save-file dialog yields no path, for example when it is
        /// cancelled, and then nothing is exported.
        /// </summary>
        private void ExportAutomaticScript()
        {
            Maybe<string> destinationFilePath = GetExportAutomaticScriptDestinationFilePath();

            if (destinationFilePath.HasValue)
            {
                Log.Debug($"Exporting automatic script to {destinationFilePath.Value}...");
                ExportAutomaticScriptAsync(destinationFilePath.Value);
            }
            else
            {
                Log.Debug($"Export automatic script has been canceled...");
            }
        }

        /// <summary>
        /// The initial folder and the single allowed extension both come from the shared
        /// import/export context.
        /// </summary>
        private Maybe<string> GetExportAutomaticScriptDestinationFilePath()
        {
            string fileName = GetExportFileName();

            SaveFileSettings saveFileSettings = new SaveFileSettings(
                Title: Resources.SelectPathToExportAutomaticScript,
                InitialDirectory: importExportAutomaticScriptContext.DefaultFileLocation,
                FileName: fileName,
                FilterDescription: Resources.AutomaticScriptFile,
                FilterExtensions: new string[] { importExportAutomaticScriptContext.FileExtension });

            return saveFileDialog.SaveFileDialog(saveFileSettings);
        }

        /// <summary>
        /// Produces a name such as "&lt;localized AutomaticScript&gt; &lt;localized time stamp&gt;
        /// (&lt;device alias&gt;)", using the current culture for the time stamp.
        /// </summary>
        private string GetExportFileName()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            string timeStamp = DateTime.Now.ToLocalizedTimeStamp(culture);

            return $"{Resources.AutomaticScript} {timeStamp} ({currentDevice.Alias})";
        }

        /// <summary>
        /// Runs on a plain thread despite the name; no task is returned, so the caller cannot await
        /// completion.
        /// </summary>
        private void ExportAutomaticScriptAsync(string destinationPath)
        {
            Log.Debug($"Starting to export automatic script to {destinationPath}...");

            Thread thread = new Thread(() =>
            {
                TryToExportAutomaticScript(destinationPath);
            });

            thread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Unlike edit and delete, neither success nor failure closes the edit dialog, so the user
        /// stays in it.
        /// </summary>
        private void TryToExportAutomaticScript(string destinationPath)
        {
            try
            {
                Log.Debug($"Trying to export automatic script...");

                // Exports the model object, which holds the values from Show or the last
                // successful save, not unsaved text in the Name and Description fields.
                exportService.Export(currentAutomaticScript, currentDevice, destinationPath);

                Log.Debug($"Automatic script exported successfully.");

                CloseWaiting();
                ShowExportAutomaticScriptSuccessMessage();
            }
            catch (DomainException domainException)
            {
                CloseWaiting();
                Log.Critical("Domain error occurred when exporting a automatic script", domainException.Message);
                userInteraction.ShowErrorMessageDialog(domainException);
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical($"An error occurred when exporting a automatic script", ex.Message);
                userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnExportAutomaticScript));
            }
        }

        private void ShowExportAutomaticScriptSuccessMessage()
        {
            userInteraction.ShowMessageDialog(
                title: Resources.Success,
                message: Resources.AutomaticScriptExportedSuccessfully
            );
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps the localized text in a plain Exception so ShowErrorMessageDialog displays that
        /// text.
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

        /// <summary>
        /// A null input passes through unchanged because the lifted comparison with a null length
        /// is false.
        /// </summary>
        private string TrimInputToMaxLength(string input, int maxInputLength)
        {
            if (input?.Length > maxInputLength)
            {
                return input.Substring(0, maxInputLength);
            }

            return input;
        }
    }
}

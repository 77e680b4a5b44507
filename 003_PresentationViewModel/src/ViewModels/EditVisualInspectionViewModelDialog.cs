/*
 * Drives a popup for editing, deleting or exporting one visual inspection of a device. Show stores
 * the device and inspection, fills Name and Description from the model and opens the popup. Save,
 * delete and export each run on a new thread while a waiting dialog is shown. The worker closes
 * the waiting dialog, marshals the popup close through the dispatcher where needed, reports
 * success or failure, and on success publishes an event for other views. The popup also closes if
 * a DeviceLostConnectionEvent arrives.
 */
using Common;
using Common.Helpers;
using Common.Logging;
using Presentation.ViewModel.ViewModels.Common;
using Domain.Application.Services;
using Domain.Models;
using Domain.Models.VisualInspections;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Input;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Domain.Exceptions;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Implements IEditVisualInspectionDialog, so callers reach it through the explicitly
    /// implemented Show.
    /// </summary>
    public class EditVisualInspectionViewModelDialog : DialogViewModel, IEditVisualInspectionDialog
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IUserInteraction userInteraction;
        private readonly IVisualInspectionService visualInspectionService;
        private readonly IImportExportVisualInspectionContext importExportVisualInspectionContext;
        private readonly ISaveFileDialog saveFileDialog;
        private readonly IExportService<VisualInspection> exportService;

        /// <summary>
        /// Set by Show; every command and the change checks read these fields, so Show must run
        /// first.
        /// </summary>
        private Device currentDevice;
        private Device clonedDevice;
        private VisualInspection currentVisualInspection;

        private string? _name;
        private string? _description;
        /// <summary>
        /// Command backing fields, created lazily on first access by the properties below.
        /// </summary>
        private IRelayCommand? _close;
        private IRelayCommand? _delete;
        private IRelayCommand? _ok;
        private ICommand? _export;

        public EditVisualInspectionViewModelDialog(IVisualInspectionService visualInspectionService, IUserInteraction userInteraction,
            IEventAggregator eventAggregator, IImportExportVisualInspectionContext importExportVisualInspectionContext,
            ISaveFileDialog saveFileDialog, IExportService<VisualInspection> exportService)
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.visualInspectionService = visualInspectionService ?? throw new ArgumentNullException(nameof(visualInspectionService));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.importExportVisualInspectionContext = importExportVisualInspectionContext ?? throw new ArgumentNullException(nameof(importExportVisualInspectionContext));
            this.saveFileDialog = saveFileDialog ?? throw new ArgumentNullException(nameof(saveFileDialog));
            this.exportService = exportService ?? throw new ArgumentNullException(nameof(exportService));
            
            Subscribe();
        }

        private void Subscribe()
        {
            // The event may be raised off the UI thread, so the close goes through the dispatcher.
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(_ =>
            {
                CloseDialogFromNonUIThread();
            });
        }

        public string Icon => GetIcon("edit_grey.png");
        public string IconOK => GetIcon("check_brown.png");
        public string IconBack => GetIcon("back.png");
        public string IconExport => "pack://application:,,,/Themes/Icons/upload_565D6D.svg";

        public string Title => Resources.InspectionDetails;
        public string NameText => Resources.Name;
        public string DescriptionText => Resources.Description;
        public string OkText => Resources.OK;
        public string DeleteThisVisualInspectionText => Resources.DeleteThisVisualInspection;
        public string BackText => Resources.Back;
        public string IgnoreText => Resources.Ignore;
        public string VisualInspectionNameChangedMarkText => Resources.VisualInspectionNameChangedMark;
        public string ExportVisualInspectionText => Resources.Export;
        /// <summary>
        /// Besides its own notification, a change re-raises HasAnyChanges and HasNameChanged and
        /// re-evaluates the Ok command's CanExecute.
        /// </summary>
        public string? Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                    OnPropertyChanged(nameof(HasAnyChanges));
                    OnPropertyChanged(nameof(HasNameChanged));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        public string? Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged(nameof(Description));
                    OnPropertyChanged(nameof(HasAnyChanges));
                }
            }
        }

        /// <summary>
        /// Compares the edited values with the model object, not with a snapshot, so it is false
        /// again once the model has been updated.
        /// </summary>
        public bool HasAnyChanges => Name != currentVisualInspection.Name || Description != currentVisualInspection.Description;

        public bool HasNameChanged => Name != currentVisualInspection.Name;

        public IRelayCommand Close => _close ??= new RelayCommand(CloseMethod);
        public IRelayCommand Delete => _delete ??=  new RelayCommand(ConfirmDelete);
        /// <summary>
        /// Ok is enabled only while Name has non-whitespace text (see CanExecute).
        /// </summary>
        public IRelayCommand Ok => _ok ??= new RelayCommand(EditVisualInspectionAsync, CanExecute);

        private bool CanExecute()
        {
            return !String.IsNullOrWhiteSpace(Name);
        }

        public ICommand Export => _export ??= new RelayCommand(ExportVisualInspection);

        void IEditVisualInspectionDialog.Show(Device device, VisualInspection visualInspection)
        {
            this.currentDevice = device;
            // The clone is kept alongside the original; the save, delete and export calls below
            // use currentDevice.
            this.clonedDevice = device.Clone();
            this.currentVisualInspection = visualInspection;

            // Properties are filled before the popup opens, so its bindings start from the model's
            // values.
            InitializeProperties();

            userInteraction.ShowPopup(this);
        }

        private void InitializeProperties()
        {
            Name = currentVisualInspection.Name;
            Description = currentVisualInspection.Description;
        }

        private void EditVisualInspectionAsync()
        {
            Log.Debug($"Starting to add visual inspection...");
            // The service call runs on a plain background thread so the UI thread stays free to
            // show the waiting dialog.
            var thread = new Thread(TryEditVisualInspection);
            thread.Start();

            // Shown after the worker starts; each worker path closes it with
            // CloseWaitingDialogIfOpened.
            ShowWaiting();
        }

        private void TryEditVisualInspection()
        {
            try
            {
                Log.Debug($"Trying to edit visual inspection");

                // Captured before EditVisualInspection overwrites the name, so subscribers of the
                // edited event can still find the entry under its old name.
                var initialName = currentVisualInspection.Name;

                // Writes the edited values into the model object, then the service persists that
                // same object for currentDevice.
                EditVisualInspection();

                visualInspectionService.Save(currentVisualInspection, currentDevice);

                Log.Debug($"Visual inspection edited successfully");

                CloseWaiting();

                // The success message is shown only after the popup has been asked to close.
                CloseDialogFromNonUIThread();

                ShowSaveSucceedMessage();

                PublishVisualInspectionEditedEvent(currentVisualInspection, initialName);
            }
            catch (DomainException ex)
            {
                CloseWaiting();

                Log.Critical("Domain error occurred when editing visual inspection info", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(ex);

                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical("Error occurred when editing visual inspection info", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnEditingVisualInspection));
                CloseDialogFromNonUIThread();
            }
        }

        private void EditVisualInspection()
        {
            // The null-forgiving operator relies on Ok being enabled only when Name is not blank.
            currentVisualInspection.Name = Name!;
            currentVisualInspection.Description = Description;
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.VisualInspectionEdited);
        }

        private void PublishVisualInspectionEditedEvent(VisualInspection visualInspection, string initialName)
        {
            eventAggregator.Publish(new VisualInspectionEditedEvent(visualInspection, initialName));
        }

        private void ConfirmDelete()
        {
            Log.Debug($"Confirming delete for visual inspection '{currentVisualInspection.Name}'");

            // Confirm calls DeleteIfRequired with the user's answer; nothing is deleted until it
            // answers true.
            userInteraction.Confirm(Resources.ConfirmDelete, Resources.ConfirmDeleteVisualInspectionMessage, DeleteIfRequired);
        }

        private void DeleteIfRequired(bool confirmed)
        {
            if (confirmed)
            {
                Log.Debug($"Delete confirmed for visual inspection '{currentVisualInspection.Name}'");
                DeleteVisualInspectionAsync();
            }
            else
                Log.Debug($"Delete canceled for visual inspection '{currentVisualInspection.Name}'");
        }

        private void DeleteVisualInspectionAsync()
        {
            Log.Debug($"Starting to delete visual inspection '{currentVisualInspection.Name}'...");

            // Same threading pattern as saving: the worker deletes, closes the waiting dialog and
            // the popup, then reports the result.
            var thread = new Thread(TryDeleteVisualInspection);
            thread.Start();

            ShowWaiting();
        }

        private void TryDeleteVisualInspection()
        {
            try
            {
                Log.Debug($"Trying to delete visual inspection {currentVisualInspection.Name}");

                DeleteVisualInspection();

                Log.Debug($"Visual inspection deleted successfully");

                CloseWaiting();

                CloseDialogFromNonUIThread();

                ShowDeleteSucceedMessage();

                // The deleted event carries the same model object the popup was editing.
                PublishVisualInspectionDeletedEvent(currentVisualInspection);
            }
            catch (DomainException ex)
            {
                CloseWaiting();

                Log.Critical("Domain error occurred on delete visual inspection", ex.Message);
                Log.Critical(ex, true);
                
                ShowExceptionOnDialog(ex);
                
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical("Error occurred on delete visual inspection", ex.Message);
                Log.Critical(ex, true);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDeletingVisualInspection));
                
                CloseDialogFromNonUIThread();
            }
        }

        private void DeleteVisualInspection()
        {
            visualInspectionService.Delete(currentVisualInspection, currentDevice);
        }

        private void ShowDeleteSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.VisualInspectionDeleted);
        }

        private void PublishVisualInspectionDeletedEvent(VisualInspection visualInspection)
        {
            eventAggregator.Publish(new VisualInspectionDeletedEvent(visualInspection));
        }

        /// <summary>
        /// Safe to call from worker threads because DispatcherInvoke runs CloseDialog through the
        /// dispatcher.
        /// </summary>
        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }

        private void ExportVisualInspection()
        {
            var destinationPath = GetExportVisualInspectionDestinationFilePath();

            // An empty Maybe means the user cancelled the save-file dialog, and nothing is
            // exported.
            if (destinationPath.HasValue)
            {
                Log.Debug($"Exporting visual inspection to {destinationPath.Value}...");
                ExportVisualInspectionAsync(destinationPath.Value);
            }
            else
                Log.Debug($"Export visual inspection has been canceled...");
        }

        private Maybe<string> GetExportVisualInspectionDestinationFilePath()
        {
            var defaultFileName = GetExportFileName();

            // Offers the context's default folder, a generated file name and a single filter for
            // the context's file extension.
            var saveFileSettings = new SaveFileSettings(
                Resources.SelectPathToExportVisualInspection,
                importExportVisualInspectionContext.DefaultFileLocation,
                defaultFileName,
                Resources.VisualInspectionFile,
                new List<string>() {importExportVisualInspectionContext.FileExtension});

            return saveFileDialog.SaveFileDialog(saveFileSettings);
        }

        private string GetExportFileName()
        {
            var cultureInfo = System.Globalization.CultureInfo.CurrentCulture;

            var timeStamp = DateTime.Now.ToLocalizedTimeStamp(cultureInfo);
            
            // For example, an inspection on a device with alias "Pump1" gives "<VisualInspection
            // text> <local timestamp> (Pump1)".
            return $"{Resources.VisualInspection} {timeStamp} ({currentDevice.Alias})";
        }

        private void ExportVisualInspectionAsync(string destinationPath)
        {
            Log.Debug($"Starting to export visual inspection to {destinationPath}...");
            
            var thread = new Thread(() => TryToExportVisualInspection(destinationPath));
            thread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Unlike save and delete, export leaves the popup open on both success and failure, so the
        /// user can keep editing.
        /// </summary>
        private void TryToExportVisualInspection(string destinationPath)
        {
            try
            {
                Log.Debug($"Trying to export visual inspection...");

                exportService.Export(currentVisualInspection, currentDevice, destinationPath);

                Log.Debug($"VisualInspection exported successfully.");

                CloseWaiting();

                ShowExportVisualInspectionSuccessMessage();
            }
            catch (DomainException ex)
            {
                CloseWaiting();

                Log.Critical("Domain error occurred when exporting a visual inspection", ex.Message);

                userInteraction.ShowErrorMessageDialog(ex);
            }
            catch (Exception ex)
            {
                CloseWaiting();

                Log.Critical("An error occurred when exporting a visual inspection", ex.Message);

                // Non-domain errors are reported with a localized message rather than the raw
                // exception text.
                userInteraction.ShowErrorMessageDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnExportVisualInspection));
            }
        }

        private void ShowExportVisualInspectionSuccessMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.VisualInspectionExportedSuccessfully);
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps a localized message in a plain Exception so ShowErrorMessageDialog displays that
        /// message.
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

        private void CloseMethod()
        {
            CloseDialog();
        }
    }
}

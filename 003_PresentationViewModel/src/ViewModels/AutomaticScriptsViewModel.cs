/*
 * Drives a page that lists the automatic scripts of the selected device and passes the chosen
 * script, with the device's visual inspections, to a steps editor. Loading is lazy: a device
 * selection only marks the page stale. The next time the page is shown, the load runs on a new
 * thread behind a waiting dialog, and collection assignments go through
 * userInteraction.DispatcherInvoke. A failed load shows an error and publishes a menu change back
 * to the devices menu. Between loads, aggregator events keep the script list and the inspection
 * list in step with adds, edits, deletes and imports. Switching from one selected script to
 * another needs the user's confirmation.
 */
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Domain.Models.VisualInspections;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class AutomaticScriptsViewModel : PageViewModel
    {
        private readonly IAutomaticScriptService automaticScriptService;
        private readonly IVisualInspectionService visualInspectionService;
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        private readonly IAddAutomaticScriptDialog addAutomaticScriptDialog;
        private readonly IEditAutomaticScriptDialog editAutomaticScriptDialog;
        private readonly IEditAutomaticScriptStepsViewModel editAutomaticScriptStepsViewModel;
        /// <summary>
        /// Menu target published when loading fails, so the user leaves this page.
        /// </summary>
        private readonly ViewModelInfo myDevicesMenuViewModelInfo;

        /// <summary>
        /// True when the shown data may be stale. It starts true and is set again on each device
        /// selection. It is cleared only after a successful load, so a failed load is retried the
        /// next time the page is shown.
        /// </summary>
        private bool shouldReloadDataOnShown;
        /// <summary>
        /// Null until the first DeviceSelectionEvent with IsSelected set. Every service call uses
        /// it, and each new script view model receives it.
        /// </summary>
        private Device currentDevice;

        /// <summary>
        /// Stays null until the first load assigns a collection.
        /// </summary>
        private ObservableCollection<AutomaticScriptViewModel> _automaticScripts;
        private AutomaticScriptViewModel _selectedAutomaticScript;
        private List<VisualInspection> _visualInspections;
        private ICommand _addNewAutomaticScript;

        #region Constructors

        public AutomaticScriptsViewModel(string title,
                                         string description,
                                         string iconFileName,
                                         IAutomaticScriptService automaticScriptService,
                                         IVisualInspectionService visualInspectionService,
                                         IUserInteraction userInteraction,
                                         IEventAggregator eventAggregator,
                                         IAddAutomaticScriptDialog addAutomaticScriptDialog,
                                         IEditAutomaticScriptDialog editAutomaticScriptDialog,
                                         IEditAutomaticScriptStepsViewModel editAutomaticScriptStepsViewModel,
                                         ViewModelInfo myDevicesMenuViewModelInfo) : base(title, description, iconFileName, "")
        {
            this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException("automaticScriptService");
            this.visualInspectionService = visualInspectionService ?? throw new ArgumentNullException("visualInspectionService");
            this.userInteraction = userInteraction ?? throw new ArgumentNullException("userInteraction");
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException("eventAggregator");
            this.addAutomaticScriptDialog = addAutomaticScriptDialog ?? throw new ArgumentNullException("addAutomaticScriptDialog");
            this.editAutomaticScriptDialog = editAutomaticScriptDialog ?? throw new ArgumentNullException("editAutomaticScriptDialog");
            this.editAutomaticScriptStepsViewModel = editAutomaticScriptStepsViewModel ?? throw new ArgumentNullException("editAutomaticScriptStepsViewModel");
            this.myDevicesMenuViewModelInfo = myDevicesMenuViewModelInfo ?? throw new ArgumentNullException("myDevicesMenuViewModelInfo");

            // Handlers are registered at construction, so events published before the page is
            // first shown still reach this instance.
            Subscribe();
            InitializeProperties();
        }

        /// <summary>
        /// The stale flag starts set, so the first show loads data. The empty list lets
        /// ShowStepsOfSelectedAutomaticScript call ToArray before any load.
        /// </summary>
        private void InitializeProperties()
        {
            shouldReloadDataOnShown = true;
            VisualInspections = new List<VisualInspection>();
        }

        #endregion

        #region Properties

        public override bool IsShown
        {
            get
            {
                return base.IsShown;
            }
            set
            {
                base.IsShown = value;
                // Every assignment of true checks the stale flag. Hiding the page does nothing,
                // and showing it again over fresh data does not reload.
                if (IsShown)
                {
                    ReloadDataIfRequired();
                }
            }
        }

        public string AddAutomaticScriptText
        {
            get
            {
                return Resources.AddAutomaticScript;
            }
        }

        public ObservableCollection<AutomaticScriptViewModel> AutomaticScripts
        {
            get
            {
                return _automaticScripts;
            }
            set
            {
                if (_automaticScripts != value)
                {
                    _automaticScripts = value;
                    OnPropertyChanged(nameof(AutomaticScripts));
                }
            }
        }

        public AutomaticScriptViewModel SelectedAutomaticScript
        {
            get
            {
                return _selectedAutomaticScript;
            }
            set
            {
                // When switching between two non-null scripts, the field may stay unchanged until
                // the user confirms. The notification below makes a binding re-read the getter, so
                // after a cancel the old selection is shown again.
                if (_selectedAutomaticScript != value)
                {
                    ModifySelectedAutomaticScript(value);
                    OnPropertyChanged(nameof(SelectedAutomaticScript));
                }
            }
        }

        public List<VisualInspection> VisualInspections
        {
            get
            {
                return _visualInspections;
            }
            set
            {
                if (_visualInspections != value)
                {
                    _visualInspections = value;
                    OnPropertyChanged(nameof(VisualInspections));
                }
            }
        }

        private void ModifySelectedAutomaticScript(AutomaticScriptViewModel newAutomaticScript)
        {
            // Selecting from nothing, or clearing the selection, needs no confirmation. Both
            // update the steps editor at once, and a null selection hides it.
            if (_selectedAutomaticScript == null || newAutomaticScript == null) {

                _selectedAutomaticScript = newAutomaticScript;
                ShowStepsOfSelectedAutomaticScript();
            }
            else 
            { 
                ConfirmSelectedAutomaticScriptModification(newAutomaticScript);
            }
        }

        private void ConfirmSelectedAutomaticScriptModification(AutomaticScriptViewModel newAutomaticScript)
        {
            Log.Trace("Confirming modify selected automatic script");
            // The user's answer arrives through the callback. The callback gets the candidate
            // script through the closure.
            userInteraction.Confirm(Resources.Confirmation,Resources.ConfirmModifySelectedAutomaticScriptMessage, (result) => ModificationIfRequired(result, newAutomaticScript));
        }

        /// <summary>
        /// If confirmed, the IsSelected flags move to the new item, the field changes, and the
        /// editor is shown for it. If canceled, the flags are set back so the list keeps
        /// highlighting the previous script.
        /// </summary>
        private void ModificationIfRequired(bool confirmed, AutomaticScriptViewModel newAutomaticScript)
        {
            if (confirmed)
            {
                Log.Trace("Modification of selected automatic script confirmed");
                _selectedAutomaticScript.IsSelected = false;
                newAutomaticScript.IsSelected = true;
                _selectedAutomaticScript = newAutomaticScript;
                ShowStepsOfSelectedAutomaticScript();
            }
            else
            {
                Log.Trace("Modification of selected automatic script canceled for automatic script");
                newAutomaticScript.IsSelected = false;
                _selectedAutomaticScript.IsSelected = true;
            }
        }

        /// <summary>
        /// Exposes the steps editor so the view can host it. This class itself only calls Show and
        /// Hide on it.
        /// </summary>
        public IEditAutomaticScriptStepsViewModel EditAutomaticScriptContainer
        {
            get
            {
                return editAutomaticScriptStepsViewModel;
            }
        }

        public ICommand AddNewAutomaticScript
        {
            get
            {
                if (_addNewAutomaticScript == null)
                {
                    _addNewAutomaticScript = new CommunityToolkit.Mvvm.Input.RelayCommand(AddNewAutomaticScriptMethod);
                }
                return _addNewAutomaticScript;
            }
        }

        #endregion

        #region Load And Reload

        private void ReloadDataIfRequired()
        {
            if (shouldReloadDataOnShown)
            {
                ReloadData();
            }
        }

        private void ReloadData()
        {
            ReloadDataAsync();
        }

        #endregion

        #region Handle Events

        private void Subscribe()
        {
            eventAggregator.Subscribe<DeviceSelectionEvent>(OnSelectedDeviceChangedEvent);
            eventAggregator.Subscribe<AutomaticScriptAddedEvent>(OnAutomaticScriptAddedEvent);
            eventAggregator.Subscribe<AutomaticScriptEditedEvent>(OnAutomaticScriptEditedEvent);
            eventAggregator.Subscribe<AutomaticScriptDeletedEvent>(OnAutomaticScriptDeletedEvent);
            eventAggregator.Subscribe<VisualInspectionAddedEvent>(OnVisualInspectionAddedEvent);
            eventAggregator.Subscribe<VisualInspectionEditedEvent>(OnVisualInspectionEditedEvent);
            eventAggregator.Subscribe<VisualInspectionDeletedEvent>(OnVisualInspectionDeletedEvent);
            eventAggregator.Subscribe<AutomaticScriptImportedEvent>(OnAutomaticScriptImportedEvent);
        }

        private void OnAutomaticScriptImportedEvent(AutomaticScriptImportedEvent e)
        {
            // The event comes from the import's worker thread, so the data is reloaded right here
            // and the search below sees the reloaded collection.
            TryLoadData();
            // string.Equals makes the name match case-sensitive, and when several scripts share
            // the name the first one is selected. Because the reload resets the selection to null,
            // this assignment takes the path that asks for no confirmation.
            if (AutomaticScripts.Any(p => p.AutomaticScript.Name.Equals(e.ImportedAutomaticScriptName)))
            {
                SelectedAutomaticScript = AutomaticScripts.First(p => p.AutomaticScript.Name.Equals(e.ImportedAutomaticScriptName));
            }
        }

        private void OnSelectedDeviceChangedEvent(DeviceSelectionEvent e)
        {
            // Deselection events are ignored. Existing script view models keep the device they
            // were built with until the next load replaces them.
            if (e.IsSelected)
            {
                currentDevice = e.Device;
                shouldReloadDataOnShown = true;
            }
        }

        private void OnAutomaticScriptAddedEvent(AutomaticScriptAddedEvent e)
        {
            // The view model is built on the calling thread; only the add and the selection run on
            // the dispatcher. Selecting it asks for confirmation when another script is already
            // selected.
            var automaticScriptViewModel = new AutomaticScriptViewModel(currentDevice, e.AutomaticScript, editAutomaticScriptDialog);
            userInteraction.DispatcherInvoke(() => { 
                AutomaticScripts.Add(automaticScriptViewModel);
                SelectedAutomaticScript = automaticScriptViewModel;
            });
        }

        private void OnAutomaticScriptEditedEvent(AutomaticScriptEditedEvent e)
        {
            // Matches by the model's Equals, and Single throws when no script or more than one
            // script matches. Replacing the model makes the wrapper raise its change
            // notifications.
            AutomaticScripts.Single(a => a.AutomaticScript.Equals(e.AutomaticScript)).AutomaticScript = e.AutomaticScript;
        }

        private void OnAutomaticScriptDeletedEvent(AutomaticScriptDeletedEvent e)
        {

            // The lookup runs on the calling thread and the removal on the dispatcher. Single
            // throws if the script is not in the list.
            var automaticScriptViewModelToRemove = AutomaticScripts.Single(a => a.AutomaticScript.Equals(e.AutomaticScript));
            userInteraction.DispatcherInvoke(() => {
                AutomaticScripts.Remove(automaticScriptViewModelToRemove);
            });
        }

        private void OnVisualInspectionAddedEvent(VisualInspectionAddedEvent e)
        {
            userInteraction.DispatcherInvoke(() => { 
                VisualInspections.Add(e.VisualInspection);
                // VisualInspections is a plain List with no change notifications. The editor sees
                // the new entry only because it is shown again here with a fresh array.
                ShowStepsOfSelectedAutomaticScript();
            });
        }

        private void OnVisualInspectionEditedEvent(VisualInspectionEditedEvent e)
        {
            // Matched by the name the inspection had before the edit. Any makes unknown names a
            // no-op, but Single still throws if two inspections share that name.
            if (VisualInspections.Any(vi => vi.Name.Equals(e.InitialName)))
            {
                var visualInspectionToUdpate = VisualInspections.Single(vi => vi.Name.Equals(e.InitialName));
                userInteraction.DispatcherInvoke(() =>
                {
                    // Replacing at the found index keeps the inspection's position in the list.
                    var indexOfVisualInspectionToUpdate = VisualInspections.IndexOf(visualInspectionToUdpate);
                    VisualInspections[indexOfVisualInspectionToUpdate] = e.VisualInspection;
                    ShowStepsOfSelectedAutomaticScript();
                });
            }
        }

        private void OnVisualInspectionDeletedEvent(VisualInspectionDeletedEvent e)
        {
            // Matched by name rather than by object identity; names not in the list are ignored.
            if (VisualInspections.Any(vi => vi.Name.Equals(e.VisualInspection.Name))) { 
                var visualInspectionToRemove = VisualInspections.Single(vi => vi.Name.Equals(e.VisualInspection.Name));
                userInteraction.DispatcherInvoke(() =>
                {
                    VisualInspections.Remove(visualInspectionToRemove);
                    ShowStepsOfSelectedAutomaticScript();
                });
            }
        }

        #endregion

        #region Private methods

        #region Utils

        private void ReloadDataAsync()
        {
            Log.Debug("Starting to reload data for automatic scripts...");
            // A new foreground thread is started for each reload. TryLoadData catches every
            // exception itself, so none escapes the thread.
            Thread thread = new Thread(TryLoadData);
            thread.Start();
            ShowWaiting();
        }

        /// <summary>
        /// Runs on the worker thread from ReloadDataAsync, or directly on the caller's thread from
        /// the import handler. The order is fixed: the UI is cleared first, then scripts load, then
        /// inspections. The stale flag is cleared only when both loads succeed.
        /// </summary>
        private void TryLoadData()
        {
            try
            {
                Log.Debug("Try to load data for automatic scripts");
                ResetAutomaticScriptsUI();
                LoadAutomaticScripts();
                LoadVisualInspections();
                Log.Debug("Data for automatic scripts loaded successfully");
                shouldReloadDataOnShown = false;
                CloseWaiting();
            }
            catch(DomainException ex)
            {
                CloseWaiting();
                Log.Critical("Domain Error occurred on loading data for automatic scripts", ex.Message);
                ShowExceptionOnDialog(ex);
                ReturnToMyDevicesMenu();
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical("Error occurred on loading data for automatic scripts", ex.ToString());
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingAutomaticScripts));
                ReturnToMyDevicesMenu();
            }
        }

        /// <summary>
        /// Clearing SelectedAutomaticScript goes through the setter's unconfirmed path, which hides
        /// the steps editor. Any open add or edit dialog is hidden as well.
        /// </summary>
        private void ResetAutomaticScriptsUI()
        {
            userInteraction.DispatcherInvoke(() =>
            {
                AutomaticScripts = new ObservableCollection<AutomaticScriptViewModel>();
                VisualInspections = new List<VisualInspection>();
                SelectedAutomaticScript = null;
                addAutomaticScriptDialog.Hide();
                editAutomaticScriptDialog.Hide();
            });
        }

        #endregion

        #region Load AutomaticScripts

        private void LoadAutomaticScripts()
        {
            try
            {
                Log.Debug("Try to load automatic scripts");
                IEnumerable<AutomaticScript> automaticScripts = GetAutomaticScripts();
                SetAutomaticScripts(automaticScripts);
                Log.Debug("Automatic scripts loaded successfully");
            }
            catch (Exception)
            {
                // Rethrows with throw, which keeps the stack trace, so TryLoadData decides what
                // the user sees.
                Log.Critical("Error occurred on loading automatic scripts.");
                throw;
            }
        }

        private IEnumerable<AutomaticScript> GetAutomaticScripts()
        {
            return automaticScriptService.GetAll(currentDevice);
        }

        private void SetAutomaticScripts(IEnumerable<AutomaticScript> automaticScripts)
        {
            // Select is deferred, so the view models are only created when the
            // ObservableCollection constructor enumerates the sequence inside the dispatcher call.
            IEnumerable<AutomaticScriptViewModel> automaticScriptViewModels = automaticScripts.Select(
                (automaticScript) => new AutomaticScriptViewModel(currentDevice, 
                                                                  automaticScript, 
                                                                  editAutomaticScriptDialog));
            userInteraction.DispatcherInvoke(() => AutomaticScripts = new ObservableCollection<AutomaticScriptViewModel>(automaticScriptViewModels));
        }
        #endregion

        #region Load VisualInspections

        private void LoadVisualInspections()
        {
            try
            {
                Log.Debug("Try to load visual inspections used for the editing of an automatic script.");
                IEnumerable<VisualInspection> visualInspections = GetVisualInspections();
                SetVisualInspections(visualInspections);
                Log.Debug("Visual inspections loaded successfully");
            }
            catch (Exception)
            {
                Log.Critical("Error occurred on loading visual inspections used for the editing of an automatic script.");
                throw;
            }
        }

        private IEnumerable<VisualInspection> GetVisualInspections()
        {
            return visualInspectionService.GetAll(currentDevice);
        }

        private void SetVisualInspections(IEnumerable<VisualInspection> visualInspections)
        {
            // ToList runs inside the dispatcher call, which gives the page its own list; the
            // visual inspection handlers later change that list in place.
            userInteraction.DispatcherInvoke(() => VisualInspections = visualInspections.ToList());
        }

        #endregion

        private void AddNewAutomaticScriptMethod()
        {
            addAutomaticScriptDialog.Show(currentDevice);
        }

        private void ShowStepsOfSelectedAutomaticScript()
        {
            // The editor receives a snapshot array of the inspections, so any later list change
            // needs another call here to reach it.
            if (SelectedAutomaticScript != null)
                editAutomaticScriptStepsViewModel.Show(currentDevice, SelectedAutomaticScript.AutomaticScript, VisualInspections.ToArray());
            else
                editAutomaticScriptStepsViewModel.Hide();
        }

        #region generic private methods

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps only the localized message in a plain Exception, so the error dialog shows that
        /// text and none of the caught error's details.
        /// </summary>
        private Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        /// <summary>
        /// Publishing MenuChangedEvent with the stored info leaves this page for the devices menu.
        /// </summary>
        private void ReturnToMyDevicesMenu()
        {
            eventAggregator.Publish(new MenuChangedEvent(myDevicesMenuViewModelInfo));
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }
        /// <summary>
        /// Called on the success path and on both failure paths, always before any error dialog
        /// opens.
        /// </summary>
        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }
        #endregion

        #endregion
    }
}

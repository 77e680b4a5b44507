/*
 * Edits the step list and the auto-save and auto-print flags of one automatic script for a device.
 * Show loads a script, wraps each step in a view model held in a private list, and mirrors that
 * list into the bound Steps collection. The add and edit commands only open dialogs with a
 * computed index. The list itself changes when the added, edited and deleted events, subscribed in
 * the constructor, arrive carrying that index. Save copies the flags and steps back onto the
 * script on a background thread, calls the service, and shows a waiting dialog followed by a
 * success or error dialog. Show must run before the commands or events are used, since they depend
 * on the fields it sets.
 */
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Domain.Models.VisualInspections;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using static Common.Logging.Log;

namespace Presentation.ViewModel.ViewModels
{
    public class EditAutomaticScriptStepsViewModel : ViewModel, IEditAutomaticScriptStepsViewModel
    {
        private readonly ViewModels.Common.IUserInteraction userInteraction;
        private readonly IEventSubscriber eventSubscriber;
        private readonly IAutomaticScriptService automaticScriptService;
        private readonly IAddAutomaticScriptStepDialog addAutomaticScriptStepDialog;
        private readonly IEditAutomaticScriptStepDialog editAutomaticScriptStepDialog;
        private Device currentDevice;
        private AutomaticScript currentAutomaticScript;
        private IEnumerable<VisualInspection> currentVisualInspections;
        /// <summary>
        /// Working copy of the step view models in script order. The event handlers mutate this
        /// list and Steps is rebuilt from it, so every index passed to or received from a dialog
        /// refers to a position here.
        /// </summary>
        private List<AutomaticScriptStepViewModel> steps;

        public EditAutomaticScriptStepsViewModel(
            ViewModels.Common.IUserInteraction userInteraction,
            IEventSubscriber eventSubscriber,
            IAutomaticScriptService automaticScriptService,
            IAddAutomaticScriptStepDialog addAutomaticScriptStepDialog,
            IEditAutomaticScriptStepDialog editAutomaticScriptStepDialog)
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventSubscriber = eventSubscriber ?? throw new ArgumentNullException(nameof(eventSubscriber));
            this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException(nameof(automaticScriptService));
            this.addAutomaticScriptStepDialog = addAutomaticScriptStepDialog ?? throw new ArgumentNullException(nameof(addAutomaticScriptStepDialog));
            this.editAutomaticScriptStepDialog = editAutomaticScriptStepDialog ?? throw new ArgumentNullException(nameof(editAutomaticScriptStepDialog));

            // Subscriptions are made once per instance and are not removed by Hide. Events
            // therefore act on whatever list the last Show set up, even while the view is hidden.
            Subscribe();
        }

        public string StepsText => Resources.Steps;

        public string StepsIcon => "pack://application:,,,/Themes/Icons/ordered-list_darkgrey.svg";

        public string StartIcon => "pack://application:,,,/Themes/Icons/media-play_white.svg";

        public string StopIcon => "pack://application:,,,/Themes/Icons/media-stop_white.svg";

        public string AddIcon => "pack://application:,,,/Themes/Icons/add_white.svg";

        public string EditOrAddStepMessageText => Resources.EditOrAddStepMessage;

        public string AutoSaveResultsText => Resources.AutoSaveResults;

        public string AutoPrintResultsText => Resources.AutoPrintResults;

        public string AddStepAtThisLevelText => Resources.AddStepAtThisLevel;

        public string SaveText => Resources.Save;

        public string SaveIcon => "pack://application:,,,/Themes/Icons/floppydisk_brown.svg";

        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// The whole instance is replaced on every change instead of being mutated, so bindings
        /// learn of changes through the explicit notification raised in
        /// UpdateStepsObservableCollection.
        /// </summary>
        public ObservableCollection<AutomaticScriptStepViewModel> Steps { get; set; }

        private bool _autoSaveResultsIsChecked;
        public bool AutoSaveResultsIsChecked
        {
            get => _autoSaveResultsIsChecked;
            set
            {
                if (_autoSaveResultsIsChecked != value)
                {
                    _autoSaveResultsIsChecked = value;
                    OnPropertyChanged(nameof(AutoSaveResultsIsChecked));
                }
            }
        }

        private bool _autoPrintResultsIsChecked;
        public bool AutoPrintResultsIsChecked
        {
            get => _autoPrintResultsIsChecked;
            set
            {
                if (_autoPrintResultsIsChecked != value)
                {
                    _autoPrintResultsIsChecked = value;
                    OnPropertyChanged(nameof(AutoPrintResultsIsChecked));
                }
            }
        }

        /// <summary>
        /// Each command below is created on first read and then cached, so every binding gets the
        /// same instance.
        /// </summary>
        private ICommand _save;
        public ICommand Save
        {
            get
            {
                if (_save is null)
                {
                    _save = new RelayCommand(SaveMethod);
                }
                return _save;
            }
        }

        private ICommand _addLastStep;
        public ICommand AddLastStep
        {
            get
            {
                if (_addLastStep is null)
                {
                    _addLastStep = new RelayCommand(AddLastStepMethod);
                }
                return _addLastStep;
            }
        }

        private ICommand _addStepBefore;
        public ICommand AddStepBefore
        {
            get
            {
                if (_addStepBefore is null)
                {
                    _addStepBefore = new RelayCommand<AutomaticScriptStepViewModel>(AddStepBeforeMethod);
                }
                return _addStepBefore;
            }
        }

        private ICommand _editStep;
        public ICommand EditStep
        {
            get
            {
                if (_editStep is null)
                {
                    _editStep = new RelayCommand<AutomaticScriptStepViewModel>(EditStepMethod);
                }
                return _editStep;
            }
        }

        private void Subscribe()
        {
            eventSubscriber.Subscribe<AutomaticScriptStepAddedEvent>(OnAutomaticScriptStepAddedEvent);
            eventSubscriber.Subscribe<AutomaticScriptStepEditedEvent>(OnAutomaticScriptStepEditedEvent);
            eventSubscriber.Subscribe<AutomaticScriptStepDeletedEvent>(OnAutomaticScriptStepDeletedEvent);
        }

        public void Show(Device device, AutomaticScript automaticScript, IEnumerable<VisualInspection> visualInspections)
        {
            currentDevice = device;
            currentAutomaticScript = automaticScript;
            currentVisualInspections = visualInspections;
            AutoSaveResultsIsChecked = automaticScript.AutoSaveResults;
            AutoPrintResultsIsChecked = automaticScript.AutoPrintResults;
            // Each model step gets a fresh view model, and the list keeps the order of
            // automaticScript.Steps.
            steps = automaticScript.Steps.Select(s => new AutomaticScriptStepViewModel(s)).ToList();
            UpdateStepsObservableCollection();
            IsVisible = true;
        }

        private void UpdateStepsObservableCollection()
        {
            // The collection is a copy of the list at this moment. Later changes to steps only
            // appear once this method runs again.
            Steps = new ObservableCollection<AutomaticScriptStepViewModel>(steps);
            OnPropertyChanged(nameof(Steps));
        }

        public void Hide()
        {
            // Only the script reference is cleared. The device, visual inspections, step list and
            // checkbox values keep their last values until the next Show.
            currentAutomaticScript = null;
            IsVisible = false;
        }

        private void SaveMethod()
        {
            Debug($"Starting to save steps of automatic script '{currentAutomaticScript.Name}'...");
            // TrySave runs on a new thread, so this method returns right after ShowWaiting opens
            // the waiting dialog. TrySave closes that dialog on both the success path and the
            // failure paths.
            var thread = new Thread(TrySave);
            thread.Start();
            ShowWaiting();
        }

        private void TrySave()
        {
            try
            {
                Debug($"Trying to save steps of automatic script '{currentAutomaticScript.Name}'");
                // The flags and steps are written onto the same script object passed to Show, so
                // the caller's instance is changed in place before the service saves it.
                UpdateCurrentAutomaticScript();
                automaticScriptService.Save(currentAutomaticScript, currentDevice);
                Debug("Steps saved successfully");
                CloseWaiting();
                ShowSaveSucceedMessage();
            }
            catch (Domain.Exceptions.DomainException ex)
            {
                // A domain exception is shown with its own message.
                CloseWaiting();
                Critical("Domain error occurred when saving automatic script steps", ex.Message);
                Critical(ex);
                ShowExceptionOnDialog(ex);
            }
            catch (Exception e)
            {
                // Any other exception is logged in full, but the user only sees the generic
                // localized save error built below.
                CloseWaiting();
                Critical("Error occurred when saving automatic script steps", e.Message);
                Critical(e);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingAutomaticScript));
            }
        }

        private void UpdateCurrentAutomaticScript()
        {
            currentAutomaticScript.AutoSaveResults = AutoSaveResultsIsChecked;
            currentAutomaticScript.AutoPrintResults = AutoPrintResultsIsChecked;
            currentAutomaticScript.Steps = GetSteps();
        }

        private IEnumerable<AutomaticScriptStep> GetSteps()
        {
            // Select is deferred. The script receives a lazy sequence over the current Steps
            // collection instance, and each view model is mapped back to its wrapped model only
            // when the sequence is enumerated.
            return Steps.Select(s => s.ToModel());
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.AutomaticScriptStepsEdited);
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wrapping the localized text in a plain Exception lets the error dialog show that text
        /// instead of the original exception's message.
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

        private void AddLastStepMethod()
        {
            // An index equal to the count means "append": with 4 steps the dialog gets index 4,
            // and List.Insert(4, …) later adds the new step after the last one.
            int stepIndex = steps.Count();
            addAutomaticScriptStepDialog.Show(stepIndex, currentDevice, currentVisualInspections);
        }

        private void OnAutomaticScriptStepAddedEvent(AutomaticScriptStepAddedEvent e)
        {
            var stepViewModel = new AutomaticScriptStepViewModel(e.AutomaticScriptStep);
            // The index comes back from the add dialog's event. Insert accepts 0 to Count and
            // shifts the item at that position and all later items one place down.
            steps.Insert(e.StepIndex, stepViewModel);
            UpdateStepsObservableCollection();
        }

        private void OnAutomaticScriptStepEditedEvent(AutomaticScriptStepEditedEvent e)
        {
            var stepViewModel = new AutomaticScriptStepViewModel(e.AutomaticScriptStep);
            // A new view model replaces the old one at that position instead of calling
            // UpdateWith. The previous instance leaves the list, and the rebuilt Steps collection
            // picks up the new one.
            steps[e.StepIndex] = stepViewModel;
            UpdateStepsObservableCollection();
        }

        private void OnAutomaticScriptStepDeletedEvent(AutomaticScriptStepDeletedEvent e)
        {
            // Removing shifts every later step up by one, so indices held from earlier IndexOf
            // calls no longer match after a deletion.
            steps.RemoveAt(e.StepIndex);
            UpdateStepsObservableCollection();
        }

        private void AddStepBeforeMethod(AutomaticScriptStepViewModel stepViewModel)
        {
            // The new step is inserted at the clicked item's position, which places it before that
            // item. For example, index 2 moves the old third step to index 3.
            int stepIndex = steps.IndexOf(stepViewModel);
            addAutomaticScriptStepDialog.Show(stepIndex, currentDevice, currentVisualInspections);
        }

        private void EditStepMethod(AutomaticScriptStepViewModel stepViewModel)
        {
            int stepIndex = steps.IndexOf(stepViewModel);
            // The wrapped model and its position go to the dialog. The edited event later replaces
            // the entry at that same index.
            editAutomaticScriptStepDialog.Show(stepViewModel.Step, stepIndex, currentDevice, currentVisualInspections);
        }
    }
}

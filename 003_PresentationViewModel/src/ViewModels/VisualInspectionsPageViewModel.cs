/*
 * Drives the page that lists the selected device's visual inspections, together with the
 * instructions of the inspection currently selected. The list loads on a worker thread when the
 * page becomes shown and a reload is pending. A reload starts out pending and is set pending again
 * by each device selection. Events from the dialogs and from deletions update the list in place,
 * except the import event, which reloads it. Selecting an inspection rebuilds the instruction
 * list, and Save copies that list back into the selected domain object and stores it for the
 * current device.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Domain.Application.Services;
using CommunityToolkit.Mvvm.Input;
using Presentation.ViewModel.Events;
using Common.Logging;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Collections.Generic;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Presentation.ViewModel.ViewModels;

public class VisualInspectionsPageViewModel : PageViewModel
{
    private readonly IVisualInspectionService visualInspectionService;
    private readonly INewVisualInspectionDialog newVisualInspectionDialog;
    private readonly IEditVisualInspectionDialog editVisualInspectionDialog;
    private readonly IEventAggregator eventAggregator;
    private readonly IUserInteraction userInteraction;

    /// <summary>
    /// Set only by device selection events and null until the first one arrives. It is passed to
    /// every service call and dialog on this page.
    /// </summary>
    private Device currentDevice;
    /// <summary>
    /// When true, the list is loaded the next time the page is shown. It is cleared only after a
    /// load succeeds, so a failed load is retried on the next show.
    /// </summary>
    private bool shouldReloadDataOnShown;

    public VisualInspectionsPageViewModel(string title, string description, string icon, IVisualInspectionService visualInspectionService, IEventAggregator eventAggregator, IUserInteraction userInteraction, INewVisualInspectionDialog newVisualInspectionDialog, IEditVisualInspectionDialog editVisualInspectionDialog) : base(title, description, icon, "")
    {
        this.visualInspectionService = visualInspectionService ?? throw new ArgumentNullException(nameof(visualInspectionService));
        this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.newVisualInspectionDialog = newVisualInspectionDialog ?? throw new ArgumentNullException(nameof(newVisualInspectionDialog));
        this.editVisualInspectionDialog = editVisualInspectionDialog ?? throw new ArgumentNullException(nameof(editVisualInspectionDialog));
        InitializeCommands();
        Subscribe();
        shouldReloadDataOnShown = true;
        // Created here so IsInstructionsEmpty can be read before any inspection is selected.
        Instructions = new ObservableCollection<FirstLevelInstructionViewModel>();
    }

    private void Subscribe()
    {
        eventAggregator.Subscribe<DeviceSelectionEvent>(OnSelectedDeviceChangedEvent);
        eventAggregator.Subscribe<VisualInspectionAddedEvent>(OnVisualInspectionAddedEvent);
        eventAggregator.Subscribe<VisualInspectionEditedEvent>(OnVisualInspectionEditedEvent);
        eventAggregator.Subscribe<VisualInspectionDeletedEvent>(OnVisualInspectionDeletedEvent);
        eventAggregator.Subscribe<VisualInspectionImportedEvent>(OnVisualInspectionImportedEvent);
    }

    private void OnVisualInspectionImportedEvent(VisualInspectionImportedEvent e)
    {
        // The event comes from the import's worker thread, so the list is reloaded right here and
        // the check below sees the imported inspection.
        TryLoadVisualInspections();

        // The imported inspection is selected only when the reload holds one whose name equals the
        // reported name exactly, with matching case. Otherwise the selection made by the reload
        // (its first item) stays.
        if (VisualInspections.Any(p => p.VisualInspection.Name.Equals(e.ImportedVisualInspectionName)))
        {
            OnPropertyChanged(nameof(VisualInspections));
            SelectedVisualInspection = VisualInspections.First(p =>
                p.VisualInspection.Name.Equals(e.ImportedVisualInspectionName));
        }
    }

    private void OnVisualInspectionAddedEvent(VisualInspectionAddedEvent e)
    {
        if (e?.VisualInspection == null)
        {
            return;
        }
        // The add event comes from the dialog's worker thread, so the collection is changed on the
        // UI thread. The new item is appended, so Last selects it and shows its empty instruction
        // list.
        this.userInteraction.DispatcherInvoke(() =>
        {
            VisualInspections.Add(new VisualInspectionViewModel(e.VisualInspection));
            OnPropertyChanged(nameof(VisualInspections));
            OnPropertyChanged(nameof(IsInstructionsEmpty));
            SelectedVisualInspection = VisualInspections.Last();
        });
    }

    private void OnVisualInspectionEditedEvent(VisualInspectionEditedEvent e)
    {
        if (e?.VisualInspection == null)
        {
            return;
        }

        // Matched by InitialName, because the event's inspection already holds the new name. Only
        // the view model's display values change, and their setters raise the notifications.
        var visualInspection = VisualInspections.FirstOrDefault(v => v.Name == e.InitialName);
        visualInspection.Name = e.VisualInspection.Name;
        visualInspection.Description = e.VisualInspection.Description;
    }

    private void OnVisualInspectionDeletedEvent(VisualInspectionDeletedEvent e)
    {
        if (e?.VisualInspection == null)
        {
            return;
        }

        this.userInteraction.DispatcherInvoke(() =>
        {
            // Single expects exactly one item with the deleted name and throws when there are none
            // or several. Afterwards the first remaining item is selected, or null when the list
            // is empty.
            var i = VisualInspections.Single(v => v.Name == e.VisualInspection.Name);
            this.VisualInspections.Remove(i);
            OnPropertyChanged(nameof(VisualInspections));

            SelectedVisualInspection = VisualInspections.FirstOrDefault();
        });
    }

    private void OnSelectedDeviceChangedEvent(DeviceSelectionEvent e)
    {
        // Deselection events are ignored, so the last selected device stays current. The new
        // device's data is not loaded here but on the next show.
        if (e.IsSelected)
        {
            currentDevice = e.Device;
            shouldReloadDataOnShown = true;
        }
    }

    public string SaveIcon => GetIcon("floppydisk_brown.svg");

    public string PenIcon => GetIcon("pen_blue.svg");

    public string TrashIcon => GetIcon("trash_DE3B40.svg");

    public string CheckIcon => GetIcon("check_14923E.svg");

    public string XmarkIcon => GetIcon("xmark_DE3B40.svg");

    public string EditIcon => GetIcon("boxicons_edit.svg");

    public string InstuctionsIcon => GetIcon("list_check.svg");

    public string AddInspectionText => Resources.AddInspection;

    public string EditVisualInspectionText => Resources.EditInspection;

    public string InstructionsText => Resources.Instructions;

    public string SaveText => Resources.Save;

    public string AddNewInstructionText => Resources.AddNewInstruction;

    public string AddMyNewInstructionText => Resources.AddMyNewInstruction;

    public IRelayCommand AddNewVisualInspection { get; private set; }

    public IRelayCommand EditVisualInspection { get; private set; }

    public IRelayCommand AddNewInstruction { get; private set; }

    public IRelayCommand Save { get; private set; }

    private void InitializeCommands()
    {
        AddNewVisualInspection = new RelayCommand(AddNewVisualInspectionMethod);
        EditVisualInspection = new RelayCommand<VisualInspectionViewModel>(EditVisualInspectionMethod);
        // Enabled only while an inspection is selected; the SelectedVisualInspection setter
        // re-queries it.
        AddNewInstruction = new RelayCommand(AddNewInstructionMethod, CanAddNewInstruction);
        Save = new RelayCommand(SaveSelectedVisualInspectionAsync);
    }

    private bool CanAddNewInstruction()
    {
        return SelectedVisualInspection != null;
    }

    public ObservableCollection<VisualInspectionViewModel> VisualInspections { get; private set; }

    public ObservableCollection<FirstLevelInstructionViewModel> Instructions { get; private set; }

    public bool IsInstructionsEmpty => !Instructions.Any();

    public override bool IsShown
    {
        get => base.IsShown;
        set
        {
            base.IsShown = value;
            // The list loads only when the page becomes shown and a reload is pending, so
            // returning to the page otherwise keeps the current list.
            if (IsShown)
            {
                LoadVisualInspectionsIfRequired();
            }
        }
    }

    private void AddNewVisualInspectionMethod()
    {
        newVisualInspectionDialog.Show(currentDevice);
    }

    private void EditVisualInspectionMethod(VisualInspectionViewModel visualInspectionViewModel)
    {
        editVisualInspectionDialog.Show(currentDevice, visualInspectionViewModel.VisualInspection);
    }

    private void AddNewInstructionMethod()
    {
        // The current last instruction is committed through its own Save command first, but only
        // when it has a name typed in.
        SaveLastInstructionIfFilled();
        var instructionViewModel = new FirstLevelInstructionViewModel(new FirstLevelInstruction(string.Empty, Array.Empty<SecondLevelInstruction>()), this, eventAggregator);
        instructionViewModel.CanEdit = true;
        Instructions.Add(instructionViewModel);
        // Adding to Instructions raises IsInstructionsEmpty through the handler attached in
        // FillInstructions. The published event carries the instruction that is now editable.
        eventAggregator.Publish(new EditInstructionEnabledEvent(instructionViewModel));
    }

    private void SaveLastInstructionIfFilled()
    {
        var lastInstruction = Instructions.LastOrDefault();

        // Matches a non-null last instruction whose EditedName is non-null with at least one
        // character; whitespace such as " " counts as filled.
        if (lastInstruction is { EditedName: { Length: > 0 } })
        {
            lastInstruction.Save.Execute(null);
        }
    }

    private void SaveSelectedVisualInspectionAsync()
    {
        Log.Debug("Starting to save visual inspection...");
        // The save runs on a new thread, and the waiting dialog is shown on the UI thread
        // meanwhile.
        var thread = new System.Threading.Thread(TrySaveSelectedVisualInspection);
        thread.Start();
        ShowWaiting();
    }

    private void TrySaveSelectedVisualInspection()
    {
        try
        {
            Log.Debug("Trying to save visual inspection...");
            SaveSelectedVisualInspection();
            CloseWaiting();
            // On success only the message is shown; the list itself is not reloaded.
            ShowSaveSucceedMessage();
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical("Domain Error occurred on loading visual inspections", ex.Message);
            ShowExceptionOnDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("Error occurred on loading visual inspections", ex.ToString());
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnSavingVisualInspection));
        }
    }

    private void SaveSelectedVisualInspection()
    {
        // Every instruction view model is converted back with GetInstruction, in on-screen order.
        // The result replaces the domain object's instructions in full.
        var instructions = Instructions.Select(i => i.GetInstruction()).ToArray();
        var visualInspection = SelectedVisualInspection.VisualInspection;
        visualInspection.Instructions = instructions;
        visualInspectionService.Save(visualInspection, currentDevice);
    }

    private void ShowSaveSucceedMessage()
    {
        this.userInteraction.ShowMessageDialog(Resources.Success, Resources.VisualInspectionEdited);
    }

    private void LoadVisualInspectionsIfRequired()
    {
        if (shouldReloadDataOnShown)
        {
            LoadVisualInspectionsAsync();
        }
    }

    private void LoadVisualInspectionsAsync()
    {
        Log.Debug("Starting to load visual inspections...");
        var thread = new System.Threading.Thread(TryLoadVisualInspections);
        thread.Start();
        ShowWaiting();
    }

    private void TryLoadVisualInspections()
    {
        try
        {
            Log.Debug("Trying to load visual inspections...");
            var visualInspections = LoadVisualInspections();
            SetVisualInspections(visualInspections);
            // Cleared only after the new list is set, so an exception from the service leaves the
            // reload pending.
            shouldReloadDataOnShown = false;
            CloseWaiting();
        }
        catch (DomainException ex)
        {
            CloseWaiting();
            Log.Critical("Domain Error occurred on loading visual inspections", ex.Message);
            ShowExceptionOnDialog(ex);
        }
        catch (Exception ex)
        {
            CloseWaiting();
            Log.Critical("Error occurred on loading visual inspections", ex.ToString());
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingVisualInspections));
        }
    }

    private void SetVisualInspections(IEnumerable<VisualInspection> visualInspections)
    {
        // The collection is replaced rather than refilled, so its change is raised here.
        VisualInspections = new ObservableCollection<VisualInspectionViewModel>(visualInspections.Select(v => new VisualInspectionViewModel(v)));
        OnPropertyChanged(nameof(VisualInspections));
        // Selecting the first item, or null for an empty list, makes Instructions match the new
        // selection.
        SelectedVisualInspection = VisualInspections.FirstOrDefault();
    }

    private VisualInspectionViewModel selectedVisualInspection;

    /// <summary>
    /// Selecting an inspection shows its instructions.
    /// </summary>
    public VisualInspectionViewModel SelectedVisualInspection
    {
        get => selectedVisualInspection;
        set
        {
            // There is no equality check, so assigning the current item again still rebuilds
            // Instructions from the domain object. Instructions that were added but not yet saved
            // are then no longer listed.
            selectedVisualInspection = value;
            OnPropertyChanged(nameof(SelectedVisualInspection));
            AddNewInstruction.NotifyCanExecuteChanged();
            FillInstructions();
        }
    }

    private IEnumerable<VisualInspection> LoadVisualInspections()
    {
        return visualInspectionService.GetAll(currentDevice);
    }

    private void FillInstructions()
    {
        if (SelectedVisualInspection != null)
        {
            // Each domain instruction gets a new view model that holds this page and the event
            // aggregator.
            var collection = SelectedVisualInspection.VisualInspection.Instructions.Select(i => new FirstLevelInstructionViewModel(i, this, eventAggregator));
            Instructions = new ObservableCollection<FirstLevelInstructionViewModel>(collection);
            // Each new collection needs its own handler, so that later adds and removes keep
            // IsInstructionsEmpty current.
            Instructions.CollectionChanged += OnInstructionsChanged();
            OnPropertyChanged(nameof(Instructions));
            OnPropertyChanged(nameof(IsInstructionsEmpty));
        }
        else
        {
            Instructions = new ObservableCollection<FirstLevelInstructionViewModel>();
            Instructions.CollectionChanged += OnInstructionsChanged();
            OnPropertyChanged(nameof(Instructions));
            OnPropertyChanged(nameof(IsInstructionsEmpty));
        }
    }

    /// <summary>
    /// Returns a new handler rather than being one, so each new Instructions collection is
    /// subscribed with its own instance.
    /// </summary>
    private System.Collections.Specialized.NotifyCollectionChangedEventHandler OnInstructionsChanged()
    {
        return (_, _) =>
        {
            OnPropertyChanged(nameof(Instructions));
            OnPropertyChanged(nameof(IsInstructionsEmpty));
        };
    }

    private void ShowExceptionOnDialog(Exception ex)
    {
        this.userInteraction.ShowErrorMessageDialog(ex);
    }

    private Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        // Only the localized message reaches the user; the caller has already logged the original
        // error.
        return new Exception(message);
    }

    private void ShowWaiting()
    {
        this.userInteraction.ShowWaitingDialog();
    }

    private void CloseWaiting()
    {
        this.userInteraction.CloseWaitingDialogIfOpened();
    }
}

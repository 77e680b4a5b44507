/*
 * Presents one automatic script result as a list row and opens its details popup. The constructor
 * pulls the AutomaticScriptResult out of the given MeasureResult and checks the services. It then
 * fills the name, type, description, status message and execution time once, so these stored
 * strings do not follow later changes to the result. StatusIcon and IsSatisfy, by contrast, are
 * computed on each read. ShowDetails hands this whole view model to the dialog, which builds its
 * measure list from AutomaticScriptResult.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;

namespace Presentation.ViewModel.ViewModels;

public class AutomaticScriptResultViewModel : ViewModel
{
    private IDateTimeHumanizer dateTimeHumanizer;
    /// <summary>
    /// Dialog opened by ShowDetails; for nested scripts, the details dialog passes a new instance
    /// here.
    /// </summary>
    private readonly IAutomaticScriptResultDetailsDialog showResultDetailsDialog;
    private string _name;
    private string _type;
    private string description;
    private string humanizedExecutedAt;
    private string messageStatus;
    private bool _currentMeasureCreated;
    private IRelayCommand _showDetails;

    /// <summary>
    /// The result is extracted before the argument checks run. InitilizeProperties must run last
    /// because it reads AutomaticScriptResult.
    /// </summary>
    public AutomaticScriptResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer, IAutomaticScriptResultDetailsDialog showResultDetailsDialog)
    {
        this.AutomaticScriptResult = measureResult.GetResult<AutomaticScriptResult>();
        this.dateTimeHumanizer = dateTimeHumanizer ?? throw new ArgumentNullException(nameof(dateTimeHumanizer));
        this.showResultDetailsDialog = showResultDetailsDialog ?? throw new ArgumentNullException(nameof(showResultDetailsDialog));
        InitilizeProperties();
    }

    public AutomaticScriptResult AutomaticScriptResult { get; }

    public string MessageIcon => ViewModel.GetIcon("message_lightgrey.svg");

    public string AutomaticScriptIcon => ViewModel.GetIcon("paragraph_lightgrey.svg");

    private string NoneIcon => ViewModel.GetIcon("empty_box_DEE1E6.svg");

    private string NotApplicableIcon => ViewModel.GetIcon("alertquestion_9095A1.svg");

    private string NotPerformedIcon => ViewModel.GetIcon("ban_E3B600.svg");

    private string AbortedIcon => ViewModel.GetIcon("circle_minus_DE3B40.svg");

    private string FailedIcon => ViewModel.GetIcon("xmark_DE3B40.svg");

    private string PerformedIcon => ViewModel.GetIcon("circle_117933.svg");

    private string SuccessIcon => ViewModel.GetIcon("check_117933.svg");

    public string DescriptionIcon => ViewModel.GetIcon("message_lightgrey.svg");

    public string InstuctionsIcon => ViewModel.GetIcon("list_check.svg");

    public string ShowDetailsText => Resources.ShowDetails;

    public string InstructionsText => Resources.Instructions;

    /// <summary>
    /// Fills the display properties once, and each setter raises its own change notification. Type
    /// is always the localized automatic script label, whatever the result holds.
    /// </summary>
    private void InitilizeProperties()
    {
        Name = AutomaticScriptResult.Name;
        Type = Resources.AutomaticScript;
        Description = GetDescription();
        MessageStatus = GetMessageStatus();
        HumanizedExecutedAt = GetHumanizedDateTime();
        CurrentMeasureCreated = true;
    }

    /// <summary>
    /// A null, empty or whitespace-only description is shown as the localized empty-description
    /// text.
    /// </summary>
    private string GetDescription()
    {
        if (string.IsNullOrWhiteSpace(AutomaticScriptResult.Description))
        {
            return Resources.DescriptionEmpty;
        }

        return AutomaticScriptResult.Description;
    }

    public string Name
    {
        get => _name;
        set
        {
            if (_name != value)
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }

    public string Type
    {
        get => _type;
        set
        {
            if (_type != value)
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
    }

    public string Description
    {
        get => description;
        set
        {
            if (description != value)
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }

    public string HumanizedExecutedAt
    {
        get => humanizedExecutedAt;
        set
        {
            if (humanizedExecutedAt != value)
            {
                humanizedExecutedAt = value;
                OnPropertyChanged(nameof(HumanizedExecutedAt));
            }
        }
    }

    public string StatusIcon => GetStatusIcon();

    public string MessageStatus
    {
        get => messageStatus;
        set
        {
            if (messageStatus != value)
            {
                messageStatus = value;
                OnPropertyChanged(nameof(MessageStatus));
            }
        }
    }

    /// <summary>
    /// True only for Success; every other status reads as not satisfied.
    /// </summary>
    public bool IsSatisfy => GetSatisfaction();

    /// <summary>
    /// No equality check, so every assignment raises a notification. It is set to true at the end
    /// of initialization.
    /// </summary>
    public bool CurrentMeasureCreated
    {
        get => _currentMeasureCreated;
        set
        {
            _currentMeasureCreated = value;
            OnPropertyChanged(nameof(CurrentMeasureCreated));
        }
    }

    private bool GetSatisfaction()
    {
        var status = AutomaticScriptResult.Status;
        if (status == MeasureStatus.Success)
        {
            return true;
        }
        return false;
    }

    public IRelayCommand ShowDetails
        => _showDetails ??= new RelayCommand(ShowDetailsMethod);

    private string GetStatusIcon()
        => MeasureResultExtesions.GetStatusIcon(AutomaticScriptResult.Status);

    /// <summary>
    /// Builds the text from the short date and short time patterns of the current culture, joined
    /// by one space. The humanizer is not used here.
    /// </summary>
    private string GetHumanizedDateTime()
    {
        var date = AutomaticScriptResult.ExecutedAt;
        var str = date.ToShortDateString() + " " + date.ToShortTimeString();
        return str;
    }

    /// <summary>
    /// Only Success maps to the all-steps-verified text. The five other listed statuses share one
    /// message, and any unlisted value throws NotSupportedException.
    /// </summary>
    private string GetMessageStatus()
        => AutomaticScriptResult.Status switch
        {
            MeasureStatus.Success => Resources.AllStepsVerifiedSuccessfully,
            MeasureStatus.NotPerformed => Resources.SomeStepsAreNotConforme,
            MeasureStatus.Failed => Resources.SomeStepsAreNotConforme,
            MeasureStatus.NotApplicable => Resources.SomeStepsAreNotConforme,
            MeasureStatus.Performed => Resources.SomeStepsAreNotConforme,
            MeasureStatus.Aborted => Resources.SomeStepsAreNotConforme,
            _ => throw new NotSupportedException(),
        };

    /// <summary>
    /// Passes this view model itself, so the dialog reads the script result and its measures from
    /// it.
    /// </summary>
    private void ShowDetailsMethod()
    {
        this.showResultDetailsDialog.Show(this);
    }
}

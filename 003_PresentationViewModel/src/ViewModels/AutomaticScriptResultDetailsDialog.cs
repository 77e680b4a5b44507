/*
 * Backs a popup that lists the measure results of one automatic script run and shows details for
 * the row the user picks. Show stores the script view model and wraps each MeasureResult in a
 * MeasureResultViewModel kept in a full list. That list becomes the shown list, newest first, and
 * the popup opens through IUserInteraction. Search text, six status flags and two type flags each
 * rebuild the shown list from the full list through FilterMeasuresMethod, while the two order
 * flags re-sort only the rows already shown. Picking a row builds a details view model chosen by
 * measure type and, for single tests, by single test type; a nested script row gets its own new
 * dialog instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.ViewModels.History;
using Presentation.ViewModel.ViewModels.History.SingleTestsResult;

namespace Presentation.ViewModel.ViewModels;

public class AutomaticScriptResultDetailsDialog : DialogViewModel, IAutomaticScriptResultDetailsDialog
{
    private readonly IUserInteraction userInteraction;
    private readonly IDateTimeHumanizer dateTimeHumanizer;

    /// <summary>
    /// Full, unfiltered list built by Show. Every filter pass starts from it, so Show must run
    /// before any search or filter setter does.
    /// </summary>
    private ObservableCollection<MeasureResultViewModel> allMeasuresResultViewModels;
    /// <summary>
    /// The list bound to the view. Filtering and sorting replace it with a new collection instead
    /// of editing it in place, so listeners learn of changes only through the
    /// MeasuresResultViewModels property notification.
    /// </summary>
    private ObservableCollection<MeasureResultViewModel> _measuresResultViewModels;
    private MeasureResultViewModel _selectedMeasureResult;
    private string _searchMeasures;
    /// <summary>
    /// Both order flags can be true at once; FilterMeasuresMethod checks ascending first, so
    /// ascending then wins.
    /// </summary>
    private bool _isOrderByAscending;
    private bool _isOrderByDescending;
    /// <summary>
    /// The six status flags combine with OR among themselves; when all are false, no status
    /// filtering happens.
    /// </summary>
    private bool _notApplicableFilterFilter;
    private bool _notPerformedFilter;
    private bool _abortedFilter;
    private bool _failedResultFilter;
    private bool _performedFilter;
    public bool _successResultFilter;
    /// <summary>
    /// The two type flags also combine with OR; when both are false, no type filtering happens.
    /// </summary>
    private bool _singleTestsFilter;
    private bool _visualInpectionsFilter;
    private IRelayCommand _clearSearchMeasures;
    private IRelayCommand _clearFilter;
    private IRelayCommand _close;
    /// <summary>
    /// Details view model for the selected row, or null when nothing is selected.
    /// </summary>
    private ViewModel _currentMeasureResultDetailsViewModel;

    /// <summary>
    /// Both services are required, and the dialog passes them on to every nested details view model
    /// and dialog it creates.
    /// </summary>
    public AutomaticScriptResultDetailsDialog(IUserInteraction userInteraction, IDateTimeHumanizer dateTimeHumanizer)
    {
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        this.dateTimeHumanizer = dateTimeHumanizer ?? throw new ArgumentNullException(nameof(dateTimeHumanizer));
    }

    public AutomaticScriptResultViewModel AutomaticScriptMeasureResult { get; private set; }

    /// <summary>
    /// The icon and text properties below are read-only and look up their value on each read, so
    /// they raise no change notifications.
    /// </summary>
    public string ClearFilterIcon => ViewModel.GetIcon("filter_off_565D6D.svg");

    public string NotApplicableIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.NotApplicable);

    public string NotPerformedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.NotPerformed);

    public string AbortedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Aborted);

    public string FailedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Failed);

    public string PerformedIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Performed);

    public string SuccessIcon => MeasureResultExtesions.GetStatusIcon(MeasureStatus.Success);

    public string SingleTestIcon => MeasureResultExtesions.GetMeasureIcon(MeasureType.SingleTest);

    public string VisualInspectionIcon => MeasureResultExtesions.GetMeasureIcon(MeasureType.VisualInspection);

    public string InfoIcon => ViewModel.GetIcon("circle_info_565D6D.svg");

    public string IconBack => ViewModel.GetIcon("back.png");

    public string AscendantOrderIcon => ViewModel.GetIcon("clock_ascendant_565D6D.svg");

    public string DescendantOrderIcon => ViewModel.GetIcon("clock_descendant_565D6D.svg");

    public string BackText => Resources.Close;

    public string MeasuresTitle => Resources.Measures;

    public string FilterMeasuresText => Resources.Filter;

    public string SearchPlaceholder => Resources.SearchPlaceholder;

    public string NotApplicableMeasureToolTip => Resources.NotApplicableMeasure;

    public string NotPerformedMeasureToolTip => Resources.NotPerformedMeasure;

    public string AbortedMeasureToolTip => Resources.AbortedMeasure;

    public string FailedMeasureToolTip => Resources.FailedMeasure;

    public string PerformedMeasureToolTip => Resources.PerformedMeasure;

    public string SuccessMeasureToolTip => Resources.SuccessMeasure;

    public string SingleTestToolTip => Resources.SingleTest;

    public string VisualInpectionTooltip => Resources.VisualInspection;

    public string AutomaticScriptTooltip => Resources.AutomaticScript;

    public string ClearFilterTooltip => Resources.ClearFilter;

    public string OrderByDescendingToolTip => Resources.OrderByDescendingToolTip;

    public string OrderByAscendingToolTip => Resources.OrderByAscendingToolTip;

    public string TheResultsAreDisplayedHereMessage => Resources.TheResultsAreDisplayedHere;

    /// <summary>
    /// Set only by Show, filtering and sorting. Assigning the same reference raises no
    /// notification.
    /// </summary>
    public ObservableCollection<MeasureResultViewModel> MeasuresResultViewModels
    {
        get => _measuresResultViewModels;
        private set
        {
            if (_measuresResultViewModels != value)
            {
                _measuresResultViewModels = value;
                OnPropertyChanged(nameof(MeasuresResultViewModels));
            }
        }
    }

    /// <summary>
    /// Each new selection rebuilds the details view model right after notifying, and null clears
    /// it. Reselecting the same row does nothing.
    /// </summary>
    public MeasureResultViewModel SelectedMeasureResult
    {
        get => _selectedMeasureResult;
        set
        {
            if (_selectedMeasureResult != value)
            {
                _selectedMeasureResult = value;
                OnPropertyChanged(nameof(SelectedMeasureResult));
                SetMeasureResultDetailsViewModel();
            }
        }
    }

    /// <summary>
    /// Unlike the other setters, this one has no equality check, so assigning the same text still
    /// refilters.
    /// </summary>
    public string SearchMeasures
    {
        get => _searchMeasures;
        set
        {
            _searchMeasures = value;
            OnPropertyChanged(nameof(SearchMeasures));
            FilterMeasuresMethod();
        }
    }

    public bool IsOrderByAscending
    {
        get => _isOrderByAscending;
        set
        {
            if (_isOrderByAscending != value)
            {
                _isOrderByAscending = value;
                OnPropertyChanged(nameof(IsOrderByAscending));
                // Sorting works on the currently shown list. It does not sort the full source; a
                // later filter pass reapplies the chosen time order.
                OrderMeasuresByOldestToNewset();
            }
        }
    }

    /// <summary>
    /// Sorts only when switched on. Switching it off leaves the shown order as it is until the next
    /// filter pass.
    /// </summary>
    public bool IsOrderByDescending
    {
        get => _isOrderByDescending;
        set
        {
            if (_isOrderByDescending != value)
            {
                _isOrderByDescending = value;
                OnPropertyChanged(nameof(IsOrderByDescending));
                if (value)
                {
                    OrderMeasuresByNewsetToOldest();
                }
            }
        }
    }

    /// <summary>
    /// Each status and type setter below refilters from the full list only when its flag actually
    /// changes.
    /// </summary>
    public bool NotApplicableMeasuresFilter
    {
        get => _notApplicableFilterFilter;
        set
        {
            if (_notApplicableFilterFilter != value)
            {
                _notApplicableFilterFilter = value;
                OnPropertyChanged(nameof(NotApplicableMeasuresFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool NotPerformedMeasuresFilter
    {
        get => _notPerformedFilter;
        set
        {
            if (_notPerformedFilter != value)
            {
                _notPerformedFilter = value;
                OnPropertyChanged(nameof(NotPerformedMeasuresFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool AbortedMeasuresFilter
    {
        get => _abortedFilter;
        set
        {
            if (_abortedFilter != value)
            {
                _abortedFilter = value;
                OnPropertyChanged(nameof(AbortedMeasuresFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool FailedMeasuresFilter
    {
        get => _failedResultFilter;
        set
        {
            if (_failedResultFilter != value)
            {
                _failedResultFilter = value;
                OnPropertyChanged(nameof(FailedMeasuresFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool PerformedMeasuresFilter
    {
        get => _performedFilter;
        set
        {
            if (_performedFilter != value)
            {
                _performedFilter = value;
                OnPropertyChanged(nameof(PerformedMeasuresFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool SuccessMeasuresFilter
    {
        get => _successResultFilter;
        set
        {
            if (_successResultFilter != value)
            {
                _successResultFilter = value;
                OnPropertyChanged(nameof(SuccessMeasuresFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool SingleTestsFilter
    {
        get => _singleTestsFilter;
        set
        {
            if (_singleTestsFilter != value)
            {
                _singleTestsFilter = value;
                OnPropertyChanged(nameof(SingleTestsFilter));
                FilterMeasuresMethod();
            }
        }
    }

    public bool VisualInpectionsFilter
    {
        get => _visualInpectionsFilter;
        set
        {
            if (_visualInpectionsFilter != value)
            {
                _visualInpectionsFilter = value;
                OnPropertyChanged(nameof(VisualInpectionsFilter));
                FilterMeasuresMethod();
            }
        }
    }

    /// <summary>
    /// Drives the visibility of the empty-details hint. Its change is raised from the
    /// CurrentMeasureResultDetailsViewModel setter, which runs right after every selection change.
    /// </summary>
    public bool NoMeasureSelectedVisible => SelectedMeasureResult == null;

    /// <summary>
    /// Commands are created on first read and then reused.
    /// </summary>
    public IRelayCommand ClearSearchMeasures
        => _clearSearchMeasures ??= new RelayCommand(ClearMeasuresSearchByNameMethod);

    public IRelayCommand ClearFilter
        => _clearFilter ??= new RelayCommand(ClearMeasuresFilterMethod);

    public IRelayCommand Close => _close ??= new RelayCommand(CloseDialog);

    /// <summary>
    /// Order matters here: the full list must exist before IsOrderByDescending sorts the shown
    /// list, and both must be ready before the popup opens. The setter compares before acting, so
    /// the sort runs only when the flag goes from false to true, as on the first Show of an
    /// instance.
    /// </summary>
    void IAutomaticScriptResultDetailsDialog.Show(AutomaticScriptResultViewModel measureResult)
    {
        AutomaticScriptMeasureResult = measureResult;
        SetMeasureResultViewModels(measureResult);
        IsOrderByDescending = true;
        userInteraction.ShowPopup(this);
    }

    /// <summary>
    /// Wraps every measure of the script result in a new MeasureResultViewModel that shares the
    /// humanizer. The shown list starts as the same collection instance as the full list, with no
    /// filter applied; an empty MeasureResults gives an empty list.
    /// </summary>
    private void SetMeasureResultViewModels(AutomaticScriptResultViewModel measureResult)
    {
        var measures = measureResult.AutomaticScriptResult.MeasureResults;
        allMeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(
        measures.Select(
                m => new MeasureResultViewModel(m, dateTimeHumanizer)));
        MeasuresResultViewModels = allMeasuresResultViewModels;
    }

    private void ClearMeasuresSearchByNameMethod()
    {
        // Setting SearchMeasures already refilters and keeps any active status or type filters.
        SearchMeasures = string.Empty;
    }

    /// <summary>
    /// Each setter refilters when its flag changes, and the closing call makes sure one pass runs
    /// even when every flag was already false. The search text is kept.
    /// </summary>
    private void ClearMeasuresFilterMethod()
    {
        NotApplicableMeasuresFilter = false;
        NotPerformedMeasuresFilter = false;
        AbortedMeasuresFilter = false;
        FailedMeasuresFilter = false;
        PerformedMeasuresFilter = false;
        SuccessMeasuresFilter = false;
        SingleTestsFilter = false;
        VisualInpectionsFilter = false;
        FilterMeasuresMethod();
    }

    /// <summary>
    /// Rebuilds the shown list in stages: name search, then status, then type, then time order.
    /// Example: with search loop, Failed and Aborted on, and SingleTests on, a row is kept only if
    /// its name contains loop in any case, its status is Failed or Aborted, and its type is
    /// SingleTest.
    /// </summary>
    private void FilterMeasuresMethod()
    {
        var measures = allMeasuresResultViewModels.AsEnumerable();

        // Null or empty text skips the name match. The match is an ordinal, case-insensitive
        // substring test.
        if (!string.IsNullOrEmpty(SearchMeasures))
        {
            measures = measures.Where(measure => measure.Name.Contains(SearchMeasures, StringComparison.OrdinalIgnoreCase));
        }

        // When no status flag is set, this stage is skipped and every status passes.
        if (NotApplicableMeasuresFilter || NotPerformedMeasuresFilter || AbortedMeasuresFilter || FailedMeasuresFilter || PerformedMeasuresFilter || SuccessMeasuresFilter)
        {
            measures = measures.Where(
                measure =>
                    ((NotApplicableMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.NotApplicable) ||
                     (NotPerformedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.NotPerformed) ||
                     (AbortedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Aborted) ||
                     (FailedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Failed) ||
                     (PerformedMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Performed) ||
                     (SuccessMeasuresFilter && measure.MeasureResult.Status == MeasureStatus.Success)));
        }

        // Type flags are collected into a list so that, with both on, either type passes.
        var filtredTypes = new List<MeasureType>();

        if (SingleTestsFilter)
        {
            filtredTypes.Add(MeasureType.SingleTest);
        }

        if (VisualInpectionsFilter)
        {
            filtredTypes.Add(MeasureType.VisualInspection);
        }

        if (filtredTypes.Count > 0)
        {
            measures = measures.Where(measure => filtredTypes.Contains(measure.MeasureResult.Type));
        }

        // When neither order flag is set, the filtered rows keep the order of the full list, which
        // is the order of MeasureResults.
        if (IsOrderByAscending)
        {
            measures = measures.OrderBy(m => m.MeasureResult.ExecutedAt);
        }
        else if (IsOrderByDescending)
        {
            measures = measures.OrderByDescending(m => m.MeasureResult.ExecutedAt);
        }

        // The result follows the chosen time order. ToArray evaluates the query
        // once, before assignment.
        MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(measures.ToArray());
    }

    /// <summary>
    /// Both order helpers sort only the rows already shown, by ExecutedAt, so the current search
    /// and filters stay in effect.
    /// </summary>
    private void OrderMeasuresByNewsetToOldest()
    {
        var measures = MeasuresResultViewModels.OrderByDescending(m => m.MeasureResult.ExecutedAt).ToArray();
        MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(measures);
        OnPropertyChanged(nameof(MeasuresResultViewModels));
    }

    private void OrderMeasuresByOldestToNewset()
    {
        var measures = MeasuresResultViewModels.OrderBy(m => m.MeasureResult.ExecutedAt).ToArray();
        MeasuresResultViewModels = new ObservableCollection<MeasureResultViewModel>(measures);
        OnPropertyChanged(nameof(MeasuresResultViewModels));
    }

    /// <summary>
    /// Changing the details view model also announces NoMeasureSelectedVisible, which lets the view
    /// swap between the hint and the details.
    /// </summary>
    public ViewModel CurrentMeasureResultDetailsViewModel
    {
        get => _currentMeasureResultDetailsViewModel;
        set
        {
            if (_currentMeasureResultDetailsViewModel != value)
            {
                _currentMeasureResultDetailsViewModel = value;
                OnPropertyChanged(nameof(CurrentMeasureResultDetailsViewModel));
                OnPropertyChanged(nameof(NoMeasureSelectedVisible));
            }
        }
    }

    private void SetMeasureResultDetailsViewModel()
    {
        if (SelectedMeasureResult != null)
        {
            CurrentMeasureResultDetailsViewModel = GetMeasureResultDetailsViewModel();
        }
        else
        {
            CurrentMeasureResultDetailsViewModel = null;
        }
    }

    /// <summary>
    /// Picks the details view model by the selected measure's type. Any other type, including a
    /// null type, throws NotSupportedException.
    /// </summary>
    private ViewModel GetMeasureResultDetailsViewModel()
    {
        var measureResultType = _selectedMeasureResult?.MeasureResult.Type;

        return measureResultType switch
        {
            MeasureType.SingleTest => GetSingleTestViewModel(_selectedMeasureResult.MeasureResult.SingleTestType),
            MeasureType.VisualInspection => GetVisualInpectionResultViewModel(),
            MeasureType.AutomaticScript => GetAutomaticScriptResultViewModel(),
            _ => throw new NotSupportedException("Unknown measure result"),
        };
    }

    /// <summary>
    /// A nested automatic script gets a new dialog built with the same services, so its details
    /// popup keeps its own list, filters and selection, separate from this one.
    /// </summary>
    private ViewModel GetAutomaticScriptResultViewModel()
    {
        var showDetails = new AutomaticScriptResultDetailsDialog(this.userInteraction, this.dateTimeHumanizer);
        return new AutomaticScriptResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer, showDetails);
    }

    /// <summary>
    /// Visual inspection details get their own dialog, which takes only the interaction service.
    /// </summary>
    private VisualInpectionResultViewModel GetVisualInpectionResultViewModel()
    {
        var showDetails = new VisualInpectionResultDetailsDialog(this.userInteraction);
        return new VisualInpectionResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer, showDetails);
    }

    /// <summary>
    /// Maps each single test kind to its result view model, each built from the same measure result
    /// and humanizer. Null or an unlisted kind throws NotSupportedException.
    /// </summary>
    private ViewModel GetSingleTestViewModel(SingleTestType? singleTestType) =>
        singleTestType switch
        {
            SingleTestType.ContinuityExternal => new ContinuityExternalResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.ContinuitySocket => new ContinuitySocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.InsulationExternal => new InsulationExternalResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.InsulationSocket => new InsulationSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.DielectricSingleVoltage => new DielectricSingleVoltageResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.DielectricRamp => new DielectricRampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.RCDNoTrip => new Presentation.ViewModel.ViewModels.History.SingleTestsResult.RCDNoTripResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.RCDRamp => new RCDRampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.RCDPulse => new RCDPulseResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.DischargeSocket => new DischargeSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.DischargeTripod => new DischargeTripodResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.TouchLeakageSocket => new TouchLeakageSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.TouchLeakageTripod => new TouchLeakageTripodResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LeakageDirectSocket => new LeakageDirectSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LeakageDirectClamp => new LeakageDirectClampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LeakageDifferentialSocket => new LeakageDifferentialSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LeakageDifferentialClamp => new LeakageDifferentialClampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LeakageSubstitution => new LeakageSubstitutionResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.PowerAndLeakage => new PowerAndLeakageResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.PowerClamp => new PowerClampResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.PowerSocket => new PowerSocketResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LoopImpedance => new LoopImpedanceResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.LineImpedance => new LineImpedanceResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            SingleTestType.PhaseRotation => new PhaseRotationResultViewModel(_selectedMeasureResult.MeasureResult, dateTimeHumanizer),
            _ => throw new NotSupportedException("Unknown Single Test"),
        };

}

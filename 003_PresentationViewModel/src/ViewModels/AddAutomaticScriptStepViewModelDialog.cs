/*
 * Backs a popup in which the user sets up one new step of an automatic script and publishes it
 * once confirmed. Show prepares the popup for a step index: it resets counts and notes, clears
 * every selection flag, hands the device to the two impedance editors, resets all editors and
 * selects the continuity socket step. The selection flags and the SelectStep command decide which
 * stored editor CurrentStepViewModel shows. Ok reads the first raised flag and turns that editor
 * into a domain step with the execution count and notes. It then publishes
 * AutomaticScriptStepAddedEvent and closes the popup, or shows an error and leaves the popup open.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Services.Fuses;
using Domain.AIAssistants;
using Domain.Exceptions;
using Domain.Models.AutomaticScripts;
using Domain.Models.SingleTests;
using Domain.Models.VisualInspections;
using Domain.Models;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.AutomaticScripts.Steps;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Text.RegularExpressions;
using VisualInspection = Domain.Models.VisualInspections.VisualInspection;
namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Holds one long-lived editor per step kind. Each is created once in the constructor and
    /// reused on every Show, which resets it. The visual inspection editor is the exception: it is
    /// rebuilt whenever that step is shown, because it wraps whichever inspection the user chose.
    /// </summary>
    public class AddAutomaticScriptStepViewModelDialog : DialogViewModel, IAddAutomaticScriptStepDialog
    {
        private readonly IUserInteraction userInteraction;
        private readonly IEventAggregator eventAggregator;
        private readonly IFuseService fuseService;
        private readonly IAutomaticScriptImageStepContext automaticScriptImageStepContext;
        private readonly IOpenFileDialog openFileDialog;
        private readonly ITextAssistant textAssistant;
        /// <summary>
        /// Zero-based position received by Show. It is sent unchanged in
        /// AutomaticScriptStepAddedEvent, while StepNumber displays it plus one.
        /// </summary>
        private int currentStepIndex;
        /// <summary>
        /// One flag per selectable step kind. Setting a flag true clears the others only for the
        /// visual inspection flag. GetSelectedStepType returns the first raised flag in its fixed
        /// order, so clearing before setting is what keeps the answer unambiguous.
        /// </summary>
        private bool _continuityExternalIsSelected;
        private bool _continuitySocketIsSelected;
        private bool _insulationExternalIsSelected;
        private bool _insulationSocketIsSelected;
        private bool _dielectricSingleVoltageIsSelected;
        private bool _dielectricRampIsSelected;
        private bool _RCDNoTripIsSelected;
        private bool _RCDPulseIsSelected;
        private bool _RCDRampIsSelected;
        private bool _loopImpedanceIsSelected;
        private bool _lineImpedanceIsSelected;
        private bool _powerSocketIsSelected;
        private bool _powerClampIsSelected;
        private bool _powerAndLeakageIsSelected;
        private bool _leakageDirectSocketIsSelected;
        private bool _leakageDirectClampIsSelected;
        private bool _leakageDifferentialSocketIsSelected;
        private bool _leakageDifferentialClampIsSelected;
        private bool _leakageSubstitutionIsSelected;
        private bool _touchLeakageSocketIsSelected;
        private bool _touchLeakageTripodIsSelected;
        private bool _dischargeSocketIsSelected;
        private bool _dischargeTripodIsSelected;
        private bool _phaseRotationIsSelected;
        private bool _messageStepIsSelected;
        private bool _imageStepIsSelected;
        private bool _visualInspectionIsSelected;
        /// <summary>
        /// Editors for the single tests. InitializeSteps fills them from each model's defaults,
        /// ResetAllStepsProperties resets them on every Show, and the
        /// GetTestAutomaticScriptStepFrom overloads call ToModel on them when Ok runs.
        /// </summary>
        private SingleTestViewModel<ContinuityExternal> _ContinuityExternalViewModel;
        private SingleTestViewModel<ContinuitySocket> _ContinuitySocketViewModel;
        private SingleTestViewModel<InsulationExternal> _InsulationExternalViewModel;
        private SingleTestViewModel<InsulationSocket> _InsulationSocketViewModel;
        private SingleTestViewModel<DielectricSingleVoltage> _DielectricSingleVoltageViewModel;
        private SingleTestViewModel<DielectricRamp> _DielectricRampViewModel;
        private SingleTestViewModel<RCDNoTrip> _RCDNoTripViewModel;
        private SingleTestViewModel<RCDPulse> _RCDPulseViewModel;
        private SingleTestViewModel<RCDRamp> _RCDRampViewModel;
        private SingleTestViewModel<LoopImpedance> _LoopImpedanceViewModel;
        private SingleTestViewModel<LineImpedance> _LineImpedanceViewModel;
        private SingleTestViewModel<PowerSocket> _PowerSocketViewModel;
        private SingleTestViewModel<PowerClamp> _PowerClampViewModel;
        private SingleTestViewModel<PowerAndLeakage> _PowerAndLeakageViewModel;
        private SingleTestViewModel<LeakageDirectSocket> _LeakageDirectSocketViewModel;
        private SingleTestViewModel<LeakageDirectClamp> _LeakageDirectClampViewModel;
        private SingleTestViewModel<LeakageDifferentialSocket> _LeakageDifferentialSocketViewModel;
        private SingleTestViewModel<LeakageDifferentialClamp> _LeakageDifferentialClampViewModel;
        private SingleTestViewModel<LeakageSubstitution> _LeakageSubstitutionViewModel;
        private SingleTestViewModel<TouchLeakageSocket> _TouchLeakageSocketViewModel;
        private SingleTestViewModel<TouchLeakageTripod> _TouchLeakageTripodViewModel;
        private SingleTestViewModel<DischargeSocket> _DischargeSocketViewModel;
        private SingleTestViewModel<DischargeTripod> _DischargeTripodViewModel;
        private SingleTestViewModel<PhaseRotation> _PhaseRotationViewModel;
        private StepViewModel<ImageStep> _ImageStepViewModel;
        private StepViewModel<MessageStep> _MessageStepViewModel;
        /// <summary>
        /// Stays null until GetVisualInspectionStepViewModel builds it for the chosen inspection.
        /// ResetAllStepsProperties therefore reaches it through a null-conditional call.
        /// </summary>
        private StepViewModel<VisualInspection> _VisualInspectionStepViewModel;
        /// <summary>
        /// Wrappers around the inspections passed to Show. SelectedVisualInspection holds the one
        /// the user picked from this sequence.
        /// </summary>
        private IEnumerable<VisualInspectionViewModel> _visualInspections;
        private VisualInspectionViewModel _selectedVisualInspection;
        /// <summary>
        /// Expansion state of the four panels. Their setters keep at most one panel expanded at a
        /// time.
        /// </summary>
        private bool _singleTestsContainerIsExpanded;
        private bool _customizedStepContainerIsExpanded;
        private bool _visualInspectionContainerIsExpanded;
        private bool _optionsContainerIsExpanded;
        /// <summary>
        /// Editor currently shown in the configuration area. Only SelectStepMethod assigns it.
        /// </summary>
        private ViewModel _currentStepViewModel;
        /// <summary>
        /// Raised false then true by SelectStepMethod, so the view receives a change on every
        /// selection, including a repeat selection of the same editor.
        /// </summary>
        private bool _currentStepChanged;
        /// <summary>
        /// Held as text because it binds to an input box. The setter accepts digits only, and
        /// GetExecutionCount parses the text and checks it against the bounds.
        /// </summary>
        private string _executionCount;
        private int _executionCountMin;
        private int _executionCountMax;
        /// <summary>
        /// Localized text that tells the user the allowed range of the execution count.
        /// </summary>
        private string _executionCountThresholds;
        private string _stepNumber;
        /// <summary>
        /// Raised whenever a different editor becomes current. Nothing in this class sets it back
        /// to false, so its setter notifies on every assignment.
        /// </summary>
        private bool _scrollToTop;
        private string _notes;
        /// <summary>
        /// Command backing fields. Each property creates its command on first access and caches it
        /// here.
        /// </summary>
        private ICommand _selectStep;
        private ICommand _close;
        private IRelayCommand _Ok;
        private IRelayCommand _incrementExecutionCount;
        private IRelayCommand _decrementExecutionCount;
        /// <summary>
        /// Step selected by SelectDefaultStep on every Show.
        /// </summary>
        private readonly FlattenStepType defaultStepType = FlattenStepType.ContinuitySocket;
        /// <summary>
        /// Throws ArgumentNullException for any null dependency before building anything.
        /// InitializeSteps must come after the assignments, because the impedance, message and
        /// image editors receive fuseService, userInteraction, textAssistant, the image context and
        /// openFileDialog.
        /// </summary>
        public AddAutomaticScriptStepViewModelDialog(IUserInteraction userInteraction, IEventAggregator eventAggregator, IFuseService fuseService, IAutomaticScriptImageStepContext automaticScriptImageStepContext, IOpenFileDialog openFileDialog, ITextAssistant textAssistant)
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
            this.automaticScriptImageStepContext = automaticScriptImageStepContext ?? throw new ArgumentNullException(nameof(automaticScriptImageStepContext));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
            this.textAssistant = textAssistant ?? throw new ArgumentNullException(nameof(textAssistant));
            InitializeSteps();
            Subscribe();
        }
        /// <summary>
        /// Labels are read from the localized Resources on each binding access. The icon strings
        /// are WPF pack URIs into the application's Themes/Icons resources.
        /// </summary>
        public string ConfigurationOfStepText => Resources.ConfigurationOfStep;
        public string ConfigurationStepIcon => "pack://application:,,,/Themes/Icons/gear_darkgrey.svg";
        public string SelectAndConfigureTestForStepText => Resources.SelectAndConfigureTestForStep;
        public string SingleTestsText => Resources.SingleTests;
        public string SingleTestsIcon => "pack://application:,,,/Themes/Icons/flask_grey.svg";
        public string ContinuityText => Resources.Continuity;
        public string ContinuityIcon => "pack://application:,,,/Themes/Icons/infinity_lightgrey.svg";
        public string InsulationText => Resources.Insulation;
        public string InsulationIcon => "pack://application:,,,/Themes/Icons/shield_lightgrey.svg";
        public string DielectricText => Resources.Dielectric;
        public string DielectricIcon => "pack://application:,,,/Themes/Icons/atom_lightgrey.svg";
        public string RCDText => Resources.RCD;
        public string RCDIcon => "pack://application:,,,/Themes/Icons/plug_lightgrey.svg";
        public string ImpedanceText => Resources.Impedance;
        public string ImpedanceIcon => "pack://application:,,,/Themes/Icons/resistance-band_lightgrey.svg";
        public string PowerText => Resources.Power;
        public string PowerIcon => "pack://application:,,,/Themes/Icons/powerpointlogo_lightgrey.svg";
        public string TouchLeakageText => Resources.TouchLeakage;
        public string TouchLeakageIcon => "pack://application:,,,/Themes/Icons/lightning_lightgrey.svg";
        public string CurrentLeakageText => Resources.CurrentLeakage;
        public string CurrentLeakageIcon => "pack://application:,,,/Themes/Icons/lightning_lightgrey.svg";
        public string TimeText => Resources.Time;
        public string TimeIcon => "pack://application:,,,/Themes/Icons/stopwatch_lightgrey.svg";
        public string PhaseRotationText => Resources.PhaseRotation;
        public string PhaseRotationIcon => "pack://application:,,,/Themes/Icons/reuse_lightgrey.svg";
        public string CustomizedStepText => Resources.Customized;
        public string ImageIcon => "pack://application:,,,/Themes/Icons/picture_darkgrey.svg";
        public string MessageIcon => "pack://application:,,,/Themes/Icons/note_darkgrey.svg";
        public string VisualInspectionText => Resources.VisualInspection;
        public string VisualInspectionIcon => "pack://application:,,,/Themes/Icons/eye_grey.svg";
        public string IconOK => "pack://application:,,,/Themes/Icons/check_brown.png";
        public string OKText => Resources.OK;
        public string IconBack => "pack://application:,,,/Themes/Icons/back.png";
        public string BackText => Resources.Back;
        public string ExternalText => Resources.External;
        public string SocketText => Resources.Socket;
        public string TripodText => Resources.Tripod;
        public string ClampText => Resources.Clamp;
        public string SingleVoltageText => Resources.SingleVoltage;
        public string RampText => Resources.Ramp;
        public string NoTripText => Resources.NoTrip;
        public string ImpulseText => Resources.Impulse;
        public string InRampText => Resources.InRamp;
        public string LoopText => Resources.Loop;
        public string LineText => Resources.Line;
        public string AloneText => Resources.Alone;
        public string WithLeakageText => Resources.WithLeakage;
        public string LeakageText => Resources.Leakage;
        public string DirectText => Resources.Direct;
        public string DifferentialText => Resources.Differential;
        public string SubstitutionText => Resources.Substitution;
        public string TouchLeakageSocketText => Resources.OnTouchSocket;
        public string TouchLeakageTripodText => Resources.OnTouchTripod;
        public string DischargeTimeText => Resources.DischargeTime;
        public string DischargeSocketText => Resources.OnDischargeSocket;
        public string DischargeTripodText => Resources.OnDischargeTripod;
        public string OtherText => Resources.Other;
        public string MessageText => Resources.Message;
        public string ImageText => Resources.Image;
        public string ExecuteTheStepText => Resources.ExecuteTheStep;
        public string OptionsText => Resources.Options;
        public string NotesText => Resources.Notes;
        public string ExecutionCountText => Resources.ExecutionCount;
        public string IconOptions => "pack://application:,,,/Themes/Icons/dots_darkgrey.svg";
        public string IconAdd => "pack://application:,,,/Themes/Icons/add_brown.svg";
        public string IconMinus => "pack://application:,,,/Themes/Icons/minus_brown.svg";
        public string IconInfo => "pack://application:,,,/Themes/Icons/circleinfo_brown.svg";
        /// <summary>
        /// ToLower() without arguments applies the current culture's casing rules.
        /// </summary>
        public string TimesText => Resources.Times.ToLower();
        /// <summary>
        /// Each single-test flag stores the value and notifies only when it changes. It never
        /// clears the other flags; UnselectAllSteps, UnselectAllStepsButVisualInspectionStep and
        /// the visual inspection flag do that.
        /// </summary>
        public bool ContinuityExternalIsSelected
        {
            get => _continuityExternalIsSelected;
            set
            {
                if (_continuityExternalIsSelected != value)
                {
                    _continuityExternalIsSelected = value;
                    OnPropertyChanged(nameof(ContinuityExternalIsSelected));
                }
            }
        }
        public bool ContinuitySocketIsSelected
        {
            get => _continuitySocketIsSelected;
            set
            {
                if (_continuitySocketIsSelected != value)
                {
                    _continuitySocketIsSelected = value;
                    OnPropertyChanged(nameof(ContinuitySocketIsSelected));
                }
            }
        }
        public bool InsulationExternalIsSelected
        {
            get => _insulationExternalIsSelected;
            set
            {
                if (_insulationExternalIsSelected != value)
                {
                    _insulationExternalIsSelected = value;
                    OnPropertyChanged(nameof(InsulationExternalIsSelected));
                }
            }
        }
        public bool InsulationSocketIsSelected
        {
            get => _insulationSocketIsSelected;
            set
            {
                if (_insulationSocketIsSelected != value)
                {
                    _insulationSocketIsSelected = value;
                    OnPropertyChanged(nameof(InsulationSocketIsSelected));
                }
            }
        }
        public bool DielectricSingleVoltageIsSelected
        {
            get => _dielectricSingleVoltageIsSelected;
            set
            {
                if (_dielectricSingleVoltageIsSelected != value)
                {
                    _dielectricSingleVoltageIsSelected = value;
                    OnPropertyChanged(nameof(DielectricSingleVoltageIsSelected));
                }
            }
        }
        public bool DielectricRampIsSelected
        {
            get => _dielectricRampIsSelected;
            set
            {
                if (_dielectricRampIsSelected != value)
                {
                    _dielectricRampIsSelected = value;
                    OnPropertyChanged(nameof(DielectricRampIsSelected));
                }
            }
        }
        public bool RCDNoTripIsSelected
        {
            get => _RCDNoTripIsSelected;
            set
            {
                if (_RCDNoTripIsSelected != value)
                {
                    _RCDNoTripIsSelected = value;
                    OnPropertyChanged(nameof(RCDNoTripIsSelected));
                }
            }
        }
        public bool RCDPulseIsSelected
        {
            get => _RCDPulseIsSelected;
            set
            {
                if (_RCDPulseIsSelected != value)
                {
                    _RCDPulseIsSelected = value;
                    OnPropertyChanged(nameof(RCDPulseIsSelected));
                }
            }
        }
        public bool RCDRampIsSelected
        {
            get => _RCDRampIsSelected;
            set
            {
                if (_RCDRampIsSelected != value)
                {
                    _RCDRampIsSelected = value;
                    OnPropertyChanged(nameof(RCDRampIsSelected));
                }
            }
        }
        public bool LoopImpedanceIsSelected
        {
            get => _loopImpedanceIsSelected;
            set
            {
                if (_loopImpedanceIsSelected != value)
                {
                    _loopImpedanceIsSelected = value;
                    OnPropertyChanged(nameof(LoopImpedanceIsSelected));
                }
            }
        }
        public bool LineImpedanceIsSelected
        {
            get => _lineImpedanceIsSelected;
            set
            {
                if (_lineImpedanceIsSelected != value)
                {
                    _lineImpedanceIsSelected = value;
                    OnPropertyChanged(nameof(LineImpedanceIsSelected));
                }
            }
        }
        public bool PowerSocketIsSelected
        {
            get => _powerSocketIsSelected;
            set
            {
                if (_powerSocketIsSelected != value)
                {
                    _powerSocketIsSelected = value;
                    OnPropertyChanged(nameof(PowerSocketIsSelected));
                }
            }
        }
        public bool PowerClampIsSelected
        {
            get => _powerClampIsSelected;
            set
            {
                if (_powerClampIsSelected != value)
                {
                    _powerClampIsSelected = value;
                    OnPropertyChanged(nameof(PowerClampIsSelected));
                }
            }
        }
        public bool PowerAndLeakageIsSelected
        {
            get => _powerAndLeakageIsSelected;
            set
            {
                if (_powerAndLeakageIsSelected != value)
                {
                    _powerAndLeakageIsSelected = value;
                    OnPropertyChanged(nameof(PowerAndLeakageIsSelected));
                }
            }
        }
        public bool LeakageDirectSocketIsSelected
        {
            get => _leakageDirectSocketIsSelected;
            set
            {
                if (_leakageDirectSocketIsSelected != value)
                {
                    _leakageDirectSocketIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDirectSocketIsSelected));
                }
            }
        }
        public bool LeakageDirectClampIsSelected
        {
            get => _leakageDirectClampIsSelected;
            set
            {
                if (_leakageDirectClampIsSelected != value)
                {
                    _leakageDirectClampIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDirectClampIsSelected));
                }
            }
        }
        public bool LeakageDifferentialSocketIsSelected
        {
            get => _leakageDifferentialSocketIsSelected;
            set
            {
                if (_leakageDifferentialSocketIsSelected != value)
                {
                    _leakageDifferentialSocketIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDifferentialSocketIsSelected));
                }
            }
        }
        public bool LeakageDifferentialClampIsSelected
        {
            get => _leakageDifferentialClampIsSelected;
            set
            {
                if (_leakageDifferentialClampIsSelected != value)
                {
                    _leakageDifferentialClampIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDifferentialClampIsSelected));
                }
            }
        }
        public bool LeakageSubstitutionIsSelected
        {
            get => _leakageSubstitutionIsSelected;
            set
            {
                if (_leakageSubstitutionIsSelected != value)
                {
                    _leakageSubstitutionIsSelected = value;
                    OnPropertyChanged(nameof(LeakageSubstitutionIsSelected));
                }
            }
        }
        public bool TouchLeakageSocketIsSelected
        {
            get => _touchLeakageSocketIsSelected;
            set
            {
                if (_touchLeakageSocketIsSelected != value)
                {
                    _touchLeakageSocketIsSelected = value;
                    OnPropertyChanged(nameof(TouchLeakageSocketIsSelected));
                }
            }
        }
        public bool TouchLeakageTripodIsSelected
        {
            get => _touchLeakageTripodIsSelected;
            set
            {
                if (_touchLeakageTripodIsSelected != value)
                {
                    _touchLeakageTripodIsSelected = value;
                    OnPropertyChanged(nameof(TouchLeakageTripodIsSelected));
                }
            }
        }
        public bool DischargeSocketIsSelected
        {
            get => _dischargeSocketIsSelected;
            set
            {
                if (_dischargeSocketIsSelected != value)
                {
                    _dischargeSocketIsSelected = value;
                    OnPropertyChanged(nameof(DischargeSocketIsSelected));
                }
            }
        }
        public bool DischargeTripodIsSelected
        {
            get => _dischargeTripodIsSelected;
            set
            {
                if (_dischargeTripodIsSelected != value)
                {
                    _dischargeTripodIsSelected = value;
                    OnPropertyChanged(nameof(DischargeTripodIsSelected));
                }
            }
        }
        public bool PhaseRotationIsSelected
        {
            get => _phaseRotationIsSelected;
            set
            {
                if (_phaseRotationIsSelected != value)
                {
                    _phaseRotationIsSelected = value;
                    OnPropertyChanged(nameof(PhaseRotationIsSelected));
                }
            }
        }
        /// <summary>
        /// Also notifies ExecutionCountIsEnabled, which is computed from this flag. Selecting a
        /// message step puts the count text back to ExecutionCountMin, so "7" becomes "1", because
        /// a message step is built without an execution count. Clearing the flag leaves the count
        /// as it is.
        /// </summary>
        public bool MessageStepIsSelected
        {
            get => _messageStepIsSelected;
            set
            {
                if (_messageStepIsSelected != value)
                {
                    _messageStepIsSelected = value;
                    OnPropertyChanged(nameof(MessageStepIsSelected));
                    OnPropertyChanged(nameof(ExecutionCountIsEnabled));
                    if (value) ExecutionCount = ExecutionCountMin.ToString();
                }
            }
        }
        /// <summary>
        /// Same rule as the message flag: ExecutionCountIsEnabled is notified, and selection resets
        /// the count text to the minimum, because image steps are built from notes only.
        /// </summary>
        public bool ImageStepIsSelected
        {
            get => _imageStepIsSelected;
            set
            {
                if (_imageStepIsSelected != value)
                {
                    _imageStepIsSelected = value;
                    OnPropertyChanged(nameof(ImageStepIsSelected));
                    OnPropertyChanged(nameof(ExecutionCountIsEnabled));
                    if (value)
                        ExecutionCount = ExecutionCountMin.ToString();
                }
            }
        }
        /// <summary>
        /// Setting this flag true clears every other selection flag through
        /// UnselectAllStepsButVisualInspectionStep. The field is stored before that call, so this
        /// flag remains true. Setting it false clears nothing else.
        /// </summary>
        public bool VisualInspectionIsSelected
        {
            get => _visualInspectionIsSelected;
            set
            {
                if (_visualInspectionIsSelected != value)
                {
                    _visualInspectionIsSelected = value;
                    OnPropertyChanged(nameof(VisualInspectionIsSelected));
                    if (_visualInspectionIsSelected)
                    {
                        UnselectAllStepsButVisualInspectionStep();
                    }
                }
            }
        }
        /// <summary>
        /// Each editor property notifies only when a different instance is assigned. In this class
        /// the single-test, image and message editors are assigned once, in InitializeSteps.
        /// </summary>
        public SingleTestViewModel<ContinuityExternal> ContinuityExternalViewModel
        {
            get => _ContinuityExternalViewModel;
            set
            {
                if (_ContinuityExternalViewModel != value)
                {
                    _ContinuityExternalViewModel = value;
                    OnPropertyChanged(nameof(ContinuityExternalViewModel));
                }
            }
        }
        public SingleTestViewModel<ContinuitySocket> ContinuitySocketViewModel
        {
            get => _ContinuitySocketViewModel;
            set
            {
                if (_ContinuitySocketViewModel != value)
                {
                    _ContinuitySocketViewModel = value;
                    OnPropertyChanged(nameof(ContinuitySocketViewModel));
                }
            }
        }
        public SingleTestViewModel<InsulationExternal> InsulationExternalViewModel
        {
            get => _InsulationExternalViewModel;
            set
            {
                if (_InsulationExternalViewModel != value)
                {
                    _InsulationExternalViewModel = value;
                    OnPropertyChanged(nameof(InsulationExternalViewModel));
                }
            }
        }
        public SingleTestViewModel<InsulationSocket> InsulationSocketViewModel
        {
            get => _InsulationSocketViewModel;
            set
            {
                if (_InsulationSocketViewModel != value)
                {
                    _InsulationSocketViewModel = value;
                    OnPropertyChanged(nameof(InsulationSocketViewModel));
                }
            }
        }
        public SingleTestViewModel<DielectricSingleVoltage> DielectricSingleVoltageViewModel
        {
            get => _DielectricSingleVoltageViewModel;
            set
            {
                if (_DielectricSingleVoltageViewModel != value)
                {
                    _DielectricSingleVoltageViewModel = value;
                    OnPropertyChanged(nameof(DielectricSingleVoltageViewModel));
                }
            }
        }
        public SingleTestViewModel<DielectricRamp> DielectricRampViewModel
        {
            get => _DielectricRampViewModel;
            set
            {
                if (_DielectricRampViewModel != value)
                {
                    _DielectricRampViewModel = value;
                    OnPropertyChanged(nameof(DielectricRampViewModel));
                }
            }
        }
        public SingleTestViewModel<RCDNoTrip> RCDNoTripViewModel
        {
            get => _RCDNoTripViewModel;
            set
            {
                if (_RCDNoTripViewModel != value)
                {
                    _RCDNoTripViewModel = value;
                    OnPropertyChanged(nameof(RCDNoTripViewModel));
                }
            }
        }
        public SingleTestViewModel<RCDPulse> RCDPulseViewModel
        {
            get => _RCDPulseViewModel;
            set
            {
                if (_RCDPulseViewModel != value)
                {
                    _RCDPulseViewModel = value;
                    OnPropertyChanged(nameof(RCDPulseViewModel));
                }
            }
        }
        public SingleTestViewModel<RCDRamp> RCDRampViewModel
        {
            get => _RCDRampViewModel;
            set
            {
                if (_RCDRampViewModel != value)
                {
                    _RCDRampViewModel = value;
                    OnPropertyChanged(nameof(RCDRampViewModel));
                }
            }
        }
        public SingleTestViewModel<LoopImpedance> LoopImpedanceViewModel
        {
            get => _LoopImpedanceViewModel;
            set
            {
                if (_LoopImpedanceViewModel != value)
                {
                    _LoopImpedanceViewModel = value;
                    OnPropertyChanged(nameof(LoopImpedanceViewModel));
                }
            }
        }
        public SingleTestViewModel<LineImpedance> LineImpedanceViewModel
        {
            get => _LineImpedanceViewModel;
            set
            {
                if (_LineImpedanceViewModel != value)
                {
                    _LineImpedanceViewModel = value;
                    OnPropertyChanged(nameof(LineImpedanceViewModel));
                }
            }
        }
        public SingleTestViewModel<PowerSocket> PowerSocketViewModel
        {
            get => _PowerSocketViewModel;
            set
            {
                if (_PowerSocketViewModel != value)
                {
                    _PowerSocketViewModel = value;
                    OnPropertyChanged(nameof(PowerSocketViewModel));
                }
            }
        }
        public SingleTestViewModel<PowerClamp> PowerClampViewModel
        {
            get => _PowerClampViewModel;
            set
            {
                if (_PowerClampViewModel != value)
                {
                    _PowerClampViewModel = value;
                    OnPropertyChanged(nameof(PowerClampViewModel));
                }
            }
        }
        public SingleTestViewModel<PowerAndLeakage> PowerAndLeakageViewModel
        {
            get => _PowerAndLeakageViewModel;
            set
            {
                if (_PowerAndLeakageViewModel != value)
                {
                    _PowerAndLeakageViewModel = value;
                    OnPropertyChanged(nameof(PowerAndLeakageViewModel));
                }
            }
        }
        public SingleTestViewModel<LeakageDirectSocket> LeakageDirectSocketViewModel
        {
            get => _LeakageDirectSocketViewModel;
            set
            {
                if (_LeakageDirectSocketViewModel != value)
                {
                    _LeakageDirectSocketViewModel = value;
                    OnPropertyChanged(nameof(LeakageDirectSocketViewModel));
                }
            }
        }
        public SingleTestViewModel<LeakageDirectClamp> LeakageDirectClampViewModel
        {
            get => _LeakageDirectClampViewModel;
            set
            {
                if (_LeakageDirectClampViewModel != value)
                {
                    _LeakageDirectClampViewModel = value;
                    OnPropertyChanged(nameof(LeakageDirectClampViewModel));
                }
            }
        }
        public SingleTestViewModel<LeakageDifferentialSocket> LeakageDifferentialSocketViewModel
        {
            get => _LeakageDifferentialSocketViewModel;
            set
            {
                if (_LeakageDifferentialSocketViewModel != value)
                {
                    _LeakageDifferentialSocketViewModel = value;
                    OnPropertyChanged(nameof(LeakageDifferentialSocketViewModel));
                }
            }
        }
        public SingleTestViewModel<LeakageDifferentialClamp> LeakageDifferentialClampViewModel
        {
            get => _LeakageDifferentialClampViewModel;
            set
            {
                if (_LeakageDifferentialClampViewModel != value)
                {
                    _LeakageDifferentialClampViewModel = value;
                    OnPropertyChanged(nameof(LeakageDifferentialClampViewModel));
                }
            }
        }
        public SingleTestViewModel<LeakageSubstitution> LeakageSubstitutionViewModel
        {
            get => _LeakageSubstitutionViewModel;
            set
            {
                if (_LeakageSubstitutionViewModel != value)
                {
                    _LeakageSubstitutionViewModel = value;
                    OnPropertyChanged(nameof(LeakageSubstitutionViewModel));
                }
            }
        }
        public SingleTestViewModel<TouchLeakageSocket> TouchLeakageSocketViewModel
        {
            get => _TouchLeakageSocketViewModel;
            set
            {
                if (_TouchLeakageSocketViewModel != value)
                {
                    _TouchLeakageSocketViewModel = value;
                    OnPropertyChanged(nameof(TouchLeakageSocketViewModel));
                }
            }
        }
        public SingleTestViewModel<TouchLeakageTripod> TouchLeakageTripodViewModel
        {
            get => _TouchLeakageTripodViewModel;
            set
            {
                if (_TouchLeakageTripodViewModel != value)
                {
                    _TouchLeakageTripodViewModel = value;
                    OnPropertyChanged(nameof(TouchLeakageTripodViewModel));
                }
            }
        }
        public SingleTestViewModel<DischargeSocket> DischargeSocketViewModel
        {
            get => _DischargeSocketViewModel;
            set
            {
                if (_DischargeSocketViewModel != value)
                {
                    _DischargeSocketViewModel = value;
                    OnPropertyChanged(nameof(DischargeSocketViewModel));
                }
            }
        }
        public SingleTestViewModel<DischargeTripod> DischargeTripodViewModel
        {
            get => _DischargeTripodViewModel;
            set
            {
                if (_DischargeTripodViewModel != value)
                {
                    _DischargeTripodViewModel = value;
                    OnPropertyChanged(nameof(DischargeTripodViewModel));
                }
            }
        }
        public SingleTestViewModel<PhaseRotation> PhaseRotationViewModel
        {
            get => _PhaseRotationViewModel;
            set
            {
                if (_PhaseRotationViewModel != value)
                {
                    _PhaseRotationViewModel = value;
                    OnPropertyChanged(nameof(PhaseRotationViewModel));
                }
            }
        }
        public StepViewModel<ImageStep> ImageStepViewModel
        {
            get => _ImageStepViewModel;
            set
            {
                if (_ImageStepViewModel != value)
                {
                    _ImageStepViewModel = value;
                    OnPropertyChanged(nameof(ImageStepViewModel));
                }
            }
        }
        public StepViewModel<MessageStep> MessageStepViewModel
        {
            get => _MessageStepViewModel;
            set
            {
                if (_MessageStepViewModel != value)
                {
                    _MessageStepViewModel = value;
                    OnPropertyChanged(nameof(MessageStepViewModel));
                }
            }
        }
        public StepViewModel<VisualInspection> VisualInspectionStepViewModel
        {
            get => _VisualInspectionStepViewModel;
            set
            {
                if (_VisualInspectionStepViewModel != value)
                {
                    _VisualInspectionStepViewModel = value;
                    OnPropertyChanged(nameof(VisualInspectionStepViewModel));
                }
            }
        }
        /// <summary>
        /// Compared by reference, so assigning a new sequence always notifies, even when it has the
        /// same contents.
        /// </summary>
        public IEnumerable<VisualInspectionViewModel> VisualInspections
        {
            get => _visualInspections;
            set
            {
                if (_visualInspections != value)
                {
                    _visualInspections = value;
                    OnPropertyChanged(nameof(VisualInspections));
                }
            }
        }
        /// <summary>
        /// Choosing an inspection raises VisualInspectionIsSelected, which in turn clears every
        /// other step flag. Setting this to null only lowers the visual inspection flag and leaves
        /// the other flags as they were.
        /// </summary>
        public VisualInspectionViewModel SelectedVisualInspection
        {
            get => _selectedVisualInspection;
            set
            {
                if (_selectedVisualInspection != value)
                {
                    _selectedVisualInspection = value;
                    OnPropertyChanged(nameof(SelectedVisualInspection));
                    VisualInspectionIsSelected = _selectedVisualInspection != null;
                }
            }
        }
        /// <summary>
        /// The four panel flags behave like an accordion: setting one true sets the other three
        /// false. The nested false assignments do not cascade, because the collapse branch runs
        /// only for true. Example: with Options open, expanding this panel closes Options and
        /// leaves the other two closed. Collapsing a panel opens no other panel.
        /// </summary>
        public bool SingleTestsContainerIsExpanded
        {
            get => _singleTestsContainerIsExpanded;
            set
            {
                if (_singleTestsContainerIsExpanded != value)
                {
                    _singleTestsContainerIsExpanded = value;
                    OnPropertyChanged(nameof(SingleTestsContainerIsExpanded));
                    if (_singleTestsContainerIsExpanded)
                    {
                        CustomizedStepContainerIsExpanded = false;
                        VisualInspectionContainerIsExpanded = false;
                        OptionsContainerIsExpanded = false;
                    }
                }
            }
        }
        /// <summary>
        /// Same accordion rule: expanding the customized step panel closes the single tests, visual
        /// inspection and options panels.
        /// </summary>
        public bool CustomizedStepContainerIsExpanded
        {
            get => _customizedStepContainerIsExpanded;
            set
            {
                if (_customizedStepContainerIsExpanded != value)
                {
                    _customizedStepContainerIsExpanded = value;
                    OnPropertyChanged(nameof(CustomizedStepContainerIsExpanded));
                    if (_customizedStepContainerIsExpanded)
                    {
                        SingleTestsContainerIsExpanded = false;
                        VisualInspectionContainerIsExpanded = false;
                        OptionsContainerIsExpanded = false;
                    }
                }
            }
        }
        /// <summary>
        /// Same accordion rule for the visual inspection panel.
        /// </summary>
        public bool VisualInspectionContainerIsExpanded
        {
            get => _visualInspectionContainerIsExpanded;
            set
            {
                if (_visualInspectionContainerIsExpanded != value)
                {
                    _visualInspectionContainerIsExpanded = value;
                    OnPropertyChanged(nameof(VisualInspectionContainerIsExpanded));
                    if (_visualInspectionContainerIsExpanded)
                    {
                        SingleTestsContainerIsExpanded = false;
                        CustomizedStepContainerIsExpanded = false;
                        OptionsContainerIsExpanded = false;
                    }
                }
            }
        }
        /// <summary>
        /// Same accordion rule for the options panel.
        /// </summary>
        public bool OptionsContainerIsExpanded
        {
            get => _optionsContainerIsExpanded;
            set
            {
                if (_optionsContainerIsExpanded != value)
                {
                    _optionsContainerIsExpanded = value;
                    OnPropertyChanged(nameof(OptionsContainerIsExpanded));
                    if (_optionsContainerIsExpanded)
                    {
                        SingleTestsContainerIsExpanded = false;
                        CustomizedStepContainerIsExpanded = false;
                        VisualInspectionContainerIsExpanded = false;
                    }
                }
            }
        }
        /// <summary>
        /// ScrollToTop is raised only when a different editor is assigned. Reselecting the current
        /// editor neither notifies nor scrolls.
        /// </summary>
        public ViewModel CurrentStepViewModel
        {
            get => _currentStepViewModel;
            set
            {
                if (_currentStepViewModel != value)
                {
                    _currentStepViewModel = value;
                    OnPropertyChanged(nameof(CurrentStepViewModel));
                    ScrollToTop = true;
                }
            }
        }
        /// <summary>
        /// There is no equality check: every assignment raises PropertyChanged. SelectStepMethod
        /// relies on this to emit false then true even when the value was already true.
        /// </summary>
        public bool CurrentStepChanged
        {
            get => _currentStepChanged;
            set
            {
                _currentStepChanged = value;
                OnPropertyChanged(nameof(CurrentStepChanged));
            }
        }
        /// <summary>
        /// False while a message or image step is selected, because those steps take no execution
        /// count. The two flag setters notify this property.
        /// </summary>
        public bool ExecutionCountIsEnabled => !MessageStepIsSelected && !ImageStepIsSelected;
        /// <summary>
        /// Text that is not one or more digits is ignored without notification, so an empty value,
        /// "-2" or "3a" leaves the stored count unchanged. .NET's \d also matches non-ASCII decimal
        /// digits. Range limits are checked later, in GetExecutionCount, so "0" or "500" is stored
        /// here.
        /// </summary>
        public string ExecutionCount
        {
            get => _executionCount;
            set
            {
                if (_executionCount != value && IsValidInteger(value))
                {
                    _executionCount = value;
                    OnPropertyChanged(nameof(ExecutionCount));
                }
            }
        }
        /// <summary>
        /// Lower bound, used by the decrement command, by the message and image selection reset and
        /// by ExecutionCountIsInvalid. InitializeProperties sets it to 1 on each Show.
        /// </summary>
        public int ExecutionCountMin
        {
            get => _executionCountMin;
            set
            {
                if (_executionCountMin != value)
                {
                    _executionCountMin = value;
                    OnPropertyChanged(nameof(ExecutionCountMin));
                }
            }
        }
        /// <summary>
        /// Upper bound, used by the increment command and by ExecutionCountIsInvalid.
        /// InitializeProperties sets it to 100 on each Show.
        /// </summary>
        public int ExecutionCountMax
        {
            get => _executionCountMax;
            set
            {
                if (_executionCountMax != value)
                {
                    _executionCountMax = value;
                    OnPropertyChanged(nameof(ExecutionCountMax));
                }
            }
        }
        public string ExecutionCountThresholds
        {
            get => _executionCountThresholds;
            set
            {
                if (_executionCountThresholds != value)
                {
                    _executionCountThresholds = value;
                    OnPropertyChanged(nameof(ExecutionCountThresholds));
                }
            }
        }
        /// <summary>
        /// One-based display text of the step position, derived from the index passed to Show.
        /// </summary>
        public string StepNumber
        {
            get => _stepNumber;
            set
            {
                if (_stepNumber != value)
                {
                    _stepNumber = value;
                    OnPropertyChanged(nameof(StepNumber));
                }
            }
        }
        public bool ScrollToTop
        {
            get => _scrollToTop;
            set
            {
                _scrollToTop = value;
                OnPropertyChanged(nameof(ScrollToTop));
            }
        }
        /// <summary>
        /// The change test compares the untrimmed value, and the stored text is then cut to its
        /// first 200 characters. A 250-character paste keeps characters 0 to 199. The counter text
        /// is notified as well because it is computed from Notes.
        /// </summary>
        public string Notes
        {
            get => _notes;
            set
            {
                if (_notes != value)
                {
                    _notes = TrimInputToMaxLength(value, 200);
                    OnPropertyChanged(nameof(Notes));
                    OnPropertyChanged(nameof(NumberOfNotesCharactersText));
                }
            }
        }
        /// <summary>
        /// Recomputed on each read. The Notes setter raises its change notice.
        /// </summary>
        public string NumberOfNotesCharactersText => GetNumberOfNotesCharactersText();
        /// <summary>
        /// Created on first access and cached. The command hands its FlattenStepType parameter to
        /// SelectStepMethod, which swaps the displayed editor but sets no flag.
        /// </summary>
        public ICommand SelectStep
        {
            get
            {
                return _selectStep ??= new RelayCommand<FlattenStepType>(SelectStepMethod);
            }
        }
        /// <summary>
        /// Closes through the inherited CloseDialog directly, without the dispatcher hop used by
        /// Hide and by the connection-loss handler.
        /// </summary>
        public ICommand Close
        {
            get
            {
                return _close ??= new RelayCommand(CloseDialog);
            }
        }
        /// <summary>
        /// Created without a can-execute predicate, so the command is always enabled. Validation
        /// happens inside AddStepMethod instead.
        /// </summary>
        public IRelayCommand Ok
        {
            get
            {
                return _Ok ??= new RelayCommand(AddStepMethod);
            }
        }
        /// <summary>
        /// The increment and decrement commands step the count text by one within ExecutionCountMin
        /// and ExecutionCountMax.
        /// </summary>
        public IRelayCommand IncrementExecutionCount
        {
            get
            {
                return _incrementExecutionCount ??= new RelayCommand(IncrementExecutionCountMethod);
            }
        }
        public IRelayCommand DecrementExecutionCount
        {
            get
            {
                return _decrementExecutionCount ??= new RelayCommand(DecrementExecutionCountMethod);
            }
        }
        /// <summary>
        /// Builds each editor from its model's default values, a localized title and an icon file
        /// name. Only the two impedance editors receive fuseService and userInteraction. The image
        /// editor receives the file dialog and image context, the message editor the text
        /// assistant, and the phase rotation editor no model at all. The visual inspection editor
        /// is absent because it needs an inspection the user has chosen.
        /// </summary>
        private void InitializeSteps()
        {
            ContinuityExternalViewModel = new ContinuityExternalViewModel(Resources.ContinuityExternal, "infinity_lightgrey.svg", ContinuityExternal.CreateWithDefaults());
            ContinuitySocketViewModel = new ContinuitySocketViewModel(Resources.ContinuitySocket, "infinity_lightgrey.svg", ContinuitySocket.CreateWithDefaults());
            InsulationExternalViewModel = new InsulationExternalViewModel(Resources.InsulationExternal, "shield_lightgrey.svg", InsulationExternal.CreateWithDefaults());
            InsulationSocketViewModel = new InsulationSocketViewModel(Resources.InsulationSocket, "shield_lightgrey.svg", InsulationSocket.CreateWithDefaults());
            DielectricSingleVoltageViewModel = new DielectricSingleVoltageViewModel(Resources.DielectricSingleVoltage, "atom_lightgrey.svg", DielectricSingleVoltage.CreateWithDefaults());
            DielectricRampViewModel = new DielectricRampViewModel(Resources.DielectricRamp, "atom_lightgrey.svg", DielectricRamp.CreateWithDefaults());
            RCDNoTripViewModel = new RCDNoTripViewModel(Resources.RCDNoTrip, "plug_lightgrey.svg", RCDNoTrip.CreateWithDefaults());
            RCDPulseViewModel = new RCDPulseViewModel(Resources.RCDPulse, "plug_lightgrey.svg", RCDPulse.CreateWithDefaults());
            RCDRampViewModel = new RCDRampViewModel(Resources.RCDRamp, "plug_lightgrey.svg", RCDRamp.CreateWithDefaults());
            LoopImpedanceViewModel = new LoopImpedanceViewModel(Resources.LoopImpedance, "resistance-band_lightgrey.svg", LoopImpedance.CreateWithDefaults(), fuseService, userInteraction, "");
            LineImpedanceViewModel = new LineImpedanceViewModel(Resources.LineImpedance, "resistance-band_lightgrey.svg", LineImpedance.CreateWithDefaults(), fuseService, userInteraction, "");
            PowerSocketViewModel = new PowerSocketViewModel(Resources.PowerSocket, "powerpointlogo_lightgrey.svg", PowerSocket.CreateWithDefaults(), "");
            PowerClampViewModel = new PowerClampViewModel(Resources.PowerClamp, "powerpointlogo_lightgrey.svg", PowerClamp.CreateWithDefaults(), "");
            PowerAndLeakageViewModel = new PowerAndLeakageViewModel(Resources.PowerAndLeakage, "powerpointlogo_lightgrey.svg", PowerAndLeakage.CreateWithDefaults(), "");
            LeakageDirectSocketViewModel = new LeakageDirectSocketViewModel(Resources.LeakageDirectSocket, "lightning_lightgrey.svg", LeakageDirectSocket.CreateWithDefaults(), "");
            LeakageDirectClampViewModel = new LeakageDirectClampViewModel(Resources.LeakageDirectClamp, "lightning_lightgrey.svg", LeakageDirectClamp.CreateWithDefaults(), "");
            LeakageDifferentialSocketViewModel = new LeakageDifferentialSocketViewModel(Resources.LeakageDifferentialSocket, "lightning_lightgrey.svg", LeakageDifferentialSocket.CreateWithDefaults(), "");
            LeakageDifferentialClampViewModel = new LeakageDifferentialClampViewModel(Resources.LeakageDifferentialClamp, "lightning_lightgrey.svg", LeakageDifferentialClamp.CreateWithDefaults(), "");
            LeakageSubstitutionViewModel = new LeakageSubstitutionViewModel(Resources.LeakageSubstitution, "lightning_lightgrey.svg", LeakageSubstitution.CreateWithDefaults(), "");
            TouchLeakageSocketViewModel = new TouchLeakageSocketViewModel(Resources.TouchLeakageSocket, "lightning_lightgrey.svg", TouchLeakageSocket.CreateWithDefaults(), "");
            TouchLeakageTripodViewModel = new TouchLeakageTripodViewModel(Resources.TouchLeakageTripod, "lightning_lightgrey.svg", TouchLeakageTripod.CreateWithDefaults(), "");
            DischargeSocketViewModel = new DischargeSocketViewModel(Resources.DischargeTimeSocket, "stopwatch_lightgrey.svg", DischargeSocket.CreateWithDefaults());
            DischargeTripodViewModel = new DischargeTripodViewModel(Resources.DischargeTimeTripod, "stopwatch_lightgrey.svg", DischargeTripod.CreateWithDefaults());
            PhaseRotationViewModel = new PhaseRotationViewModel(Resources.PhaseRotationSocket, "reuse_lightgrey.svg");
            MessageStepViewModel = new MessageStepViewModel(Resources.CustomizedViaMessage, "note_darkgrey.svg", textAssistant);
            ImageStepViewModel = new ImageStepViewModel(Resources.CustomizedViaImage, "picture_darkgrey.svg", userInteraction, automaticScriptImageStepContext, openFileDialog);
        }
        /// <summary>
        /// Any DeviceLostConnectionEvent closes the popup through the dispatcher, because the
        /// handler is not assumed to run on the UI thread.
        /// </summary>
        private void Subscribe()
        {
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(_ => CloseDialogFromNonUIThread());
        }
        /// <summary>
        /// The steps run in this order. InitializeProperties sets the index, notes and count
        /// bounds. UnselectAllSteps lowers every flag, visual inspection included, so exactly one
        /// can be raised later. The impedance editors then receive the device. Every editor is
        /// reset. SelectDefaultStep raises the continuity socket flag and shows its editor. The
        /// popup appears only after all of that.
        /// </summary>
        public void Show(int stepIndex, Device currentDevice, IEnumerable<VisualInspection> visualInspections)
        {
            InitializeProperties(stepIndex, visualInspections);
            UnselectAllSteps();
            InitializeSingleTestViewModelsWith(currentDevice);
            ResetAllStepsProperties();
            SelectDefaultStep();
            userInteraction.ShowPopup(this);
        }
        /// <summary>
        /// Uses the dispatcher path, so callers on any thread can hide the popup.
        /// </summary>
        public void Hide()
        {
            CloseDialogFromNonUIThread();
        }
        /// <summary>
        /// Worked example: stepIndex 2 shows StepNumber "3". The execution count is set to "1" with
        /// bounds 1 to 100. Notes become empty, which also resets the character counter.
        /// </summary>
        private void InitializeProperties(int stepIndex, IEnumerable<VisualInspection> visualInspections)
        {
            currentStepIndex = stepIndex;
            StepNumber = (stepIndex + 1).ToString();
            // Select is deferred, so the wrapper view models are created when the view enumerates
            // the sequence, and created again on each new enumeration.
            VisualInspections = visualInspections.Select(vi => new VisualInspectionViewModel(vi));
            Notes = string.Empty;
            ExecutionCount = 1.ToString();
            ExecutionCountMin = 1;
            ExecutionCountMax = 100;
            // The literals 1 and 100 match the two bounds assigned just above and fill the
            // localized template's placeholders.
            ExecutionCountThresholds = string.Format(Resources.BetweenXandYTimes, 1, 100);
            // Expanding this panel through its setter collapses the other three.
            SingleTestsContainerIsExpanded = true;
        }
        /// <summary>
        /// Sends CloseDialog through userInteraction.DispatcherInvoke, so the close runs on the
        /// dispatcher whichever thread calls it.
        /// </summary>
        private void CloseDialogFromNonUIThread() => userInteraction.DispatcherInvoke(CloseDialog);
        /// <summary>
        /// Catch clauses are tested top to bottom. The first three show the caught exception's own
        /// message. Any other exception, including InvalidOperationException when no flag is
        /// raised, is logged and replaced by a plain Exception carrying the localized add-step
        /// error. In every failure case nothing is published and the popup stays open.
        /// </summary>
        private void AddStepMethod()
        {
            try
            {
                Log.Debug("Trying to add an automatic script step");
                TryAddStepMethod();
                Log.Debug("Automatic script step added successfully");
            }
            catch (InvalidSingleTestTypeInputException ex)
            {
                // Input errors are logged as warnings. Domain and unexpected errors below are
                // logged as critical.
                Log.Warning("invalid single test input error occurred on add an automatic script step", ex.Message);
                ShowExceptionOnDialog(ex);
            }
            catch (InvalidInputException ex)
            {
                Log.Warning("invalid input error occurred on add an automatic script step", ex.Message);
                ShowExceptionOnDialog(ex);
            }
            catch (DomainException ex)
            {
                Log.Critical("Domain error occurred when adding an automatic script step", ex.Message);
                ShowExceptionOnDialog(ex);
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred when adding an automatic script step", ex.Message);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnAddingAutomaticScriptStep));
            }
        }
        /// <summary>
        /// The step is built before anything is published. A validation exception from ToModel or
        /// from GetExecutionCount therefore leaves no event behind, and the close runs only after a
        /// successful publish.
        /// </summary>
        private void TryAddStepMethod()
        {
            AutomaticScriptStep automaticScriptStep = GetAutomaticScriptStep();
            PublishAutomaticScriptStepAddedEvent(automaticScriptStep);
            CloseDialogFromNonUIThread();
        }
        /// <summary>
        /// Reads the selection flags at the moment Ok runs, not the editor currently displayed.
        /// </summary>
        private AutomaticScriptStep GetAutomaticScriptStep()
        {
            FlattenStepType type = GetSelectedStepType();
            return GetAutomaticScriptStep(type);
        }
        /// <summary>
        /// Each arm passes the editor with its compile-time type, so C# overload resolution picks
        /// the matching GetTestAutomaticScriptStepFrom overload. The typed result is then converted
        /// to AutomaticScriptStep. An enum value without an arm throws ArgumentOutOfRangeException,
        /// which AddStepMethod's general catch handles.
        /// </summary>
        private AutomaticScriptStep GetAutomaticScriptStep(FlattenStepType type) =>
            type switch
            {
                FlattenStepType.ContinuityExternal => GetTestAutomaticScriptStepFrom(ContinuityExternalViewModel),
                FlattenStepType.ContinuitySocket => GetTestAutomaticScriptStepFrom(ContinuitySocketViewModel),
                FlattenStepType.InsulationExternal => GetTestAutomaticScriptStepFrom(InsulationExternalViewModel),
                FlattenStepType.InsulationSocket => GetTestAutomaticScriptStepFrom(InsulationSocketViewModel),
                FlattenStepType.DielectricSingleVoltage => GetTestAutomaticScriptStepFrom(DielectricSingleVoltageViewModel),
                FlattenStepType.DielectricRamp => GetTestAutomaticScriptStepFrom(DielectricRampViewModel),
                FlattenStepType.RCDNoTrip => GetTestAutomaticScriptStepFrom(RCDNoTripViewModel),
                FlattenStepType.RCDPulse => GetTestAutomaticScriptStepFrom(RCDPulseViewModel),
                FlattenStepType.RCDRamp => GetTestAutomaticScriptStepFrom(RCDRampViewModel),
                FlattenStepType.LoopImpedance => GetTestAutomaticScriptStepFrom(LoopImpedanceViewModel),
                FlattenStepType.LineImpedance => GetTestAutomaticScriptStepFrom(LineImpedanceViewModel),
                FlattenStepType.PowerSocket => GetTestAutomaticScriptStepFrom(PowerSocketViewModel),
                FlattenStepType.PowerClamp => GetTestAutomaticScriptStepFrom(PowerClampViewModel),
                FlattenStepType.PowerAndLeakage => GetTestAutomaticScriptStepFrom(PowerAndLeakageViewModel),
                FlattenStepType.LeakageDirectSocket => GetTestAutomaticScriptStepFrom(LeakageDirectSocketViewModel),
                FlattenStepType.LeakageDirectClamp => GetTestAutomaticScriptStepFrom(LeakageDirectClampViewModel),
                FlattenStepType.LeakageDifferentialSocket => GetTestAutomaticScriptStepFrom(LeakageDifferentialSocketViewModel),
                FlattenStepType.LeakageDifferentialClamp => GetTestAutomaticScriptStepFrom(LeakageDifferentialClampViewModel),
                FlattenStepType.LeakageSubstitution => GetTestAutomaticScriptStepFrom(LeakageSubstitutionViewModel),
                FlattenStepType.TouchLeakageSocket => GetTestAutomaticScriptStepFrom(TouchLeakageSocketViewModel),
                FlattenStepType.TouchLeakageTripod => GetTestAutomaticScriptStepFrom(TouchLeakageTripodViewModel),
                FlattenStepType.DischargeSocket => GetTestAutomaticScriptStepFrom(DischargeSocketViewModel),
                FlattenStepType.DischargeTripod => GetTestAutomaticScriptStepFrom(DischargeTripodViewModel),
                FlattenStepType.PhaseRotation => GetTestAutomaticScriptStepFrom(PhaseRotationViewModel),
                FlattenStepType.Image => GetImageAutomaticScriptStep(ImageStepViewModel),
                FlattenStepType.Message => GetMessageAutomaticScriptStepFrom(MessageStepViewModel),
                FlattenStepType.VisualInspection => GetVisualInspectionAutomaticScriptStepFrom(VisualInspectionStepViewModel),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Invalid measure type")
            };

        /// <summary>
        /// Every single-test overload does three things in order: convert the editor to its domain
        /// model, validate and parse the execution count, then build the step with the current
        /// Notes. Because ToModel runs first, an input error in the editor surfaces before the
        /// count is checked.
        /// </summary>
        private AutomaticScriptStep<ContinuityExternal> GetTestAutomaticScriptStepFrom(SingleTestViewModel<ContinuityExternal> viewModel)
        {
            ContinuityExternal measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<ContinuityExternal>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<ContinuitySocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<ContinuitySocket> viewModel)
        {
            ContinuitySocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<ContinuitySocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<InsulationExternal> GetTestAutomaticScriptStepFrom(SingleTestViewModel<InsulationExternal> viewModel)
        {
            InsulationExternal measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<InsulationExternal>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<InsulationSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<InsulationSocket> viewModel)
        {
            InsulationSocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<InsulationSocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<DielectricSingleVoltage> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DielectricSingleVoltage> viewModel)
        {
            DielectricSingleVoltage measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DielectricSingleVoltage>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<DielectricRamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DielectricRamp> viewModel)
        {
            DielectricRamp measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DielectricRamp>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<RCDNoTrip> GetTestAutomaticScriptStepFrom(SingleTestViewModel<RCDNoTrip> viewModel)
        {
            RCDNoTrip measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<RCDNoTrip>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<RCDPulse> GetTestAutomaticScriptStepFrom(SingleTestViewModel<RCDPulse> viewModel)
        {
            RCDPulse measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<RCDPulse>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<RCDRamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<RCDRamp> viewModel)
        {
            RCDRamp measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<RCDRamp>.FromSingleTestStep(measure, executionCount, Notes);
        }
        /// <summary>
        /// The impedance editors were initialized with the device in Show, before this conversion
        /// runs.
        /// </summary>
        private AutomaticScriptStep<LoopImpedance> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LoopImpedance> viewModel)
        {
            LoopImpedance measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LoopImpedance>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<LineImpedance> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LineImpedance> viewModel)
        {
            LineImpedance measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LineImpedance>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<PowerSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PowerSocket> viewModel)
        {
            PowerSocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PowerSocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<PowerClamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PowerClamp> viewModel)
        {
            PowerClamp measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PowerClamp>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<PowerAndLeakage> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PowerAndLeakage> viewModel)
        {
            PowerAndLeakage measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PowerAndLeakage>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<LeakageDirectSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDirectSocket> viewModel)
        {
            LeakageDirectSocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDirectSocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<LeakageDirectClamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDirectClamp> viewModel)
        {
            LeakageDirectClamp measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDirectClamp>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<LeakageDifferentialSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDifferentialSocket> viewModel)
        {
            LeakageDifferentialSocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDifferentialSocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<LeakageDifferentialClamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDifferentialClamp> viewModel)
        {
            LeakageDifferentialClamp measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDifferentialClamp>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<LeakageSubstitution> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageSubstitution> viewModel)
        {
            LeakageSubstitution measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageSubstitution>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<TouchLeakageSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<TouchLeakageSocket> viewModel)
        {
            TouchLeakageSocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<TouchLeakageSocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<TouchLeakageTripod> GetTestAutomaticScriptStepFrom(SingleTestViewModel<TouchLeakageTripod> viewModel)
        {
            TouchLeakageTripod measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<TouchLeakageTripod>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<DischargeSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DischargeSocket> viewModel)
        {
            DischargeSocket measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DischargeSocket>.FromSingleTestStep(measure, executionCount, Notes);
        }
        private AutomaticScriptStep<DischargeTripod> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DischargeTripod> viewModel)
        {
            DischargeTripod measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DischargeTripod>.FromSingleTestStep(measure, executionCount, Notes);
        }
        /// <summary>
        /// Same pattern as the other single tests, even though the phase rotation editor was built
        /// without a default model.
        /// </summary>
        private AutomaticScriptStep<PhaseRotation> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PhaseRotation> viewModel)
        {
            PhaseRotation measure = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PhaseRotation>.FromSingleTestStep(measure, executionCount, Notes);
        }
        /// <summary>
        /// Image and message steps are built from the editor's model and the notes only. No
        /// execution count is read, which matches ExecutionCountIsEnabled being false for them.
        /// </summary>
        private AutomaticScriptStep<ImageStep> GetImageAutomaticScriptStep(StepViewModel<ImageStep> viewModel) =>
            AutomaticScriptStep<ImageStep>.FromImage(viewModel.ToModel(), Notes);
        private AutomaticScriptStep<MessageStep> GetMessageAutomaticScriptStepFrom(StepViewModel<MessageStep> viewModel) =>
            AutomaticScriptStep<MessageStep>.FromMessage(viewModel.ToModel(), Notes);
        /// <summary>
        /// Converts VisualInspectionStepViewModel, the editor most recently built by
        /// GetVisualInspectionStepViewModel, and checks the count like the single tests do.
        /// </summary>
        private AutomaticScriptStep<VisualInspection> GetVisualInspectionAutomaticScriptStepFrom(StepViewModel<VisualInspection> viewModel)
        {
            VisualInspection visualInspection = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<VisualInspection>.FromVisualInspection(visualInspection, executionCount, Notes);
        }
        /// <summary>
        /// With bounds 1 and 100, the text "0" or "101" throws InvalidInputException carrying the
        /// localized field message, which AddStepMethod shows while the popup stays open. The text
        /// "25" returns 25.
        /// </summary>
        private int GetExecutionCount()
        {
            if (ExecutionCountIsInvalid()) throw new InvalidInputException(Resources.InvalidExecuteTheStepField);
            return ExecutionCount.ToInt();
        }
        /// <summary>
        /// Both bounds are inclusive: 1 and 100 are valid, 0 and 101 are not.
        /// </summary>
        private bool ExecutionCountIsInvalid()
        {
            var executionCount = ExecutionCount.ToInt();
            return executionCount < ExecutionCountMin || executionCount > ExecutionCountMax;
        }
        /// <summary>
        /// Sends the zero-based index from Show together with the built step.
        /// </summary>
        private void PublishAutomaticScriptStepAddedEvent(AutomaticScriptStep automaticScriptStep) =>
            eventAggregator.Publish(new AutomaticScriptStepAddedEvent(automaticScriptStep, currentStepIndex));
        private void ShowExceptionOnDialog(Exception ex) => userInteraction.ShowErrorMessageDialog(ex);
        /// <summary>
        /// Wraps a localized text in a plain Exception, so the error dialog shows that text instead
        /// of the original exception's message.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message) => new(message);
        /// <summary>
        /// Stops at the maximum: "99" becomes "100", and "100" stays "100". Text that int.TryParse
        /// rejects is left unchanged. The new text passes the digit check because a value below a
        /// positive maximum plus one stays non-negative.
        /// </summary>
        private void IncrementExecutionCountMethod()
        {
            if (int.TryParse(ExecutionCount, out int value) && value < ExecutionCountMax)
            {
                ExecutionCount = (value + 1).ToString();
            }
        }
        /// <summary>
        /// Stops at the minimum: "2" becomes "1", and "1" stays "1". Unparsable text is left
        /// unchanged.
        /// </summary>
        private void DecrementExecutionCountMethod()
        {
            if (int.TryParse(ExecutionCount, out int value) && value > ExecutionCountMin)
            {
                ExecutionCount = (value - 1).ToString();
            }
        }
        /// <summary>
        /// The pattern is anchored at both ends and requires at least one digit, so an empty
        /// string, signs, spaces and decimal points all fail.
        /// </summary>
        private bool IsValidInteger(string value) => Regex.IsMatch(value, @"^\d+$");
        /// <summary>
        /// Maps a step kind to the editor shown in the configuration area. Every arm returns the
        /// stored instance except VisualInspection, which builds a fresh editor each time it is
        /// called.
        /// </summary>
        private ViewModel GetStepViewModel(FlattenStepType type) =>
            type switch
            {
                FlattenStepType.ContinuityExternal => ContinuityExternalViewModel,
                FlattenStepType.ContinuitySocket => ContinuitySocketViewModel,
                FlattenStepType.InsulationExternal => InsulationExternalViewModel,
                FlattenStepType.InsulationSocket => InsulationSocketViewModel,
                FlattenStepType.DielectricSingleVoltage => DielectricSingleVoltageViewModel,
                FlattenStepType.DielectricRamp => DielectricRampViewModel,
                FlattenStepType.RCDNoTrip => RCDNoTripViewModel,
                FlattenStepType.RCDPulse => RCDPulseViewModel,
                FlattenStepType.RCDRamp => RCDRampViewModel,
                FlattenStepType.LoopImpedance => LoopImpedanceViewModel,
                FlattenStepType.LineImpedance => LineImpedanceViewModel,
                FlattenStepType.PowerSocket => PowerSocketViewModel,
                FlattenStepType.PowerClamp => PowerClampViewModel,
                FlattenStepType.PowerAndLeakage => PowerAndLeakageViewModel,
                FlattenStepType.LeakageDirectSocket => LeakageDirectSocketViewModel,
                FlattenStepType.LeakageDirectClamp => LeakageDirectClampViewModel,
                FlattenStepType.LeakageDifferentialSocket => LeakageDifferentialSocketViewModel,
                FlattenStepType.LeakageDifferentialClamp => LeakageDifferentialClampViewModel,
                FlattenStepType.LeakageSubstitution => LeakageSubstitutionViewModel,
                FlattenStepType.TouchLeakageSocket => TouchLeakageSocketViewModel,
                FlattenStepType.TouchLeakageTripod => TouchLeakageTripodViewModel,
                FlattenStepType.DischargeSocket => DischargeSocketViewModel,
                FlattenStepType.DischargeTripod => DischargeTripodViewModel,
                FlattenStepType.PhaseRotation => PhaseRotationViewModel,
                FlattenStepType.Image => ImageStepViewModel,
                FlattenStepType.Message => MessageStepViewModel,
                FlattenStepType.VisualInspection => GetVisualInspectionStepViewModel(),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Invalid measure type")
            };
        /// <summary>
        /// Builds a new editor around the inspection currently held in SelectedVisualInspection. It
        /// stores the editor so that a later Ok converts this same instance.
        /// SelectedVisualInspection must hold a value when this runs.
        /// </summary>
        private StepViewModel<VisualInspection> GetVisualInspectionStepViewModel()
        {
            VisualInspectionStepViewModel = new VisualInspectionStepViewModel(Resources.VisualInspection, "eye_grey.svg", SelectedVisualInspection.VisualInspection);
            return VisualInspectionStepViewModel;
        }
        /// <summary>
        /// Clears every selection flag, visual inspection included. Show calls it so the flag
        /// raised by SelectDefaultStep ends up the only one.
        /// </summary>
        private void UnselectAllSteps()
        {
            UnselectAllStepsButVisualInspectionStep();
            VisualInspectionIsSelected = false;
        }
        /// <summary>
        /// Lowering the image and message flags also notifies ExecutionCountIsEnabled. Their
        /// setters touch ExecutionCount only when set true, so this leaves the count untouched.
        /// </summary>
        private void UnselectAllStepsButVisualInspectionStep()
        {
            ContinuityExternalIsSelected = false;
            ContinuitySocketIsSelected = false;
            InsulationExternalIsSelected = false;
            InsulationSocketIsSelected = false;
            DielectricSingleVoltageIsSelected = false;
            DielectricRampIsSelected = false;
            RCDNoTripIsSelected = false;
            RCDPulseIsSelected = false;
            RCDRampIsSelected = false;
            LoopImpedanceIsSelected = false;
            LineImpedanceIsSelected = false;
            PowerSocketIsSelected = false;
            PowerClampIsSelected = false;
            PowerAndLeakageIsSelected = false;
            LeakageDirectSocketIsSelected = false;
            LeakageDirectClampIsSelected = false;
            LeakageDifferentialSocketIsSelected = false;
            LeakageDifferentialClampIsSelected = false;
            LeakageSubstitutionIsSelected = false;
            TouchLeakageSocketIsSelected = false;
            TouchLeakageTripodIsSelected = false;
            DischargeSocketIsSelected = false;
            DischargeTripodIsSelected = false;
            PhaseRotationIsSelected = false;
            ImageStepIsSelected = false;
            MessageStepIsSelected = false;
        }

        /// <summary>
        /// Only the loop and line impedance editors are given the device. The other editors get
        /// nothing from it.
        /// </summary>
        private void InitializeSingleTestViewModelsWith(Device device)
        {
            LoopImpedanceViewModel.InitializeWith(device);
            LineImpedanceViewModel.InitializeWith(device);
        }
        /// <summary>
        /// Runs on each Show, so a reopened popup starts from reset values instead of the previous
        /// edit. The visual inspection editor is reached with ?. because it stays null until a
        /// visual inspection step has been shown.
        /// </summary>
        private void ResetAllStepsProperties()
        {
            ContinuityExternalViewModel.ResetProperties();
            ContinuitySocketViewModel.ResetProperties();
            InsulationExternalViewModel.ResetProperties();
            InsulationSocketViewModel.ResetProperties();
            DielectricSingleVoltageViewModel.ResetProperties();
            DielectricRampViewModel.ResetProperties();
            RCDNoTripViewModel.ResetProperties();
            RCDPulseViewModel.ResetProperties();
            RCDRampViewModel.ResetProperties();
            LoopImpedanceViewModel.ResetProperties();
            LineImpedanceViewModel.ResetProperties();
            PowerSocketViewModel.ResetProperties();
            PowerClampViewModel.ResetProperties();
            PowerAndLeakageViewModel.ResetProperties();
            LeakageDirectSocketViewModel.ResetProperties();
            LeakageDirectClampViewModel.ResetProperties();
            LeakageDifferentialSocketViewModel.ResetProperties();
            LeakageDifferentialClampViewModel.ResetProperties();
            LeakageSubstitutionViewModel.ResetProperties();
            TouchLeakageSocketViewModel.ResetProperties();
            TouchLeakageTripodViewModel.ResetProperties();
            DischargeSocketViewModel.ResetProperties();
            DischargeTripodViewModel.ResetProperties();
            PhaseRotationViewModel.ResetProperties();
            ImageStepViewModel.ResetProperties();
            MessageStepViewModel.ResetProperties();
            VisualInspectionStepViewModel?.ResetProperties();
        }
        /// <summary>
        /// Raises the continuity socket flag first, then shows its editor, so the flag and the
        /// displayed editor agree when the popup opens.
        /// </summary>
        private void SelectDefaultStep()
        {
            UpdatePropertiesWithSelectedStep(defaultStepType);
            SelectStepMethod(defaultStepType);
        }
        /// <summary>
        /// Raises one flag without clearing the others, so the caller must clear first, as Show
        /// does through UnselectAllSteps. Only the VisualInspection case clears the rest, through
        /// that flag's setter.
        /// </summary>
        private void UpdatePropertiesWithSelectedStep(FlattenStepType stepType)
        {
            switch (stepType)
            {
                case FlattenStepType.ContinuityExternal: ContinuityExternalIsSelected = true; break;
                case FlattenStepType.ContinuitySocket: ContinuitySocketIsSelected = true; break;
                case FlattenStepType.InsulationExternal: InsulationExternalIsSelected = true; break;
                case FlattenStepType.InsulationSocket: InsulationSocketIsSelected = true; break;
                case FlattenStepType.DielectricSingleVoltage: DielectricSingleVoltageIsSelected = true; break;
                case FlattenStepType.DielectricRamp: DielectricRampIsSelected = true; break;
                case FlattenStepType.RCDNoTrip: RCDNoTripIsSelected = true; break;
                case FlattenStepType.RCDPulse: RCDPulseIsSelected = true; break;
                case FlattenStepType.RCDRamp: RCDRampIsSelected = true; break;
                case FlattenStepType.LoopImpedance: LoopImpedanceIsSelected = true; break;
                case FlattenStepType.LineImpedance: LineImpedanceIsSelected = true; break;
                case FlattenStepType.PowerSocket: PowerSocketIsSelected = true; break;
                case FlattenStepType.PowerClamp: PowerClampIsSelected = true; break;
                case FlattenStepType.PowerAndLeakage: PowerAndLeakageIsSelected = true; break;
                case FlattenStepType.LeakageDirectSocket: LeakageDirectSocketIsSelected = true; break;
                case FlattenStepType.LeakageDirectClamp: LeakageDirectClampIsSelected = true; break;
                case FlattenStepType.LeakageDifferentialSocket: LeakageDifferentialSocketIsSelected = true; break;
                case FlattenStepType.LeakageDifferentialClamp: LeakageDifferentialClampIsSelected = true; break;
                case FlattenStepType.LeakageSubstitution: LeakageSubstitutionIsSelected = true; break;
                case FlattenStepType.TouchLeakageSocket: TouchLeakageSocketIsSelected = true; break;
                case FlattenStepType.TouchLeakageTripod: TouchLeakageTripodIsSelected = true; break;
                case FlattenStepType.DischargeSocket: DischargeSocketIsSelected = true; break;
                case FlattenStepType.DischargeTripod: DischargeTripodIsSelected = true; break;
                case FlattenStepType.PhaseRotation: PhaseRotationIsSelected = true; break;
                case FlattenStepType.Image: ImageStepIsSelected = true; break;
                case FlattenStepType.Message: MessageStepIsSelected = true; break;
                case FlattenStepType.VisualInspection: VisualInspectionIsSelected = true; break;
                default: throw new ArgumentOutOfRangeException(nameof(stepType), stepType, "Invalid step type");
            }
        }
        /// <summary>
        /// Changes no selection flag. Example: choosing the RCD ramp step twice leaves
        /// CurrentStepViewModel unchanged the second time, so no scroll is requested.
        /// CurrentStepChanged still goes false then true, and the view is notified both times.
        /// </summary>
        private void SelectStepMethod(FlattenStepType type)
        {
            CurrentStepChanged = false;
            CurrentStepViewModel = GetStepViewModel(type);
            CurrentStepChanged = true;
        }
        /// <summary>
        /// Checks the flags in a fixed order and returns the first raised one. If both
        /// RCDPulseIsSelected and MessageStepIsSelected are true, the result is RCDPulse. With no
        /// flag raised it throws InvalidOperationException, which AddStepMethod replaces with the
        /// localized add-step error.
        /// </summary>
        public FlattenStepType GetSelectedStepType()
        {
            if (ContinuityExternalIsSelected) return FlattenStepType.ContinuityExternal;
            if (ContinuitySocketIsSelected) return FlattenStepType.ContinuitySocket;
            if (InsulationExternalIsSelected) return FlattenStepType.InsulationExternal;
            if (InsulationSocketIsSelected) return FlattenStepType.InsulationSocket;
            if (DielectricSingleVoltageIsSelected) return FlattenStepType.DielectricSingleVoltage;
            if (DielectricRampIsSelected) return FlattenStepType.DielectricRamp;
            if (RCDNoTripIsSelected) return FlattenStepType.RCDNoTrip;
            if (RCDPulseIsSelected) return FlattenStepType.RCDPulse;
            if (RCDRampIsSelected) return FlattenStepType.RCDRamp;
            if (LoopImpedanceIsSelected) return FlattenStepType.LoopImpedance;
            if (LineImpedanceIsSelected) return FlattenStepType.LineImpedance;
            if (PowerSocketIsSelected) return FlattenStepType.PowerSocket;
            if (PowerClampIsSelected) return FlattenStepType.PowerClamp;
            if (PowerAndLeakageIsSelected) return FlattenStepType.PowerAndLeakage;
            if (LeakageDirectSocketIsSelected) return FlattenStepType.LeakageDirectSocket;
            if (LeakageDirectClampIsSelected) return FlattenStepType.LeakageDirectClamp;
            if (LeakageDifferentialSocketIsSelected) return FlattenStepType.LeakageDifferentialSocket;
            if (LeakageDifferentialClampIsSelected) return FlattenStepType.LeakageDifferentialClamp;
            if (LeakageSubstitutionIsSelected) return FlattenStepType.LeakageSubstitution;
            if (TouchLeakageSocketIsSelected) return FlattenStepType.TouchLeakageSocket;
            if (TouchLeakageTripodIsSelected) return FlattenStepType.TouchLeakageTripod;
            if (DischargeSocketIsSelected) return FlattenStepType.DischargeSocket;
            if (DischargeTripodIsSelected) return FlattenStepType.DischargeTripod;
            if (PhaseRotationIsSelected) return FlattenStepType.PhaseRotation;
            if (ImageStepIsSelected) return FlattenStepType.Image;
            if (MessageStepIsSelected) return FlattenStepType.Message;
            if (VisualInspectionIsSelected) return FlattenStepType.VisualInspection;
            throw new InvalidOperationException("No step selected");
        }
        /// <summary>
        /// Null passes through: input?.Length gives null, and a lifted comparison with null is
        /// false, so the input is returned as it is. A string of 200 characters or fewer is
        /// returned unchanged.
        /// </summary>
        private string TrimInputToMaxLength(string input, int maxInputLength) => input?.Length > maxInputLength ? input.Substring(0, maxInputLength) : input;
        /// <summary>
        /// Formats the typed count, a slash and the 200-character limit, then the lowercased
        /// localized word and a period. 37 typed characters start the text with "37/200". Null
        /// notes count as 0. The literal 200 matches the limit used in the Notes setter.
        /// </summary>
        private string GetNumberOfNotesCharactersText()
        {
            var inputtedCharacters = Notes != null ? Notes.Length : 0;
            return $"{inputtedCharacters}/{200} {Resources.Characters.ToLower()}.";
        }
    }
}

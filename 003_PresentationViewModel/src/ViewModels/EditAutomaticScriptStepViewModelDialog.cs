/*
 * Edits one step of an automatic script in a popup dialog view model. Show takes the stored step,
 * its zero-based index, the current device and the available visual inspections. It rebuilds one
 * child view model per step kind with defaults, loads the stored step into the matching child,
 * sets that kind's selection flag and expands its container. OK is enabled while any selection
 * flag is true; it turns the first selected kind into an AutomaticScriptStep and publishes it with
 * the index. Delete, after confirmation, publishes the index alone, and edit, delete, Hide and a
 * lost device connection all close the dialog through the dispatcher.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Services.Fuses;
using Domain.AIAssistants;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Domain.Models.SingleTests;
using Domain.Models.VisualInspections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.AutomaticScripts.Steps;
using Presentation.ViewModel.ViewModels.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Show resets all per-step state on every call: inspection list, count, notes, child view
    /// models and selection flags. The same instance can therefore be shown again for another step.
    /// Only the event subscription is made once, in the constructor.
    /// </summary>
    public class EditAutomaticScriptStepViewModelDialog : DialogViewModel, IEditAutomaticScriptStepDialog
    {
        /// <summary>
        /// Shows the popup, confirmations and error dialogs, and dispatches closes. It is also
        /// handed to the impedance and image child view models when they are built.
        /// </summary>
        private readonly IUserInteraction userInteraction;
        /// <summary>
        /// Carries the device-lost subscription and the edited and deleted events that report this
        /// dialog's result to the rest of the program.
        /// </summary>
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Used only to construct the loop and line impedance child view models in InitializeSteps.
        /// </summary>
        private readonly IFuseService fuseService;
        /// <summary>
        /// Passed only to the image step child view model.
        /// </summary>
        private readonly IAutomaticScriptImageStepContext automaticScriptImageStepContext;
        /// <summary>
        /// Passed only to the image step child view model, together with userInteraction and the
        /// image step context.
        /// </summary>
        private readonly IOpenFileDialog openFileDialog;
        /// <summary>
        /// Passed only to the message step child view model.
        /// </summary>
        private readonly ITextAssistant textAssistant;
        /// <summary>
        /// Zero-based position of the edited step, set in InitializeProperties. It is carried
        /// unchanged in both the edited and the deleted event so the receiver can locate the step
        /// it refers to.
        /// </summary>
        private int currentStepIndex;

        /// <summary>
        /// Every dependency is required and checked before InitializeSteps runs. So the impedance,
        /// image and message children never receive a null service when they are built here.
        /// </summary>
        public EditAutomaticScriptStepViewModelDialog(IUserInteraction userInteraction, IEventAggregator eventAggregator, IFuseService fuseService, IAutomaticScriptImageStepContext automaticScriptImageStepContext, IOpenFileDialog openFileDialog, ITextAssistant textAssistant)
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
            this.automaticScriptImageStepContext = automaticScriptImageStepContext ?? throw new ArgumentNullException(nameof(automaticScriptImageStepContext));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));
            this.textAssistant = textAssistant ?? throw new ArgumentNullException(nameof(textAssistant));

            // Builds the children once so the view has objects to bind before the first Show. Show
            // rebuilds them all again with fresh defaults.
            InitializeSteps();
            // Subscribed once for the lifetime of the instance, so repeated Show calls do not add
            // further handlers.
            Subscribe();
        }

        #region Texts

        /// <summary>
        /// Localized labels come from Resources and icons are WPF pack URIs into the application's
        /// own resources. These getters hold no state and nothing in the class changes them.
        /// </summary>
        public string ConfigurationOfStepText => Resources.ConfigurationOfStep;
        public string ConfigurationStepIcon => "pack://application:,,,/Themes/Icons/gear_darkgrey.svg";
        public string SelectAndConfigureTestForStepText => Resources.SelectAndConfigureTestForStep;
        #region SingleTests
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
        #endregion SingleTests
        #region CustomizedStep
        public string CustomizedStepText => Resources.Customized;
        public string ImageIcon => "pack://application:,,,/Themes/Icons/picture_darkgrey.svg";
        public string MessageIcon => "pack://application:,,,/Themes/Icons/note_darkgrey.svg";
        #endregion CustomizedStep
        #region VisualInspection
        public string VisualInspectionText => Resources.VisualInspection;
        public string VisualInspectionIcon => "pack://application:,,,/Themes/Icons/eye_grey.svg";
        #endregion VisualInspection
        /// <summary>
        /// The OK and Back icons are PNG files, while the other icons here are SVG.
        /// </summary>
        public string IconOK => "pack://application:,,,/Themes/Icons/check_brown.png";
        public string OKText => Resources.OK;
        public string IconBack => "pack://application:,,,/Themes/Icons/back.png";
        public string BackText => Resources.Back;
        public string DeleteThisStepText => Resources.DeleteThisStep;
        #region SpecificOptions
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
        #endregion SpecificOptions
        #region NonTestStepsOptions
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
        /// ToLower without a culture argument lowercases by the current culture's rules, so the
        /// result follows the UI culture at the moment of reading.
        /// </summary>
        public string TimesText => Resources.Times.ToLower();
        #endregion NonTestStepsOptions

        #endregion Texts

        #region SingleTests

        #region Properties

        /// <summary>
        /// Selection flags, one per step kind. Each setter notifies only on a real change and then
        /// asks the Ok command to re-query CanEditStepMethod, which enables or disables the OK
        /// button. These setters do not clear the other flags; when several are true,
        /// GetSelectedStepType decides which kind wins.
        /// </summary>
        private bool _continuityExternalIsSelected;
        public bool ContinuityExternalIsSelected
        {
            get { return _continuityExternalIsSelected; }
            set
            {
                if (_continuityExternalIsSelected != value)
                {
                    _continuityExternalIsSelected = value;
                    OnPropertyChanged(nameof(ContinuityExternalIsSelected));
                    // Reading Ok builds the command on first use, so this notification works even
                    // before the view has bound the button.
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _continuitySocketIsSelected;
        public bool ContinuitySocketIsSelected
        {
            get { return _continuitySocketIsSelected; }
            set
            {
                if (_continuitySocketIsSelected != value)
                {
                    _continuitySocketIsSelected = value;
                    OnPropertyChanged(nameof(ContinuitySocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _insulationExternalIsSelected;
        public bool InsulationExternalIsSelected
        {
            get { return _insulationExternalIsSelected; }
            set
            {
                if (_insulationExternalIsSelected != value)
                {
                    _insulationExternalIsSelected = value;
                    OnPropertyChanged(nameof(InsulationExternalIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _insulationSocketIsSelected;
        public bool InsulationSocketIsSelected
        {
            get { return _insulationSocketIsSelected; }
            set
            {
                if (_insulationSocketIsSelected != value)
                {
                    _insulationSocketIsSelected = value;
                    OnPropertyChanged(nameof(InsulationSocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _dielectricSingleVoltageIsSelected;
        public bool DielectricSingleVoltageIsSelected
        {
            get { return _dielectricSingleVoltageIsSelected; }
            set
            {
                if (_dielectricSingleVoltageIsSelected != value)
                {
                    _dielectricSingleVoltageIsSelected = value;
                    OnPropertyChanged(nameof(DielectricSingleVoltageIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _dielectricRampIsSelected;
        public bool DielectricRampIsSelected
        {
            get { return _dielectricRampIsSelected; }
            set
            {
                if (_dielectricRampIsSelected != value)
                {
                    _dielectricRampIsSelected = value;
                    OnPropertyChanged(nameof(DielectricRampIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _RCDNoTripIsSelected;
        public bool RCDNoTripIsSelected
        {
            get { return _RCDNoTripIsSelected; }
            set
            {
                if (_RCDNoTripIsSelected != value)
                {
                    _RCDNoTripIsSelected = value;
                    OnPropertyChanged(nameof(RCDNoTripIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _RCDPulseIsSelected;
        public bool RCDPulseIsSelected
        {
            get { return _RCDPulseIsSelected; }
            set
            {
                if (_RCDPulseIsSelected != value)
                {
                    _RCDPulseIsSelected = value;
                    OnPropertyChanged(nameof(RCDPulseIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _RCDRampIsSelected;
        public bool RCDRampIsSelected
        {
            get { return _RCDRampIsSelected; }
            set
            {
                if (_RCDRampIsSelected != value)
                {
                    _RCDRampIsSelected = value;
                    OnPropertyChanged(nameof(RCDRampIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _loopImpedanceIsSelected;
        public bool LoopImpedanceIsSelected
        {
            get { return _loopImpedanceIsSelected; }
            set
            {
                if (_loopImpedanceIsSelected != value)
                {
                    _loopImpedanceIsSelected = value;
                    OnPropertyChanged(nameof(LoopImpedanceIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _lineImpedanceIsSelected;
        public bool LineImpedanceIsSelected
        {
            get { return _lineImpedanceIsSelected; }
            set
            {
                if (_lineImpedanceIsSelected != value)
                {
                    _lineImpedanceIsSelected = value;
                    OnPropertyChanged(nameof(LineImpedanceIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _powerSocketIsSelected;
        public bool PowerSocketIsSelected
        {
            get { return _powerSocketIsSelected; }
            set
            {
                if (_powerSocketIsSelected != value)
                {
                    _powerSocketIsSelected = value;
                    OnPropertyChanged(nameof(PowerSocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _powerClampIsSelected;
        public bool PowerClampIsSelected
        {
            get { return _powerClampIsSelected; }
            set
            {
                if (_powerClampIsSelected != value)
                {
                    _powerClampIsSelected = value;
                    OnPropertyChanged(nameof(PowerClampIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _powerAndLeakageIsSelected;
        public bool PowerAndLeakageIsSelected
        {
            get { return _powerAndLeakageIsSelected; }
            set
            {
                if (_powerAndLeakageIsSelected != value)
                {
                    _powerAndLeakageIsSelected = value;
                    OnPropertyChanged(nameof(PowerAndLeakageIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _leakageDirectSocketIsSelected;
        public bool LeakageDirectSocketIsSelected
        {
            get { return _leakageDirectSocketIsSelected; }
            set
            {
                if (_leakageDirectSocketIsSelected != value)
                {
                    _leakageDirectSocketIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDirectSocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _leakageDirectClampIsSelected;
        public bool LeakageDirectClampIsSelected
        {
            get { return _leakageDirectClampIsSelected; }
            set
            {
                if (_leakageDirectClampIsSelected != value)
                {
                    _leakageDirectClampIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDirectClampIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _leakageDifferentialSocketIsSelected;
        public bool LeakageDifferentialSocketIsSelected
        {
            get { return _leakageDifferentialSocketIsSelected; }
            set
            {
                if (_leakageDifferentialSocketIsSelected != value)
                {
                    _leakageDifferentialSocketIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDifferentialSocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _leakageDifferentialClampIsSelected;
        public bool LeakageDifferentialClampIsSelected
        {
            get { return _leakageDifferentialClampIsSelected; }
            set
            {
                if (_leakageDifferentialClampIsSelected != value)
                {
                    _leakageDifferentialClampIsSelected = value;
                    OnPropertyChanged(nameof(LeakageDifferentialClampIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _leakageSubstitutionIsSelected;
        public bool LeakageSubstitutionIsSelected
        {
            get { return _leakageSubstitutionIsSelected; }
            set
            {
                if (_leakageSubstitutionIsSelected != value)
                {
                    _leakageSubstitutionIsSelected = value;
                    OnPropertyChanged(nameof(LeakageSubstitutionIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _touchLeakageSocketIsSelected;
        public bool TouchLeakageSocketIsSelected
        {
            get { return _touchLeakageSocketIsSelected; }
            set
            {
                if (_touchLeakageSocketIsSelected != value)
                {
                    _touchLeakageSocketIsSelected = value;
                    OnPropertyChanged(nameof(TouchLeakageSocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _touchLeakageTripodIsSelected;
        public bool TouchLeakageTripodIsSelected
        {
            get { return _touchLeakageTripodIsSelected; }
            set
            {
                if (_touchLeakageTripodIsSelected != value)
                {
                    _touchLeakageTripodIsSelected = value;
                    OnPropertyChanged(nameof(TouchLeakageTripodIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _dischargeSocketIsSelected;
        public bool DischargeSocketIsSelected
        {
            get { return _dischargeSocketIsSelected; }
            set
            {
                if (_dischargeSocketIsSelected != value)
                {
                    _dischargeSocketIsSelected = value;
                    OnPropertyChanged(nameof(DischargeSocketIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        private bool _dischargeTripodIsSelected;
        public bool DischargeTripodIsSelected
        {
            get { return _dischargeTripodIsSelected; }
            set
            {
                if (_dischargeTripodIsSelected != value)
                {
                    _dischargeTripodIsSelected = value;
                    OnPropertyChanged(nameof(DischargeTripodIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Same pattern as the test flags above; the explicit false is the default a bool field
        /// gets anyway.
        /// </summary>
        private bool _phaseRotationIsSelected = false;
        public bool PhaseRotationIsSelected
        {
            get { return _phaseRotationIsSelected; }
            set
            {
                if (_phaseRotationIsSelected != value)
                {
                    _phaseRotationIsSelected = value;
                    OnPropertyChanged(nameof(PhaseRotationIsSelected));
                    Ok.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Besides the usual notifications, this flag drives ExecutionCountIsEnabled, because
        /// message steps are stored without an execution count.
        /// </summary>
        private bool _messageStepIsSelected = false;
        public bool MessageStepIsSelected
        {
            get { return _messageStepIsSelected; }
            set
            {
                if (_messageStepIsSelected != value)
                {
                    _messageStepIsSelected = value;
                    OnPropertyChanged(nameof(MessageStepIsSelected));
                    OnPropertyChanged(nameof(ExecutionCountIsEnabled));
                    Ok.NotifyCanExecuteChanged();
                    // Selecting a message step resets the count text to the minimum, "1" once Show
                    // has set ExecutionCountMin. A value such as "42" left from a test step
                    // therefore does not stay in the disabled field. Deselecting leaves the count
                    // as it is.
                    if (value) ExecutionCount = ExecutionCountMin.ToString();
                }
            }
        }

        /// <summary>
        /// Same role as the message flag, for image steps.
        /// </summary>
        private bool _imageStepIsSelected = false;
        public bool ImageStepIsSelected
        {
            get { return _imageStepIsSelected; }
            set
            {
                if (_imageStepIsSelected != value)
                {
                    _imageStepIsSelected = value;
                    OnPropertyChanged(nameof(ImageStepIsSelected));
                    OnPropertyChanged(nameof(ExecutionCountIsEnabled));
                    Ok.NotifyCanExecuteChanged();
                    // Image steps are built by FromImage, which takes no execution count, so the
                    // count is reset to the minimum just as for message steps.
                    if (value) ExecutionCount = ExecutionCountMin.ToString();
                }
            }
        }

        /// <summary>
        /// The only flag whose setter affects the other flags.
        /// </summary>
        private bool _visualInspectionIsSelected = false;
        public bool VisualInspectionIsSelected
        {
            get { return _visualInspectionIsSelected; }
            set
            {
                if (_visualInspectionIsSelected != value)
                {
                    _visualInspectionIsSelected = value;
                    OnPropertyChanged(nameof(VisualInspectionIsSelected));
                    OnPropertyChanged(nameof(ExecutionCountIsEnabled));
                    Ok.NotifyCanExecuteChanged();

                    if (_visualInspectionIsSelected)
                    {
                        // Selecting a visual inspection clears every other step flag, so
                        // GetSelectedStepType cannot return an earlier test kind. Each cleared
                        // flag notifies and re-queries Ok on its own. Clearing the message or
                        // image flag leaves ExecutionCount alone, because their reset runs only
                        // when they become true.
                        UnselectAllStepsButVisualInspectionStep();
                    }
                }
            }
        }

        /// <summary>
        /// One child view model per step kind, holding the settings the view edits. InitializeSteps
        /// replaces them all on every Show, so bindings follow the PropertyChanged raised by these
        /// setters rather than keeping an earlier instance.
        /// </summary>
        private SingleTestViewModel<ContinuityExternal> _ContinuityExternalViewModel;
        public SingleTestViewModel<ContinuityExternal> ContinuityExternalViewModel
        {
            get { return _ContinuityExternalViewModel; }
            set
            {
                if (_ContinuityExternalViewModel != value)
                {
                    _ContinuityExternalViewModel = value;
                    OnPropertyChanged(nameof(ContinuityExternalViewModel));
                }
            }
        }
        private SingleTestViewModel<ContinuitySocket> _ContinuitySocketViewModel;
        public SingleTestViewModel<ContinuitySocket> ContinuitySocketViewModel
        {
            get { return _ContinuitySocketViewModel; }
            set
            {
                if (_ContinuitySocketViewModel != value)
                {
                    _ContinuitySocketViewModel = value;
                    OnPropertyChanged(nameof(ContinuitySocketViewModel));
                }
            }
        }
        private SingleTestViewModel<InsulationExternal> _InsulationExternalViewModel;
        public SingleTestViewModel<InsulationExternal> InsulationExternalViewModel
        {
            get { return _InsulationExternalViewModel; }
            set
            {
                if (_InsulationExternalViewModel != value)
                {
                    _InsulationExternalViewModel = value;
                    OnPropertyChanged(nameof(InsulationExternalViewModel));
                }
            }
        }
        private SingleTestViewModel<InsulationSocket> _InsulationSocketViewModel;
        public SingleTestViewModel<InsulationSocket> InsulationSocketViewModel
        {
            get { return _InsulationSocketViewModel; }
            set
            {
                if (_InsulationSocketViewModel != value)
                {
                    _InsulationSocketViewModel = value;
                    OnPropertyChanged(nameof(InsulationSocketViewModel));
                }
            }
        }
        private SingleTestViewModel<DielectricSingleVoltage> _DielectricSingleVoltageViewModel;
        public SingleTestViewModel<DielectricSingleVoltage> DielectricSingleVoltageViewModel
        {
            get { return _DielectricSingleVoltageViewModel; }
            set
            {
                if (_DielectricSingleVoltageViewModel != value)
                {
                    _DielectricSingleVoltageViewModel = value;
                    OnPropertyChanged(nameof(DielectricSingleVoltageViewModel));
                }
            }
        }
        private SingleTestViewModel<DielectricRamp> _DielectricRampViewModel;
        public SingleTestViewModel<DielectricRamp> DielectricRampViewModel
        {
            get { return _DielectricRampViewModel; }
            set
            {
                if (_DielectricRampViewModel != value)
                {
                    _DielectricRampViewModel = value;
                    OnPropertyChanged(nameof(DielectricRampViewModel));
                }
            }
        }
        private SingleTestViewModel<RCDNoTrip> _RCDNoTripViewModel;
        public SingleTestViewModel<RCDNoTrip> RCDNoTripViewModel
        {
            get { return _RCDNoTripViewModel; }
            set
            {
                if (_RCDNoTripViewModel != value)
                {
                    _RCDNoTripViewModel = value;
                    OnPropertyChanged(nameof(RCDNoTripViewModel));
                }
            }
        }
        private SingleTestViewModel<RCDPulse> _RCDPulseViewModel;
        public SingleTestViewModel<RCDPulse> RCDPulseViewModel
        {
            get { return _RCDPulseViewModel; }
            set
            {
                if (_RCDPulseViewModel != value)
                {
                    _RCDPulseViewModel = value;
                    OnPropertyChanged(nameof(RCDPulseViewModel));
                }
            }
        }
        private SingleTestViewModel<RCDRamp> _RCDRampViewModel;
        public SingleTestViewModel<RCDRamp> RCDRampViewModel
        {
            get { return _RCDRampViewModel; }
            set
            {
                if (_RCDRampViewModel != value)
                {
                    _RCDRampViewModel = value;
                    OnPropertyChanged(nameof(RCDRampViewModel));
                }
            }
        }
        private SingleTestViewModel<LoopImpedance> _LoopImpedanceViewModel;
        public SingleTestViewModel<LoopImpedance> LoopImpedanceViewModel
        {
            get { return _LoopImpedanceViewModel; }
            set
            {
                if (_LoopImpedanceViewModel != value)
                {
                    _LoopImpedanceViewModel = value;
                    OnPropertyChanged(nameof(LoopImpedanceViewModel));
                }
            }
        }
        private SingleTestViewModel<LineImpedance> _LineImpedanceViewModel;
        public SingleTestViewModel<LineImpedance> LineImpedanceViewModel
        {
            get { return _LineImpedanceViewModel; }
            set
            {
                if (_LineImpedanceViewModel != value)
                {
                    _LineImpedanceViewModel = value;
                    OnPropertyChanged(nameof(LineImpedanceViewModel));
                }
            }
        }
        private SingleTestViewModel<PowerSocket> _PowerSocketViewModel;
        public SingleTestViewModel<PowerSocket> PowerSocketViewModel
        {
            get { return _PowerSocketViewModel; }
            set
            {
                if (_PowerSocketViewModel != value)
                {
                    _PowerSocketViewModel = value;
                    OnPropertyChanged(nameof(PowerSocketViewModel));
                }
            }
        }
        private SingleTestViewModel<PowerClamp> _PowerClampViewModel;
        public SingleTestViewModel<PowerClamp> PowerClampViewModel
        {
            get { return _PowerClampViewModel; }
            set
            {
                if (_PowerClampViewModel != value)
                {
                    _PowerClampViewModel = value;
                    OnPropertyChanged(nameof(PowerClampViewModel));
                }
            }
        }
        private SingleTestViewModel<PowerAndLeakage> _PowerAndLeakageViewModel;
        public SingleTestViewModel<PowerAndLeakage> PowerAndLeakageViewModel
        {
            get { return _PowerAndLeakageViewModel; }
            set
            {
                if (_PowerAndLeakageViewModel != value)
                {
                    _PowerAndLeakageViewModel = value;
                    OnPropertyChanged(nameof(PowerAndLeakageViewModel));
                }
            }
        }
        private SingleTestViewModel<LeakageDirectSocket> _LeakageDirectSocketViewModel;
        public SingleTestViewModel<LeakageDirectSocket> LeakageDirectSocketViewModel
        {
            get { return _LeakageDirectSocketViewModel; }
            set
            {
                if (_LeakageDirectSocketViewModel != value)
                {
                    _LeakageDirectSocketViewModel = value;
                    OnPropertyChanged(nameof(LeakageDirectSocketViewModel));
                }
            }
        }
        private SingleTestViewModel<LeakageDirectClamp> _LeakageDirectClampViewModel;
        public SingleTestViewModel<LeakageDirectClamp> LeakageDirectClampViewModel
        {
            get { return _LeakageDirectClampViewModel; }
            set
            {
                if (_LeakageDirectClampViewModel != value)
                {
                    _LeakageDirectClampViewModel = value;
                    OnPropertyChanged(nameof(LeakageDirectClampViewModel));
                }
            }
        }
        private SingleTestViewModel<LeakageDifferentialSocket> _LeakageDifferentialSocketViewModel;
        public SingleTestViewModel<LeakageDifferentialSocket> LeakageDifferentialSocketViewModel
        {
            get { return _LeakageDifferentialSocketViewModel; }
            set
            {
                if (_LeakageDifferentialSocketViewModel != value)
                {
                    _LeakageDifferentialSocketViewModel = value;
                    OnPropertyChanged(nameof(LeakageDifferentialSocketViewModel));
                }
            }
        }
        private SingleTestViewModel<LeakageDifferentialClamp> _LeakageDifferentialClampViewModel;
        public SingleTestViewModel<LeakageDifferentialClamp> LeakageDifferentialClampViewModel
        {
            get { return _LeakageDifferentialClampViewModel; }
            set
            {
                if (_LeakageDifferentialClampViewModel != value)
                {
                    _LeakageDifferentialClampViewModel = value;
                    OnPropertyChanged(nameof(LeakageDifferentialClampViewModel));
                }
            }
        }
        private SingleTestViewModel<LeakageSubstitution> _LeakageSubstitutionViewModel;
        public SingleTestViewModel<LeakageSubstitution> LeakageSubstitutionViewModel
        {
            get { return _LeakageSubstitutionViewModel; }
            set
            {
                if (_LeakageSubstitutionViewModel != value)
                {
                    _LeakageSubstitutionViewModel = value;
                    OnPropertyChanged(nameof(LeakageSubstitutionViewModel));
                }
            }
        }
        private SingleTestViewModel<TouchLeakageSocket> _TouchLeakageSocketViewModel;
        public SingleTestViewModel<TouchLeakageSocket> TouchLeakageSocketViewModel
        {
            get { return _TouchLeakageSocketViewModel; }
            set
            {
                if (_TouchLeakageSocketViewModel != value)
                {
                    _TouchLeakageSocketViewModel = value;
                    OnPropertyChanged(nameof(TouchLeakageSocketViewModel));
                }
            }
        }
        private SingleTestViewModel<TouchLeakageTripod> _TouchLeakageTripodViewModel;
        public SingleTestViewModel<TouchLeakageTripod> TouchLeakageTripodViewModel
        {
            get { return _TouchLeakageTripodViewModel; }
            set
            {
                if (_TouchLeakageTripodViewModel != value)
                {
                    _TouchLeakageTripodViewModel = value;
                    OnPropertyChanged(nameof(TouchLeakageTripodViewModel));
                }
            }
        }
        private SingleTestViewModel<DischargeSocket> _DischargeSocketViewModel;
        public SingleTestViewModel<DischargeSocket> DischargeSocketViewModel
        {
            get { return _DischargeSocketViewModel; }
            set
            {
                if (_DischargeSocketViewModel != value)
                {
                    _DischargeSocketViewModel = value;
                    OnPropertyChanged(nameof(DischargeSocketViewModel));
                }
            }
        }
        private SingleTestViewModel<DischargeTripod> _DischargeTripodViewModel;
        public SingleTestViewModel<DischargeTripod> DischargeTripodViewModel
        {
            get { return _DischargeTripodViewModel; }
            set
            {
                if (_DischargeTripodViewModel != value)
                {
                    _DischargeTripodViewModel = value;
                    OnPropertyChanged(nameof(DischargeTripodViewModel));
                }
            }
        }
        private SingleTestViewModel<PhaseRotation> _PhaseRotationViewModel;
        public SingleTestViewModel<PhaseRotation> PhaseRotationViewModel
        {
            get { return _PhaseRotationViewModel; }
            set
            {
                if (_PhaseRotationViewModel != value)
                {
                    _PhaseRotationViewModel = value;
                    OnPropertyChanged(nameof(PhaseRotationViewModel));
                }
            }
        }

        /// <summary>
        /// Image and message children are StepViewModel rather than SingleTestViewModel and are
        /// turned into steps by FromImage and FromMessage, without an execution count.
        /// </summary>
        private StepViewModel<ImageStep> _ImageStepViewModel;
        public StepViewModel<ImageStep> ImageStepViewModel
        {
            get { return _ImageStepViewModel; }
            set
            {
                if (_ImageStepViewModel != value)
                {
                    _ImageStepViewModel = value;
                    OnPropertyChanged(nameof(ImageStepViewModel));
                }
            }
        }

        private StepViewModel<MessageStep> _MessageStepViewModel;
        public StepViewModel<MessageStep> MessageStepViewModel
        {
            get { return _MessageStepViewModel; }
            set
            {
                if (_MessageStepViewModel != value)
                {
                    _MessageStepViewModel = value;
                    OnPropertyChanged(nameof(MessageStepViewModel));
                }
            }
        }

        /// <summary>
        /// Unlike the other children, InitializeSteps does not create this one. It is built on
        /// demand from SelectedVisualInspection and stays null until the visual inspection kind is
        /// first selected or loaded.
        /// </summary>
        private StepViewModel<VisualInspection> _VisualInspectionStepViewModel;
        public StepViewModel<VisualInspection> VisualInspectionStepViewModel
        {
            get { return _VisualInspectionStepViewModel; }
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
        /// Wrappers of the inspections passed to Show, rebuilt on every Show. The stored step's
        /// inspection is looked up in this list by name.
        /// </summary>
        private ObservableCollection<VisualInspectionViewModel> _visualInspections;
        public ObservableCollection<VisualInspectionViewModel> VisualInspections
        {
            get { return _visualInspections; }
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
        /// The inspection picked in the list. It is the source from which the visual inspection
        /// child view model is built.
        /// </summary>
        private VisualInspectionViewModel _selectedVisualInspection;
        public VisualInspectionViewModel SelectedVisualInspection
        {
            get { return _selectedVisualInspection; }
            set
            {
                if (_selectedVisualInspection != value)
                {
                    _selectedVisualInspection = value;
                    OnPropertyChanged(nameof(SelectedVisualInspection));
                    // Keeps the visual inspection flag in step with the list. Picking an item sets
                    // the flag, which clears every other step flag. Setting the selection back to
                    // null deselects the kind.
                    VisualInspectionIsSelected = _selectedVisualInspection != null;
                }
            }
        }

        /// <summary>
        /// Made visible when the stored step names an inspection that is not in VisualInspections,
        /// and hidden when a match is found.
        /// </summary>
        private bool _visualInspectionNotExistingMessageVisible;
        public bool VisualInspectionNotExistingMessageVisible
        {
            get { return _visualInspectionNotExistingMessageVisible; }
            set
            {
                if (_visualInspectionNotExistingMessageVisible != value)
                {
                    _visualInspectionNotExistingMessageVisible = value;
                    OnPropertyChanged(nameof(VisualInspectionNotExistingMessageVisible));
                }
            }
        }

        /// <summary>
        /// Holds the localized mismatch text with the missing inspection's name, or an empty string
        /// after a match.
        /// </summary>
        private string _visualInspectionNotExistingMessage;
        public string VisualInspectionNotExistingMessage
        {
            get { return _visualInspectionNotExistingMessage; }
            set
            {
                if (_visualInspectionNotExistingMessage != value)
                {
                    _visualInspectionNotExistingMessage = value;
                    OnPropertyChanged(nameof(VisualInspectionNotExistingMessage));
                }
            }
        }

        /// <summary>
        /// Four expandable containers (single tests, customized step, visual inspection, options)
        /// behave as an accordion. Expanding one collapses the other three; collapsing one leaves
        /// the others alone, so all four may be collapsed.
        /// </summary>
        private bool _singleTestsContainerIsExpanded;

        public bool SingleTestsContainerIsExpanded
        {
            get { return _singleTestsContainerIsExpanded; }
            set
            {
                if (_singleTestsContainerIsExpanded != value)
                {
                    _singleTestsContainerIsExpanded = value;
                    OnPropertyChanged(nameof(SingleTestsContainerIsExpanded));
                    // The cascade stops after one level: the siblings are set to false, and their
                    // setters only collapse others when set to true.
                    if (_singleTestsContainerIsExpanded)
                    {
                        CustomizedStepContainerIsExpanded = false;
                        VisualInspectionContainerIsExpanded = false;
                        OptionsContainerIsExpanded = false;
                    }
                }
            }
        }

        private bool _customizedStepContainerIsExpanded;

        public bool CustomizedStepContainerIsExpanded
        {
            get { return _customizedStepContainerIsExpanded; }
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

        private bool _visualInspectionContainerIsExpanded;

        public bool VisualInspectionContainerIsExpanded
        {
            get { return _visualInspectionContainerIsExpanded; }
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

        private bool _optionsContainerIsExpanded;

        public bool OptionsContainerIsExpanded
        {
            get { return _optionsContainerIsExpanded; }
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
        /// The child view model whose settings the view currently displays. SelectStepMethod
        /// switches it, and it is independent of the selection flags.
        /// </summary>
        private ViewModel _currentStepViewModel;
        public ViewModel CurrentStepViewModel
        {
            get
            {
                return _currentStepViewModel;
            }
            set
            {
                if (_currentStepViewModel != value)
                {
                    _currentStepViewModel = value;
                    OnPropertyChanged(nameof(CurrentStepViewModel));
                    // Every switch to another child asks the view to scroll the content back to
                    // the top.
                    ScrollToTop = true;
                }
            }
        }

        /// <summary>
        /// Has no equality guard, so every assignment raises PropertyChanged. SelectStepMethod
        /// relies on this to send a false-then-true pulse on each switch, even when the flag was
        /// already true.
        /// </summary>
        private bool _currentStepChanged;
        public bool CurrentStepChanged
        {
            get
            {
                return _currentStepChanged;
            }
            set
            {
                _currentStepChanged = value;
                OnPropertyChanged(nameof(CurrentStepChanged));
            }
        }

        /// <summary>
        /// Disabled for message and image steps, whose models carry no count; it stays enabled for
        /// visual inspections and every test kind. The two flag setters raise its change
        /// notification.
        /// </summary>
        public bool ExecutionCountIsEnabled => !MessageStepIsSelected && !ImageStepIsSelected;
        private string _executionCount;

        /// <summary>
        /// Kept as text for binding. Range is not checked here but only when OK builds the step, so
        /// "0" or "150" can be stored and fail later.
        /// </summary>
        public string ExecutionCount
        {
            get { return _executionCount; }
            set
            {
                // Only values made entirely of digits are taken. "", "-3" or "4.5" are ignored and
                // the previous text stays, while "007" is accepted.
                if (_executionCount != value && IsValidInteger(value))
                {
                    _executionCount = value;
                    OnPropertyChanged(nameof(ExecutionCount));
                }
            }
        }

        /// <summary>
        /// Lower bound for the decrement command, the message and image reset and the range check.
        /// It is 0 until the first Show sets it to 1.
        /// </summary>
        private int _executionCountMin;

        public int ExecutionCountMin
        {
            get { return _executionCountMin; }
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
        /// Upper bound for the increment command and the range check. Show sets it to 100.
        /// </summary>
        private int _executionCountMax;

        public int ExecutionCountMax
        {
            get { return _executionCountMax; }
            set
            {
                if (_executionCountMax != value)
                {
                    _executionCountMax = value;
                    OnPropertyChanged(nameof(ExecutionCountMax));
                }
            }
        }

        /// <summary>
        /// Localized hint that states the allowed range to the user.
        /// </summary>
        private string _executionCountThresholds;

        public string ExecutionCountThresholds
        {
            get { return _executionCountThresholds; }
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
        /// One-based number shown to the user: index 0 appears as "1".
        /// </summary>
        private string _stepNumber;

        public string StepNumber
        {
            get { return _stepNumber; }
            set
            {
                if (_stepNumber != value)
                {
                    _stepNumber = value;
                    OnPropertyChanged(nameof(StepNumber));
                }
            }
        }


        /// <summary>
        /// Has no equality guard, so setting it to true again still notifies the view each time a
        /// child is switched.
        /// </summary>
        private bool _scrollToTop;

        public bool ScrollToTop
        {
            get { return _scrollToTop; }
            set
            {
                _scrollToTop = value;
                OnPropertyChanged(nameof(ScrollToTop));
            }
        }

        /// <summary>
        /// Free-text notes attached to whichever step is built.
        /// </summary>
        private string _notes;

        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    // Stored text is limited to 200 characters: a 250-character paste keeps its
                    // first 200 and null stays null.
                    _notes = TrimInputToMaxLength(value, 200);
                    OnPropertyChanged(nameof(Notes));
                    // The character counter is derived from Notes, so it is notified with every
                    // change of the text.
                    OnPropertyChanged(nameof(NumberOfNotesCharactersText));
                }
            }
        }

        /// <summary>
        /// Computed on each read, for example 45 characters give "45/200 characters." with the word
        /// localized and lowercased.
        /// </summary>
        public string NumberOfNotesCharactersText => GetNumberOfNotesCharactersText();

        #endregion Properties

        #region Commands

        /// <summary>
        /// Takes the step kind as the command parameter and only swaps the displayed child view
        /// model. The selection flags stay as they are; the view sets those through their own
        /// bindings.
        /// </summary>
        private ICommand _selectStep;
        public ICommand SelectStep
        {
            get
            {
                // ??= builds the command the first time the property is read and returns that same
                // instance afterwards. Bindings and later notifications therefore all reach one
                // object.
                _selectStep ??= new RelayCommand<FlattenStepType>(SelectStepMethod);
                return _selectStep;
            }
        }

        /// <summary>
        /// Calls CloseDialog directly, unlike the edit, delete, Hide and device-lost paths, which
        /// go through the dispatcher.
        /// </summary>
        private ICommand _close;
        public ICommand Close
        {
            get
            {
                _close ??= new RelayCommand(CloseDialog);
                return _close;
            }
        }

        /// <summary>
        /// Typed as IRelayCommand so the flag setters can call NotifyCanExecuteChanged;
        /// CanEditStepMethod gates it.
        /// </summary>
        private IRelayCommand _Ok;
        public IRelayCommand Ok
        {
            get
            {
                _Ok ??= new RelayCommand(EditStepMethod, CanEditStepMethod);
                return _Ok;
            }
        }

        /// <summary>
        /// True when at least one of the 27 selection flags is set. It does not require exactly
        /// one, and it does not look at the execution count, which is only checked when the step is
        /// built.
        /// </summary>
        private bool CanEditStepMethod()
        {
            return ContinuityExternalIsSelected
                    || ContinuitySocketIsSelected
                    || InsulationExternalIsSelected
                    || InsulationSocketIsSelected
                    || DielectricSingleVoltageIsSelected
                    || DielectricRampIsSelected
                    || RCDNoTripIsSelected
                    || RCDPulseIsSelected
                    || RCDRampIsSelected
                    || LoopImpedanceIsSelected
                    || LineImpedanceIsSelected
                    || PowerSocketIsSelected
                    || PowerClampIsSelected
                    || PowerAndLeakageIsSelected
                    || LeakageDirectSocketIsSelected
                    || LeakageDirectClampIsSelected
                    || LeakageDifferentialSocketIsSelected
                    || LeakageDifferentialClampIsSelected
                    || LeakageSubstitutionIsSelected
                    || TouchLeakageSocketIsSelected
                    || TouchLeakageTripodIsSelected
                    || DischargeSocketIsSelected
                    || DischargeTripodIsSelected
                    || PhaseRotationIsSelected
                    || ImageStepIsSelected
                    || MessageStepIsSelected
                    || VisualInspectionIsSelected;
        }

        /// <summary>
        /// The command only opens a confirmation; nothing is published until the user confirms.
        /// </summary>
        private IRelayCommand _deleteStep;
        public IRelayCommand DeleteStep
        {
            get
            {
                _deleteStep ??= new RelayCommand(ConfirmDeleteStep);
                return _deleteStep;
            }
        }

        /// <summary>
        /// Steps the count text up by one within ExecutionCountMax; see
        /// IncrementExecutionCountMethod.
        /// </summary>
        private IRelayCommand _incrementExecutionCount;
        public IRelayCommand IncrementExecutionCount
        {
            get
            {
                _incrementExecutionCount ??= new RelayCommand(IncrementExecutionCountMethod);
                return _incrementExecutionCount;
            }
        }

        /// <summary>
        /// Steps the count text down by one within ExecutionCountMin; see
        /// DecrementExecutionCountMethod.
        /// </summary>
        private IRelayCommand _decrementExecutionCount;
        public IRelayCommand DecrementExecutionCount
        {
            get
            {
                _decrementExecutionCount ??= new RelayCommand(DecrementExecutionCountMethod);
                return _decrementExecutionCount;
            }
        }

        #endregion Commands

        #region ExecutionMethods

        /// <summary>
        /// Creates a fresh child with domain defaults for each of the 26 kinds other than visual
        /// inspection, discarding any edits held by the previous instances. Phase rotation is built
        /// from label and icon only.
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
            // The impedance children also need InitializeWith(device) after construction, which
            // Show does in InitializeSingleTestViewModelsWith.
            LoopImpedanceViewModel = new LoopImpedanceViewModel(Resources.LoopImpedance, "resistance-band_lightgrey.svg", LoopImpedance.CreateWithDefaults(), fuseService, userInteraction);
            LineImpedanceViewModel = new LineImpedanceViewModel(Resources.LineImpedance, "resistance-band_lightgrey.svg", LineImpedance.CreateWithDefaults(), fuseService, userInteraction);
            PowerSocketViewModel = new PowerSocketViewModel(Resources.PowerSocket, "powerpointlogo_lightgrey.svg", PowerSocket.CreateWithDefaults());
            PowerClampViewModel = new PowerClampViewModel(Resources.PowerClamp, "powerpointlogo_lightgrey.svg", PowerClamp.CreateWithDefaults());
            PowerAndLeakageViewModel = new PowerAndLeakageViewModel(Resources.PowerAndLeakage, "powerpointlogo_lightgrey.svg", PowerAndLeakage.CreateWithDefaults());
            LeakageDirectSocketViewModel = new LeakageDirectSocketViewModel(Resources.LeakageDirectSocket, "lightning_lightgrey.svg", LeakageDirectSocket.CreateWithDefaults());
            LeakageDirectClampViewModel = new LeakageDirectClampViewModel(Resources.LeakageDirectClamp, "lightning_lightgrey.svg", LeakageDirectClamp.CreateWithDefaults());
            LeakageDifferentialSocketViewModel = new LeakageDifferentialSocketViewModel(Resources.LeakageDifferentialSocket, "lightning_lightgrey.svg", LeakageDifferentialSocket.CreateWithDefaults());
            LeakageDifferentialClampViewModel = new LeakageDifferentialClampViewModel(Resources.LeakageDifferentialClamp, "lightning_lightgrey.svg", LeakageDifferentialClamp.CreateWithDefaults());
            LeakageSubstitutionViewModel = new LeakageSubstitutionViewModel(Resources.LeakageSubstitution, "lightning_lightgrey.svg", LeakageSubstitution.CreateWithDefaults());
            TouchLeakageSocketViewModel = new TouchLeakageSocketViewModel(Resources.TouchLeakageSocket, "lightning_lightgrey.svg", TouchLeakageSocket.CreateWithDefaults());
            TouchLeakageTripodViewModel = new TouchLeakageTripodViewModel(Resources.TouchLeakageTripod, "lightning_lightgrey.svg", TouchLeakageTripod.CreateWithDefaults());
            DischargeSocketViewModel = new DischargeSocketViewModel(Resources.DischargeTimeSocket, "stopwatch_lightgrey.svg", DischargeSocket.CreateWithDefaults());
            DischargeTripodViewModel = new DischargeTripodViewModel(Resources.DischargeTimeTripod, "stopwatch_lightgrey.svg", DischargeTripod.CreateWithDefaults());
            PhaseRotationViewModel = new PhaseRotationViewModel(Resources.PhaseRotationSocket, "reuse_lightgrey.svg");
            // The message child gets the text assistant.
            MessageStepViewModel = new MessageStepViewModel(Resources.CustomizedViaMessage, "note_darkgrey.svg", textAssistant);
            // The image child gets the image step context and file dialog.
            ImageStepViewModel = new ImageStepViewModel(Resources.CustomizedViaImage, "picture_darkgrey.svg", userInteraction, automaticScriptImageStepContext, openFileDialog);
        }

        private void Subscribe()
        {
            // Ignores the event payload and closes through the dispatcher. It fires whether or not
            // the dialog is currently shown.
            eventAggregator.Subscribe<DeviceLostConnectionEvent>(_ => CloseDialogFromNonUIThread());
        }

        /// <summary>
        /// Order matters here. Properties and the inspection list come first because SelectStepFrom
        /// looks the stored inspection up in VisualInspections. Children are rebuilt before the
        /// device is applied, so InitializeWith reaches the new impedance children. Flags are
        /// cleared before the stored kind is selected, so no flag survives from a previous Show. OK
        /// is refreshed, and the popup opens last.
        /// </summary>
        public void Show(AutomaticScriptStep automaticScriptStep, int stepIndex, Device currentDevice, IEnumerable<VisualInspection> visualInspections)
        {
            InitializeProperties(automaticScriptStep, stepIndex, visualInspections);
            InitializeSteps();
            // Clears every flag, visual inspection included, before the stored kind is set again.
            UnselectAllSteps();
            InitializeSingleTestViewModelsWith(currentDevice);
            SelectStepFrom(automaticScriptStep);
            // Forces OK to re-query with the final flag state before the popup appears.
            Ok.NotifyCanExecuteChanged();
            userInteraction.ShowPopup(this);
        }

        /// <summary>
        /// Closes through the same dispatched path as the edit and delete commands.
        /// </summary>
        public void Hide()
        {
            CloseDialogFromNonUIThread();
        }

        /// <summary>
        /// visualInspections must not be null, since LINQ Select throws on a null source.
        /// ExecutionCount is assigned before the limits are set, and its setter only checks digits,
        /// so a stored count outside 1 to 100 is kept as text and rejected when OK builds the step.
        /// </summary>
        private void InitializeProperties(AutomaticScriptStep automaticScriptStep, int stepIndex, IEnumerable<VisualInspection> visualInspections)
        {
            currentStepIndex = stepIndex;
            // For example stepIndex 2 shows "3".
            StepNumber = (stepIndex + 1).ToString();

            IEnumerable<VisualInspectionViewModel> visualInspectionsViewModels = visualInspections.Select(vi => new VisualInspectionViewModel(vi));
            // A new collection replaces the previous one, so items from an earlier Show are no
            // longer listed.
            VisualInspections = new ObservableCollection<VisualInspectionViewModel>(visualInspectionsViewModels);

            // Goes through the Notes setter, so stored notes longer than 200 characters are cut
            // here.
            Notes = automaticScriptStep.Notes;
            ExecutionCount = automaticScriptStep.ExecutionCount.ToString();
            // These bounds and the 1 and 100 in the hint below are separate literals and must be
            // changed together.
            ExecutionCountMin = 1;
            ExecutionCountMax = 100;
            ExecutionCountThresholds = string.Format(Languages.Resources.BetweenXandYTimes, 1, 100);
        }

        /// <summary>
        /// Routes CloseDialog through userInteraction.DispatcherInvoke rather than calling it on
        /// the current thread. The edit, delete, Hide and device-lost paths use it.
        /// </summary>
        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }

        /// <summary>
        /// No exception escapes the command. Clauses are tried in order: both input exception types
        /// are logged as warnings and shown with their own message, and domain exceptions are
        /// logged as critical and shown as they are. Anything else is logged with its message but
        /// shown only as the generic localized edit error. In every failure case the dialog stays
        /// open, because closing happens only after a successful build and publish.
        /// </summary>
        private void EditStepMethod()
        {
            try
            {
                Log.Debug("Trying to edit an automatic script step");
                TryEditStepMethod();
                Log.Debug("Automatic script step edited successfully");
            }
            catch (InvalidSingleTestTypeInputException invalidInputException)
            {
                Log.Warning("invalid input error occurred on edit an automatic script step", invalidInputException.Message);
                ShowExceptionOnDialog(invalidInputException);
            }
            catch (InvalidInputException invalidInputException)
            {
                Log.Warning("invalid input error occurred on add an automatic script step", invalidInputException.Message);
                ShowExceptionOnDialog(invalidInputException);
            }
            catch (DomainException domainException)
            {
                Log.Critical("Domain error occurred when editing an automatic script step", domainException.Message);
                ShowExceptionOnDialog(domainException);
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred when editing an automatic script step", ex.Message);
                // The original exception's text goes only to the log; the user sees the localized
                // error text.
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnEditingAutomaticScriptStep));
            }
        }

        /// <summary>
        /// Build, then publish, then close. If building throws, nothing is published and the dialog
        /// stays open for correction.
        /// </summary>
        private void TryEditStepMethod()
        {
            AutomaticScriptStep automaticScriptStep = GetAutomaticScriptStep();
            PublishAutomaticScriptStepEditedEvent(automaticScriptStep);
            CloseDialogFromNonUIThread();
        }

        private AutomaticScriptStep GetAutomaticScriptStep()
        {
            FlattenStepType type = GetSelectedStepType();
            AutomaticScriptStep automaticScriptStep = GetAutomaticScriptStep(type);
            return automaticScriptStep;
        }

        /// <summary>
        /// Maps the selected kind to the builder for its child's model type; overload resolution on
        /// the generic parameter picks the matching typed step. Image and message steps take no
        /// execution count, so an out-of-range count never blocks them.
        /// </summary>
        private AutomaticScriptStep GetAutomaticScriptStep(FlattenStepType type)
        {
            return type switch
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
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Invalid measure type"),
            };
        }

        /// <summary>
        /// Test step builders, one per model type, all the same in shape: convert the child to its
        /// model, read the validated count, and wrap both with Notes. Model conversion runs first,
        /// so if it throws, that error reaches the user before the count check is made.
        /// </summary>
        private AutomaticScriptStep<ContinuityExternal> GetTestAutomaticScriptStepFrom(SingleTestViewModel<ContinuityExternal> viewModel)
        {
            ContinuityExternal test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<ContinuityExternal>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<ContinuitySocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<ContinuitySocket> viewModel)
        {
            ContinuitySocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<ContinuitySocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<InsulationExternal> GetTestAutomaticScriptStepFrom(SingleTestViewModel<InsulationExternal> viewModel)
        {
            InsulationExternal test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<InsulationExternal>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<InsulationSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<InsulationSocket> viewModel)
        {
            InsulationSocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<InsulationSocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<DielectricSingleVoltage> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DielectricSingleVoltage> viewModel)
        {
            DielectricSingleVoltage test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DielectricSingleVoltage>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<DielectricRamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DielectricRamp> viewModel)
        {
            DielectricRamp test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DielectricRamp>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<RCDNoTrip> GetTestAutomaticScriptStepFrom(SingleTestViewModel<RCDNoTrip> viewModel)
        {
            RCDNoTrip test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<RCDNoTrip>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<RCDPulse> GetTestAutomaticScriptStepFrom(SingleTestViewModel<RCDPulse> viewModel)
        {
            RCDPulse test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<RCDPulse>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<RCDRamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<RCDRamp> viewModel)
        {
            RCDRamp test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<RCDRamp>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LoopImpedance> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LoopImpedance> viewModel)
        {
            LoopImpedance test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LoopImpedance>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LineImpedance> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LineImpedance> viewModel)
        {
            LineImpedance test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LineImpedance>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<PowerSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PowerSocket> viewModel)
        {
            PowerSocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PowerSocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<PowerClamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PowerClamp> viewModel)
        {
            PowerClamp test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PowerClamp>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<PowerAndLeakage> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PowerAndLeakage> viewModel)
        {
            PowerAndLeakage test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PowerAndLeakage>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LeakageDirectSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDirectSocket> viewModel)
        {
            LeakageDirectSocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDirectSocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LeakageDirectClamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDirectClamp> viewModel)
        {
            LeakageDirectClamp test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDirectClamp>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LeakageDifferentialSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDifferentialSocket> viewModel)
        {
            LeakageDifferentialSocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDifferentialSocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LeakageDifferentialClamp> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageDifferentialClamp> viewModel)
        {
            LeakageDifferentialClamp test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageDifferentialClamp>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<LeakageSubstitution> GetTestAutomaticScriptStepFrom(SingleTestViewModel<LeakageSubstitution> viewModel)
        {
            LeakageSubstitution test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<LeakageSubstitution>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<TouchLeakageSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<TouchLeakageSocket> viewModel)
        {
            TouchLeakageSocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<TouchLeakageSocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<TouchLeakageTripod> GetTestAutomaticScriptStepFrom(SingleTestViewModel<TouchLeakageTripod> viewModel)
        {
            TouchLeakageTripod test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<TouchLeakageTripod>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<DischargeSocket> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DischargeSocket> viewModel)
        {
            DischargeSocket test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DischargeSocket>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<DischargeTripod> GetTestAutomaticScriptStepFrom(SingleTestViewModel<DischargeTripod> viewModel)
        {
            DischargeTripod test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<DischargeTripod>.FromSingleTestStep(test, executionCount, Notes);
        }

        private AutomaticScriptStep<PhaseRotation> GetTestAutomaticScriptStepFrom(SingleTestViewModel<PhaseRotation> viewModel)
        {
            PhaseRotation test = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<PhaseRotation>.FromSingleTestStep(test, executionCount, Notes);
        }

        /// <summary>
        /// Image steps carry the notes but no execution count.
        /// </summary>
        private AutomaticScriptStep<ImageStep> GetImageAutomaticScriptStep(StepViewModel<ImageStep> viewModel)
        {
            ImageStep step = viewModel.ToModel();
            return AutomaticScriptStep<ImageStep>.FromImage(step, Notes);
        }

        /// <summary>
        /// Message steps carry the notes but no execution count, like image steps.
        /// </summary>
        private AutomaticScriptStep<MessageStep> GetMessageAutomaticScriptStepFrom(StepViewModel<MessageStep> viewModel)
        {
            MessageStep step = viewModel.ToModel();
            return AutomaticScriptStep<MessageStep>.FromMessage(step, Notes);
        }

        /// <summary>
        /// Visual inspection steps, unlike image and message steps, carry a validated execution
        /// count.
        /// </summary>
        private AutomaticScriptStep<VisualInspection> GetVisualInspectionAutomaticScriptStepFrom(StepViewModel<VisualInspection> viewModel)
        {
            VisualInspection visualInspection = viewModel.ToModel();
            int executionCount = GetExecutionCount();
            return AutomaticScriptStep<VisualInspection>.FromVisualInspection(visualInspection, executionCount, Notes);
        }

        /// <summary>
        /// Throws InvalidInputException with the localized field message when the count is out of
        /// range. EditStepMethod catches it and shows it while the dialog stays open. With bounds 1
        /// and 100, "0" and "101" fail while "1" and "100" pass.
        /// </summary>
        private int GetExecutionCount()
        {
            if (ExecutionCountIsInvalid())
            {
                throw new InvalidInputException(Resources.InvalidExecuteTheStepField);
            }

            return ExecutionCount.ToInt();
        }

        /// <summary>
        /// Inclusive range test against the current bounds, using the ToInt helper on the stored
        /// text.
        /// </summary>
        private bool ExecutionCountIsInvalid()
        {
            int executionCount = ExecutionCount.ToInt();
            return executionCount < ExecutionCountMin || executionCount > ExecutionCountMax;
        }

        private void PublishAutomaticScriptStepEditedEvent(AutomaticScriptStep automaticScriptStep)
        {
            // The index is the one given to Show, so the receiver replaces the step at that
            // position.
            eventAggregator.Publish(new AutomaticScriptStepEditedEvent(automaticScriptStep, currentStepIndex));
        }

        private void ConfirmDeleteStep()
        {
            Log.Debug("Confirming delete for automatic script step");
            // DeleteStepIfRequired is passed as the callback and receives the user's answer.
            userInteraction.Confirm(Resources.ConfirmDelete, Resources.ConfirmDeleteStepMessage, DeleteStepIfRequired);
        }

        /// <summary>
        /// A declined confirmation only logs and leaves the dialog open.
        /// </summary>
        private void DeleteStepIfRequired(bool confirmed)
        {
            if (confirmed)
            {
                Log.Debug("Delete automatic script step confirmed");
                TryDeleteStep();
            }
            else
            {
                Log.Debug("Delete automatic script step canceled");
            }
        }

        /// <summary>
        /// Publishes before closing, like the edit path. Any exception is logged and replaced by
        /// the generic localized delete error, and the dialog stays open.
        /// </summary>
        private void TryDeleteStep()
        {
            try
            {
                Log.Debug("Trying to delete automatic script step");
                PublishAutomaticScriptStepDeletedEvent();
                CloseDialogFromNonUIThread();
                Log.Debug("Automatic script step deleted successfully");
            }
            catch (Exception ex)
            {
                Log.Critical("Error occurred on delete automatic script step", ex.Message);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnDeletingAutomaticScriptStep));
            }
        }

        private void PublishAutomaticScriptStepDeletedEvent()
        {
            // Only the index is sent; the step's content is not needed for removal.
            eventAggregator.Publish(new AutomaticScriptStepDeletedEvent(currentStepIndex));
        }

        /// <summary>
        /// The dialog shows the exception passed in, so callers choose between the original and a
        /// generic one.
        /// </summary>
        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        /// <summary>
        /// Wraps only the localized text, so the original exception's message and stack stay out of
        /// the dialog.
        /// </summary>
        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        /// <summary>
        /// Does nothing if the text is not an int or is already at the maximum; an overflowing
        /// "99999999999" fails TryParse. For example "5" becomes "6" and "100" stays.
        /// </summary>
        private void IncrementExecutionCountMethod()
        {
            if (int.TryParse(ExecutionCount, out int currentCount) && currentCount < ExecutionCountMax)
            {
                ExecutionCount = (currentCount + 1).ToString();
            }
        }

        /// <summary>
        /// Mirror of increment: "5" becomes "4", "1" stays, and non-numeric text is left unchanged.
        /// </summary>
        private void DecrementExecutionCountMethod()
        {
            if (int.TryParse(ExecutionCount, out int currentCount) && currentCount > ExecutionCountMin)
            {
                ExecutionCount = (currentCount - 1).ToString();
            }
        }

        /// <summary>
        /// Anchored at both ends, so the whole string must be digits; an empty string does not
        /// match.
        /// </summary>
        private bool IsValidInteger(string value)
        {
            return Regex.IsMatch(value, @"^\d+$");
        }

        /// <summary>
        /// Returns the existing child for every kind except visual inspection. For that kind a new
        /// child is built from the current list selection on each call.
        /// </summary>
        private ViewModel GetStepViewModel(FlattenStepType type)
        {
            return type switch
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
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, "Invalid measure type"),
            };
        }

        /// <summary>
        /// Rebuilds the child before returning it, so each call yields a new instance tied to the
        /// current SelectedVisualInspection.
        /// </summary>
        private StepViewModel<VisualInspection> GetVisualInspectionStepViewModel()
        {
            InitializeVisualInspectionStepViewModel();
            return VisualInspectionStepViewModel;
        }

        /// <summary>
        /// With a selection the child is built from that inspection; without one it is built from
        /// label and icon only.
        /// </summary>
        private void InitializeVisualInspectionStepViewModel()
        {
            if (SelectedVisualInspection != null)
            {
                VisualInspectionStepViewModel = new VisualInspectionStepViewModel(Resources.VisualInspection, "eye_grey.svg", SelectedVisualInspection.VisualInspection);
            }
            else
            {
                VisualInspectionStepViewModel = new VisualInspectionStepViewModel(Resources.VisualInspection, "eye_grey.svg");
            }
        }

        /// <summary>
        /// Visual inspection is cleared separately. Setting that flag to false clears nothing else,
        /// and the helper below is also what its setter calls when it becomes true.
        /// </summary>
        private void UnselectAllSteps()
        {
            UnselectAllStepsButVisualInspectionStep();
            VisualInspectionIsSelected = false;
        }

        /// <summary>
        /// Clears the 26 flags other than visual inspection. Each cleared flag notifies and
        /// re-queries Ok; the message and image setters do not touch ExecutionCount on false.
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
        /// Only the impedance children depend on the connected device. Show calls this after
        /// InitializeSteps so that the new instances receive it.
        /// </summary>
        private void InitializeSingleTestViewModelsWith(Device device)
        {
            LoopImpedanceViewModel.InitializeWith(device);
            LineImpedanceViewModel.InitializeWith(device);
        }

        /// <summary>
        /// Flattens the two-level step type into one FlattenStepType. A single test step without a
        /// SingleTestType fails the when guard, reaches the outer discard and throws "Unknown
        /// StepType". An unmapped test type throws from the inner switch.
        /// </summary>
        private FlattenStepType GetStepType(AutomaticScriptStep step)
        {
            return step.Type switch
            {
                StepType.Image => FlattenStepType.Image,
                StepType.Message => FlattenStepType.Message,
                StepType.VisualInspection => FlattenStepType.VisualInspection,
                StepType.SingleTest when step.SingleTestType.HasValue => step.SingleTestType.Value switch
                {
                    SingleTestType.ContinuityExternal => FlattenStepType.ContinuityExternal,
                    SingleTestType.ContinuitySocket => FlattenStepType.ContinuitySocket,
                    SingleTestType.InsulationExternal => FlattenStepType.InsulationExternal,
                    SingleTestType.InsulationSocket => FlattenStepType.InsulationSocket,
                    SingleTestType.DielectricSingleVoltage => FlattenStepType.DielectricSingleVoltage,
                    SingleTestType.DielectricRamp => FlattenStepType.DielectricRamp,
                    SingleTestType.RCDNoTrip => FlattenStepType.RCDNoTrip,
                    SingleTestType.RCDPulse => FlattenStepType.RCDPulse,
                    SingleTestType.RCDRamp => FlattenStepType.RCDRamp,
                    SingleTestType.LoopImpedance => FlattenStepType.LoopImpedance,
                    SingleTestType.LineImpedance => FlattenStepType.LineImpedance,
                    SingleTestType.PowerSocket => FlattenStepType.PowerSocket,
                    SingleTestType.PowerClamp => FlattenStepType.PowerClamp,
                    SingleTestType.PowerAndLeakage => FlattenStepType.PowerAndLeakage,
                    SingleTestType.LeakageDirectSocket => FlattenStepType.LeakageDirectSocket,
                    SingleTestType.LeakageDirectClamp => FlattenStepType.LeakageDirectClamp,
                    SingleTestType.LeakageDifferentialSocket => FlattenStepType.LeakageDifferentialSocket,
                    SingleTestType.LeakageDifferentialClamp => FlattenStepType.LeakageDifferentialClamp,
                    SingleTestType.LeakageSubstitution => FlattenStepType.LeakageSubstitution,
                    SingleTestType.TouchLeakageSocket => FlattenStepType.TouchLeakageSocket,
                    SingleTestType.TouchLeakageTripod => FlattenStepType.TouchLeakageTripod,
                    SingleTestType.DischargeSocket => FlattenStepType.DischargeSocket,
                    SingleTestType.DischargeTripod => FlattenStepType.DischargeTripod,
                    SingleTestType.PhaseRotation => FlattenStepType.PhaseRotation,
                    _ => throw new ArgumentOutOfRangeException("SingleTestType", "Unknown SingleTestType"),
                },
                _ => throw new ArgumentOutOfRangeException("Type", "Unknown StepType"),
            };
        }

        /// <summary>
        /// Loads values and flags first, then switches the displayed child to the stored kind.
        /// </summary>
        private void SelectStepFrom(AutomaticScriptStep step)
        {
            FlattenStepType type = GetStepType(step);
            UpdatePropertiesWithSelectedStep(type, step);
            SelectStepMethod(type);
        }

        /// <summary>
        /// Each case extracts the typed model with GetStep&lt;T&gt;, copies it into the matching
        /// fresh child, sets that kind's flag and expands its container, which collapses the
        /// others. Test kinds open the single tests container; image and message open the
        /// customized container.
        /// </summary>
        private void UpdatePropertiesWithSelectedStep(FlattenStepType stepType, AutomaticScriptStep step)
        {
            switch (stepType)
            {
                case FlattenStepType.ContinuityExternal:
                    ContinuityExternal continuityExternal = step.GetStep<ContinuityExternal>();
                    ContinuityExternalViewModel.UpdateWith(continuityExternal);
                    ContinuityExternalIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.ContinuitySocket:
                    ContinuitySocket continuitySocket = step.GetStep<ContinuitySocket>();
                    ContinuitySocketViewModel.UpdateWith(continuitySocket);
                    ContinuitySocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.InsulationExternal:
                    InsulationExternal insulationExternal = step.GetStep<InsulationExternal>();
                    InsulationExternalViewModel.UpdateWith(insulationExternal);
                    InsulationExternalIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.InsulationSocket:
                    InsulationSocket insulationSocket = step.GetStep<InsulationSocket>();
                    InsulationSocketViewModel.UpdateWith(insulationSocket);
                    InsulationSocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.DielectricSingleVoltage:
                    DielectricSingleVoltage dielectricSingleVoltage = step.GetStep<DielectricSingleVoltage>();
                    DielectricSingleVoltageViewModel.UpdateWith(dielectricSingleVoltage);
                    DielectricSingleVoltageIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.DielectricRamp:
                    DielectricRamp dielectricRamp = step.GetStep<DielectricRamp>();
                    DielectricRampViewModel.UpdateWith(dielectricRamp);
                    DielectricRampIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.RCDNoTrip:
                    RCDNoTrip rcdNoTrip = step.GetStep<RCDNoTrip>();
                    RCDNoTripViewModel.UpdateWith(rcdNoTrip);
                    RCDNoTripIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.RCDPulse:
                    var rcdPulse = step.GetStep<RCDPulse>();
                    RCDPulseViewModel.UpdateWith(rcdPulse);
                    RCDPulseIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.RCDRamp:
                    RCDRamp rCDRamp = step.GetStep<RCDRamp>();
                    RCDRampViewModel.UpdateWith(rCDRamp);
                    RCDRampIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LoopImpedance:
                    LoopImpedance loopImpedance = step.GetStep<LoopImpedance>();
                    LoopImpedanceViewModel.UpdateWith(loopImpedance);
                    LoopImpedanceIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LineImpedance:
                    LineImpedance lineImpedance = step.GetStep<LineImpedance>();
                    LineImpedanceViewModel.UpdateWith(lineImpedance);
                    LineImpedanceIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.PowerSocket:
                    PowerSocket powerSocket = step.GetStep<PowerSocket>();
                    PowerSocketViewModel.UpdateWith(powerSocket);
                    PowerSocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.PowerClamp:
                    PowerClamp powerClamp = step.GetStep<PowerClamp>();
                    PowerClampViewModel.UpdateWith(powerClamp);
                    PowerClampIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.PowerAndLeakage:
                    PowerAndLeakage powerAndLeakage = step.GetStep<PowerAndLeakage>();
                    PowerAndLeakageViewModel.UpdateWith(powerAndLeakage);
                    PowerAndLeakageIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LeakageDirectSocket:
                    LeakageDirectSocket leakageDirectSocket = step.GetStep<LeakageDirectSocket>();
                    LeakageDirectSocketViewModel.UpdateWith(leakageDirectSocket);
                    LeakageDirectSocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LeakageDirectClamp:
                    LeakageDirectClamp leakageDirectClamp = step.GetStep<LeakageDirectClamp>();
                    LeakageDirectClampViewModel.UpdateWith(leakageDirectClamp);
                    LeakageDirectClampIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LeakageDifferentialSocket:
                    LeakageDifferentialSocket leakageDifferentialSocket = step.GetStep<LeakageDifferentialSocket>();
                    LeakageDifferentialSocketViewModel.UpdateWith(leakageDifferentialSocket);
                    LeakageDifferentialSocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LeakageDifferentialClamp:
                    LeakageDifferentialClamp leakageDifferentialClamp = step.GetStep<LeakageDifferentialClamp>();
                    LeakageDifferentialClampViewModel.UpdateWith(leakageDifferentialClamp);
                    LeakageDifferentialClampIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.LeakageSubstitution:
                    LeakageSubstitution leakageSubstitution = step.GetStep<LeakageSubstitution>();
                    LeakageSubstitutionViewModel.UpdateWith(leakageSubstitution);
                    LeakageSubstitutionIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.TouchLeakageSocket:
                    TouchLeakageSocket touchLeakageSocket = step.GetStep<TouchLeakageSocket>();
                    TouchLeakageSocketViewModel.UpdateWith(touchLeakageSocket);
                    TouchLeakageSocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.TouchLeakageTripod:
                    TouchLeakageTripod touchLeakageTripod = step.GetStep<TouchLeakageTripod>();
                    TouchLeakageTripodViewModel.UpdateWith(touchLeakageTripod);
                    TouchLeakageTripodIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.DischargeSocket:
                    DischargeSocket dischargeSocket = step.GetStep<DischargeSocket>();
                    DischargeSocketViewModel.UpdateWith(dischargeSocket);
                    DischargeSocketIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.DischargeTripod:
                    DischargeTripod dischargeTripod = step.GetStep<DischargeTripod>();
                    DischargeTripodViewModel.UpdateWith(dischargeTripod);
                    DischargeTripodIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.PhaseRotation:
                    PhaseRotation phaseRotation = step.GetStep<PhaseRotation>();
                    PhaseRotationViewModel.UpdateWith(phaseRotation);
                    PhaseRotationIsSelected = true;
                    SingleTestsContainerIsExpanded = true;
                    break;
                case FlattenStepType.Image:
                    ImageStep image = step.GetStep<ImageStep>();
                    ImageStepViewModel.UpdateWith(image);
                    // Setting this flag also resets ExecutionCount to the minimum, replacing the
                    // count loaded in InitializeProperties.
                    ImageStepIsSelected = true;
                    CustomizedStepContainerIsExpanded = true;
                    break;
                case FlattenStepType.Message:
                    MessageStep message = step.GetStep<MessageStep>();
                    MessageStepViewModel.UpdateWith(message);
                    // As for image steps, the loaded count is reset to the minimum here.
                    MessageStepIsSelected = true;
                    CustomizedStepContainerIsExpanded = true;
                    break;
                case FlattenStepType.VisualInspection:
                    // The flag is not set directly in this case; SetSelectedVisualInspection sets
                    // it only when the stored name is in the current list.
                    VisualInspection visualInspection = step.GetStep<VisualInspection>();

                    SetVisualInspectionViewModel(visualInspection);

                    VisualInspectionContainerIsExpanded = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stepType), stepType, "Invalid step type");
            }
        }

        /// <summary>
        /// Selects the matching list item, then raises a change for VisualInspections so the view
        /// re-reads the list after the item's IsSelected changed. It then builds the child from the
        /// selection and copies the stored inspection into it.
        /// </summary>
        private void SetVisualInspectionViewModel(VisualInspection visualInspection)
        {
            SetSelectedVisualInspection(visualInspection);
            OnPropertyChanged(nameof(VisualInspections));
            InitializeVisualInspectionStepViewModel();
            VisualInspectionStepViewModel.UpdateWith(visualInspection);
        }

        /// <summary>
        /// Matches by Name with string.Equals, which is ordinal and case-sensitive. Single throws
        /// if two items share the name, so names must be unique in the list. When not found, the
        /// flag is cleared; after Show has cleared all flags, OK stays disabled until another kind
        /// is picked.
        /// </summary>
        private void SetSelectedVisualInspection(VisualInspection visualInspection)
        {
            if (VisualInspections.Any(vi => vi.VisualInspection.Name.Equals(visualInspection.Name)))
            {
                // Goes through the SelectedVisualInspection setter, which already sets the visual
                // inspection flag and clears all others.
                SelectedVisualInspection = VisualInspections.Single(x => x.VisualInspection.Name.Equals(visualInspection.Name));
                SelectedVisualInspection.IsSelected = true;
                VisualInspectionNotExistingMessageVisible = false;
                VisualInspectionNotExistingMessage = string.Empty;
                VisualInspectionIsSelected = true;
            }
            else
            {
                VisualInspectionNotExistingMessageVisible = true;
                // The localized mismatch text is formatted with the name stored in the step.
                VisualInspectionNotExistingMessage = string.Format(Resources.InspectionMismatchMessage, visualInspection.Name);
                VisualInspectionIsSelected = false;
            }
        }

        /// <summary>
        /// Sends a false-then-true pulse on CurrentStepChanged around the swap, so the view sees a
        /// change every time, even when the same kind is picked again.
        /// </summary>
        private void SelectStepMethod(FlattenStepType type)
        {
            CurrentStepChanged = false;
            CurrentStepViewModel = GetStepViewModel(type);
            CurrentStepChanged = true;
        }

        /// <summary>
        /// Returns the first true flag in this fixed order, so if ContinuitySocket and Image were
        /// both true it returns ContinuitySocket. Visual inspection is checked last, but when
        /// selected it has already cleared the others. With no flag set it throws
        /// InvalidOperationException; OK is disabled in that state, and EditStepMethod's general
        /// catch would show the generic error.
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

        #endregion ExecutionMethods

        #endregion SingleTests

        #region Helpers

        /// <summary>
        /// Null passes through, because null?.Length is null and the lifted comparison is false. A
        /// longer string is cut with a range to its first maxInputLength chars: "abcdef" with 4
        /// gives "abcd".
        /// </summary>
        private string TrimInputToMaxLength(string input, int maxInputLength)
        {
            if (input?.Length > maxInputLength)
            {
                return input[..maxInputLength];
            }
            return input;
        }

        /// <summary>
        /// A null Notes counts as 0, giving "0/200 characters.". The 200 here is written separately
        /// from the limit in the Notes setter.
        /// </summary>
        private string GetNumberOfNotesCharactersText()
        {
            int numberOfNotesCharacters = Notes != null ? Notes.Length : 0;
            return $"{numberOfNotesCharacters}/{200} {Resources.Characters.ToLower()}.";
        }

        #endregion Helpers
    }
}

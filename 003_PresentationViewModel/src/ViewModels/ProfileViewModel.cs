using Domain.Application.Services.Fuses;
using Domain.Models;
using Domain.Models.SingleTests;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels;

/// <summary>
/// The ViewModel representing a Profile. It is used to store all the information related to the test performed for a single profile
/// </summary>
public class ProfileViewModel : ViewModel, IModelMapper<Profile>
{
    private readonly IEditProfileDialog editProfileDialog;
    private readonly IFuseService fuseService;
    private readonly IUserInteraction userInteraction;
    private Device currentDevice;
    private Profile _profile;
    private bool _isSelected;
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
    private ViewModel _PhaseRotationViewModel;
    private ICommand _edit;


    public ProfileViewModel(Device device, Profile profile, IEditProfileDialog editProfileDialog, IFuseService fuseService, IUserInteraction userInteraction)
    {
        // The Profile setter runs before InitializeProperties because every child view model reads
        // its settings from Profile. Swapping the two would pass null into each child.
        currentDevice = device ?? throw new ArgumentNullException(nameof(device));
        // Setting Profile raises change notifications for all child view model properties while
        // they are still null. Bindings attached this early will briefly read null.
        Profile = profile ?? throw new ArgumentNullException(nameof(profile));
        this.editProfileDialog = editProfileDialog ?? throw new ArgumentNullException(nameof(editProfileDialog));
        this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        // This creates the child view models once. Later UpdateWith calls refresh their contents
        // in place and do not replace the instances.
        InitializeProperties();
    }

    /// <summary>
    /// Represents the Profile object to which this ViewModel refers to
    /// </summary>
    public Profile Profile
    {
        get => _profile;
        // There is no equality guard here. Every assignment, even of the same instance, raises
        // Profile and then all notifications in UpdateProperties.
        set
        {
            _profile = value;
            OnPropertyChanged(nameof(Profile));
            UpdateProperties();
        }
    }

    /// <summary>
    /// Represents the Id of the Profile to which this ViewModel refers to
    /// </summary>
    public Guid Id
    {
        // Id, Name and Description have no fields of their own. They only raise change
        // notifications through UpdateProperties when Profile is assigned.
        get => Profile.Id;
    }

    /// <summary>
    /// Represents the name of the Profile to which this ViewModel refers to
    /// </summary>
    public string Name
    {
        get => Profile.Name;
    }

    /// <summary>
    /// Represents the description of the Profile to which this ViewModel refers to
    /// </summary>
    public string Description
    {
        get => Profile.Description;
    }

    public string EditProfileText
    {
        get => Resources.EditProfile;
    }

    /// <summary>
    /// Indicates whether this ViewModel is selected or not
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // Notifies only on a real change, so setting the same value twice does not fire
            // IsSelected twice.
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.ContinuityExternal.
    /// This property is initialised upon construction
    /// </summary>
    public SingleTestViewModel<ContinuityExternal> ContinuityExternalViewModel
    {
        get => _ContinuityExternalViewModel;
        set
        {
            // This compares references, so assigning an equal but distinct instance still counts
            // as a change and notifies. The child setters below follow the same rule.
            if (_ContinuityExternalViewModel != value)
            {
                _ContinuityExternalViewModel = value;
                OnPropertyChanged(nameof(ContinuityExternalViewModel));
            }
        }
    }

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.ContinuitySocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.InsulationExternal.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.InsulationSocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.DielectricSingleVoltage.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.DielectricRamp.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.RCDNoTrip.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.RCDPulse.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.RCDRamp.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LoopImpedance.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LineImpedance.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.PowerSocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.PowerClamp.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.PowerAndLeakage.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LeakageDirectSocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LeakageDirectClamp.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LeakageDifferentialSocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LeakageDifferentialClamp.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.LeakageSubstitution.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.TouchLeakageSocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.TouchLeakageTripod.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.DischargeSocket.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the SingleTestViewModel for TestType.DischargeTripod.
    /// This property is initialised upon construction
    /// </summary>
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

    /// <summary>
    /// Represents the single test viewmodel associated with the Phase Rotation
    /// </summary>
    public ViewModel PhaseRotationViewModel
    {
        // Typed as the base ViewModel rather than SingleTestViewModel, so it has no ToModel or
        // UpdateWith. This is why ToModel and UpdateWith leave phase rotation out.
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

    /// <summary>
    /// Command that is executed when the user clicks on the "edit" button
    /// </summary>
    public ICommand Edit
    {
        get
        {
            // The command is created on first read and reused afterwards, so every binding shares
            // one instance. RelayCommand is built without a canExecute, so Edit can always
            // execute.
            if (_edit == null)
            {
                _edit = new CommunityToolkit.Mvvm.Input.RelayCommand(EditProfileMethod);
            }
            return _edit;
        }
    }

    /// <summary>
    /// Method that maps the ViewModel to a model
    /// </summary>
    /// <returns>Model of this ViewModel</returns>
    public virtual Profile ToModel()
    {
        // Id, Name, Description, LowLevelFileName and Preferences come from the stored Profile and
        // cannot be changed through this view model. Only the single test settings come from the
        // child view models, so it builds a new Profile each call. Every child view model must be
        // non-null here, which holds once the constructor has run.
        return new(Id, Name, Description)
        {
            LowLevelFileName = Profile.LowLevelFileName,
            Preferences = Profile.Preferences,
            ContinuityExternal = this.ContinuityExternalViewModel.ToModel(),
            ContinuitySocket = this.ContinuitySocketViewModel.ToModel(),
            InsulationExternal = this.InsulationExternalViewModel.ToModel(),
            InsulationSocket = this.InsulationSocketViewModel.ToModel(),
            DielectricSingleVoltage = this.DielectricSingleVoltageViewModel.ToModel(),
            DielectricRamp = this.DielectricRampViewModel.ToModel(),
            RCDNoTrip = this.RCDNoTripViewModel.ToModel(),
            RCDPulse = this.RCDPulseViewModel.ToModel(),
            RCDRamp = this.RCDRampViewModel.ToModel(),
            LoopImpedance = this.LoopImpedanceViewModel.ToModel(),
            LineImpedance = this.LineImpedanceViewModel.ToModel(),
            PowerSocket = this.PowerSocketViewModel.ToModel(),
            PowerClamp = this.PowerClampViewModel.ToModel(),
            PowerAndLeakage = this.PowerAndLeakageViewModel.ToModel(),
            LeakageDirectSocket = this.LeakageDirectSocketViewModel.ToModel(),
            LeakageDirectClamp = this.LeakageDirectClampViewModel.ToModel(),
            LeakageDifferentialSocket = this.LeakageDifferentialSocketViewModel.ToModel(),
            LeakageDifferentialClamp = this.LeakageDifferentialClampViewModel.ToModel(),
            LeakageSubstitution = this.LeakageSubstitutionViewModel.ToModel(),
            TouchLeakageSocket = this.TouchLeakageSocketViewModel.ToModel(),
            TouchLeakageTripod = this.TouchLeakageTripodViewModel.ToModel(),
            DischargeSocket = this.DischargeSocketViewModel.ToModel(),
            DischargeTripod = this.DischargeTripodViewModel.ToModel()
        };
    }

    /// <summary>
    /// Method to update this ViewModel with the data contained inside a Model
    /// </summary>
    /// <param name="profile">The Model used to update this ViewModel</param>
    public void UpdateWith(Profile profile)
    {
        // The profile must not be null. The setter accepts null, but the next line would then
        // throw on profile.ContinuityExternal.
        Profile = profile;

        // Each child is refreshed in place, so the instances bound in the view stay the same. A
        // test type added to Profile needs a line here and in ToModel, UpdateProperties and
        // InitializeProperties, or it will not round-trip.
        this.ContinuityExternalViewModel.UpdateWith(profile.ContinuityExternal);
        this.ContinuitySocketViewModel.UpdateWith(profile.ContinuitySocket);
        this.InsulationExternalViewModel.UpdateWith(profile.InsulationExternal);
        this.InsulationSocketViewModel.UpdateWith(profile.InsulationSocket);
        this.DielectricSingleVoltageViewModel.UpdateWith(profile.DielectricSingleVoltage);
        this.DielectricRampViewModel.UpdateWith(profile.DielectricRamp);
        this.RCDNoTripViewModel.UpdateWith(profile.RCDNoTrip);
        this.RCDPulseViewModel.UpdateWith(profile.RCDPulse);
        this.RCDRampViewModel.UpdateWith(profile.RCDRamp);
        this.LoopImpedanceViewModel.UpdateWith(profile.LoopImpedance);
        this.LineImpedanceViewModel.UpdateWith(profile.LineImpedance);
        this.PowerSocketViewModel.UpdateWith(profile.PowerSocket);
        this.PowerClampViewModel.UpdateWith(profile.PowerClamp);
        this.PowerAndLeakageViewModel.UpdateWith(profile.PowerAndLeakage);
        this.LeakageDirectSocketViewModel.UpdateWith(profile.LeakageDirectSocket);
        this.LeakageDirectClampViewModel.UpdateWith(profile.LeakageDirectClamp);
        this.LeakageDifferentialSocketViewModel.UpdateWith(profile.LeakageDifferentialSocket);
        this.LeakageDifferentialClampViewModel.UpdateWith(profile.LeakageDifferentialClamp);
        this.LeakageSubstitutionViewModel.UpdateWith(profile.LeakageSubstitution);
        this.TouchLeakageSocketViewModel.UpdateWith(profile.TouchLeakageSocket);
        this.TouchLeakageTripodViewModel.UpdateWith(profile.TouchLeakageTripod);
        this.DischargeSocketViewModel.UpdateWith(profile.DischargeSocket);
        this.DischargeTripodViewModel.UpdateWith(profile.DischargeTripod);
    }

    /// <summary>
    /// Method that is used to notify the update of all the bindable properties of the View
    /// </summary>
    private void UpdateProperties()
    {
        // This raises notifications even for children whose instances did not change. That prompts
        // bindings to re-read them after Profile is swapped.
        OnPropertyChanged(nameof(Id));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Description));
        OnPropertyChanged(nameof(ContinuityExternalViewModel));
        OnPropertyChanged(nameof(ContinuitySocketViewModel));
        OnPropertyChanged(nameof(InsulationExternalViewModel));
        OnPropertyChanged(nameof(InsulationSocketViewModel));
        OnPropertyChanged(nameof(DielectricSingleVoltageViewModel));
        OnPropertyChanged(nameof(DielectricRampViewModel));
        OnPropertyChanged(nameof(RCDNoTripViewModel));
        OnPropertyChanged(nameof(RCDPulseViewModel));
        OnPropertyChanged(nameof(RCDRampViewModel));
        OnPropertyChanged(nameof(LoopImpedanceViewModel));
        OnPropertyChanged(nameof(LineImpedanceViewModel));
        OnPropertyChanged(nameof(PowerSocketViewModel));
        OnPropertyChanged(nameof(PowerClampViewModel));
        OnPropertyChanged(nameof(PowerAndLeakageViewModel));
        OnPropertyChanged(nameof(LeakageDirectSocketViewModel));
        OnPropertyChanged(nameof(LeakageDirectClampViewModel));
        OnPropertyChanged(nameof(LeakageDifferentialSocketViewModel));
        OnPropertyChanged(nameof(LeakageDifferentialClampViewModel));
        OnPropertyChanged(nameof(LeakageSubstitutionViewModel));
        OnPropertyChanged(nameof(TouchLeakageSocketViewModel));
        OnPropertyChanged(nameof(TouchLeakageTripodViewModel));
        OnPropertyChanged(nameof(DischargeSocketViewModel));
        OnPropertyChanged(nameof(DischargeTripodViewModel));
    }

    /// <summary>
    /// Method that is used to show the Edit Profile Dialog
    /// </summary>
    private void EditProfileMethod()
    {
        // The dialog receives the stored Profile, not a fresh one built by ToModel. Settings
        // changed in the child view models but not yet written back into Profile are therefore not
        // part of what the dialog gets.
        editProfileDialog.Show(currentDevice, Profile);
    }

    /// <summary>
    /// Method used to initialise the properties related to the ViewModels of Single Tests
    /// </summary>
    private void InitializeProperties()
    {
        // The first argument is the localized display title and the second is an icon file name.
        // Several test types share the same icon, for example both continuity tests use the
        // infinity icon.
        this.ContinuityExternalViewModel = new ContinuityExternalViewModel(Resources.ContinuityExternal, "infinity_lightgrey.svg", Profile.ContinuityExternal);
        this.ContinuitySocketViewModel = new ContinuitySocketViewModel(Resources.ContinuitySocket, "infinity_lightgrey.svg", Profile.ContinuitySocket);
        this.InsulationExternalViewModel = new InsulationExternalViewModel(Resources.InsulationExternal, "shield_lightgrey.svg", Profile.InsulationExternal);
        this.InsulationSocketViewModel = new InsulationSocketViewModel(Resources.InsulationSocket, "shield_lightgrey.svg", Profile.InsulationSocket);
        this.DielectricSingleVoltageViewModel = new DielectricSingleVoltageViewModel(Resources.DielectricSingleVoltage, "atom_lightgrey.svg", Profile.DielectricSingleVoltage);
        this.DielectricRampViewModel = new DielectricRampViewModel(Resources.DielectricRamp, "atom_lightgrey.svg", Profile.DielectricRamp);
        this.RCDNoTripViewModel = new RCDNoTripViewModel(Resources.RCDNoTrip, "plug_lightgrey.svg", Profile.RCDNoTrip);
        this.RCDPulseViewModel = new RCDPulseViewModel(Resources.RCDPulse, "plug_lightgrey.svg", Profile.RCDPulse);
        this.RCDRampViewModel = new RCDRampViewModel(Resources.RCDRamp, "plug_lightgrey.svg", Profile.RCDRamp);
        // Only the two impedance tests take the fuse service and the user interaction service.
        // Every other child is built from title, icon and its settings alone.
        this.LoopImpedanceViewModel = new LoopImpedanceViewModel(Resources.LoopImpedance, "resistance-band_lightgrey.svg", Profile.LoopImpedance, fuseService, userInteraction);
        this.LineImpedanceViewModel = new LineImpedanceViewModel(Resources.LineImpedance, "resistance-band_lightgrey.svg", Profile.LineImpedance, fuseService, userInteraction);
        this.PowerSocketViewModel = new PowerSocketViewModel(Resources.PowerSocket, "powerpointlogo_lightgrey.svg", Profile.PowerSocket);
        this.PowerClampViewModel = new PowerClampViewModel(Resources.PowerClamp, "powerpointlogo_lightgrey.svg", Profile.PowerClamp);
        this.PowerAndLeakageViewModel = new PowerAndLeakageViewModel(Resources.PowerAndLeakage, "powerpointlogo_lightgrey.svg", Profile.PowerAndLeakage);
        this.LeakageDirectSocketViewModel = new LeakageDirectSocketViewModel(Resources.LeakageDirectSocket, "lightning_lightgrey.svg", Profile.LeakageDirectSocket);
        this.LeakageDirectClampViewModel = new LeakageDirectClampViewModel(Resources.LeakageDirectClamp, "lightning_lightgrey.svg", Profile.LeakageDirectClamp);
        this.LeakageDifferentialSocketViewModel = new LeakageDifferentialSocketViewModel(Resources.LeakageDifferentialSocket, "lightning_lightgrey.svg", Profile.LeakageDifferentialSocket);
        this.LeakageDifferentialClampViewModel = new LeakageDifferentialClampViewModel(Resources.LeakageDifferentialClamp, "lightning_lightgrey.svg", Profile.LeakageDifferentialClamp);
        this.LeakageSubstitutionViewModel = new LeakageSubstitutionViewModel(Resources.LeakageSubstitution, "lightning_lightgrey.svg", Profile.LeakageSubstitution);
        this.TouchLeakageSocketViewModel = new TouchLeakageSocketViewModel(Resources.TouchLeakageSocket, "lightning_lightgrey.svg", Profile.TouchLeakageSocket);
        this.TouchLeakageTripodViewModel = new TouchLeakageTripodViewModel(Resources.TouchLeakageTripod, "lightning_lightgrey.svg", Profile.TouchLeakageTripod);
        // The discharge tests use the DischargeTime resource keys, which do not follow the
        // property names like the others do.
        this.DischargeSocketViewModel = new DischargeSocketViewModel(Resources.DischargeTimeSocket, "stopwatch_lightgrey.svg", Profile.DischargeSocket);
        this.DischargeTripodViewModel = new DischargeTripodViewModel(Resources.DischargeTimeTripod, "stopwatch_lightgrey.svg", Profile.DischargeTripod);
        // Phase rotation gets no settings from Profile. Its state therefore is not reset by
        // UpdateWith and is not saved by ToModel.
        this.PhaseRotationViewModel = new PhaseRotationViewModel(Resources.PhaseRotationSocket, "reuse_lightgrey.svg");
    }
}

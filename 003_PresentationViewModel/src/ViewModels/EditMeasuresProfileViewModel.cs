/*
 * Drives a profile-editing screen where the user picks one of 24 single-test kinds, edits the
 * settings view model the current profile holds for it, and saves the whole profile through the
 * profile service. Show stores the device and profile, clears every selection flag, resets the
 * per-test view models, then selects one test, which sets its flag and swaps
 * CurrentSingleTestViewModel. The flags, the current test view model and the stored profile are
 * shared state that Show must fill before the commands, GetSingleTestViewModel or the save path
 * are used, since those read currentProfile without a null check. Save runs on a new thread behind
 * a waiting dialog; when a test input is rejected, it closes the dialog, shows the error and hands
 * navigation to that test to the user-interaction dispatcher.
 */
using System;
using System.Threading;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.SingleTests;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.ViewModels;

namespace Presentation.ViewModel.ViewModels;

public class EditMeasuresProfileViewModel : ViewModel, IEditMeasuresProfileViewModel
{
	/// <summary>
	/// Supplies every dialog shown here (waiting, success and error) and DispatcherInvoke, which
	/// the save thread uses to run navigation.
	/// </summary>
	private readonly IUserInteraction userInteraction;
	/// <summary>
	/// Receives the converted profile together with currentDevice in TrySave; whatever it throws is
	/// sorted by the catch clauses there.
	/// </summary>
	private readonly IProfileService profileService;

	/// <summary>
	/// Set only by Show and kept after Hide; it is handed to the loop and line impedance view
	/// models and to the profile service on save.
	/// </summary>
	private Device currentDevice;

	/// <summary>
	/// Holds the per-test view models read by GetSingleTestViewModel, ResetAllMeasuresProperties
	/// and the save path. Show sets it and Hide sets it to null, so those members throw
	/// NullReferenceException if called while hidden.
	/// </summary>
	private ProfileViewModel currentProfile;

	/// <summary>
	/// One flag per SingleTestType value, 24 in all, backing the IsSelected properties below. Show
	/// and NavigateToSingleTest clear all of them and then set one, and GetSelectedSingleTest reads
	/// them back in declaration order.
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

	private bool _isVisible;
	private ViewModel _currentSingleTestViewModel;
	/// <summary>
	/// Backs a property whose setter notifies on every write, so SelectSingleTestMethod can pulse
	/// it false then true.
	/// </summary>
	private bool _currentSingleTestChanged;
	private bool _scrollToTop;
	/// <summary>
	/// Command instances are created on first read and cached, so every binding gets the same
	/// object.
	/// </summary>
	private ICommand _selectSingleTest;
	private ICommand _save;

	public EditMeasuresProfileViewModel(IUserInteraction userInteraction, IProfileService profileService)
	{
		// Both dependencies are required; a null argument fails here with ArgumentNullException
		// rather than later, on the first dialog or save.
		this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
		this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
	}

	/// <summary>
	/// Each Text property reads the localized resource on every get, so a binding refreshed after a
	/// culture change sees the new string; each Icon is a fixed pack URI to an SVG under the
	/// application's Themes/Icons folder.
	/// </summary>
	public string SingleTestsListText => Languages.Resources.SingleTestsList;
	public string SingleTestsListIcon => "pack://application:,,,/Themes/Icons/flask_lightgrey.svg";
	
	public string ContinuityText => Languages.Resources.Continuity;
	public string ContinuityIcon => "pack://application:,,,/Themes/Icons/infinity_lightgrey.svg";
	
	public string InsulationText => Languages.Resources.Insulation;
	public string InsulationIcon => "pack://application:,,,/Themes/Icons/shield_lightgrey.svg";
	
	public string DielectricText => Languages.Resources.Dielectric;
	public string DielectricIcon => "pack://application:,,,/Themes/Icons/atom_lightgrey.svg";
	
	public string RCDText => Languages.Resources.RCD;
	public string RCDIcon => "pack://application:,,,/Themes/Icons/plug_lightgrey.svg";
	
	public string ImpedanceText => Languages.Resources.Impedance;
	public string ImpedanceIcon => "pack://application:,,,/Themes/Icons/resistance-band_lightgrey.svg";

	public string PowerText => Languages.Resources.Power;
	public string PowerIcon => "pack://application:,,,/Themes/Icons/powerpointlogo_lightgrey.svg";

	public string TouchLeakageText => Languages.Resources.TouchLeakage;
	public string TouchLeakageIcon => "pack://application:,,,/Themes/Icons/lightning_lightgrey.svg";

	public string CurrentLeakageText => Languages.Resources.CurrentLeakage;
	public string CurrentLeakageIcon => "pack://application:,,,/Themes/Icons/lightning_lightgrey.svg";

	public string TimeText => Languages.Resources.Time;
	public string TimeIcon => "pack://application:,,,/Themes/Icons/stopwatch_lightgrey.svg";

	public string PhaseRotationText => Languages.Resources.PhaseRotation;
	public string PhaseRotationIcon => "pack://application:,,,/Themes/Icons/reuse_lightgrey.svg";

	public string SaveText => Languages.Resources.Save;
	public string SaveIcon => "pack://application:,,,/Themes/Icons/floppydisk_brown.svg";

	public string ExternalText => Languages.Resources.External;

	public string SocketText => Languages.Resources.Socket;

	public string TripodText => Languages.Resources.Tripod;

	public string ClampText => Languages.Resources.Clamp;

	public string SingleVoltageText => Languages.Resources.SingleVoltage;

	public string RampText => Languages.Resources.Ramp;

	public string NoTripText => Languages.Resources.NoTrip;

	public string ImpulseText => Languages.Resources.Impulse;

	public string InRampText => Languages.Resources.InRamp;

	public string LoopText => Languages.Resources.Loop;

	public string LineText => Languages.Resources.Line;

	public string AloneText => Languages.Resources.Alone;

	public string WithLeakageText => Languages.Resources.WithLeakage;

	public string LeakageText => Languages.Resources.Leakage;

	public string DirectText => Languages.Resources.Direct;

	public string DifferentialText => Languages.Resources.Differential;

	public string SubstitutionText => Languages.Resources.Substitution;

	public string TouchLeakageSocketText => Languages.Resources.OnTouchSocket;

	public string TouchLeakageTripodText => Languages.Resources.OnTouchTripod;

	public string DischargeTimeText => Languages.Resources.DischargeTime;

	public string DischargeSocketText => Languages.Resources.OnDischargeSocket;

	public string DischargeTripodText => Languages.Resources.OnDischargeTripod;

	public string OtherText => Languages.Resources.Other;

	/// <summary>
	/// Every IsSelected setter returns early when the value is unchanged, so UnselectAllMeasures
	/// raises PropertyChanged only for flags that were true. No setter clears the other flags;
	/// keeping a single selection is left to callers that unselect all first.
	/// </summary>
	public bool ContinuityExternalIsSelected
	{
		get => _continuityExternalIsSelected;
		set
		{
			if (_continuityExternalIsSelected == value)
				return;
			_continuityExternalIsSelected = value;
			OnPropertyChanged(nameof(ContinuityExternalIsSelected));
		}
	}

	public bool ContinuitySocketIsSelected
	{
		get => _continuitySocketIsSelected;
		set
		{
			if (_continuitySocketIsSelected == value)
				return;
			_continuitySocketIsSelected = value;
			OnPropertyChanged(nameof(ContinuitySocketIsSelected));
		}
	}
	
	public bool InsulationExternalIsSelected
	{
		get => _insulationExternalIsSelected;
		set
		{
			if (_insulationExternalIsSelected == value)
				return;
			_insulationExternalIsSelected = value;
			OnPropertyChanged(nameof(InsulationExternalIsSelected));
		}
	}

	public bool InsulationSocketIsSelected
	{
		get => _insulationSocketIsSelected;
		set
		{
			if (_insulationSocketIsSelected == value)
				return;
			_insulationSocketIsSelected = value;
			OnPropertyChanged(nameof(InsulationSocketIsSelected));
		}
	}
	
	public bool DielectricSingleVoltageIsSelected
	{
		get => _dielectricSingleVoltageIsSelected;
		set
		{
			if (_dielectricSingleVoltageIsSelected == value)
				return;
			_dielectricSingleVoltageIsSelected = value;
			OnPropertyChanged(nameof(DielectricSingleVoltageIsSelected));
		}
	}

	public bool DielectricRampIsSelected
	{
		get => _dielectricRampIsSelected;
		set
		{
			if (_dielectricRampIsSelected == value)
				return;
			_dielectricRampIsSelected = value;
			OnPropertyChanged(nameof(DielectricRampIsSelected));
		}
	}
	
	public bool RCDNoTripIsSelected
	{
		get => _RCDNoTripIsSelected;
		set
		{
			if (_RCDNoTripIsSelected == value)
				return;
			_RCDNoTripIsSelected = value;
			OnPropertyChanged(nameof(RCDNoTripIsSelected));
		}
	}

	public bool RCDPulseIsSelected
	{
		get => _RCDPulseIsSelected;
		set
		{
			if (_RCDPulseIsSelected == value)
				return;
			_RCDPulseIsSelected = value;
			OnPropertyChanged(nameof(RCDPulseIsSelected));
		}
	}

	public bool RCDRampIsSelected
	{
		get => _RCDRampIsSelected;
		set
		{
			if (_RCDRampIsSelected == value)
				return;
			_RCDRampIsSelected = value;
			OnPropertyChanged(nameof(RCDRampIsSelected));
		}
	}
	
	public bool LoopImpedanceIsSelected
	{
		get => _loopImpedanceIsSelected;
		set
		{
			if (_loopImpedanceIsSelected == value)
				return;
			_loopImpedanceIsSelected = value;
			OnPropertyChanged(nameof(LoopImpedanceIsSelected));
		}
	}

	public bool LineImpedanceIsSelected
	{
		get => _lineImpedanceIsSelected;
		set
		{
			if (_lineImpedanceIsSelected == value)
				return;
			_lineImpedanceIsSelected = value;
			OnPropertyChanged(nameof(LineImpedanceIsSelected));
		}
	}
	
	public bool PowerSocketIsSelected
	{
		get => _powerSocketIsSelected;
		set
		{
			if (_powerSocketIsSelected == value)
				return;
			_powerSocketIsSelected = value;
			OnPropertyChanged(nameof(PowerSocketIsSelected));
		}
	}

	public bool PowerClampIsSelected
	{
		get => _powerClampIsSelected;
		set
		{
			if (_powerClampIsSelected == value)
				return;
			_powerClampIsSelected = value;
			OnPropertyChanged(nameof(PowerClampIsSelected));
		}
	}

	public bool PowerAndLeakageIsSelected
	{
		get => _powerAndLeakageIsSelected;
		set
		{
			if (_powerAndLeakageIsSelected == value)
				return;
			_powerAndLeakageIsSelected = value;
			OnPropertyChanged(nameof(PowerAndLeakageIsSelected));
		}
	}

	public bool LeakageDirectSocketIsSelected
	{
		get => _leakageDirectSocketIsSelected;
		set
		{
			if (_leakageDirectSocketIsSelected == value)
				return;
			_leakageDirectSocketIsSelected = value;
			OnPropertyChanged(nameof(LeakageDirectSocketIsSelected));
		}
	}

	public bool LeakageDirectClampIsSelected
	{
		get => _leakageDirectClampIsSelected;
		set
		{
			if (_leakageDirectClampIsSelected == value)
				return;
			_leakageDirectClampIsSelected = value;
			OnPropertyChanged(nameof(LeakageDirectClampIsSelected));
		}
	}

	public bool LeakageDifferentialSocketIsSelected
	{
		get => _leakageDifferentialSocketIsSelected;
		set
		{
			if (_leakageDifferentialSocketIsSelected == value)
				return;
			_leakageDifferentialSocketIsSelected = value;
			OnPropertyChanged(nameof(LeakageDifferentialSocketIsSelected));
		}
	}

	public bool LeakageDifferentialClampIsSelected
	{
		get => _leakageDifferentialClampIsSelected;
		set
		{
			if (_leakageDifferentialClampIsSelected == value)
				return;
			_leakageDifferentialClampIsSelected = value;
			OnPropertyChanged(nameof(LeakageDifferentialClampIsSelected));
		}
	}

	public bool LeakageSubstitutionIsSelected
	{
		get => _leakageSubstitutionIsSelected;
		set
		{
			if (_leakageSubstitutionIsSelected == value)
				return;
			_leakageSubstitutionIsSelected = value;
			OnPropertyChanged(nameof(LeakageSubstitutionIsSelected));
		}
	}

	public bool TouchLeakageSocketIsSelected
	{
		get => _touchLeakageSocketIsSelected;
		set
		{
			if (_touchLeakageSocketIsSelected == value)
				return;
			_touchLeakageSocketIsSelected = value;
			OnPropertyChanged(nameof(TouchLeakageSocketIsSelected));
		}
	}

	public bool TouchLeakageTripodIsSelected
	{
		get => _touchLeakageTripodIsSelected;
		set
		{
			if (_touchLeakageTripodIsSelected == value)
				return;
			_touchLeakageTripodIsSelected = value;
			OnPropertyChanged(nameof(TouchLeakageTripodIsSelected));
		}
	}

	public bool DischargeSocketIsSelected
	{
		get => _dischargeSocketIsSelected;
		set
		{
			if (_dischargeSocketIsSelected == value)
				return;
			_dischargeSocketIsSelected = value;
			OnPropertyChanged(nameof(DischargeSocketIsSelected));
		}
	}

	public bool DischargeTripodIsSelected
	{
		get => _dischargeTripodIsSelected;
		set
		{
			if (_dischargeTripodIsSelected == value)
				return;
			_dischargeTripodIsSelected = value;
			OnPropertyChanged(nameof(DischargeTripodIsSelected));
		}
	}

	public bool PhaseRotationIsSelected
	{
		get => _phaseRotationIsSelected;
		set
		{
			if (_phaseRotationIsSelected == value)
				return;
			_phaseRotationIsSelected = value;
			OnPropertyChanged(nameof(PhaseRotationIsSelected));
		}
	}
	
	/// <summary>
	/// Written true at the end of Show and false at the end of Hide, after the rest of the state
	/// has been prepared or cleared.
	/// </summary>
	public bool IsVisible
	{
		get => _isVisible;
		set
		{
			if (_isVisible == value)
				return;

			_isVisible = value;
			OnPropertyChanged(nameof(IsVisible));
		}
	}

	/// <summary>
	/// Compares by reference, so assigning the same view model again raises no change and requests
	/// no scroll. Show and Hide set it to null first, so the next selection always counts as a
	/// change even when it returns the same instance.
	/// </summary>
	public ViewModel CurrentSingleTestViewModel
	{
		get => _currentSingleTestViewModel;
		set
		{
			if (_currentSingleTestViewModel != value)
			{
				_currentSingleTestViewModel = value;
				OnPropertyChanged(nameof(CurrentSingleTestViewModel));
				// Each real change asks the view to scroll to the top of the newly shown test.
				ScrollToTop = true;
			}
		}
	}

	/// <summary>
	/// Has no equality guard, so every write notifies, even false over false.
	/// </summary>
	public bool CurrentSingleTestChanged
	{
		get => _currentSingleTestChanged;
		set
		{
			_currentSingleTestChanged = value;
			OnPropertyChanged(nameof(CurrentSingleTestChanged));
		}
	}

	/// <summary>
	/// Also notifies on every write; this class only ever writes true to it, from the
	/// CurrentSingleTestViewModel setter.
	/// </summary>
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
	/// The command parameter is the SingleTestType to show; it swaps the displayed view model but
	/// leaves the IsSelected flags untouched.
	/// </summary>
	public ICommand SelectSingleTest => _selectSingleTest ?? (_selectSingleTest = new RelayCommand<SingleTestType>(SelectSingleTestMethod));

	/// <summary>
	/// Bound to SaveMethod, which returns as soon as the save thread is started.
	/// </summary>
	public ICommand Save => _save ?? (_save = new RelayCommand(SaveMethod));

	/// <summary>
	/// Writes false, then the new view model, then true, so CurrentSingleTestChanged raises two
	/// notifications per call. For example, choosing the test already shown still yields false and
	/// then true, even though the view model setter sees the same reference and stays silent.
	/// </summary>
	private void SelectSingleTestMethod(SingleTestType type)
	{
		CurrentSingleTestChanged = false;
		CurrentSingleTestViewModel = GetSingleTestViewModel(type);
		CurrentSingleTestChanged = true;
	}

	/// <summary>
	/// Maps a test type to the view model stored on currentProfile for it. All 24 named values have
	/// an arm; any other value, such as an integer cast to the enum, throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public ViewModel GetSingleTestViewModel(SingleTestType type)
	{
		return type switch
		{
			SingleTestType.ContinuityExternal => currentProfile.ContinuityExternalViewModel,
			SingleTestType.ContinuitySocket => currentProfile.ContinuitySocketViewModel,
			SingleTestType.InsulationExternal => currentProfile.InsulationExternalViewModel,
			SingleTestType.InsulationSocket => currentProfile.InsulationSocketViewModel,
			SingleTestType.DielectricSingleVoltage => currentProfile.DielectricSingleVoltageViewModel,
			SingleTestType.DielectricRamp => currentProfile.DielectricRampViewModel,
			SingleTestType.RCDNoTrip => currentProfile.RCDNoTripViewModel,
			SingleTestType.RCDPulse => currentProfile.RCDPulseViewModel,
			SingleTestType.RCDRamp => currentProfile.RCDRampViewModel,
			SingleTestType.LoopImpedance => currentProfile.LoopImpedanceViewModel,
			SingleTestType.LineImpedance => currentProfile.LineImpedanceViewModel,
			SingleTestType.PowerSocket => currentProfile.PowerSocketViewModel,
			SingleTestType.PowerClamp => currentProfile.PowerClampViewModel,
			SingleTestType.PowerAndLeakage => currentProfile.PowerAndLeakageViewModel,
			SingleTestType.LeakageDirectSocket => currentProfile.LeakageDirectSocketViewModel,
			SingleTestType.LeakageDirectClamp => currentProfile.LeakageDirectClampViewModel,
			SingleTestType.LeakageDifferentialSocket => currentProfile.LeakageDifferentialSocketViewModel,
			SingleTestType.LeakageDifferentialClamp => currentProfile.LeakageDifferentialClampViewModel,
			SingleTestType.LeakageSubstitution => currentProfile.LeakageSubstitutionViewModel,
			SingleTestType.TouchLeakageSocket => currentProfile.TouchLeakageSocketViewModel,
			SingleTestType.TouchLeakageTripod => currentProfile.TouchLeakageTripodViewModel,
			SingleTestType.DischargeSocket => currentProfile.DischargeSocketViewModel,
			SingleTestType.DischargeTripod => currentProfile.DischargeTripodViewModel,
			SingleTestType.PhaseRotation => currentProfile.PhaseRotationViewModel,
			_ => throw new ArgumentOutOfRangeException(nameof(type), type, "Invalid measure type")
		};
	}

	/// <summary>
	/// Order matters: device and profile are stored before the reset because
	/// ResetAllMeasuresProperties first passes currentDevice to the impedance view models and then
	/// resets each test through currentProfile. The current test is emptied before selecting so the
	/// new selection notifies and scrolls. With no third argument, the socket continuity test is
	/// shown.
	/// </summary>
	public void Show(Device device, ProfileViewModel profile, SingleTestType selectedSingleTest = SingleTestType.ContinuitySocket)
	{
		currentDevice = device;
		currentProfile = profile;

		UnselectAllMeasures();
		ResetAllMeasuresProperties();
		EmptyCurrentSingleTest();
		SelectSingleTestToShow(selectedSingleTest);
		IsVisible = true;
	}

	/// <summary>
	/// Leaves currentDevice and the selection flags as they are; Show clears the flags the next
	/// time it runs.
	/// </summary>
	public void Hide()
	{
		currentProfile = null;
		EmptyCurrentSingleTest();
		IsVisible = false;
	}

	/// <summary>
	/// Returns the first set flag in a fixed order, from ContinuityExternal through PhaseRotation,
	/// or Nothing when no flag is set. If ContinuitySocketIsSelected and PowerClampIsSelected were
	/// both true through their public setters, ContinuitySocket would be returned because it is
	/// checked earlier.
	/// </summary>
	public Maybe<SingleTestType> GetSelectedSingleTest()
	{
		if (ContinuityExternalIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.ContinuityExternal);

		if (ContinuitySocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.ContinuitySocket);

		if (InsulationExternalIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.InsulationExternal);

		if (InsulationSocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.InsulationSocket);

		if (DielectricSingleVoltageIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.DielectricSingleVoltage);

		if (DielectricRampIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.DielectricRamp);

		if (RCDNoTripIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.RCDNoTrip);

		if (RCDPulseIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.RCDPulse);
			
		if (RCDRampIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.RCDRamp);
				
		if (LoopImpedanceIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LoopImpedance);

		if (LineImpedanceIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LineImpedance);

		if (PowerSocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.PowerSocket);
		
		if (PowerClampIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.PowerClamp);
		
		if (PowerAndLeakageIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.PowerAndLeakage);

		if (LeakageDirectSocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LeakageDirectSocket);
		
		if (LeakageDirectClampIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LeakageDirectClamp);
		
		if (LeakageDifferentialSocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LeakageDifferentialSocket);
		
		if (LeakageDifferentialClampIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LeakageDifferentialClamp);

		if (LeakageSubstitutionIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.LeakageSubstitution);
		
		if (TouchLeakageSocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.TouchLeakageSocket);
		
		if (TouchLeakageTripodIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.TouchLeakageTripod);
		
		if (DischargeSocketIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.DischargeSocket);
		
		if (DischargeTripodIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.DischargeTripod);
		
		if (PhaseRotationIsSelected)
			return Maybe<SingleTestType>.From(SingleTestType.PhaseRotation);

		return Maybe<SingleTestType>.Nothing;
	}

	/// <summary>
	/// Assigns false through the properties rather than the fields, so bound controls are told
	/// about each flag that was set.
	/// </summary>
	private void UnselectAllMeasures()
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
	}
	
	private void ResetAllMeasuresProperties()
	{
		// Runs first so that the loop and line impedance view models hold currentDevice before
		// their ResetProperties calls below.
		InitializeSingleTestViewModels();
		currentProfile.ContinuityExternalViewModel.ResetProperties();
		currentProfile.ContinuitySocketViewModel.ResetProperties();
		currentProfile.InsulationExternalViewModel.ResetProperties();
		currentProfile.InsulationSocketViewModel.ResetProperties();
		currentProfile.DielectricSingleVoltageViewModel.ResetProperties();
		currentProfile.DielectricRampViewModel.ResetProperties();
		currentProfile.RCDNoTripViewModel.ResetProperties();
		currentProfile.RCDPulseViewModel.ResetProperties();
		currentProfile.RCDRampViewModel.ResetProperties();
		currentProfile.LoopImpedanceViewModel.ResetProperties();
		currentProfile.LineImpedanceViewModel.ResetProperties();
		currentProfile.PowerSocketViewModel.ResetProperties();
		currentProfile.PowerClampViewModel.ResetProperties();
		currentProfile.PowerAndLeakageViewModel.ResetProperties();
		currentProfile.LeakageDirectSocketViewModel.ResetProperties();
		currentProfile.LeakageDirectClampViewModel.ResetProperties();
		currentProfile.LeakageDifferentialSocketViewModel.ResetProperties();
		currentProfile.LeakageDifferentialClampViewModel.ResetProperties();
		currentProfile.LeakageSubstitutionViewModel.ResetProperties();
		currentProfile.TouchLeakageSocketViewModel.ResetProperties();
		currentProfile.TouchLeakageTripodViewModel.ResetProperties();
		currentProfile.DischargeSocketViewModel.ResetProperties();
		currentProfile.DischargeTripodViewModel.ResetProperties();
	}

	/// <summary>
	/// These two view models take the device here; currentDevice must already be set, as Show does
	/// before calling this.
	/// </summary>
	void InitializeSingleTestViewModels()
	{
		currentProfile.LoopImpedanceViewModel.InitializeWith(currentDevice);
		currentProfile.LineImpedanceViewModel.InitializeWith(currentDevice);
	}

	/// <summary>
	/// Goes through the property so the view is notified that no test is shown.
	/// </summary>
	void EmptyCurrentSingleTest()
	{
		CurrentSingleTestViewModel = null;
	}

	/// <summary>
	/// Sets the flag for the given test and then shows its view model. It does not clear other
	/// flags, so Show calls UnselectAllMeasures first to keep a single selection; an out-of-range
	/// value throws before the view model changes.
	/// </summary>
	public void SelectSingleTestToShow(SingleTestType selectedSingleTest)
	{
		UpdatePropertiesWithSelectedSingleTest(selectedSingleTest);
		SelectSingleTestMethod(selectedSingleTest);
	}

	/// <summary>
	/// Starts the save on a new thread so that this method returns at once, then opens the waiting
	/// dialog. TrySave closes it in each of its outcomes.
	/// </summary>
	void SaveMethod()
	{
		Log.Debug($"Starting to save test measures of profile '{currentProfile.Name}'...");
		var thread = new Thread(TrySave);
		thread.Start();
		ShowWaiting();
	}

	/// <summary>
	/// Runs on the thread started by SaveMethod. The profile view model is converted to a model,
	/// saved with the current device and then written back into currentProfile. Every outcome
	/// closes the waiting dialog before showing its message, so the two dialogs are not shown
	/// together.
	/// </summary>
	void TrySave()
	{
		try
		{
			Log.Debug($"Trying to save test measures of profile '{currentProfile.Name}'");
			var profile = currentProfile.ToModel();
			profileService.Save(profile, currentDevice);
			Log.Debug("Test measures saved successfully");
			
			// Reached only after profileService.Save returns; if Save throws, currentProfile keeps
			// the values the user edited.
			UpdateCurrentProfile(profile);

			CloseWaiting();
			ShowSaveSucceedMessage();
		}
		catch (InvalidSingleTestTypeInputException e)
		{
			// A rejected test input carries its SingleTestType, which is used after the error
			// dialog to select that test, so the user lands on the failing settings. Catch clauses
			// are tried in order, so this one has to stay above the more general ones.
			CloseWaiting();
			Log.Warning("invalid input error occurred on save test measures profile", e.Message);
			ShowExceptionOnDialog(e);
			// Navigation changes bound properties, so it is handed to DispatcherInvoke rather than
			// run on this thread.
			NavigateToSingleTestFromNonUIThread(e.SingleTestType);
		}
		catch (DomainException e)
		{
			// Other domain errors are logged and shown with their own message; the selected test
			// stays as it was.
			CloseWaiting();
			Log.Critical("Domain error occurred when saving profile settings", e.Message);
			Log.Critical(e, isUserNotified: true);
			ShowExceptionOnDialog(e);
		}
		catch (Exception e)
		{
			// Any other error is logged in full, but the user sees only the localized save-failure
			// text, wrapped in a new Exception.
			CloseWaiting();
			Log.Critical("Error occurred when saving profile settings", e.Message);
			Log.Critical(e, isUserNotified: true);
			ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Languages.Resources.ErrorOnSavingProfile));
		}
	}

	/// <summary>
	/// Updates the existing currentProfile instance in place rather than assigning a new one to the
	/// field.
	/// </summary>
	void UpdateCurrentProfile(Profile profile)
	{
		currentProfile.UpdateWith(profile);
	}

	/// <summary>
	/// Shown only on the success path, after the waiting dialog has been closed.
	/// </summary>
	void ShowSaveSucceedMessage()
	{
		userInteraction.ShowMessageDialog(Languages.Resources.Success, Languages.Resources.SingleTestsProfileEdited);
	}

	/// <summary>
	/// Wraps NavigateToSingleTest in a delegate for DispatcherInvoke, which TrySave needs because
	/// it runs on its own thread.
	/// </summary>
	void NavigateToSingleTestFromNonUIThread(SingleTestType singleTestType)
	{
		userInteraction.DispatcherInvoke(() => NavigateToSingleTest(singleTestType));
	}

	/// <summary>
	/// Repeats the selection steps of Show without resetting the test view models, so the values
	/// just submitted stay visible for correction.
	/// </summary>
	void NavigateToSingleTest(SingleTestType singleTestType)
	{
		UnselectAllMeasures();
		UpdatePropertiesWithSelectedSingleTest(singleTestType);
		SelectSingleTestMethod(singleTestType);
	}

	/// <summary>
	/// Only sets a flag to true; clearing the previous one is the caller's job. Values outside the
	/// 24 named cases throw ArgumentOutOfRangeException.
	/// </summary>
	void UpdatePropertiesWithSelectedSingleTest(SingleTestType singleTestType)
	{
		switch (singleTestType)
		{
			case SingleTestType.ContinuityExternal:
				ContinuityExternalIsSelected = true;
				break;
			case SingleTestType.ContinuitySocket:
				ContinuitySocketIsSelected = true;
				break;
			case SingleTestType.InsulationExternal:
				InsulationExternalIsSelected = true;
				break;
			case SingleTestType.InsulationSocket:
				InsulationSocketIsSelected = true;
				break;
			case SingleTestType.DielectricSingleVoltage:
				DielectricSingleVoltageIsSelected = true;
				break;
			case SingleTestType.DielectricRamp:
				DielectricRampIsSelected = true;
				break;
			case SingleTestType.RCDNoTrip:
				RCDNoTripIsSelected = true;
				break;
			case SingleTestType.RCDPulse:
				RCDPulseIsSelected = true;
				break;
			case SingleTestType.RCDRamp:
				RCDRampIsSelected = true;
				break;
			case SingleTestType.LoopImpedance:
				LoopImpedanceIsSelected = true;
				break;
			case SingleTestType.LineImpedance:
				LineImpedanceIsSelected = true;
				break;
			case SingleTestType.PowerSocket:
				PowerSocketIsSelected = true;
				break;
			case SingleTestType.PowerClamp:
				PowerClampIsSelected = true;
				break;
			case SingleTestType.PowerAndLeakage:
				PowerAndLeakageIsSelected = true;
				break;
			case SingleTestType.LeakageDirectSocket:
				LeakageDirectSocketIsSelected = true;
				break;
			case SingleTestType.LeakageDirectClamp:
				LeakageDirectClampIsSelected = true;
				break;
			case SingleTestType.LeakageDifferentialSocket:
				LeakageDifferentialSocketIsSelected = true;
				break;
			case SingleTestType.LeakageDifferentialClamp:
				LeakageDifferentialClampIsSelected = true;
				break;
			case SingleTestType.LeakageSubstitution:
				LeakageSubstitutionIsSelected = true;
				break;
			case SingleTestType.TouchLeakageSocket:
				TouchLeakageSocketIsSelected = true;
				break;
			case SingleTestType.TouchLeakageTripod:
				TouchLeakageTripodIsSelected = true;
				break;
			case SingleTestType.DischargeSocket:
				DischargeSocketIsSelected = true;
				break;
			case SingleTestType.DischargeTripod:
				DischargeTripodIsSelected = true;
				break;
			case SingleTestType.PhaseRotation:
				PhaseRotationIsSelected = true;
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(singleTestType), singleTestType, "Invalid measure type");
		}
	}

	/// <summary>
	/// Used directly for domain and input errors, and with GetExceptionWithAdequateMessageToShow
	/// for the generic fallback.
	/// </summary>
	void ShowExceptionOnDialog(Exception ex)
	{
		userInteraction.ShowErrorMessageDialog(ex);
	}

	/// <summary>
	/// Builds a plain Exception so the error dialog shows only the given localized message instead
	/// of the original error's text.
	/// </summary>
	static Exception GetExceptionWithAdequateMessageToShow(string message)
	{
		return new Exception(message);
	}

	void ShowWaiting()
	{
		userInteraction.ShowWaitingDialog();
	}

	/// <summary>
	/// Each catch clause and the success path call this once, always before the next dialog is
	/// shown.
	/// </summary>
	void CloseWaiting()
	{
		userInteraction.CloseWaitingDialogIfOpened();
	}
}

/*
 * Holds the inspection-details form as bindable properties. Every effective change raises
 * PropertyChanged and then InspectionDetailsChangedEvent, carrying a fresh InspectionDetails
 * snapshot of all fields, so subscribers always receive the full current state instead of just the
 * field that changed. The constructor sets the defaults, an Initial control type with the New
 * equipment state checked, before any subscriber can attach.
 */
using Common;
using Domain.Application.Services;
using Domain.Models;
using System;

namespace Presentation.ViewModel.ViewModels;

public class InspectionDetailsViewModel : ViewModel
{
  private string _description;
  private string _clientReference;
  private string _orderReference;
  private string _controlReference;
  private string _comment;
  private bool _normativeReference_EN_60204;
  private bool _normativeReference_EN_61439;
  /// <summary>
  /// Only decides whether OtherNormativeReference goes into the snapshot. The typed text is kept
  /// while this is unchecked, so checking it again restores the text.
  /// </summary>
  private bool _isOtherNormativeReference;
  private string _otherNormativeReference;
  private ControlType _controlType;
  private string _interval;
  private bool _newEquipmentState;
  private bool _extensionEquipmentState;
  private bool _modifiedEquipmentState;
  private bool _existingEquipmentState;

  public InspectionDetailsViewModel()
  {
    // The defaults are set in the constructor, when InspectionDetailsChangedEvent has no
    // subscribers yet, so they can raise PropertyChanged but never the details event.
    InitializeProperties();
  }

  private void InitializeProperties()
  {
    NormativeReference_EN_60204 = false;
    NormativeReference_EN_61439 = false;
    ControlType = ControlType.Initial;
    // The four equipment-state flags are independent booleans, and no setter clears the others, so
    // several can be true at the same time.
    NewEquipmentState = true;
    ExtensionEquipmentState = false;
    ModifiedEquipmentState = false;
    ExistingEquipmentState = false;
  }

  /// <summary>
  /// The argument is Maybe-wrapped, but in this class it is always built from a new
  /// InspectionDetails and never Nothing.
  /// </summary>
  public event EventHandler<Maybe<InspectionDetails>> InspectionDetailsChangedEvent;

  public string Title => Presentation.ViewModel.Languages.Resources.InspectionDetails;

  public string TitleIcon => GetIcon("list_check.svg");

  public string DescriptionText => Presentation.ViewModel.Languages.Resources.Description;
  public string ClientReferenceText => Presentation.ViewModel.Languages.Resources.ClientReference;
  public string OrderReferenceText => Presentation.ViewModel.Languages.Resources.OrderReference;
  public string ControlReferenceText => Presentation.ViewModel.Languages.Resources.ControlReference;
  public string CommentText => Presentation.ViewModel.Languages.Resources.Comment;
  public string NormativeReferenceText => Presentation.ViewModel.Languages.Resources.NormativeReference;
  public string NormativeReference_EN_60204_Text => Presentation.ViewModel.Languages.Resources.NormativeReference_EN_60204;
  public string NormativeReference_EN_61439_Text => Presentation.ViewModel.Languages.Resources.NormativeReference_EN_61439;
  public string OtherText => Presentation.ViewModel.Languages.Resources.Other;
  public string ControlTypeText => Presentation.ViewModel.Languages.Resources.ControlType;
  public string InitialControlTypeText => Presentation.ViewModel.Languages.Resources.InitialControlType;
  public string PeriodicControlTypeText => Presentation.ViewModel.Languages.Resources.PeriodicControlType;

  /// <summary>
  /// The interval label reads the Years resource and not an interval-specific text.
  /// </summary>
  public string IntervalText => Presentation.ViewModel.Languages.Resources.Years;

  public string EquipmentStateText => Presentation.ViewModel.Languages.Resources.EquipmentState;
  public string NewText => Presentation.ViewModel.Languages.Resources.New;
  public string ExtensionText => Presentation.ViewModel.Languages.Resources.Extension;
  public string ModifiedText => Presentation.ViewModel.Languages.Resources.Modified;
  public string ExistingText => Presentation.ViewModel.Languages.Resources.Existing;

  public string Description
  {
    get => _description;
    set
    {
      // Only an actual change notifies: assigning the same value raises neither PropertyChanged
      // nor the details event.
      if (_description != value)
      {
        _description = value;
        OnPropertyChanged(nameof(Description));
        RaiseIfValidValues();
      }
    }
  }

  public string ClientReference
  {
    get => _clientReference;
    set
    {
      if (_clientReference != value)
      {
        _clientReference = value;
        OnPropertyChanged(nameof(ClientReference));
        RaiseIfValidValues();
      }
    }
  }

  public string OrderReference
  {
    get => _orderReference;
    set
    {
      if (_orderReference != value)
      {
        _orderReference = value;
        OnPropertyChanged(nameof(OrderReference));
        RaiseIfValidValues();
      }
    }
  }

  public string ControlReference
  {
    get => _controlReference;
    set
    {
      if (_controlReference != value)
      {
        _controlReference = value;
        OnPropertyChanged(nameof(ControlReference));
        RaiseIfValidValues();
      }
    }
  }

  public string Comment
  {
    get => _comment;
    set
    {
      if (_comment != value)
      {
        _comment = value;
        OnPropertyChanged(nameof(Comment));
        RaiseIfValidValues();
      }
    }
  }

  public bool NormativeReference_EN_60204
  {
    get => _normativeReference_EN_60204;
    set
    {
      if (_normativeReference_EN_60204 != value)
      {
        _normativeReference_EN_60204 = value;
        OnPropertyChanged(nameof(NormativeReference_EN_60204));
        RaiseIfValidValues();
      }
    }
  }

  public bool NormativeReference_EN_61439
  {
    get => _normativeReference_EN_61439;
    set
    {
      if (_normativeReference_EN_61439 != value)
      {
        _normativeReference_EN_61439 = value;
        OnPropertyChanged(nameof(NormativeReference_EN_61439));
        RaiseIfValidValues();
      }
    }
  }

  public bool IsOtherNormativeReference
  {
    get => _isOtherNormativeReference;
    set
    {
      if (_isOtherNormativeReference != value)
      {
        _isOtherNormativeReference = value;
        OnPropertyChanged(nameof(IsOtherNormativeReference));
        // Toggling this alone raises the event, since it switches whether the other reference is
        // part of the snapshot.
        RaiseIfValidValues();
      }
    }
  }

  public string OtherNormativeReference
  {
    get => _otherNormativeReference;
    set
    {
      if (_otherNormativeReference != value)
      {
        _otherNormativeReference = value;
        OnPropertyChanged(nameof(OtherNormativeReference));
        RaiseIfValidValues();
      }
    }
  }

  public ControlType ControlType
  {
    get => _controlType;
    set
    {
      if (_controlType != value)
      {
        _controlType = value;
        OnPropertyChanged(nameof(ControlType));
        // IsPeriodicControlType is computed from ControlType and has no setter, so its change
        // notification must be raised here or bindings on it would not update.
        OnPropertyChanged(nameof(IsPeriodicControlType));
        RaiseIfValidValues();
      }
    }
  }

  public bool IsPeriodicControlType => ControlType.Periodic == ControlType;

  /// <summary>
  /// The interval is kept as raw text and is not parsed or range-checked in this class.
  /// </summary>
  public string Interval
  {
    get => _interval;
    set
    {
      if (_interval != value)
      {
        _interval = value;
        OnPropertyChanged(nameof(Interval));
        RaiseIfValidValues();
      }
    }
  }

  public bool NewEquipmentState
  {
    get => _newEquipmentState;
    set
    {
      if (_newEquipmentState != value)
      {
        _newEquipmentState = value;
        OnPropertyChanged(nameof(NewEquipmentState));
        RaiseIfValidValues();
      }
    }
  }
  
  public bool ExtensionEquipmentState
  {
    get => _extensionEquipmentState;
    set
    {
      if (_extensionEquipmentState != value)
      {
        _extensionEquipmentState = value;
        OnPropertyChanged(nameof(ExtensionEquipmentState));
        RaiseIfValidValues();
      }
    }
  }

  public bool ModifiedEquipmentState
  {
    get => _modifiedEquipmentState;
    set
    {
      if (_modifiedEquipmentState != value)
      {
        _modifiedEquipmentState = value;
        OnPropertyChanged(nameof(ModifiedEquipmentState));
        RaiseIfValidValues();
      }
    }
  }

  public bool ExistingEquipmentState
  {
    get => _existingEquipmentState;
    set
    {
      if (_existingEquipmentState != value)
      {
        _existingEquipmentState = value;
        OnPropertyChanged(nameof(ExistingEquipmentState));
        RaiseIfValidValues();
      }
    }
  }

  private void RaiseIfValidValues()
  {
    // Raises on every change, with no check of the field values before the snapshot is built.
    // Empty or null strings go into it as they are.
    InspectionDetailsChangedEvent?.Invoke(this, CreateInspectionDetails());
  }

  private Maybe<InspectionDetails> CreateInspectionDetails()
  {
    // Example: with IsOtherNormativeReference false and text "X", this gives Nothing. When it is
    // checked, it gives From("X").
    Maybe<string> otherNormativeReference= IsOtherNormativeReference ? Maybe<string>.From(OtherNormativeReference) : Maybe<string>.Nothing;

    // The InspectionDetails is returned where a Maybe<InspectionDetails> is expected, so Maybe's
    // implicit conversion wraps it. The arguments follow the constructor's order, with Comment
    // last. Interval is passed even when ControlType is Initial.
    return new InspectionDetails
    (
      Description,
      ClientReference,
      OrderReference,
      ControlReference,
      NormativeReference_EN_60204,
      NormativeReference_EN_61439,
      otherNormativeReference,
      ControlType,
      Maybe<string>.From(Interval),
      NewEquipmentState,
      ExtensionEquipmentState,
      ModifiedEquipmentState,
      ExistingEquipmentState,
      Comment
    );
  }
}

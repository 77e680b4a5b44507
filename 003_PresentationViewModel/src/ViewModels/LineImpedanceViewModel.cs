/*
 * Turns one line impedance single-test model into bindable form fields and builds a new model back
 * from them. The constructor stores the model and services, marks the fuse table as not loaded,
 * then ResetProperties copies the model into the fields. InitializeWith asks the fuse service for
 * the device's fuse table, which the fuse lists and fuse lookups read from then on. Many property
 * setters have side effects: choosing a criterion clears the others, ticking a box moves focus or
 * clears a value, and choosing a fuse delay fills the type list, which fills the fuse list.
 * ToModel validates only the active fields, converts values to ohms and amperes, and throws
 * InvalidSingleTestTypeInputException on the first bad input.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Common.Helpers;
using Common.Logging;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.Fuses;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.Application.Services.Fuses;
using Log = Common.Logging.Log;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using Common;

#endregion

namespace Presentation.ViewModel.ViewModels;

public class LineImpedanceViewModel : SingleTestViewModel<LineImpedance>
{
    /// <summary>
    /// Source the fields are filled from. UpdateWith replaces it, and ToModel builds a new instance
    /// instead of writing back to it.
    /// </summary>
    private LineImpedance lineImpedance;
    private readonly IFuseService fuseService;
    private readonly IUserInteraction userInteraction;
    /// <summary>
    /// Nothing until LoadFuseTable succeeds. GetFuseSelection, FillFusesTypesFrom, FillFusesFrom
    /// and TrySetFuseSelection read its Value directly, so they rely on a loaded table.
    /// </summary>
    private Maybe<FuseTable> fuseTable;

    #region Constructors

    /// <summary>
    /// Null arguments throw ArgumentNullException. InitializeFuseTable runs before ResetProperties,
    /// so FillIscFields sees no table and clears the fuse selection rather than reading one.
    /// </summary>
    public LineImpedanceViewModel(string title, string iconFileName, LineImpedance lineImpedance, IFuseService fuseService, IUserInteraction userInteraction, string information = "") : base(title, iconFileName, information)
    {
        this.lineImpedance = lineImpedance ?? throw new ArgumentNullException(nameof(lineImpedance));
        this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
        this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
        InitializeFuseTable();
        ResetProperties();
    }

    #endregion

    #region Public properties

    public string SelectionOfValidationCriterionText => Resources.SelectionOfValidationCriterion;
    public string DisabledText => Resources.Disabled;
    public string ZiText => Resources.Zi;
    public string IkText => Resources.Ik;
    public string IscText => Resources.Isc;
    public string FuseDelayText => Resources.FuseDelay;
    public string FuseTypeText => Resources.FuseType;
    public string FuseNominalCurrentText => Resources.FuseNominalCurrent;
    public string IUpperCaseText => Resources.CurrentSymbolUpperCase;
    /// <summary>
    /// ToUpper uses the current culture, so the casing follows the UI language.
    /// </summary>
    public string NominalAbbrevationText => Resources.NominalAbbrevation.ToUpper();
    public string FaultVoltageText => Resources.FaultVoltage;
    public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;
    public string LimitAbbrevationUpperCaseText => Resources.LimitAbbreviation.ToUpper();
    public string U25VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._25V);
    public string U50VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._50V);
    public string LeadCompensationText => Resources.LeadCompensation;
    public string ByDefaultText => Resources.Default_LeadCompensation;
    public string OtherText => Resources.Other;
    public string L_LeadText => Resources.L_Lead;
    public string N_LeadText => Resources.N_Lead;
    public string RUpperCaseText => Resources.ResistanceSymbolUpperCase;
    public string HighUpperCaseText => Resources.High.ToUpper();
    /// <summary>
    /// Fixed label for the default lead compensation. It does not depend on the model.
    /// </summary>
    public string DefaultL_LeadCompensationValueText => $"{30} {Resources.MilliOhmAbbreviation}";
    public string DefaultN_LeadCompensationValueText => $"{30} {Resources.MilliOhmAbbreviation}";
    /// <summary>
    /// The Selected*Unit strings chosen from these lists are passed back to the same providers to
    /// convert typed values to ohms or amperes.
    /// </summary>
    public IEnumerable<string> ResistanceUnits => ResistanceUnitProvider.GetUnitsFromMilliToBase();
    public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromBaseToKilo();

    public LineImpedanceFocusField FocusedElement
    {
        get => _focusedElement;
        set
        {
            _focusedElement = value;
            OnPropertyChanged(nameof(FocusedElement));
        }
    }

    /// <summary>
    /// Unticking clears the three criterion choices and their values. Ticking restores nothing.
    /// </summary>
    public bool IsValidationCriterionChecked
    {
        get => _isValidationCriterionChecked;
        set
        {
            _isValidationCriterionChecked = value;
            OnPropertyChanged(nameof(IsValidationCriterionChecked));
            if (!_isValidationCriterionChecked)
            {
                EmptyValidationCriterionFileds();
            }
        }
    }

    /// <summary>
    /// Acts with IsIkSelected and IsIscSelected as one choice. Setting true clears the Ik and Isc
    /// values but leaves the other two flags as they are. Setting false clears nothing.
    /// </summary>
    public bool IsZiSelected
    {
        get => _isZiSelected;
        set
        {
            _isZiSelected = value;
            OnPropertyChanged(nameof(IsZiSelected));
            if (_isZiSelected)
            {
                EmptyIkFileds();
                EmptyIscFileds();
            }
        }
    }

    public bool IsIkSelected
    {
        get => _isIkSelected;
        set
        {
            _isIkSelected = value;
            OnPropertyChanged(nameof(IsIkSelected));
            if (_isIkSelected)
            {
                EmptyZiFileds();
                EmptyIscFileds();
            }
        }
    }

    public bool IsIscSelected
    {
        get => _isIscSelected;
        set
        {
            _isIscSelected = value;
            OnPropertyChanged(nameof(IsIscSelected));
            if (_isIscSelected)
            {
                EmptyZiFileds();
                EmptyIkFileds();
            }
        }
    }

    /// <summary>
    /// The setter calls SetZiValue, which moves focus to the Zi input when ticked and clears the
    /// text when unticked.
    /// </summary>
    public bool IsZiChecked
    {
        get => _isZiChecked;
        set
        {
            _isZiChecked = value;
            OnPropertyChanged(nameof(IsZiChecked));
            SetZiValue();
        }
    }

    public string ZiValue
    {
        get => _ZiValue;
        set
        {
            _ZiValue = value;
            OnPropertyChanged(nameof(ZiValue));
        }
    }

    /// <summary>
    /// Also raises ZiValue so bindings re-read the value with the new unit. The text itself is not
    /// converted.
    /// </summary>
    public string SelectedZiUnit
    {
        get => _selectedZiUnit;
        set
        {
            _selectedZiUnit = value;
            OnPropertyChanged(nameof(SelectedZiUnit));
            OnPropertyChanged(nameof(ZiValue));
        }
    }

    /// <summary>
    /// Set to 0 and 400 by FillZiFields. ZiValueIsInvalid checks against the literals 0 and 400,
    /// not against these properties.
    /// </summary>
    public double ZiMinInOhm
    {
        get => _ZiMinInOhm;
        set
        {
            _ZiMinInOhm = value;
            OnPropertyChanged(nameof(ZiMinInOhm));
        }
    }

    public double ZiMaxInOhm
    {
        get => _ZiMaxInOhm;
        set
        {
            _ZiMaxInOhm = value;
            OnPropertyChanged(nameof(ZiMaxInOhm));
        }
    }

    public string ZiThresholds
    {
        get => _ZiThresholds;
        set
        {
            _ZiThresholds = value;
            OnPropertyChanged(nameof(ZiThresholds));
        }
    }

    public bool IsIkChecked
    {
        get => _isIkChecked;
        set
        {
            _isIkChecked = value;
            OnPropertyChanged(nameof(IsIkChecked));
            SetIkValue();
        }
    }

    public string IkValue
    {
        get => _IkValue;
        set
        {
            _IkValue = value;
            OnPropertyChanged(nameof(IkValue));
        }
    }

    public string SelectedIkUnit
    {
        get => _selectedIkUnit;
        set
        {
            _selectedIkUnit = value;
            OnPropertyChanged(nameof(SelectedIkUnit));
            OnPropertyChanged(nameof(IkValue));
        }
    }

    /// <summary>
    /// Held in amperes (0 to 100 000), while IkThresholds shows the same span as 0 to 100 kA.
    /// </summary>
    public double IkMinInA
    {
        get => _IkMinInA;
        set
        {
            _IkMinInA = value;
            OnPropertyChanged(nameof(IkMinInA));
        }
    }

    public double IkMaxInA
    {
        get => _IkMaxInA;
        set
        {
            _IkMaxInA = value;
            OnPropertyChanged(nameof(IkMaxInA));
        }
    }

    public string IkThresholds
    {
        get => _IkThresholds;
        set
        {
            _IkThresholds = value;
            OnPropertyChanged(nameof(IkThresholds));
        }
    }

    /// <summary>
    /// GetFaultVoltageLimit tests this flag before Is50VSelected. If neither is set, ToModel
    /// throws.
    /// </summary>
    public bool Is25VSelected
    {
        get => _is25VSelected;
        set
        {
            _is25VSelected = value;
            OnPropertyChanged(nameof(Is25VSelected));
        }
    }

    public bool Is50VSelected
    {
        get => _is50VSelected;
        set
        {
            _is50VSelected = value;
            OnPropertyChanged(nameof(Is50VSelected));
        }
    }

    /// <summary>
    /// Choosing the default clears both lead boxes and values. Choosing the user option does not
    /// touch them.
    /// </summary>
    public bool IsLeadCompensationByDefaultSelected
    {
        get => _isLeadCompensationByDefaultSelected;
        set
        {
            _isLeadCompensationByDefaultSelected = value;
            OnPropertyChanged(nameof(IsLeadCompensationByDefaultSelected));
            if (_isLeadCompensationByDefaultSelected)
            {
                EmptyLeadCompensationFields();
            }
        }
    }

    public bool IsLeadCompensationByUserSelected
    {
        get => _isLeadCompensationByUserSelected;
        set
        {
            _isLeadCompensationByUserSelected = value;
            OnPropertyChanged(nameof(IsLeadCompensationByUserSelected));
        }
    }

    public bool IsL_LeadChecked
    {
        get => _isL_LeadChecked;
        set
        {
            _isL_LeadChecked = value;
            OnPropertyChanged(nameof(IsL_LeadChecked));
            SetL_LeadValue();
        }
    }

    public string L_LeadValue
    {
        get => _L_LeadValue;
        set
        {
            _L_LeadValue = value;
            OnPropertyChanged(nameof(L_LeadValue));
        }
    }

    public string SelectedL_LeadUnit
    {
        get => _selectedL_LeadUnit;
        set
        {
            _selectedL_LeadUnit = value;
            OnPropertyChanged(nameof(SelectedL_LeadUnit));
            OnPropertyChanged(nameof(L_LeadValue));
        }
    }

    public double L_LeadMinInOhm
    {
        get => _L_LeadMinInOhm;
        set
        {
            _L_LeadMinInOhm = value;
            OnPropertyChanged(nameof(L_LeadMinInOhm));
        }
    }

    public double L_LeadMaxInOhm
    {
        get => _L_LeadMaxInOhm;
        set
        {
            _L_LeadMaxInOhm = value;
            OnPropertyChanged(nameof(L_LeadMaxInOhm));
        }
    }

    public string L_LeadThresholds
    {
        get => _L_LeadThresholds;
        set
        {
            _L_LeadThresholds = value;
            OnPropertyChanged(nameof(L_LeadThresholds));
        }
    }

    public bool IsN_LeadChecked
    {
        get => _isN_LeadChecked;
        set
        {
            _isN_LeadChecked = value;
            OnPropertyChanged(nameof(IsN_LeadChecked));
            SetN_LeadValue();
        }
    }

    public string N_LeadValue
    {
        get => _N_LeadValue;
        set
        {
            _N_LeadValue = value;
            OnPropertyChanged(nameof(N_LeadValue));
        }
    }

    public string SelectedN_LeadUnit
    {
        get => _selectedN_LeadUnit;
        set
        {
            _selectedN_LeadUnit = value;
            OnPropertyChanged(nameof(SelectedN_LeadUnit));
            OnPropertyChanged(nameof(N_LeadValue));
        }
    }

    public double N_LeadMinInOhm
    {
        get => _N_LeadMinInOhm;
        set
        {
            _N_LeadMinInOhm = value;
            OnPropertyChanged(nameof(N_LeadMinInOhm));
        }
    }

    public double N_LeadMaxInOhm
    {
        get => _N_LeadMaxInOhm;
        set
        {
            _N_LeadMaxInOhm = value;
            OnPropertyChanged(nameof(N_LeadMaxInOhm));
        }
    }

    public string N_LeadThresholds
    {
        get => _N_LeadThresholds;
        set
        {
            _N_LeadThresholds = value;
            OnPropertyChanged(nameof(N_LeadThresholds));
        }
    }

    /// <summary>
    /// The equality check compares sequence references, so each new Select query counts as a change
    /// and raises the event.
    /// </summary>
    public IEnumerable<string> FuseDelays
    {
        get => _fuseDelays;
        set
        {
            if (_fuseDelays == value)
            {
                return;
            }
            _fuseDelays = value;
            OnPropertyChanged(nameof(FuseDelays));
        }
    }

    /// <summary>
    /// The early return on an unchanged value stops the cascade repeating. A non-null delay fills
    /// FuseTypes and selects the first type, which in turn fills Fuses and selects the first fuse.
    /// Null empties FuseTypes.
    /// </summary>
    public string SelectedFuseDelay
    {
        get => _selectedFuseDelay;
        set
        {
            if (_selectedFuseDelay == value)
            {
                return;
            }
            _selectedFuseDelay = value;
            OnPropertyChanged(nameof(SelectedFuseDelay));
            FillFusesTypesFrom(value);
        }
    }

    public IEnumerable<string> FuseTypes
    {
        get => _fuseTypes;
        set
        {
            if (_fuseTypes == value)
            {
                return;
            }
            _fuseTypes = value;
            OnPropertyChanged(nameof(FuseTypes));
        }
    }

    /// <summary>
    /// A non-null type refills Fuses from the current delay and selects the first fuse. Null
    /// empties Fuses.
    /// </summary>
    public string SelectedFuseType
    {
        get => _selectedFuseType;
        set
        {
            if (_selectedFuseType == value)
            {
                return;
            }
            _selectedFuseType = value;
            OnPropertyChanged(nameof(SelectedFuseType));
            FillFusesFrom(value);
        }
    }

    public IEnumerable<string> Fuses
    {
        get => _fuses;
        set
        {
            if (_fuses == value)
            {
                return;
            }
            _fuses = value;
            OnPropertyChanged(nameof(Fuses));
        }
    }

    /// <summary>
    /// Holds a fuse's ToString text. GetFuseSelection finds the fuse again by comparing ToString
    /// with this value.
    /// </summary>
    public string SelectedFuse
    {
        get => _selectedFuse;
        set
        {
            if (_selectedFuse == value)
            {
                return;
            }
            _selectedFuse = value;
            OnPropertyChanged(nameof(SelectedFuse));
        }
    }

    #endregion Public properties

    #region Private properties

    private bool _isValidationCriterionChecked = false;
    private bool _isZiSelected;
    private bool _isIkSelected;
    private bool _isIscSelected;
    private bool _isZiChecked = false;
    private string _ZiValue;
    private string _selectedZiUnit;
    private double _ZiMinInOhm;
    private double _ZiMaxInOhm;
    private string _ZiThresholds;
    private bool _isIkChecked = false;
    private string _IkValue;
    private string _selectedIkUnit;
    private double _IkMinInA;
    private double _IkMaxInA;
    private string _IkThresholds;
    private bool _is25VSelected;
    private bool _is50VSelected;
    private bool _isLeadCompensationByDefaultSelected;
    private bool _isLeadCompensationByUserSelected;
    private bool _isL_LeadChecked;
    private string _L_LeadValue;
    private string _selectedL_LeadUnit;
    private double _L_LeadMinInOhm;
    private double _L_LeadMaxInOhm;
    private string _L_LeadThresholds;
    private bool _isN_LeadChecked;
    private string _N_LeadValue;
    private string _selectedN_LeadUnit;
    private double _N_LeadMinInOhm;
    private double _N_LeadMaxInOhm;
    private string _N_LeadThresholds;
    private IEnumerable<string> _fuseDelays;
    private string _selectedFuseDelay;
    private IEnumerable<string> _fuseTypes;
    private string _selectedFuseType;
    private IEnumerable<string> _fuses;
    private string _selectedFuse;
    /// <summary>
    /// Starts at the enum's first member, None, as the default value of the field.
    /// </summary>
    private LineImpedanceFocusField _focusedElement;

    #endregion Private properties

    #region Public methods

    /// <summary>
    /// Validation runs first, so a model is only built from input that passed the active checks.
    /// Building can still throw for a missing criterion, fault voltage or lead compensation choice.
    /// </summary>
    public override LineImpedance ToModel()
    {
        Validate();
        return GetModelFromProperties();
    }

    #endregion Public methods

    #region Validation Methods

    /// <summary>
    /// Stops at the first failure, so this order decides which field the error names. Each check
    /// applies only to the fields of the active option.
    /// </summary>
    private void Validate()
    {
        ValidateZi();
        ValidateIk();
        ValidateFuseDelay();
        ValidateFuseType();
        ValidateFuse();
        ValidateL_Lead();
        ValidateN_Lead();
    }

    private void ValidateZi()
    {
        // Checked only when Zi is the chosen criterion and its box is ticked.
        if (IsZiSelected && IsZiChecked && ZiValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Zi, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    /// <summary>
    /// Text must first parse as a positive double. It is then converted to ohms with the chosen
    /// unit and checked against 0 to 400. For example, 450 with the ohm unit is 450 Ω and out of
    /// range; 450 with the milliohm unit is 0.45 Ω and in range.
    /// </summary>
    private bool ZiValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(ZiValue))
        {
            return true;
        }
        return FieldValidator.IsOutOfRange(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(ZiValue.ToDouble(), SelectedZiUnit), 0, 400);
    }

    private void ValidateIk()
    {
        if (IsIkSelected && IsIkChecked && IkValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.Ik, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    /// <summary>
    /// Same pattern as Zi, in amperes with a 0 to 100 000 range. For example, 150 with the
    /// kiloampere unit is 150 000 A and out of range.
    /// </summary>
    private bool IkValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(IkValue))
        {
            return true;
        }
        return FieldValidator.IsOutOfRange(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(IkValue.ToDouble(), SelectedIkUnit), 0, 100_000);
    }

    /// <summary>
    /// The fuse delay, type and fuse checks apply only under the Isc criterion. Each only tests for
    /// null, since the values come from lists filled from the fuse table.
    /// </summary>
    private void ValidateFuseDelay()
    {
        if (IsIscSelected && SelectedFuseDelay == null)
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.FuseDelay, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    private void ValidateFuseType()
    {
        if (IsIscSelected && SelectedFuseType == null)
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.FuseType, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    private void ValidateFuse()
    {
        if (IsIscSelected && SelectedFuse == null)
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.FuseNominalCurrent, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    private void ValidateL_Lead()
    {
        if (IsLeadCompensationByUserSelected && IsL_LeadChecked && L_LeadValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.L_Lead, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    /// <summary>
    /// The lead resistance is converted to ohms and must lie in 0 to 5.
    /// </summary>
    private bool L_LeadValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(L_LeadValue))
        {
            return true;
        }
        return FieldValidator.IsOutOfRange(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(L_LeadValue.ToDouble(), SelectedL_LeadUnit), 0, 5);
    }

    private void ValidateN_Lead()
    {
        if (IsLeadCompensationByUserSelected && IsN_LeadChecked && N_LeadValueIsInvalid())
        {
            throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.N_Lead, Resources.LineImpedance), SingleTestType.LineImpedance);
        }
    }

    private bool N_LeadValueIsInvalid()
    {
        if (FieldValidator.InputIsNotAPositiveDouble(N_LeadValue))
        {
            return true;
        }
        return FieldValidator.IsOutOfRange(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(N_LeadValue.ToDouble(), SelectedN_LeadUnit), 0, 5);
    }

    /// <summary>
    /// The user-defined option is tested first and uses the constructor that takes L and N lead
    /// values. The default option uses the one without them. With neither chosen, this throws.
    /// </summary>
    private LineImpedance GetModelFromProperties()
    {
        if (IsLeadCompensationByUserSelected)
        {
            return GetLineImpedanceWithUserDefinedLeadCompensation();
        }
        else if (IsLeadCompensationByDefaultSelected)
        {
            return GetLineImpedanceDefaultLeadCompensation();
        }
        throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.LeadCompensation, Resources.LineImpedance), SingleTestType.LineImpedance);
    }

    private LineImpedance GetLineImpedanceWithUserDefinedLeadCompensation()
    {
        return new LineImpedance(
            GetLimitSelection(),
            GetZiThresholdValue(), GetIkThresholdValue(),
            GetFuseSelection(), GetFaultVoltageLimit(),
            GetL_Lead(), GetN_Lead());
    }

    private LineImpedance GetLineImpedanceDefaultLeadCompensation()
        => new LineImpedance(
            GetLimitSelection(), GetZiThresholdValue(), GetIkThresholdValue(),
            GetFuseSelection(), GetFaultVoltageLimit());

    /// <summary>
    /// With the criterion box unticked this returns Nothing whatever the three choice flags hold.
    /// With it ticked but nothing chosen, it throws.
    /// </summary>
    private Maybe<LineImpedanceLimitSelection> GetLimitSelection()
    {
        if (!IsValidationCriterionChecked)
        {
            return Maybe<LineImpedanceLimitSelection>.Nothing;
        }
        else if (IsZiSelected)
        {
            return Maybe<LineImpedanceLimitSelection>.From(LineImpedanceLimitSelection.Zi);
        }
        else if (IsIkSelected)
        {
            return Maybe<LineImpedanceLimitSelection>.From(LineImpedanceLimitSelection.Ik);
        }
        else if (IsIscSelected)
        {
            return Maybe<LineImpedanceLimitSelection>.From(LineImpedanceLimitSelection.Isc);
        }
        throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.SelectionOfValidationCriterion, Resources.LineImpedance), SingleTestType.LineImpedance);
    }

    /// <summary>
    /// Depends on IsZiChecked alone, not on the chosen criterion. The value is returned in ohms, so
    /// the model holds base units.
    /// </summary>
    private Maybe<double> GetZiThresholdValue()
    {
        if (IsZiChecked)
        {
            return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(ZiValue.ToDouble(), SelectedZiUnit));
        }
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetIkThresholdValue()
    {
        if (IsIkChecked)
        {
            return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(IkValue.ToDouble(), SelectedIkUnit));
        }
        return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Looks up the table by delay, then by type, then takes the first fuse whose ToString equals
    /// SelectedFuse. Enumerable.First throws InvalidOperationException if none matches. Both
    /// currents of that fuse go into the FuseSelection.
    /// </summary>
    private Maybe<FuseSelection> GetFuseSelection()
    {
        if (IsIscSelected)
        {
            var selectedFuse = fuseTable.Value[SelectedFuseDelay][SelectedFuseType]
                                        .Fuses.First(f => f.ToString() == SelectedFuse);
            return Maybe<FuseSelection>.From(new FuseSelection(SelectedFuseDelay, SelectedFuseType, selectedFuse.NominalCurrent, selectedFuse.ShortCircuitCurrent));
        }
        return Maybe<FuseSelection>.Nothing;
    }

    /// <summary>
    /// Only two outcomes are mapped. Any other state throws with the fault voltage field named.
    /// </summary>
    private FaultVoltageLimit GetFaultVoltageLimit()
    {
        if (Is25VSelected)
        {
            return FaultVoltageLimit._25V;
        }
        else if (Is50VSelected)
        {
            return FaultVoltageLimit._50V;
        }
        throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.FaultVoltage, Resources.LineImpedance), SingleTestType.LineImpedance);
    }

    /// <summary>
    /// Same conversion as the thresholds: only read when ticked, returned in ohms.
    /// </summary>
    private Maybe<double> GetL_Lead()
    {
        if (IsL_LeadChecked)
        {
            return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(L_LeadValue.ToDouble(), SelectedL_LeadUnit));
        }
        return Maybe<double>.Nothing;
    }

    private Maybe<double> GetN_Lead()
    {
        if (IsN_LeadChecked)
        {
            return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(N_LeadValue.ToDouble(), SelectedN_LeadUnit));
        }
        return Maybe<double>.Nothing;
    }

    #endregion Validation Methods

    #region Fuse Methods

    /// <summary>
    /// Puts the fuse table into the not-loaded state that FillIscFields tests with HasValue.
    /// </summary>
    private void InitializeFuseTable()
    {
        fuseTable = Maybe<FuseTable>.Nothing;
    }

    /// <summary>
    /// Only loads the table. Fields already filled are not refilled here; the fuse lists pick up
    /// the table on the next ResetProperties or UpdateWith.
    /// </summary>
    public override void InitializeWith(Domain.Models.Device device)
    {
        LoadFuseTable(device);
    }

    /// <summary>
    /// Errors do not propagate. Domain exceptions are shown with their own message; any other
    /// exception is logged in full and shown with a localized generic message. On failure fuseTable
    /// keeps its previous value.
    /// </summary>
    private void LoadFuseTable(Domain.Models.Device currentDevice)
    {
        try
        {
            Log.Trace("Try to load fuse table");
            var table = fuseService.GetFuseTable(currentDevice);
            fuseTable = Maybe<FuseTable>.From(table);
            Log.Debug("Fuse table loaded successfully");
        }
        catch (DomainException ex)
        {
            Log.Critical("Domain Error occurred on loading fuse table", ex.Message);
            ShowExceptionOnDialog(ex);
        }
        catch (Exception ex)
        {
            Log.Critical("Error occurred on loading fuse table", ex.ToString());
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingFuseTable));
        }
    }

    #endregion

    #region ResetProperties Methods

    /// <summary>
    /// Order matters because setters clear fields. The criterion flag is set before the Zi, Ik and
    /// Isc fields are filled, and the lead compensation choice before the L and N fields, so the
    /// clearing happens before the values are loaded rather than after.
    /// </summary>
    public override void ResetProperties()
    {
        FillValidationCriterionFields();
        FillFaultVoltageFields();
        FillLeadCompensationFields();
        FillL_LeadFields();
        FillN_LeadFields();
    }

    private void FillValidationCriterionFields()
    {
        // Setting this to false clears every criterion field. FillZiFields, FillIkFields and
        // FillIscFields then refill them from the model.
        IsValidationCriterionChecked = lineImpedance.LimitSelection.HasValue;
        FillZiFields();
        FillIkFields();
        FillIscFields();
    }

    /// <summary>
    /// Selecting Zi clears Ik and Isc, which are filled afterwards and keep their values. If the
    /// model's criterion is Ik or Isc, selecting it later clears the Zi values loaded here.
    /// </summary>
    private void FillZiFields()
    {
        IsZiSelected = lineImpedance.LimitSelection.HasValue && lineImpedance.LimitSelection.Value == LineImpedanceLimitSelection.Zi;
        // Set before ZiValue because unticking via SetZiValue clears the text. Doing it afterwards
        // would erase the loaded value.
        IsZiChecked = lineImpedance.ZiThresholdInOhm.HasValue;
        if (lineImpedance.ZiThresholdInOhm.HasValue)
        {
            (var value, var unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToBase(lineImpedance.ZiThresholdInOhm.Value);
            SelectedZiUnit = unit;
            ZiValue = value.ToNonScientificString();
        }
        else
        {
            // With no threshold, the unit falls back to ohms and the text is empty.
            SelectedZiUnit = Resources.OhmSymbol;
            ZiValue = string.Empty;
        }
        ZiMinInOhm = 0;
        ZiMaxInOhm = 400;
        ZiThresholds = string.Format(Resources.BetweenXandYWithUnit, ZiMinInOhm, ZiMaxInOhm, Resources.OhmSymbol);
    }

    /// <summary>
    /// Same pattern as FillZiFields, in amperes with base-to-kilo units. Selecting Ik here clears
    /// the Zi and Isc fields.
    /// </summary>
    private void FillIkFields()
    {
        IsIkSelected = lineImpedance.LimitSelection.HasValue && lineImpedance.LimitSelection.Value == LineImpedanceLimitSelection.Ik;
        IsIkChecked = lineImpedance.IkThresholdInA.HasValue;
        if (lineImpedance.IkThresholdInA.HasValue)
        {
            (var value, var unit) = CurrentUnitProvider.GetDoubleAndUnitInBaseToKiloFromAmpere(lineImpedance.IkThresholdInA.Value);
            SelectedIkUnit = unit;
            IkValue = value.ToNonScientificString();
        }
        else
        {
            SelectedIkUnit = Resources.AmpereSymbolUpperCase;
            IkValue = string.Empty;
        }
        IkMinInA = 0;
        IkMaxInA = 100_000;
        // Shown in kiloamperes: 0 to 100 kA is the same span as IkMinInA and IkMaxInA in amperes.
        IkThresholds = string.Format(Resources.BetweenXandYWithUnit, 0, 100, Resources.KiloAmpereAbbreviation);
    }

    /// <summary>
    /// Without a loaded table, only the selection is cleared. Selecting Isc here clears the Zi and
    /// Ik values filled just before.
    /// </summary>
    private void FillIscFields()
    {
        IsIscSelected = lineImpedance.LimitSelection.HasValue && lineImpedance.LimitSelection.Value == LineImpedanceLimitSelection.Isc;
        if (fuseTable.HasValue)
        {
            FillFuseFields();
        }
        else
        {
            ResetFuseFields();
        }
    }

    /// <summary>
    /// The delay list is filled whenever a table exists. The saved selection is restored only when
    /// the model's criterion is Isc, and then FuseSelection is read without a HasValue check.
    /// </summary>
    private void FillFuseFields()
    {
        FuseDelays = fuseTable.Value.Delays.Select(d => d.ToString());
        if (lineImpedance.LimitSelection.HasValue && lineImpedance.LimitSelection.Value == LineImpedanceLimitSelection.Isc)
        {
            var fuseSelectionValue = lineImpedance.FuseSelection.Value;
            SetFuseSelection(fuseSelectionValue);
        }
    }

    /// <summary>
    /// Setting the delay to null through its setter also empties FuseTypes. Setting the type to
    /// null empties Fuses.
    /// </summary>
    private void ResetFuseFields()
    {
        SelectedFuseDelay = null;
        SelectedFuseType = null;
        SelectedFuse = null;
    }

    /// <summary>
    /// A saved fuse that is not in the device table does not stop the form. The selection is
    /// cleared, logged, and reported with the delay, type and both currents.
    /// </summary>
    private void SetFuseSelection(FuseSelection fuseSelectionValue)
    {
        try
        {
            TrySetFuseSelection(fuseSelectionValue);
        }
        catch (InvalidOperationException ex)
        {
            ResetFuseFields();

            Log.Critical("Error on setting fuse selection.", ex.Message);
            var message = string.Format(Resources.FuseNotFoundInDeviceFuseTable, Resources.LineImpedance, fuseSelectionValue.Delay, fuseSelectionValue.Type, (fuseSelectionValue.NominalCurrent + " : " + fuseSelectionValue.ShortCircutCurrent));
            ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(message));
        }
    }

    /// <summary>
    /// Each level is checked before it is set. Setting the delay first runs the cascade that
    /// auto-selects the first type and first fuse, which the next steps overwrite with the saved
    /// type and fuse.
    /// </summary>
    private void TrySetFuseSelection(FuseSelection fuseSelectionValue)
    {
        if (fuseTable.Value.Delays.Any(d => d.ToString().Equals(fuseSelectionValue.Delay)))
        {
            SelectedFuseDelay = fuseSelectionValue.Delay;
        }
        else
        {
            throw new InvalidOperationException("Invalid fuse delay: " + fuseSelectionValue.Delay);
        }
        if (fuseTable.Value[SelectedFuseDelay].Types.Any(t => t.ToString().Equals(fuseSelectionValue.Type)))
        {
            SelectedFuseType = fuseSelectionValue.Type;
        }
        else
        {
            throw new InvalidOperationException("Invalid fuse type: " + fuseSelectionValue.Type);
        }
        // The saved fuse is matched on both nominal and short-circuit current, and the first fuse
        // matching both is selected by its ToString text.
        var type = fuseTable.Value[SelectedFuseDelay][SelectedFuseType];
        if (type.Fuses.Any(f => f.NominalCurrent == fuseSelectionValue.NominalCurrent && f.ShortCircuitCurrent == fuseSelectionValue.ShortCircutCurrent))
        {
            var fuse = type.Fuses.First(f => f.NominalCurrent == fuseSelectionValue.NominalCurrent && f.ShortCircuitCurrent == fuseSelectionValue.ShortCircutCurrent);
            SelectedFuse = fuse.ToString();
        }
        else
        {
            throw new InvalidOperationException("No matching fuse found with NominalCurrent: " + fuseSelectionValue.NominalCurrent + " and ShortCircutCurrent: " + fuseSelectionValue.ShortCircutCurrent);
        }
    }
    #endregion

    #region Helper and Private Methods

    /// <summary>
    /// Wraps a localized text in a plain Exception so the dialog shows that text as the message.
    /// </summary>
    private Exception GetExceptionWithAdequateMessageToShow(string message)
    {
        return new Exception(message);
    }

    private void ShowExceptionOnDialog(Exception ex)
    {
        userInteraction.ShowErrorMessageDialog(ex);
    }

    /// <summary>
    /// Lists the types of the given delay and selects the first. Because SelectedFuseType returns
    /// early when unchanged, the fuses are refilled directly when the first type equals the current
    /// one. For example, changing from one delay to another whose first type has the same text
    /// would otherwise keep the old delay's fuses. Enumerable.First throws on an empty type list.
    /// </summary>
    private void FillFusesTypesFrom(string fuseDelay)
    {
        if (fuseDelay == null)
        {
            FuseTypes = Enumerable.Empty<string>();
            return;
        }
        FuseTypes = fuseTable.Value[fuseDelay].Types.Select(t => t.ToString());
        var firstType = FuseTypes.First();
        if (_selectedFuseType == firstType)
        {
            FillFusesFrom(firstType);
        }
        SelectedFuseType = firstType;
    }

    /// <summary>
    /// Uses the current SelectedFuseDelay, so the delay must be set before the type. Selects the
    /// first fuse of the list.
    /// </summary>
    private void FillFusesFrom(string fuseType)
    {
        if (fuseType == null)
        {
            Fuses = Enumerable.Empty<string>();
            return;
        }
        Fuses = fuseTable.Value[SelectedFuseDelay][fuseType].Fuses.Select(f => f.ToString());
        SelectedFuse = Fuses.First();
    }

    /// <summary>
    /// A model value matching neither limit leaves both flags false, and ToModel then throws.
    /// </summary>
    private void FillFaultVoltageFields()
    {
        Is25VSelected = lineImpedance.FaultVoltageLimit == FaultVoltageLimit._25V;
        Is50VSelected = lineImpedance.FaultVoltageLimit == FaultVoltageLimit._50V;
    }

    /// <summary>
    /// The user flag is set before the default flag. When the default is chosen, its setter clears
    /// the lead fields, which FillL_LeadFields and FillN_LeadFields refill afterwards.
    /// </summary>
    private void FillLeadCompensationFields()
    {
        IsLeadCompensationByUserSelected = lineImpedance.LeadCompensationUsage == LeadCompensationUsage.UserDefined;
        IsLeadCompensationByDefaultSelected = lineImpedance.LeadCompensationUsage == LeadCompensationUsage.Default;
    }

    private void FillL_LeadFields()
    {
        // Set before the value because unticking clears L_LeadValue via SetL_LeadValue.
        IsL_LeadChecked = lineImpedance.L_LeadInOhm.HasValue;
        if (lineImpedance.L_LeadInOhm.HasValue)
        {
            (var value, var unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToBase(lineImpedance.L_LeadInOhm.Value);
            SelectedL_LeadUnit = unit;
            L_LeadValue = value.ToNonScientificString();
        }
        else
        {
            SelectedL_LeadUnit = Resources.OhmSymbol;
            L_LeadValue = string.Empty;
        }
        // Fixed 0 to 5 Ω range, matching L_LeadValueIsInvalid.
        L_LeadMinInOhm = 0;
        L_LeadMaxInOhm = 5;
        L_LeadThresholds = string.Format(Resources.BetweenXandYWithUnit, 0, 5, Resources.OhmSymbol);
    }

    private void FillN_LeadFields()
    {
        // Same ordering as the L lead: tick state first, then unit and value.
        IsN_LeadChecked = lineImpedance.N_LeadInOhm.HasValue;
        if (lineImpedance.N_LeadInOhm.HasValue)
        {
            (var value, var unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToBase(lineImpedance.N_LeadInOhm.Value);
            SelectedN_LeadUnit = unit;
            N_LeadValue = value.ToNonScientificString();
        }
        else
        {
            SelectedN_LeadUnit = Resources.OhmSymbol;
            N_LeadValue = string.Empty;
        }
        N_LeadMinInOhm = 0;
        N_LeadMaxInOhm = 5;
        N_LeadThresholds = string.Format(Resources.BetweenXandYWithUnit, 0, 5, Resources.OhmSymbol);
    }

    #endregion

    #region Check and Empty Fields Methods

    /// <summary>
    /// Setting the flags to false triggers no clearing in their setters, so the three groups are
    /// emptied explicitly afterwards.
    /// </summary>
    private void EmptyValidationCriterionFileds()
    {
        IsZiSelected = false;
        IsIkSelected = false;
        IsIscSelected = false;
        EmptyZiFileds();
        EmptyIkFileds();
        EmptyIscFileds();
    }

    private void EmptyZiFileds()
    {
        IsZiChecked = false;
        ZiValue = string.Empty;
    }

    private void EmptyIkFileds()
    {
        IsIkChecked = false;
        IkValue = string.Empty;
    }

    private void EmptyIscFileds()
    {
        // Setting the delay first to null empties FuseTypes through the setter cascade.
        SelectedFuseDelay = null;
        SelectedFuseType = null;
        SelectedFuse = null;
    }

    /// <summary>
    /// Ticking moves focus to the Zi input. Unticking clears its text.
    /// </summary>
    private void SetZiValue()
    {
        if (IsZiChecked)
        {
            FocusedElement = LineImpedanceFocusField.Zi;
        }
        else
        {
            ZiValue = string.Empty;
        }
    }

    private void SetIkValue()
    {
        if (IsIkChecked)
        {
            FocusedElement = LineImpedanceFocusField.Ik;
        }
        else
        {
            IkValue = string.Empty;
        }
    }

    /// <summary>
    /// Called when the default option is chosen. Unticking each box also clears its value through
    /// SetL_LeadValue and SetN_LeadValue.
    /// </summary>
    private void EmptyLeadCompensationFields()
    {
        IsL_LeadChecked = false;
        L_LeadValue = string.Empty;
        IsN_LeadChecked = false;
        N_LeadValue = string.Empty;
    }

    private void SetL_LeadValue()
    {
        if (IsL_LeadChecked)
        {
            FocusedElement = LineImpedanceFocusField.L_Lead;
        }
        else
        {
            L_LeadValue = string.Empty;
        }
    }

    private void SetN_LeadValue()
    {
        if (IsN_LeadChecked)
        {
            FocusedElement = LineImpedanceFocusField.N_Lead;
        }
        else
        {
            N_LeadValue = string.Empty;
        }
    }
    #endregion

    /// <summary>
    /// Keeps the fuse table already loaded, so the fuse lists can be refilled for the new model
    /// without another InitializeWith.
    /// </summary>
    public override void UpdateWith(LineImpedance lineImpedance)
    {
        this.lineImpedance = lineImpedance;
        ResetProperties();
    }

    /// <summary>
    /// Values for FocusedElement. Each Set*Value method sets the matching member when its box is
    /// ticked.
    /// </summary>
    public enum LineImpedanceFocusField
    {
        None,
        Zi,
        Ik,
        L_Lead,
        N_Lead
    }
}

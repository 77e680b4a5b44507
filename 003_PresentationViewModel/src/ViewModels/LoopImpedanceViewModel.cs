/*
 * Edits one loop impedance single test: it copies a LoopImpedance model into bindable flags, texts
 * and unit choices, reacts to UI toggles by clearing the inputs they make irrelevant, and on
 * ToModel validates those inputs and builds a new LoopImpedance from them. The constructor sets
 * the fuse table to Nothing and then runs ResetProperties, so fuse selections start reset.
 * InitializeWith later loads a per-device fuse table through IFuseService, but only stores it; the
 * fuse lists are filled on the next ResetProperties, for example through UpdateWith. Fuse choices
 * cascade: setting a delay lists its types and picks the first type, which lists that type's fuses
 * and picks the first fuse. Errors found while loading or restoring fuses are logged and shown
 * through IUserInteraction rather than thrown.
 */
using Common;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Services.Fuses;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.Fuses;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.ViewModels.Common;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Presentation.ViewModel.ViewModels
{
    public class LoopImpedanceViewModel : SingleTestViewModel<LoopImpedance>
    {
        #region enum

        /// <summary>
        /// Names the input the view should focus; SetZsValue, SetIkValue and the three lead Set
        /// methods assign it when their checkbox is ticked, and None is the value a fresh field
        /// starts with.
        /// </summary>
        public enum LoopImpedanceFocusField { None, Zs, Ik, L_Lead, N_Lead, PE_Lead }

        #endregion

        #region fields

        /// <summary>
        /// Model the fields are filled from; replaced by UpdateWith. ToModel builds a new instance
        /// and leaves this one untouched.
        /// </summary>
        private LoopImpedance loopImpedance;
        private readonly IFuseService fuseService;
        private readonly IUserInteraction userInteraction;
        /// <summary>
        /// Nothing until LoadFuseTable succeeds. FillIscFields checks HasValue, while the cascade
        /// and lookup methods read Value directly.
        /// </summary>
        private Maybe<FuseTable> fuseTable;

        private LoopImpedanceFocusField _focusedElement;

        /// <summary>
        /// Radio-style pair mirroring TestCurrent; if both end up false, GetTestCurrent throws when
        /// the model is built.
        /// </summary>
        private bool _isTestCurrentNoTripSelected;
        private bool _isTestCurrentTripSelected;

        private bool _isValidationCriterionChecked;

        /// <summary>
        /// Only one criterion is meant to be active; selecting one clears the other two's inputs,
        /// but these flags themselves are not reset by each other's setters.
        /// </summary>
        private bool _isZsSelected;
        private bool _isIkSelected;
        private bool _isIscSelected;

        private bool _isZsChecked;
        private string _ZsValue;
        private string _selectedZsUnit;
        /// <summary>
        /// Filled by SetZsThresholds; ZsValueIsInvalid repeats the same bounds as literals instead
        /// of reading these.
        /// </summary>
        private double _ZsMinInOhm;
        private double _ZsMaxInOhm;
        private string _ZsThresholds;

        private bool _isIkChecked;
        private string _IkValue;
        private string _selectedIkUnit;
        private double _IkMinInA;
        private double _IkMaxInA;
        private string _IkThresholds;

        private bool _is25VSelected;
        private bool _is50VSelected;

        /// <summary>
        /// Mirror LeadCompensationUsage; GetModelFromProperties throws if neither is true.
        /// </summary>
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

        private bool _isPE_LeadChecked;
        private string _PE_LeadValue;
        private string _selectedPE_LeadUnit;
        private double _PE_LeadMinInOhm;
        private double _PE_LeadMaxInOhm;
        private string _PE_LeadThresholds;

        /// <summary>
        /// Cascading fuse lists: delays come from the fuse table, types from the selected delay,
        /// fuses from the selected delay and type, all as ToString texts.
        /// </summary>
        private IEnumerable<string> _fuseDelays;
        private string _selectedFuseDelay;

        private IEnumerable<string> _fuseTypes;
        private string _selectedFuseType;

        private IEnumerable<string> _fuses;
        private string _selectedFuse;

        #endregion

        #region ctors

        /// <summary>
        /// Null arguments throw ArgumentNullException; information defaults to an empty string.
        /// </summary>
        public LoopImpedanceViewModel(
            string title,
            string iconFileName,
            LoopImpedance loopImpedance,
            IFuseService fuseService,
            IUserInteraction userInteraction,
            string information = "")
            : base(title, iconFileName, information)
        {
            this.loopImpedance = loopImpedance ?? throw new ArgumentNullException(nameof(loopImpedance));
            this.fuseService = fuseService ?? throw new ArgumentNullException(nameof(fuseService));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));

            // Must run before ResetProperties so FillIscFields sees an explicit Nothing and resets
            // the fuse selections instead of listing fuses.
            InitializeFuseTable();

            ResetProperties();
        }

        #endregion

        #region public properties and methods

        /// <summary>
        /// Localized labels read from Resources on every get; none of them raise change
        /// notification.
        /// </summary>
        public string TestCurrentText => Resources.TestCurrent;

        public string NoTripText => Resources.TestCurrent_WithoutTrip;

        public string TripText => Resources.TestCurrent_WithTrip;

        public string SelectionOfValidationCriterionText => Resources.SelectionOfValidationCriterion;

        public string DisabledText => Resources.Disabled;

        public string ZsText => Resources.Zs;

        public string IkText => Resources.Ik;

        public string IscText => Resources.Isc;

        public string FuseDelayText => Resources.FuseDelay;

        public string FuseTypeText => Resources.FuseType;

        public string FuseNominalCurrentText => Resources.FuseNominalCurrent;

        public string IUpperCaseText => Resources.CurrentSymbolUpperCase;

        /// <summary>
        /// ToUpper uses the current culture's casing rules.
        /// </summary>
        public string NominalAbbrevationText => Resources.NominalAbbrevation.ToUpper();

        public string FaultVoltageText => Resources.FaultVoltage;

        public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;

        public string LimitAbbrevationUpperCaseText => Resources.LimitAbbreviation.ToUpper();

        /// <summary>
        /// Fault voltage labels come from FaultVoltageLimitProvider, the same enum values
        /// GetFaultVoltageLimit returns.
        /// </summary>
        public string U25VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._25V);

        public string U50VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._50V);

        public string LeadCompensationText => Resources.LeadCompensation;

        public string ByDefaultText => Resources.Default_LeadCompensation;

        public string OtherText => Resources.Other;

        public string L_LeadText => Resources.L_Lead;

        public string N_LeadText => Resources.N_Lead;

        public string PE_LeadText => Resources.PE_Lead;

        public string RUpperCaseText => Resources.ResistanceSymbolUpperCase;

        public string HighUpperCaseText => Resources.High.ToUpper();

        /// <summary>
        /// Used only for the three display texts below; the default-compensation model is built
        /// without lead values, so this number does not reach the model. With 30.0 each text reads
        /// "30" followed by a space and the milliohm abbreviation.
        /// </summary>
        private const double DEFAULT_LEAD_COMPENSATION_VALUE_IN_MILLI_OHM = 30.0;

        public string DefaultL_LeadCompensationValueText
            => $"{DEFAULT_LEAD_COMPENSATION_VALUE_IN_MILLI_OHM} {Resources.MilliOhmAbbreviation}";

        public string DefaultN_LeadCompensationValueText
            => $"{DEFAULT_LEAD_COMPENSATION_VALUE_IN_MILLI_OHM} {Resources.MilliOhmAbbreviation}";

        public string DefaultPE_LeadCompensationValueText
            => $"{DEFAULT_LEAD_COMPENSATION_VALUE_IN_MILLI_OHM} {Resources.MilliOhmAbbreviation}";

        /// <summary>
        /// The two resistance lists parallel the conversions used when filling: Zs goes through
        /// milli-to-kilo, the lead fields through milli-to-base.
        /// </summary>
        public IEnumerable<string> ResistanceMilliToBaseUnits => ResistanceUnitProvider.GetUnitsFromMilliToBase();

        public IEnumerable<string> ResistanceUnits => ResistanceUnitProvider.GetUnitsFromMilliToKilo();

        public IEnumerable<string> CurrentUnits => CurrentUnitProvider.GetUnitsFromBaseToKilo();

        /// <summary>
        /// Notifies on every assignment, even with an unchanged value.
        /// </summary>
        public LoopImpedanceFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                _focusedElement = value;
                OnPropertyChanged(nameof(FocusedElement));
            }
        }

        /// <summary>
        /// Changing the test current changes the allowed Zs range, so the threshold fields are
        /// recomputed from whichever flag is now true.
        /// </summary>
        public bool IsTestCurrentNoTripSelected
        {
            get => _isTestCurrentNoTripSelected;
            set
            {
                _isTestCurrentNoTripSelected = value;
                OnPropertyChanged(nameof(IsTestCurrentNoTripSelected));
                SetZsThresholds();
            }
        }

        public bool IsTestCurrentTripSelected
        {
            get => _isTestCurrentTripSelected;
            set
            {
                _isTestCurrentTripSelected = value;
                OnPropertyChanged(nameof(IsTestCurrentTripSelected));
                SetZsThresholds();
            }
        }

        /// <summary>
        /// Unticking clears all three criterion flags and their inputs; ticking has no further
        /// effect.
        /// </summary>
        public bool IsValidationCriterionChecked
        {
            get => _isValidationCriterionChecked;
            set
            {
                _isValidationCriterionChecked = value;
                OnPropertyChanged(nameof(IsValidationCriterionChecked));

                if (!_isValidationCriterionChecked)
                    EmptyValidationCriterionFileds();
            }
        }

        /// <summary>
        /// Selecting Zs clears the Ik and Isc inputs; deselecting leaves the Zs inputs in place.
        /// </summary>
        public bool IsZsSelected
        {
            get => _isZsSelected;
            set
            {
                _isZsSelected = value;
                OnPropertyChanged(nameof(IsZsSelected));

                if (_isZsSelected)
                {
                    EmptyIkFileds();
                    EmptyIscFileds();
                }
            }
        }

        /// <summary>
        /// Selecting Ik clears the Zs and Isc inputs, which sets the fuse selections to null.
        /// </summary>
        public bool IsIkSelected
        {
            get => _isIkSelected;
            set
            {
                _isIkSelected = value;
                OnPropertyChanged(nameof(IsIkSelected));

                if (_isIkSelected)
                {
                    EmptyZsFileds();
                    EmptyIscFileds();
                }
            }
        }

        /// <summary>
        /// Selecting Isc clears the Zs and Ik texts and checkboxes.
        /// </summary>
        public bool IsIscSelected
        {
            get => _isIscSelected;
            set
            {
                _isIscSelected = value;
                OnPropertyChanged(nameof(IsIscSelected));

                if (_isIscSelected)
                {
                    EmptyZsFileds();
                    EmptyIkFileds();
                }
            }
        }

        /// <summary>
        /// Ticking moves focus to the Zs box; unticking empties its text (see SetZsValue).
        /// </summary>
        public bool IsZsChecked
        {
            get => _isZsChecked;
            set
            {
                _isZsChecked = value;
                OnPropertyChanged(nameof(IsZsChecked));

                SetZsValue();
            }
        }

        public string ZsValue
        {
            get => _ZsValue;
            set
            {
                _ZsValue = value;
                OnPropertyChanged(nameof(ZsValue));
            }
        }

        /// <summary>
        /// Also raises ZsValue so that bindings on the value re-read it after the unit changes.
        /// </summary>
        public string SelectedZsUnit
        {
            get => _selectedZsUnit;
            set
            {
                _selectedZsUnit = value;
                OnPropertyChanged(nameof(SelectedZsUnit));
                OnPropertyChanged(nameof(ZsValue));
            }
        }

        public double ZsMinInOhm
        {
            get => _ZsMinInOhm;
            set
            {
                _ZsMinInOhm = value;
                OnPropertyChanged(nameof(ZsMinInOhm));
            }
        }

        public double ZsMaxInOhm
        {
            get => _ZsMaxInOhm;
            set
            {
                _ZsMaxInOhm = value;
                OnPropertyChanged(nameof(ZsMaxInOhm));
            }
        }

        public string ZsThresholds
        {
            get => _ZsThresholds;
            set
            {
                _ZsThresholds = value;
                OnPropertyChanged(nameof(ZsThresholds));
            }
        }

        /// <summary>
        /// Ticking moves focus to the Ik box; unticking empties its text.
        /// </summary>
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

        /// <summary>
        /// Also raises IkValue so bindings on the value re-read it after the unit changes.
        /// </summary>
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
        /// Choosing the default compensation unticks and empties the L, N and PE inputs; the
        /// user-defined flag is not changed here.
        /// </summary>
        public bool IsLeadCompensationByDefaultSelected
        {
            get => _isLeadCompensationByDefaultSelected;
            set
            {
                _isLeadCompensationByDefaultSelected = value;
                OnPropertyChanged(nameof(IsLeadCompensationByDefaultSelected));

                if (_isLeadCompensationByDefaultSelected)
                    EmptyLeadCompensationFields();
            }
        }

        /// <summary>
        /// No side effects; the lead inputs are only validated and used while this is true.
        /// </summary>
        public bool IsLeadCompensationByUserSelected
        {
            get => _isLeadCompensationByUserSelected;
            set
            {
                _isLeadCompensationByUserSelected = value;
                OnPropertyChanged(nameof(IsLeadCompensationByUserSelected));
            }
        }

        /// <summary>
        /// Ticking moves focus to the L lead box; unticking empties its text.
        /// </summary>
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

        /// <summary>
        /// Also raises L_LeadValue so bindings on the value re-read it after the unit changes.
        /// </summary>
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

        /// <summary>
        /// Ticking moves focus to the N lead box; unticking empties its text.
        /// </summary>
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
        /// Ticking moves focus to the PE lead box; unticking empties its text.
        /// </summary>
        public bool IsPE_LeadChecked
        {
            get => _isPE_LeadChecked;
            set
            {
                _isPE_LeadChecked = value;
                OnPropertyChanged(nameof(IsPE_LeadChecked));

                SetPE_LeadValue();
            }
        }

        public string PE_LeadValue
        {
            get => _PE_LeadValue;
            set
            {
                _PE_LeadValue = value;
                OnPropertyChanged(nameof(PE_LeadValue));
            }
        }

        public string SelectedPE_LeadUnit
        {
            get => _selectedPE_LeadUnit;
            set
            {
                _selectedPE_LeadUnit = value;
                OnPropertyChanged(nameof(SelectedPE_LeadUnit));
                OnPropertyChanged(nameof(PE_LeadValue));
            }
        }

        public double PE_LeadMinInOhm
        {
            get => _PE_LeadMinInOhm;
            set
            {
                _PE_LeadMinInOhm = value;
                OnPropertyChanged(nameof(PE_LeadMinInOhm));
            }
        }

        public double PE_LeadMaxInOhm
        {
            get => _PE_LeadMaxInOhm;
            set
            {
                _PE_LeadMaxInOhm = value;
                OnPropertyChanged(nameof(PE_LeadMaxInOhm));
            }
        }

        public string PE_LeadThresholds
        {
            get => _PE_LeadThresholds;
            set
            {
                _PE_LeadThresholds = value;
                OnPropertyChanged(nameof(PE_LeadThresholds));
            }
        }

        /// <summary>
        /// The comparison is by reference, so assigning a newly built query always notifies even
        /// when it lists the same delays.
        /// </summary>
        public IEnumerable<string> FuseDelays
        {
            get => _fuseDelays;
            set
            {
                if (_fuseDelays != value)
                {
                    _fuseDelays = value;
                    OnPropertyChanged(nameof(FuseDelays));
                }
            }
        }

        /// <summary>
        /// Only a real change cascades: FillFusesTypesFrom lists the delay's types and selects the
        /// first. Setting null empties FuseTypes but leaves SelectedFuseType as it is.
        /// </summary>
        public string SelectedFuseDelay
        {
            get => _selectedFuseDelay;
            set
            {
                if (_selectedFuseDelay != value)
                {
                    _selectedFuseDelay = value;
                    OnPropertyChanged(nameof(SelectedFuseDelay));
                    FillFusesTypesFrom(value);
                }
            }
        }

        public IEnumerable<string> FuseTypes
        {
            get => _fuseTypes;
            set
            {
                if (_fuseTypes != value)
                {
                    _fuseTypes = value;
                    OnPropertyChanged(nameof(FuseTypes));
                }
            }
        }

        /// <summary>
        /// FillFusesFrom indexes the table with SelectedFuseDelay, so the delay must already be set
        /// before a non-null type arrives.
        /// </summary>
        public string SelectedFuseType
        {
            get => _selectedFuseType;
            set
            {
                if (_selectedFuseType != value)
                {
                    _selectedFuseType = value;
                    OnPropertyChanged(nameof(SelectedFuseType));
                    FillFusesFrom(value);
                }
            }
        }

        public IEnumerable<string> Fuses
        {
            get => _fuses;
            set
            {
                if (_fuses != value)
                {
                    _fuses = value;
                    OnPropertyChanged(nameof(Fuses));
                }
            }
        }

        /// <summary>
        /// Holds a fuse's ToString text; GetFuseSelection finds the fuse again by comparing
        /// ToString with this value.
        /// </summary>
        public string SelectedFuse
        {
            get => _selectedFuse;
            set
            {
                if (_selectedFuse != value)
                {
                    _selectedFuse = value;
                    OnPropertyChanged(nameof(SelectedFuse));
                }
            }
        }

        /// <summary>
        /// Validate throws InvalidSingleTestTypeInputException on the first bad input;
        /// GetModelFromProperties can still throw for a missing test current, criterion, fault
        /// voltage or lead mode.
        /// </summary>
        public override LoopImpedance ToModel()
        {
            Validate();

            return GetModelFromProperties();
        }

        #endregion

        #region private methods

        #region validation

        /// <summary>
        /// The order decides which error the user sees first when several inputs are bad; fields
        /// not checked here are checked while the model is built.
        /// </summary>
        private void Validate()
        {
            ValidateZs();
            ValidateIk();
            ValidateFuseDelay();
            ValidateFuseType();
            ValidateFuse();
            ValidateL_Lead();
            ValidateN_Lead();
            ValidatePE_Lead();
        }

        /// <summary>
        /// A Zs threshold is only validated while Zs is the selected criterion and its box is
        /// ticked.
        /// </summary>
        private void ValidateZs()
        {
            if (IsZsSelected && IsZsChecked && ZsValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.Zs,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// Parses, converts to ohm with the chosen unit, then checks a range that depends on the
        /// test current. Example: 450 entered in ohm passes the NoTrip range 0 to 2000 but fails
        /// the Trip range 0 to 400. With neither test current chosen the value is always treated as
        /// invalid. These literals must stay in step with SetZsThresholds.
        /// </summary>
        private bool ZsValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(ZsValue))
                return true;

            double valueInOhm =
                ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(ZsValue.ToDouble(), SelectedZsUnit);

            if (IsTestCurrentNoTripSelected)
                return FieldValidator.IsOutOfRange(valueInOhm, 0, 2000);
            else if (IsTestCurrentTripSelected)
                return FieldValidator.IsOutOfRange(valueInOhm, 0, 400);

            return true;
        }

        /// <summary>
        /// The three fuse checks apply only when Isc is the criterion; each only tests for null.
        /// </summary>
        private void ValidateFuseDelay()
        {
            if (IsIscSelected && SelectedFuseDelay == null)
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.FuseDelay,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        private void ValidateFuseType()
        {
            if (IsIscSelected && SelectedFuseType == null)
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.FuseType,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        private void ValidateFuse()
        {
            if (IsIscSelected && SelectedFuse == null)
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.FuseNominalCurrent,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// An Ik threshold is only validated while Ik is the selected criterion and its box is
        /// ticked.
        /// </summary>
        private void ValidateIk()
        {
            if (IsIkSelected && IsIkChecked && IkValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.Ik,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// Converts to ampere with the chosen unit and checks 0 to 20000 A, the same range
        /// FillIkFields shows as 0 to 20 kA.
        /// </summary>
        private bool IkValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(IkValue))
                return true;

            double valueInA = CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(
                IkValue.ToDouble(), SelectedIkUnit);

            return FieldValidator.IsOutOfRange(valueInA, 0, 20000);
        }

        /// <summary>
        /// Lead values are checked only in user-defined compensation mode and only for ticked
        /// boxes.
        /// </summary>
        private void ValidateL_Lead()
        {
            if (IsLeadCompensationByUserSelected && IsL_LeadChecked && L_LeadValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.L_Lead,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// Lead range is 0 to 5 ohm after unit conversion, matching L_LeadMinInOhm, L_LeadMaxInOhm
        /// and the shown thresholds.
        /// </summary>
        private bool L_LeadValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(L_LeadValue))
                return true;

            double valueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                L_LeadValue.ToDouble(), SelectedL_LeadUnit);

            return FieldValidator.IsOutOfRange(valueInOhm, 0, 5);
        }

        private void ValidateN_Lead()
        {
            if (IsLeadCompensationByUserSelected && IsN_LeadChecked && N_LeadValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.N_Lead,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        private bool N_LeadValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(N_LeadValue))
                return true;

            double valueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                N_LeadValue.ToDouble(), SelectedN_LeadUnit);

            return FieldValidator.IsOutOfRange(valueInOhm, 0, 5);
        }

        private void ValidatePE_Lead()
        {
            if (IsLeadCompensationByUserSelected && IsPE_LeadChecked && PE_LeadValueIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.PE_Lead,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        private bool PE_LeadValueIsInvalid()
        {
            if (FieldValidator.InputIsNotAPositiveDouble(PE_LeadValue))
                return true;

            double valueInOhm = ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                PE_LeadValue.ToDouble(), SelectedPE_LeadUnit);

            return FieldValidator.IsOutOfRange(valueInOhm, 0, 5);
        }
        #endregion

        /// <summary>
        /// The lead mode picks the constructor: user-defined passes the three optional lead values,
        /// default passes none. With neither mode selected, building fails.
        /// </summary>
        private LoopImpedance GetModelFromProperties()
        {
            if (IsLeadCompensationByUserSelected)
                return GetLoopImpedanceWithUserDefinedLeadCompensation();
            else if (IsLeadCompensationByDefaultSelected)
                return GetLoopImpedanceWithDefaultLeadCompensation();
            else
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.LeadCompensation,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// C# evaluates arguments left to right, so a missing test current is reported before a
        /// missing criterion, and both before a missing fault voltage.
        /// </summary>
        private LoopImpedance GetLoopImpedanceWithUserDefinedLeadCompensation()
            => new LoopImpedance(
                GetTestCurrent(),
                GetLimitSelection(),
                GetZsThresholdValue(),
                GetIkThresholdValue(),
                GetFuseSelection(),
                GetFaultVoltageLimit(),
                GetL_Lead(),
                GetN_Lead(),
                GetPE_Lead());

        private LoopImpedance GetLoopImpedanceWithDefaultLeadCompensation()
            => new LoopImpedance(
                GetTestCurrent(),
                GetLimitSelection(),
                GetZsThresholdValue(),
                GetIkThresholdValue(),
                GetFuseSelection(),
                GetFaultVoltageLimit());

        /// <summary>
        /// Trip is tested first, so it wins if both flags are somehow true.
        /// </summary>
        private TestCurrent GetTestCurrent()
        {
            if (IsTestCurrentTripSelected)
                return TestCurrent.Trip;
            else if (IsTestCurrentNoTripSelected)
                return TestCurrent.NoTrip;
            else
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.TestCurrent,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// An unticked criterion gives Nothing even if a threshold box is ticked; the thresholds
        /// are gathered separately from their own checkboxes. A ticked criterion with no choice
        /// throws.
        /// </summary>
        private Maybe<LoopImpedanceLimitSelection> GetLimitSelection()
        {
            if (!IsValidationCriterionChecked)
                return Maybe<LoopImpedanceLimitSelection>.Nothing;

            if (IsZsSelected)
                return Maybe<LoopImpedanceLimitSelection>.From(LoopImpedanceLimitSelection.Zs);
            else if (IsIkSelected)
                return Maybe<LoopImpedanceLimitSelection>.From(LoopImpedanceLimitSelection.Ik);
            else if (IsIscSelected)
                return Maybe<LoopImpedanceLimitSelection>.From(LoopImpedanceLimitSelection.Isc);

            throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.SelectionOfValidationCriterion,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
        }

        /// <summary>
        /// Relies only on IsZsChecked; the text is converted with the selected unit into ohm.
        /// </summary>
        private Maybe<double> GetZsThresholdValue()
        {
            if (IsZsChecked)
            {
                return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                    ZsValue.ToDouble(),
                    SelectedZsUnit));
            }

            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// Relies only on IsIkChecked; the text is converted with the selected unit into ampere.
        /// </summary>
        private Maybe<double> GetIkThresholdValue()
        {
            if (IsIkChecked)
            {
                return Maybe<double>.From(CurrentUnitProvider.GetCurrentInAmpereFromDoubleAndUnit(
                    IkValue.ToDouble(),
                    SelectedIkUnit));
            }

            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// Looks the fuse up by delay and type, then by ToString text, and copies its currents into
        /// the selection. Validate has already ensured the three strings are non-null; First throws
        /// InvalidOperationException if no fuse text matches.
        /// </summary>
        private Maybe<FuseSelection> GetFuseSelection()
        {
            if (IsIscSelected)
            {
                var selectedFuse = fuseTable.Value[SelectedFuseDelay][SelectedFuseType].Fuses
                    .First(f => f.ToString() == SelectedFuse);

                return Maybe<FuseSelection>.From(
                    new FuseSelection(
                        SelectedFuseDelay,
                        SelectedFuseType,
                        selectedFuse.NominalCurrent,
                        selectedFuse.ShortCircuitCurrent));
            }

            return Maybe<FuseSelection>.Nothing;
        }

        /// <summary>
        /// 25 V is tested before 50 V; with neither selected, building fails with the fault voltage
        /// message.
        /// </summary>
        private FaultVoltageLimit GetFaultVoltageLimit()
        {
            if (Is25VSelected)
                return FaultVoltageLimit._25V;
            else if (Is50VSelected)
                return FaultVoltageLimit._50V;
            else
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(
                        Resources.InvalidFieldInSingleTest,
                        Resources.FaultVoltage,
                        Resources.LoopImpedance),
                    SingleTestType.LoopImpedance);
            }
        }

        /// <summary>
        /// Each lead value is included only when its box is ticked, converted to ohm from the
        /// chosen unit.
        /// </summary>
        private Maybe<double> GetL_Lead()
        {
            if (IsL_LeadChecked)
            {
                return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                    L_LeadValue.ToDouble(),
                    SelectedL_LeadUnit));
            }

            return Maybe<double>.Nothing;
        }

        private Maybe<double> GetN_Lead()
        {
            if (IsN_LeadChecked)
            {
                return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                    N_LeadValue.ToDouble(),
                    SelectedN_LeadUnit));
            }

            return Maybe<double>.Nothing;
        }

        private Maybe<double> GetPE_Lead()
        {
            if (IsPE_LeadChecked)
            {
                return Maybe<double>.From(ResistanceUnitProvider.GetResistanceInOhmFromDoubleAndUnit(
                    PE_LeadValue.ToDouble(),
                    SelectedPE_LeadUnit));
            }

            return Maybe<double>.Nothing;
        }

        #region load fuse table

        private void InitializeFuseTable()
        {
            fuseTable = Maybe<FuseTable>.Nothing;
        }

        /// <summary>
        /// Only loads and stores the table; the fuse lists are not refreshed here.
        /// </summary>
        public override void InitializeWith(Device device)
        {
            LoadFuseTable(device);
        }

        /// <summary>
        /// Failures are logged and shown in a dialog but not rethrown, so the stored table keeps
        /// its previous value (Nothing on first load). A DomainException is shown with its own
        /// message; any other exception is logged in full and replaced by a localized generic
        /// message.
        /// </summary>
        private void LoadFuseTable(Device currentDevice)
        {
            try
            {
                Log.Trace(message: "Try to load fuse table");

                // The local name shadows the field, hence the explicit this when storing it.
                FuseTable fuseTable = fuseService.GetFuseTable(currentDevice);

                this.fuseTable = Maybe<FuseTable>.From(fuseTable);

                Log.Debug(message: "Fuse table loaded successfully");
            }
            catch (DomainException domainException)
            {
                Log.Critical(innerMessage: domainException.Message, message: "Domain Error occurred on loading fuse table");

                ShowExceptionOnDialog(domainException);
            }
            catch (Exception exception)
            {
                Log.Critical(innerMessage: exception.ToString(), message: "Error occurred on loading fuse table");

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnLoadingFuseTable));
            }
        }
        #endregion

        #region reset textboxes

        /// <summary>
        /// Order matters: the test current comes first because FillZsFields calls SetZsThresholds,
        /// which reads it. The criterion flag and lead mode are set before their inputs because
        /// their setters may clear those inputs, which the later fills then restore from the model.
        /// </summary>
        public override void ResetProperties()
        {
            FillTestCurrentFields();

            FillValidationCriterionFields();

            FillFaultVoltageFields();

            FillLeadCompensationFields();

            FillL_LeadFields();
            FillN_LeadFields();
            FillPE_LeadFields();
        }

        private void FillTestCurrentFields()
        {
            // Each flag compares against one TestCurrent value, so at most one of them becomes
            // true.
            IsTestCurrentTripSelected = loopImpedance.TestCurrent == TestCurrent.Trip;
            IsTestCurrentNoTripSelected = loopImpedance.TestCurrent == TestCurrent.NoTrip;
        }

        private void FillValidationCriterionFields()
        {
            // If the model has no limit selection, the setter clears every criterion input before
            // the fills below.
            IsValidationCriterionChecked = loopImpedance.LimitSelection.HasValue;

            FillZsFields();
            FillIkFields();
            FillIscFields();
        }

        private void FillZsFields()
        {
            IsZsSelected = loopImpedance.LimitSelection.HasValue
                && loopImpedance.LimitSelection.Value == LoopImpedanceLimitSelection.Zs;

            IsZsChecked = loopImpedance.ZsThresholdInOhm.HasValue;

            // A stored threshold is split into a value and a milli-to-kilo unit and written as
            // text with ToNonScientificString; without one, the unit defaults to ohm and the text
            // is empty.
            if (loopImpedance.ZsThresholdInOhm.HasValue)
            {
                (double valueInSelectedUnit, string unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToKilo(
                    loopImpedance.ZsThresholdInOhm.Value);

                SelectedZsUnit = unit;
                ZsValue = valueInSelectedUnit.ToNonScientificString();
            }
            else
            {
                SelectedZsUnit = Resources.OhmSymbol;
                ZsValue = string.Empty;
            }

            // Recomputed here as well, so the range text is present even when the test current
            // setters ran before the unit was set.
            SetZsThresholds();
        }

        private void FillIkFields()
        {
            IsIkSelected = loopImpedance.LimitSelection.HasValue
                && loopImpedance.LimitSelection.Value == LoopImpedanceLimitSelection.Ik;

            IsIkChecked = loopImpedance.IkThresholdInA.HasValue;

            if (loopImpedance.IkThresholdInA.HasValue)
            {
                (double valueInSelectedUnit, string unit) = CurrentUnitProvider.GetDoubleAndUnitInBaseToKiloFromAmpere(
                    loopImpedance.IkThresholdInA.Value);

                SelectedIkUnit = unit;
                IkValue = valueInSelectedUnit.ToNonScientificString();
            }
            else
            {
                SelectedIkUnit = Resources.AmpereSymbolUpperCase;
                IkValue = string.Empty;
            }

            // The Ik range does not depend on the test current: 0 to 20000 A, shown as 0 to 20 in
            // kilo-ampere.
            IkMinInA = 0;
            IkMaxInA = 20000;
            IkThresholds = string.Format(Resources.BetweenXandYWithUnit, 0.0, 20.0, Resources.KiloAmpereAbbreviation);
        }

        private void FillIscFields()
        {
            IsIscSelected = loopImpedance.LimitSelection.HasValue
                && loopImpedance.LimitSelection.Value == LoopImpedanceLimitSelection.Isc;

            // Without a loaded table the fuse selections are cleared; FuseDelays keeps whatever it
            // held before.
            if (fuseTable.HasValue)
                FillFuseFields();
            else
                ResetFuseFields();
        }

        private void FillFuseFields()
        {

            // The stored selection is restored only when the model's criterion is Isc, and this
            // reads FuseSelection.Value on that basis.
            FuseDelays = fuseTable.Value.Delays.Select(d => d.ToString());

            if (loopImpedance.LimitSelection.HasValue
                && loopImpedance.LimitSelection.Value == LoopImpedanceLimitSelection.Isc)
            {
                FuseSelection fuseSelection = loopImpedance.FuseSelection.Value;
                SetFuseSelection(fuseSelection);
            }
        }

        private void ResetFuseFields()
        {
            SelectedFuseDelay = null;
            SelectedFuseType = null;
            SelectedFuse = null;
        }

        /// <summary>
        /// Any mismatch between the stored selection and the device table clears the fuse fields,
        /// is logged, and is shown with a localized message built from the stored values. For
        /// nominal 16 and short-circuit 80, the last argument reads "16 : 80".
        /// </summary>
        private void SetFuseSelection(FuseSelection fuseSelectionValue)
        {
            try
            {
                TrySetFuseSelection(fuseSelectionValue);
            }
            catch (InvalidOperationException exception)
            {
                ResetFuseFields();

                Log.Critical(innerMessage: exception.Message, message: "Error on setting fuse selection.");

                string message = string.Format(
                    Resources.FuseNotFoundInDeviceFuseTable,
                    Resources.LoopImpedance,
                    fuseSelectionValue.Delay,
                    fuseSelectionValue.Type,
                    fuseSelectionValue.NominalCurrent + " : " + fuseSelectionValue.ShortCircutCurrent);

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(message));
            }
        }

        /// <summary>
        /// Each assignment sets off the cascade: the delay picks the first type and first fuse, the
        /// type (if different) refills fuses and picks the first, and the final assignment replaces
        /// that default with the stored fuse. Fuses match on exact equality of both currents, and a
        /// miss at any step throws InvalidOperationException for SetFuseSelection to handle.
        /// </summary>
        private void TrySetFuseSelection(FuseSelection fuseSelectionValue)
        {
            //Set Delay
            if (fuseTable.Value.Delays.Any(d => d.ToString().Equals(fuseSelectionValue.Delay)))
                SelectedFuseDelay = fuseSelectionValue.Delay;
            else
                throw new InvalidOperationException("Invalid fuse delay: " + fuseSelectionValue.Delay);

            //Set Type
            if (fuseTable.Value[SelectedFuseDelay].Types.Any(t => t.ToString().Equals(fuseSelectionValue.Type)))
                SelectedFuseType = fuseSelectionValue.Type;
            else
                throw new InvalidOperationException("Invalid fuse type: " + fuseSelectionValue.Type);

            //Set Fuse
            FuseType selectedFuseType = fuseTable.Value[SelectedFuseDelay][SelectedFuseType];

            if (selectedFuseType.Fuses.Any(f =>
                f.NominalCurrent == fuseSelectionValue.NominalCurrent &&
                f.ShortCircuitCurrent == fuseSelectionValue.ShortCircutCurrent))
            {
                Domain.Models.Fuses.Fuse selectedFuse = selectedFuseType.Fuses.First(f =>
                    f.NominalCurrent == fuseSelectionValue.NominalCurrent &&
                    f.ShortCircuitCurrent == fuseSelectionValue.ShortCircutCurrent);

                SelectedFuse = selectedFuse.ToString();
            }
            else
            {
                throw new InvalidOperationException(
                    "No matching fuse found with NominalCurrent: " + fuseSelectionValue.NominalCurrent +
                    " and ShortCircutCurrent: " + fuseSelectionValue.ShortCircutCurrent);
            }
        }

        /// <summary>
        /// Wraps a message in a plain Exception so ShowErrorMessageDialog can display it.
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
        /// Lists the delay's types and selects the first. If that type is already selected, the
        /// SelectedFuseType setter would do nothing, so FillFusesFrom runs directly to rebuild the
        /// fuse list for the new delay. For example, two delays whose first type is both "gG" would
        /// otherwise keep the old delay's fuses. First throws if the delay lists no types.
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
        /// Uses SelectedFuseDelay, which the delay setter has assigned before this cascade runs;
        /// the first fuse becomes the selection.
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

        private void FillFaultVoltageFields()
        {
            // Each flag compares against one enum value, so at most one radio button is set.
            Is25VSelected = loopImpedance.FaultVoltageLimit == FaultVoltageLimit._25V;
            Is50VSelected = loopImpedance.FaultVoltageLimit == FaultVoltageLimit._50V;
        }

        private void FillLeadCompensationFields()
        {
            // The user-defined flag is set first; setting the default flag to true then clears the
            // lead inputs, which FillL_LeadFields and the next two fills restore from the model.
            IsLeadCompensationByUserSelected = loopImpedance.LeadCompensationUsage == LeadCompensationUsage.UserDefined;
            IsLeadCompensationByDefaultSelected = loopImpedance.LeadCompensationUsage == LeadCompensationUsage.Default;
        }

        private void FillL_LeadFields()
        {
            IsL_LeadChecked = loopImpedance.L_LeadInOhm.HasValue;

            // A stored lead value is split into a value and a milli-to-base unit; otherwise the
            // unit defaults to ohm and the text is empty.
            if (loopImpedance.L_LeadInOhm.HasValue)
            {
                (double valueInSelectedUnit, string unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToBase(
                    loopImpedance.L_LeadInOhm.Value);

                SelectedL_LeadUnit = unit;
                L_LeadValue = valueInSelectedUnit.ToNonScientificString();
            }
            else
            {
                SelectedL_LeadUnit = Resources.OhmSymbol;
                L_LeadValue = string.Empty;
            }

            // Fixed range 0 to 5 ohm, the same bounds L_LeadValueIsInvalid checks.
            L_LeadMinInOhm = 0;
            L_LeadMaxInOhm = 5;
            L_LeadThresholds = string.Format(
                Resources.BetweenXandYWithUnit, 0.0, 5.0, Resources.OhmSymbol);
        }

        private void FillN_LeadFields()
        {
            IsN_LeadChecked = loopImpedance.N_LeadInOhm.HasValue;

            // Same handling as the L lead: a milli-to-base split when present, otherwise ohm with
            // empty text, and the fixed 0 to 5 ohm range.
            if (loopImpedance.N_LeadInOhm.HasValue)
            {
                (double valueInSelectedUnit, string unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToBase(
                    loopImpedance.N_LeadInOhm.Value);

                SelectedN_LeadUnit = unit;
                N_LeadValue = valueInSelectedUnit.ToNonScientificString();
            }
            else
            {
                SelectedN_LeadUnit = Resources.OhmSymbol;
                N_LeadValue = string.Empty;
            }

            N_LeadMinInOhm = 0;
            N_LeadMaxInOhm = 5;
            N_LeadThresholds = string.Format(
                Resources.BetweenXandYWithUnit, 0.0, 5.0, Resources.OhmSymbol);
        }

        private void FillPE_LeadFields()
        {
            IsPE_LeadChecked = loopImpedance.PE_LeadInOhm.HasValue;

            // Same handling as the other leads, with the same fixed 0 to 5 ohm range that
            // PE_LeadValueIsInvalid checks.
            if (loopImpedance.PE_LeadInOhm.HasValue)
            {
                (double valueInSelectedUnit, string unit) = ResistanceUnitProvider.GetDoubleAndUnitInMilliToBase(
                    loopImpedance.PE_LeadInOhm.Value);

                SelectedPE_LeadUnit = unit;
                PE_LeadValue = valueInSelectedUnit.ToNonScientificString();
            }
            else
            {
                SelectedPE_LeadUnit = Resources.OhmSymbol;
                PE_LeadValue = string.Empty;
            }

            PE_LeadMinInOhm = 0;
            PE_LeadMaxInOhm = 5;
            PE_LeadThresholds = string.Format(
                Resources.BetweenXandYWithUnit, 0.0, 5.0, Resources.OhmSymbol);
        }
        #endregion

        #region get and set thresholds

        /// <summary>
        /// NoTrip allows 0 to 2000 ohm, shown in kilo-ohm as 0 to 2 (2000 / 1000); Trip allows 0 to
        /// 400 ohm, shown in ohm. With neither flag true, the previous values stay. ZsValue is
        /// raised so bindings on the value re-read it against the new range.
        /// </summary>
        private void SetZsThresholds()
        {
            if (IsTestCurrentNoTripSelected)
            {
                ZsMinInOhm = 0;
                ZsMaxInOhm = 2000;
                ZsThresholds = string.Format(
                    Resources.BetweenXandYWithUnit, ZsMinInOhm / 1000, ZsMaxInOhm / 1000, Resources.KiloOhmAbbreviation);
            }
            else if (IsTestCurrentTripSelected)
            {
                ZsMinInOhm = 0;
                ZsMaxInOhm = 400;
                ZsThresholds = string.Format(
                    Resources.BetweenXandYWithUnit, ZsMinInOhm, ZsMaxInOhm, Resources.OhmSymbol);
            }

            OnPropertyChanged(nameof(ZsValue));
        }
        #endregion

        #region empty validation criterion method

        /// <summary>
        /// Clears the three criterion flags, then the inputs. Nulling the fuse selections also
        /// empties FuseTypes and Fuses through the setters' cascade, but only for selections that
        /// were not already null.
        /// </summary>
        private void EmptyValidationCriterionFileds()
        {
            IsZsSelected = false;
            IsIkSelected = false;
            IsIscSelected = false;

            EmptyZsFileds();
            EmptyIkFileds();
            EmptyIscFileds();
        }

        /// <summary>
        /// Unticking runs SetZsValue, which empties the text as well; the explicit assignment
        /// covers the case where the box was already unticked.
        /// </summary>
        private void EmptyZsFileds()
        {
            IsZsChecked = false;
            ZsValue = string.Empty;
        }

        private void EmptyIkFileds()
        {
            IsIkChecked = false;
            IkValue = string.Empty;
        }

        /// <summary>
        /// Same effect as ResetFuseFields: the three selections become null and the non-null ones
        /// empty their dependent lists.
        /// </summary>
        private void EmptyIscFileds()
        {
            SelectedFuseDelay = null;
            SelectedFuseType = null;
            SelectedFuse = null;
        }
        #endregion

        #region set element to change

        /// <summary>
        /// Ticking focuses the input; unticking drops its text so an unused value is not kept.
        /// </summary>
        private void SetZsValue()
        {
            if (IsZsChecked)
                FocusedElement = LoopImpedanceFocusField.Zs;
            else
                ZsValue = string.Empty;
        }

        private void SetIkValue()
        {
            if (IsIkChecked)
                FocusedElement = LoopImpedanceFocusField.Ik;
            else
                IkValue = string.Empty;
        }
        #endregion

        #region empty lead compensatio method

        /// <summary>
        /// Unticking each box already empties its text through the Set methods; the explicit
        /// assignments also clear texts whose boxes were already unticked.
        /// </summary>
        private void EmptyLeadCompensationFields()
        {
            IsL_LeadChecked = false;
            L_LeadValue = string.Empty;
            IsN_LeadChecked = false;
            N_LeadValue = string.Empty;
            IsPE_LeadChecked = false;
            PE_LeadValue = string.Empty;
        }

        #endregion

        #region set element to change

        /// <summary>
        /// Same pattern as SetZsValue for the L lead input.
        /// </summary>
        private void SetL_LeadValue()
        {
            if (IsL_LeadChecked)
                FocusedElement = LoopImpedanceFocusField.L_Lead;
            else
                L_LeadValue = string.Empty;
        }

        private void SetN_LeadValue()
        {
            if (IsN_LeadChecked)
                FocusedElement = LoopImpedanceFocusField.N_Lead;
            else
                N_LeadValue = string.Empty;
        }

        private void SetPE_LeadValue()
        {
            if (IsPE_LeadChecked)
                FocusedElement = LoopImpedanceFocusField.PE_Lead;
            else
                PE_LeadValue = string.Empty;
        }
        #endregion

        #region update method

        /// <summary>
        /// Replaces the model and refills every field from it; this is also where a fuse table
        /// loaded by InitializeWith first reaches the fuse lists.
        /// </summary>
        public override void UpdateWith(LoopImpedance loopImpedance)
        {
            this.loopImpedance = loopImpedance;

            ResetProperties();
        }
        #endregion

        #endregion
    }
}

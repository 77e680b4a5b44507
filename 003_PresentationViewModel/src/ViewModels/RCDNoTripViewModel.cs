/*
 * A form-backing view model for the RCD no-trip single test. It turns a held RCDNoTrip model into
 * groups of radio-style flags and text, and builds a new RCDNoTrip from them. The held model
 * serves twice: ResetProperties loads the flags from it, and its lookup methods supply which
 * signal forms and tripping currents are allowed and the variable-current range for the chosen RCD
 * type and waveform. Selecting an RCD type runs FilterSignalForm, FilterTrippingCurrent and
 * SetNominalTrippingCurrentThresholdsText in that order, and selecting a waveform runs the last
 * two, so disabled options and the mA range follow the choice. ToModel validates the custom
 * current first and then reads each group through a getter that throws when none of its flags is
 * set.
 */
using Domain.Models.SingleTests;
using System;
using System.Collections.Generic;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.Helpers;
using System.Linq;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Presentation.ViewModel.Exceptions;
using Common;
using Common.Helpers;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// Each option group is a set of independent bool flags. A setter changes only its own flag,
    /// and the Get* readers test the flags in a fixed order, so when more than one flag in a group
    /// is true, the earliest one checked wins.
    /// </summary>
    public class RCDNoTripViewModel : SingleTestViewModel<RCDNoTrip>
    {
        /// <summary>
        /// The model behind the form. ResetProperties reads defaults from it, and the filter and
        /// threshold helpers ask it for allowed options and limits. UpdateWith replaces it.
        /// </summary>
        private RCDNoTrip rCDNoTrip;
        /// <summary>
        /// The display text for the allowed custom-current range, built by
        /// SetNominalTrippingCurrentThresholdsText from the two thresholds below.
        /// </summary>
        private string _nominalTrippingCurrentThresholdsText;
        /// <summary>
        /// Lower bound in mA for the custom current, converted from the model's amperes and
        /// truncated to int. Validation checks against it.
        /// </summary>
        private int _nominalTrippingCurrentThresholdMinInmA;
        private int _nominalTrippingCurrentThresholdMaxInmA;
        /// <summary>
        /// The custom current as the user typed it, in mA. It is kept as a string and checked only
        /// by ToModel when Ivar is selected.
        /// </summary>
        private string _nominalTrippingCurrentValueInmA;
        private bool _isRCDDelay_S_Selected;
        private bool _isRCDDelay_G_Selected;
        private bool _isRCDType_A_Selected;
        private bool _isRCDType_AC_Selected;
        private bool _isRCDType_B_Selected;
        private bool _isFaultVoltageLimit_25V_Selected;
        private bool _isFaultVoltageLimit_50V_Selected;
        private bool _isFaultVoltageLimit_65V_Selected;
        private bool _isSignalForm_ACPlus_Selected;
        private bool _isSignalForm_ACMinus_Selected;
        /// <summary>
        /// The DC enabled flags are written only by SetSignalFormDCPlus and SetSignalFormDCMinus.
        /// They hold their default false until FilterSignalForm first runs at the end of
        /// ResetProperties.
        /// </summary>
        private bool _isSignalForm_DCPlus_Enabled;
        private bool _isSignalForm_DCMinus_Enabled;
        private bool _isSignalForm_DCPlus_Selected;
        private bool _isSignalForm_DCMinus_Selected;
        private bool _isTrippingCurrent_Ivar_Selected;
        private bool _isTrippingCurrent_I10mA_Selected;
        private bool _isTrippingCurrent_I30mA_Selected;
        private bool _isTrippingCurrent_I100mA_Selected;
        private bool _isTrippingCurrent_I300mA_Selected;
        private bool _isTrippingCurrent_I500mA_Selected;
        private bool _isTrippingCurrent_I1A_Selected;
        /// <summary>
        /// Only 300 mA, 500 mA and 1 A have enabled flags. FilterTrippingCurrent never disables
        /// Ivar, 10 mA, 30 mA or 100 mA.
        /// </summary>
        private bool _isTrippingCurrent_I300mA_Enabled;
        private bool _isTrippingCurrent_I500mA_Enabled;
        private bool _isTrippingCurrent_I1A_Enabled;
        private bool _isTestDuration_1sec_Selected;
        private bool _isTestDuration_2sec_Selected;

        /// <summary>
        /// The third base argument is passed as an empty string. ResetProperties runs at the end of
        /// construction, so every flag matches the given model once the constructor returns.
        /// </summary>
        public RCDNoTripViewModel(string title, string iconFileName, RCDNoTrip rCDNoTrip)
            : base(title, iconFileName, "")
        {
            // A null model is refused here, because ResetProperties and every filter helper
            // dereference it.
            this.rCDNoTrip = rCDNoTrip ?? throw new ArgumentNullException(nameof(rCDNoTrip));
            ResetProperties();
        }

        #region FrontEndText

        /// <summary>
        /// These labels are computed on each read from resources and string providers rather than
        /// stored, and they raise no change notifications.
        /// </summary>
        public string RCDDelayText => Resources.RCDDelay;
        public string RCDDelay_SText => Resources.RCDDelay_S;
        public string RCDDelay_GText => Resources.RCDDelay_G;
        public string RCDTypeText => Resources.RCDType;
        public string RCDType_AText => Resources.RCDType_A;
        public string RCDType_ACText => Resources.RCDType_AC;
        public string RCDType_BText => Resources.RCDType_B;
        public string FaultVoltageText => Resources.FaultVoltage;
        public string VoltageSymbolUpperCaseText => Resources.VoltageSymbolUpperCase;
        /// <summary>
        /// The limit and variable abbreviations are shown upper-cased, whatever case the resource
        /// has.
        /// </summary>
        public string LimitAbbrevationUpperCaseText => Resources.LimitAbbreviation.ToUpper();
        /// <summary>
        /// Option labels for fixed values come from the same string providers the domain uses, so
        /// the label matches the enum value that the matching getter returns.
        /// </summary>
        public string U25VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._25V);
        public string U50VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._50V);
        public string U65VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._65V);
        public string CurrentWaveformText => Resources.CurrentWaveform;
        public string ACPlusText => Resources.ACPlus;
        public string ACMinusText => Resources.ACMinus;
        public string DCPlusText => Resources.DCPlus;
        public string DCMinusText => Resources.DCMinus;
        public string NominalTrippingCurrentText => Resources.NominalTrippingCurrent;
        public string CurrentSymbolUpperCaseText => Resources.CurrentSymbolUpperCase;
        public string VariableAbbrevationUpperCaseText => Resources.VariableAbbrevation.ToUpper();
        public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;
        public string OtherText => Resources.Other;
        public string I10mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._10mA);
        public string I30mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._30mA);
        public string I100mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._100mA);
        public string I300mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._300mA);
        public string I500mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._500mA);
        public string I1AText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._1000mA);
        public string TestDurationText => Resources.TestDuration;
        public string T1secText => RCDNoTripDurationStringProvider.ToResourceString(RCDNoTripDuration.OneSecond);
        public string T2secText => RCDNoTripDurationStringProvider.ToResourceString(RCDNoTripDuration.TwoSeconds);

        /// <summary>
        /// Plain notifying property: it raises PropertyChanged only when the value really changes.
        /// Most flag properties below follow the same pattern.
        /// </summary>
        public string NominalTrippingCurrentThresholdsText
        {
            get
            {
                return _nominalTrippingCurrentThresholdsText;
            }
            set
            {
                if (_nominalTrippingCurrentThresholdsText != value)
                {
                    _nominalTrippingCurrentThresholdsText = value;
                    OnPropertyChanged(nameof(NominalTrippingCurrentThresholdsText));
                }
            }
        }
        /// <summary>
        /// Set from SetNominalTrippingCurrentThresholdsText and used by
        /// NominalTrippingCurrentValueInmAIsInvalid as the lower limit.
        /// </summary>
        public int NominalTrippingCurrentThresholdMinInmA
        {
            get
            {
                return _nominalTrippingCurrentThresholdMinInmA;
            }
            set
            {
                if (_nominalTrippingCurrentThresholdMinInmA != value)
                {
                    _nominalTrippingCurrentThresholdMinInmA = value;
                    OnPropertyChanged(nameof(NominalTrippingCurrentThresholdMinInmA));
                }
            }
        }
        public int NominalTrippingCurrentThresholdMaxInmA
        {
            get
            {
                return _nominalTrippingCurrentThresholdMaxInmA;
            }
            set
            {
                if (_nominalTrippingCurrentThresholdMaxInmA != value)
                {
                    _nominalTrippingCurrentThresholdMaxInmA = value;
                    OnPropertyChanged(nameof(NominalTrippingCurrentThresholdMaxInmA));
                }
            }
        }
        /// <summary>
        /// Any change to a fixed tripping-current flag resets this to an empty string, so a typed
        /// value survives only while those flags stay as they are.
        /// </summary>
        public string NominalTrippingCurrentValueInmA
        {
            get
            {
                return _nominalTrippingCurrentValueInmA;
            }
            set
            {
                if (_nominalTrippingCurrentValueInmA != value)
                {
                    _nominalTrippingCurrentValueInmA = value;
                    OnPropertyChanged(nameof(NominalTrippingCurrentValueInmA));
                }
            }
        }
        public bool IsRCDDelay_S_Selected
        {
            get
            {
                return _isRCDDelay_S_Selected;
            }
            set
            {
                if (_isRCDDelay_S_Selected != value)
                {
                    _isRCDDelay_S_Selected = value;
                    OnPropertyChanged(nameof(IsRCDDelay_S_Selected));
                }
            }
        }
        public bool IsRCDDelay_G_Selected
        {
            get
            {
                return _isRCDDelay_G_Selected;
            }
            set
            {
                if (_isRCDDelay_G_Selected != value)
                {
                    _isRCDDelay_G_Selected = value;
                    OnPropertyChanged(nameof(IsRCDDelay_G_Selected));
                }
            }
        }
        /// <summary>
        /// Selecting an RCD type reruns the dependent filters. Clearing a type does not, so the
        /// cascade runs only once for the newly chosen flag.
        /// </summary>
        public bool IsRCDType_A_Selected
        {
            get
            {
                return _isRCDType_A_Selected;
            }
            set
            {
                if (_isRCDType_A_Selected != value)
                {
                    _isRCDType_A_Selected = value;
                    OnPropertyChanged(nameof(IsRCDType_A_Selected));

                    // The order matters. FilterSignalForm may move the waveform to AC plus before
                    // FilterTrippingCurrent reads it, and the thresholds are computed from the
                    // final type and waveform pair. Each step calls GetRcdType and GetSignalForm,
                    // which throw if their group has no flag set.
                    if (value)
                    {
                        FilterSignalForm();
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        /// <summary>
        /// Same cascade as type A. GetRcdType checks A before AC, so if the A flag is still true
        /// when AC is set, the filters run for type A.
        /// </summary>
        public bool IsRCDType_AC_Selected
        {
            get
            {
                return _isRCDType_AC_Selected;
            }
            set
            {
                if (_isRCDType_AC_Selected != value)
                {
                    _isRCDType_AC_Selected = value;
                    OnPropertyChanged(nameof(IsRCDType_AC_Selected));

                    if (value)
                    {
                        FilterSignalForm();
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        /// <summary>
        /// Same cascade as type A. B is checked last in GetRcdType.
        /// </summary>
        public bool IsRCDType_B_Selected
        {
            get
            {
                return _isRCDType_B_Selected;
            }
            set
            {
                if (_isRCDType_B_Selected != value)
                {
                    _isRCDType_B_Selected = value;
                    OnPropertyChanged(nameof(IsRCDType_B_Selected));

                    if (value)
                    {
                        FilterSignalForm();
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        public bool IsFaultVoltageLimit_25V_Selected
        {
            get
            {
                return _isFaultVoltageLimit_25V_Selected;
            }
            set
            {
                if (_isFaultVoltageLimit_25V_Selected != value)
                {
                    _isFaultVoltageLimit_25V_Selected = value;
                    OnPropertyChanged(nameof(IsFaultVoltageLimit_25V_Selected));
                }
            }
        }
        public bool IsFaultVoltageLimit_50V_Selected
        {
            get
            {
                return _isFaultVoltageLimit_50V_Selected;
            }
            set
            {
                if (_isFaultVoltageLimit_50V_Selected != value)
                {
                    _isFaultVoltageLimit_50V_Selected = value;
                    OnPropertyChanged(nameof(IsFaultVoltageLimit_50V_Selected));
                }
            }
        }
        public bool IsFaultVoltageLimit_65V_Selected
        {
            get
            {
                return _isFaultVoltageLimit_65V_Selected;
            }
            set
            {
                if (_isFaultVoltageLimit_65V_Selected != value)
                {
                    _isFaultVoltageLimit_65V_Selected = value;
                    OnPropertyChanged(nameof(IsFaultVoltageLimit_65V_Selected));
                }
            }
        }
        /// <summary>
        /// Selecting a waveform does not rerun FilterSignalForm, because the allowed waveforms
        /// depend only on the RCD type. It still refreshes the allowed currents and the custom
        /// range.
        /// </summary>
        public bool IsSignalForm_ACPlus_Selected
        {
            get
            {
                return _isSignalForm_ACPlus_Selected;
            }
            set
            {
                if (_isSignalForm_ACPlus_Selected != value)
                {
                    _isSignalForm_ACPlus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));

                    // FilterSignalForm sets this flag to true as its fallback, so this branch can
                    // also run from inside another filter pass.
                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        public bool IsSignalForm_ACMinus_Selected
        {
            get
            {
                return _isSignalForm_ACMinus_Selected;
            }
            set
            {
                if (_isSignalForm_ACMinus_Selected != value)
                {
                    _isSignalForm_ACMinus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));

                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        /// <summary>
        /// Notifies only. Whether DC plus may be chosen is decided in SetSignalFormDCPlus.
        /// </summary>
        public bool IsSignalForm_DCPlus_Enabled
        {
            get
            {
                return _isSignalForm_DCPlus_Enabled;
            }
            set
            {
                if (_isSignalForm_DCPlus_Enabled != value)
                {
                    _isSignalForm_DCPlus_Enabled = value;
                    OnPropertyChanged(nameof(IsSignalForm_DCPlus_Enabled));
                }
            }
        }
        public bool IsSignalForm_DCMinus_Enabled
        {
            get
            {
                return _isSignalForm_DCMinus_Enabled;
            }
            set
            {
                if (_isSignalForm_DCMinus_Enabled != value)
                {
                    _isSignalForm_DCMinus_Enabled = value;
                    OnPropertyChanged(nameof(IsSignalForm_DCMinus_Enabled));
                }
            }
        }
        /// <summary>
        /// GetSignalForm checks the AC flags before DC plus. After a fallback that sets AC plus
        /// while this flag stays true, the waveform reads as AC plus.
        /// </summary>
        public bool IsSignalForm_DCPlus_Selected
        {
            get
            {
                return _isSignalForm_DCPlus_Selected;
            }
            set
            {
                if (_isSignalForm_DCPlus_Selected != value)
                {
                    _isSignalForm_DCPlus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));

                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        public bool IsSignalForm_DCMinus_Selected
        {
            get
            {
                return _isSignalForm_DCMinus_Selected;
            }
            set
            {
                if (_isSignalForm_DCMinus_Selected != value)
                {
                    _isSignalForm_DCMinus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));

                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        /// <summary>
        /// The Ivar flag triggers no cascade and does not clear the typed value. Only the
        /// fixed-current setters do that.
        /// </summary>
        public bool IsTrippingCurrent_Ivar_Selected
        {
            get
            {
                return _isTrippingCurrent_Ivar_Selected;
            }
            set
            {
                if (_isTrippingCurrent_Ivar_Selected != value)
                {
                    _isTrippingCurrent_Ivar_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_Ivar_Selected));
                }
            }
        }
        /// <summary>
        /// This setter clears the typed custom value on any change, true or false. It is also the
        /// target of the fallback in the SetTrippingCurrent* helpers.
        /// </summary>
        public bool IsTrippingCurrent_I10mA_Selected
        {
            get
            {
                return _isTrippingCurrent_I10mA_Selected;
            }
            set
            {
                if (_isTrippingCurrent_I10mA_Selected != value)
                {
                    _isTrippingCurrent_I10mA_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I10mA_Selected));

                    // Deselecting a fixed current also lands here. For example, switching from 10
                    // mA to Ivar empties the custom text if the 10 mA flag is cleared after Ivar
                    // is set.
                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        public bool IsTrippingCurrent_I30mA_Selected
        {
            get
            {
                return _isTrippingCurrent_I30mA_Selected;
            }
            set
            {
                if (_isTrippingCurrent_I30mA_Selected != value)
                {
                    _isTrippingCurrent_I30mA_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I30mA_Selected));

                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        public bool IsTrippingCurrent_I100mA_Selected
        {
            get
            {
                return _isTrippingCurrent_I100mA_Selected;
            }
            set
            {
                if (_isTrippingCurrent_I100mA_Selected != value)
                {
                    _isTrippingCurrent_I100mA_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I100mA_Selected));

                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        public bool IsTrippingCurrent_I300mA_Selected
        {
            get
            {
                return _isTrippingCurrent_I300mA_Selected;
            }
            set
            {
                if (_isTrippingCurrent_I300mA_Selected != value)
                {
                    _isTrippingCurrent_I300mA_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I300mA_Selected));

                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        public bool IsTrippingCurrent_I500mA_Selected
        {
            get
            {
                return _isTrippingCurrent_I500mA_Selected;
            }
            set
            {
                if (_isTrippingCurrent_I500mA_Selected != value)
                {
                    _isTrippingCurrent_I500mA_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I500mA_Selected));

                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        public bool IsTrippingCurrent_I1A_Selected
        {
            get
            {
                return _isTrippingCurrent_I1A_Selected;
            }
            set
            {
                if (_isTrippingCurrent_I1A_Selected != value)
                {
                    _isTrippingCurrent_I1A_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I1A_Selected));

                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        /// <summary>
        /// Written only by SetTrippingCurrent300mA from the list of currents the model allows.
        /// </summary>
        public bool IsTrippingCurrent_I300mA_Enabled
        {
            get
            {
                return _isTrippingCurrent_I300mA_Enabled;
            }
            set
            {
                if (_isTrippingCurrent_I300mA_Enabled != value)
                {
                    _isTrippingCurrent_I300mA_Enabled = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I300mA_Enabled));
                }
            }
        }
        public bool IsTrippingCurrent_I500mA_Enabled
        {
            get
            {
                return _isTrippingCurrent_I500mA_Enabled;
            }
            set
            {
                if (_isTrippingCurrent_I500mA_Enabled != value)
                {
                    _isTrippingCurrent_I500mA_Enabled = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I500mA_Enabled));
                }
            }
        }
        public bool IsTrippingCurrent_I1A_Enabled
        {
            get
            {
                return _isTrippingCurrent_I1A_Enabled;
            }
            set
            {
                if (_isTrippingCurrent_I1A_Enabled != value)
                {
                    _isTrippingCurrent_I1A_Enabled = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I1A_Enabled));
                }
            }
        }
        /// <summary>
        /// The test duration flags have no cascade. GetTestDuration checks 1 s before 2 s.
        /// </summary>
        public bool IsTestDuration_1sec_Selected
        {
            get
            {
                return _isTestDuration_1sec_Selected;
            }
            set
            {
                if (_isTestDuration_1sec_Selected != value)
                {
                    _isTestDuration_1sec_Selected = value;
                    OnPropertyChanged(nameof(IsTestDuration_1sec_Selected));
                }
            }
        }
        public bool IsTestDuration_2sec_Selected
        {
            get
            {
                return _isTestDuration_2sec_Selected;
            }
            set
            {
                if (_isTestDuration_2sec_Selected != value)
                {
                    _isTestDuration_2sec_Selected = value;
                    OnPropertyChanged(nameof(IsTestDuration_2sec_Selected));
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns a new model built from the current flags. It does not write to the held
        /// rCDNoTrip.
        /// </summary>
        public override RCDNoTrip ToModel()
        {
            // Validation comes first so the text-to-number conversion in GetVariableCurrentInA
            // only runs on a value that has passed the integer and range checks.
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateNominalTrippingCurrentValueInmA();
        }

        /// <summary>
        /// The custom value is checked only when Ivar is selected. With a fixed current, any
        /// leftover text is ignored.
        /// </summary>
        private void ValidateNominalTrippingCurrentValueInmA()
        {
            // The exception message is built from the InvalidFieldInSingleTest format, with the
            // field name and the test name filled in. The same shape is used by every getter
            // below.
            if(IsTrippingCurrent_Ivar_Selected && NominalTrippingCurrentValueInmAIsInvalid())
            {
                throw new InvalidSingleTestTypeInputException(
                    string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDNoTrip), 
                    SingleTestType.RCDNoTrip);
            }
        }

        /// <summary>
        /// Invalid means either not a positive integer, or an integer outside the min and max held
        /// right now in the threshold properties. SetNominalTrippingCurrentThresholdsText must have
        /// run for the current type and waveform for these bounds to be current.
        /// </summary>
        private bool NominalTrippingCurrentValueInmAIsInvalid()
        {
            return FieldValidator.InputIsNotAPositiveInteger(NominalTrippingCurrentValueInmA) ||
                FieldValidator.InputIsIntegerAndOutOfRange(NominalTrippingCurrentValueInmA, NominalTrippingCurrentThresholdMinInmA, NominalTrippingCurrentThresholdMaxInmA);
        }

        /// <summary>
        /// The getters run in argument order, so when several groups are empty, the exception names
        /// the first failing group in this list, with test duration first.
        /// </summary>
        private RCDNoTrip GetModelFromProperties()
        {
            return new RCDNoTrip(
                GetTestDuration(),
                GetSignalForm(),
                GetSelectedTrippingCurrent(),
                GetVariableCurrentInA(),
                GetRcdType(),
                GetRcdTimeDelay(),
                GetFaultVoltageLimit());
        }

        /// <summary>
        /// Throws when neither duration flag is set. The first true flag wins.
        /// </summary>
        private RCDNoTripDuration GetTestDuration()
        {
            if (IsTestDuration_1sec_Selected) return RCDNoTripDuration.OneSecond;
            if (IsTestDuration_2sec_Selected) return RCDNoTripDuration.TwoSeconds;

            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.TestDuration, Resources.RCDNoTrip), 
                SingleTestType.RCDNoTrip);
        }

        /// <summary>
        /// The check order is AC plus, AC minus, DC plus, DC minus. FilterSignalForm relies on
        /// this: its AC plus fallback outranks a DC flag that is still set.
        /// </summary>
        private SignalForm GetSignalForm()
        {
            // The AC plus flag maps to ACPlusMinus, and AC minus maps to ACMinusPlus.
            if (IsSignalForm_ACPlus_Selected) return SignalForm.ACPlusMinus;
            if (IsSignalForm_ACMinus_Selected) return SignalForm.ACMinusPlus;
            if (IsSignalForm_DCPlus_Selected) return SignalForm.DCPlus;
            if (IsSignalForm_DCMinus_Selected) return SignalForm.DCMinus;

            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.CurrentWaveform, Resources.RCDNoTrip), 
                SingleTestType.RCDNoTrip);
        }

        /// <summary>
        /// Ivar is checked first, so a selected Ivar outranks any fixed flag that is still true.
        /// Among fixed values, 10 mA outranks the larger ones, which the fallback in
        /// SetTrippingCurrent* depends on.
        /// </summary>
        private RCDTrippingCurrent GetSelectedTrippingCurrent()
        {
            // UserDefined tells the model to use the value from GetVariableCurrentInA instead of a
            // fixed step.
            if (IsTrippingCurrent_Ivar_Selected) return RCDTrippingCurrent.UserDefined;
            if (IsTrippingCurrent_I10mA_Selected) return RCDTrippingCurrent._10mA;
            if (IsTrippingCurrent_I30mA_Selected) return RCDTrippingCurrent._30mA;
            if (IsTrippingCurrent_I100mA_Selected) return RCDTrippingCurrent._100mA;
            if (IsTrippingCurrent_I300mA_Selected) return RCDTrippingCurrent._300mA;
            if (IsTrippingCurrent_I500mA_Selected) return RCDTrippingCurrent._500mA;
            if (IsTrippingCurrent_I1A_Selected) return RCDTrippingCurrent._1000mA;

            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDNoTrip), 
                SingleTestType.RCDNoTrip);
        }

        /// <summary>
        /// Converts the typed milliamperes to amperes only for Ivar. Otherwise the model gets
        /// Nothing.
        /// </summary>
        private Maybe<double> GetVariableCurrentInA()
        {
            if (IsTrippingCurrent_Ivar_Selected)
            {
                // For example, "250" becomes 250 / 1000d = 0.25 A. This relies on Validate having
                // accepted the string.
                return Maybe<double>.From(NominalTrippingCurrentValueInmA.ToInt() / 1000d);
            }
            return Maybe<double>.Nothing;
        }

        /// <summary>
        /// Called by ToModel and by every filter step. Because no flag is set on the first reset
        /// until the fields are written, the type fields in ResetProperties are assigned before any
        /// filter runs.
        /// </summary>
        private RcdType GetRcdType()
        {
            if (IsRCDType_A_Selected) return RcdType.A;
            if (IsRCDType_AC_Selected) return RcdType.AC;
            if (IsRCDType_B_Selected) return RcdType.B;

            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.RCDType, Resources.RCDNoTrip), 
                SingleTestType.RCDNoTrip);
        }

        /// <summary>
        /// Throws when neither delay flag is set. S is checked before G.
        /// </summary>
        private RcdTimeDelay GetRcdTimeDelay()
        {
            if (IsRCDDelay_S_Selected) return RcdTimeDelay.S;
            if (IsRCDDelay_G_Selected) return RcdTimeDelay.G;

            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.RCDDelay, Resources.RCDNoTrip), 
                SingleTestType.RCDNoTrip);
        }

        /// <summary>
        /// Checked in order 25 V, 50 V, 65 V. There is no cascade on this group.
        /// </summary>
        private FaultVoltageLimit GetFaultVoltageLimit()
        {
            if (IsFaultVoltageLimit_25V_Selected) return FaultVoltageLimit._25V;
            if (IsFaultVoltageLimit_50V_Selected) return FaultVoltageLimit._50V;
            if (IsFaultVoltageLimit_65V_Selected) return FaultVoltageLimit._65V;

            throw new InvalidSingleTestTypeInputException(
                string.Format(Resources.InvalidFieldInSingleTest, Resources.FaultVoltage, Resources.RCDNoTrip), 
                SingleTestType.RCDNoTrip);
        }

        /// <summary>
        /// Reloads every group from the held model, then applies the filters and range once at the
        /// end so the enabled flags and the range match the loaded values.
        /// </summary>
        public override void ResetProperties()
        {
            // Delay, fault voltage and duration go through their setters, because those setters
            // only notify.
            IsRCDDelay_S_Selected = rCDNoTrip.RcdTimeDelay == RcdTimeDelay.S;
            IsRCDDelay_G_Selected = rCDNoTrip.RcdTimeDelay == RcdTimeDelay.G;

            // The type and waveform fields are written directly and notified by hand. Going
            // through the setters would run the filters before the waveform group is loaded, and
            // on the first reset, with no waveform flag set, GetSignalForm would throw.
            _isRCDType_A_Selected = rCDNoTrip.RcdType == RcdType.A;
            _isRCDType_AC_Selected = rCDNoTrip.RcdType == RcdType.AC;
            _isRCDType_B_Selected = rCDNoTrip.RcdType == RcdType.B;
            OnPropertyChanged(nameof(IsRCDType_A_Selected));
            OnPropertyChanged(nameof(IsRCDType_AC_Selected));
            OnPropertyChanged(nameof(IsRCDType_B_Selected));

            // Each group gets exactly one true flag only if the model's value matches one of the
            // listed enum members. Otherwise the group stays empty and the matching getter throws
            // later.
            IsFaultVoltageLimit_25V_Selected = rCDNoTrip.FaultVoltageLimit == FaultVoltageLimit._25V;
            IsFaultVoltageLimit_50V_Selected = rCDNoTrip.FaultVoltageLimit == FaultVoltageLimit._50V;
            IsFaultVoltageLimit_65V_Selected = rCDNoTrip.FaultVoltageLimit == FaultVoltageLimit._65V;

            // Each waveform field is written before any notification, so a listener that reads
            // another flag during a notification already sees the new group.
            _isSignalForm_ACPlus_Selected = rCDNoTrip.SignalForm == SignalForm.ACPlusMinus;
            _isSignalForm_ACMinus_Selected = rCDNoTrip.SignalForm == SignalForm.ACMinusPlus;
            _isSignalForm_DCPlus_Selected = rCDNoTrip.SignalForm == SignalForm.DCPlus;
            _isSignalForm_DCMinus_Selected = rCDNoTrip.SignalForm == SignalForm.DCMinus;
            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));

            // The fixed-current setters clear the custom text whenever their flag changes, so the
            // text is set after them; a model with a fixed current ends with an empty text box.
            IsTrippingCurrent_Ivar_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
            IsTrippingCurrent_I10mA_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent._10mA;
            IsTrippingCurrent_I30mA_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent._30mA;
            IsTrippingCurrent_I100mA_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent._100mA;
            IsTrippingCurrent_I300mA_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent._300mA;
            IsTrippingCurrent_I500mA_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent._500mA;
            IsTrippingCurrent_I1A_Selected = rCDNoTrip.SelectedTrippingCurrent == RCDTrippingCurrent._1000mA;
            // Empty unless the model carries a variable current, so a model with a fixed current
            // leaves the custom box blank.
            NominalTrippingCurrentValueInmA = GetNominalTrippingCurrentValueInmA();

            // Written after the current flags. The duration setters have no side effects, so their
            // place in the order does not matter.
            IsTestDuration_1sec_Selected = rCDNoTrip.TestDuration == RCDNoTripDuration.OneSecond;
            IsTestDuration_2sec_Selected = rCDNoTrip.TestDuration == RCDNoTripDuration.TwoSeconds;

            // FilterSignalForm may move a disallowed DC waveform to AC plus through its setter,
            // which already reruns the current filter. The calls that follow then recompute from
            // that final state.
            FilterSignalForm();
            FilterTrippingCurrent();
            SetNominalTrippingCurrentThresholdsText();
        }

        /// <summary>
        /// Formats the model's variable current in mA for the text box. For example, 0.03 A times
        /// 1000 gives 30, which prints as "30". Any fractional mA is dropped by the int cast.
        /// </summary>
        private string GetNominalTrippingCurrentValueInmA()
        {
            if (rCDNoTrip.VariableCurrent.HasValue)
            {
                return ((int)(rCDNoTrip.VariableCurrent.Value * 1000)).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// This is the single place where a fixed-current change wipes the typed custom value.
        /// </summary>
        private void ResetNominalTrippingCurrentValueInmA()
        {
            NominalTrippingCurrentValueInmA = string.Empty;
        }

        /// <summary>
        /// Enables or disables the two DC waveforms from the list the model allows for the selected
        /// RCD type. The AC waveforms are never disabled here.
        /// </summary>
        private void FilterSignalForm()
        {
            RcdType rcdType = GetRcdType();
            // The list is enumerated twice, once for each DC check.
            IEnumerable<SignalForm> allowedSignalForms = rCDNoTrip.GetSignalFormsFor(rcdType);

            SetSignalFormDCPlus(allowedSignalForms);
            SetSignalFormDCMinus(allowedSignalForms);
        }

        /// <summary>
        /// If DC plus is not allowed, a selected DC plus is replaced by AC plus before the option
        /// is disabled, so the chosen waveform never sits on a disabled button.
        /// </summary>
        private void SetSignalFormDCPlus(IEnumerable<SignalForm> allowedSignalForms)
        {
            if (allowedSignalForms.Contains(SignalForm.DCPlus))
            {
                IsSignalForm_DCPlus_Enabled = true;
            }
            else
            {
                if (IsSignalForm_DCPlus_Selected)
                {
                    // This goes through the setter on purpose, so FilterTrippingCurrent and the
                    // range are recomputed for AC plus. The DC plus flag itself is not cleared.
                    IsSignalForm_ACPlus_Selected = true;
                }
                IsSignalForm_DCPlus_Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors SetSignalFormDCPlus for DC minus, with AC plus as the fallback too.
        /// </summary>
        private void SetSignalFormDCMinus(IEnumerable<SignalForm> allowedSignalForms)
        {
            if (allowedSignalForms.Contains(SignalForm.DCMinus))
            {
                IsSignalForm_DCMinus_Enabled = true;
            }
            else
            {
                if (IsSignalForm_DCMinus_Selected)
                {
                    IsSignalForm_ACPlus_Selected = true;
                }
                IsSignalForm_DCMinus_Enabled = false;
            }
        }

        /// <summary>
        /// Refreshes the enabled state of the three largest fixed currents for the selected type
        /// and waveform pair.
        /// </summary>
        private void FilterTrippingCurrent()
        {
            RcdType rcdType = GetRcdType();
            SignalForm signalForm = GetSignalForm();

            // If the type or waveform group is empty, GetRcdType or GetSignalForm throws before
            // this lookup runs.
            IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents = rCDNoTrip.GetTrippingCurrentsFor(rcdType, signalForm);

            SetTrippingCurrent300mA(allowedTrippingCurrents);
            SetTrippingCurrent500mA(allowedTrippingCurrents);
            SetTrippingCurrent1A(allowedTrippingCurrents);
        }

        /// <summary>
        /// A disallowed but selected 300 mA falls back to 10 mA, and then the option is disabled.
        /// The 500 mA and 1 A helpers follow the same pattern.
        /// </summary>
        private void SetTrippingCurrent300mA(IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
        {
            if (allowedTrippingCurrents.Contains(RCDTrippingCurrent._300mA))
            {
                IsTrippingCurrent_I300mA_Enabled = true;
            }
            else
            {
                if (IsTrippingCurrent_I300mA_Selected)
                {
                    // Setting 10 mA through its setter also clears the typed custom value.
                    // GetSelectedTrippingCurrent checks 10 mA before 300 mA, so 10 mA wins even
                    // though the 300 mA flag stays true.
                    IsTrippingCurrent_I10mA_Selected = true;
                }
                IsTrippingCurrent_I300mA_Enabled = false;
            }
        }

        private void SetTrippingCurrent500mA(IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
        {
            if (allowedTrippingCurrents.Contains(RCDTrippingCurrent._500mA))
            {
                IsTrippingCurrent_I500mA_Enabled = true;
            }
            else
            {
                if (IsTrippingCurrent_I500mA_Selected)
                {
                    IsTrippingCurrent_I10mA_Selected = true;
                }
                IsTrippingCurrent_I500mA_Enabled = false;
            }
        }

        private void SetTrippingCurrent1A(IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
        {
            if (allowedTrippingCurrents.Contains(RCDTrippingCurrent._1000mA))
            {
                IsTrippingCurrent_I1A_Enabled = true;
            }
            else
            {
                if (IsTrippingCurrent_I1A_Selected)
                {
                    IsTrippingCurrent_I10mA_Selected = true;
                }
                IsTrippingCurrent_I1A_Enabled = false;
            }
        }

        /// <summary>
        /// Recomputes the custom-current range in mA for the selected type and waveform, stores
        /// both bounds, and rebuilds the range text from them.
        /// </summary>
        private void SetNominalTrippingCurrentThresholdsText()
        {
            int minThreshold = GetNominalTrippingCurrentThresholdMinInmA();
            int maxThreshold = GetNominalTrippingCurrentThresholdMaxInmA();

            // The bounds are stored before the text is built, so the formatted range always shows
            // the values that validation will use.
            NominalTrippingCurrentThresholdMinInmA = minThreshold;
            NominalTrippingCurrentThresholdMaxInmA = maxThreshold;

            // The text is filled from the BetweenXandYWithUnitAndBrackets format with min, max and
            // the mA abbreviation. For example, bounds of 6 and 500 give a text with those two
            // numbers and the unit.
            NominalTrippingCurrentThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, NominalTrippingCurrentThresholdMinInmA, NominalTrippingCurrentThresholdMaxInmA, Resources.MilliAmpereAbbreviation);

            // Raised even when the value has not changed, so anything bound to it reads it again
            // against the new range.
            OnPropertyChanged(nameof(NominalTrippingCurrentValueInmA));
        }

        /// <summary>
        /// The model gives the bound in amperes. It is multiplied by 1000 and truncated to int, so
        /// 0.5 A becomes 500.
        /// </summary>
        private int GetNominalTrippingCurrentThresholdMinInmA()
        {
            RcdType rcdType = GetRcdType();
            SignalForm signalForm = GetSignalForm();

            // The cast drops any fraction of a milliampere left after the multiplication.
            return (int)(rCDNoTrip.GetVariableCurrentThresholdMinFor(rcdType, signalForm) * 1000);
        }

        /// <summary>
        /// Same conversion as the minimum, for the upper bound. For example, 1.0 A becomes 1000.
        /// </summary>
        private int GetNominalTrippingCurrentThresholdMaxInmA()
        {
            RcdType rcdType = GetRcdType();
            SignalForm signalForm = GetSignalForm();

            return (int)(rCDNoTrip.GetVariableCurrentThresholdMaxFor(rcdType, signalForm) * 1000);
        }

        /// <summary>
        /// Swaps the model behind the form and reloads every flag, the enabled states and the range
        /// from it.
        /// </summary>
        public override void UpdateWith(RCDNoTrip rCDNoTrip)
        {
            // The model must be replaced before ResetProperties runs, since every step of the
            // reset reads from this field.
            this.rCDNoTrip = rCDNoTrip;
            ResetProperties();
        }
    }
}

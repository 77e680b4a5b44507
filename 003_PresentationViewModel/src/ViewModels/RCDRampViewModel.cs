/*
 * Keeps the input form for an RCD ramp single test in step with an RCDRamp model. Each option of
 * the test is held as a group of bool flags that act as one-of-many choices, plus a free text
 * field for a variable tripping current in milliamperes. ResetProperties copies the model's
 * settings into those flags, and UpdateWith swaps the model and reloads. Choosing an RCD type
 * narrows the selectable signal forms, and choosing a type or a signal form narrows the selectable
 * tripping currents and recomputes the allowed range for the variable current, each time by asking
 * the held model. ToModel validates the variable current, then reads every flag group back in a
 * fixed precedence order into a new RCDRamp, and throws InvalidSingleTestTypeInputException when a
 * group has no selection or the entered current fails validation.
 */
using Common.Helpers;
using Common;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;

using Presentation.ViewModel.Languages;
using Domain.StringProviders;

namespace Presentation.ViewModel.ViewModels
{
    /// <summary>
    /// View model for one RCD ramp test. Every public flag raises a change notification only when
    /// its value actually changes, and some setters then recompute the options that depend on them.
    /// </summary>
    public class RCDRampViewModel : SingleTestViewModel<RCDRamp>
    {
        /// <summary>
        /// Model the form was loaded from. It answers which signal forms, tripping currents and
        /// variable-current limits are allowed. ToModel builds a new RCDRamp and does not change
        /// this one.
        /// </summary>
        private RCDRamp rCDRamp;

        /// <summary>
        /// Display text for the allowed range of the variable current, built from the two limits
        /// below and a resource format string.
        /// </summary>
        private string _nominalTrippingCurrentThresholdsText;
        /// <summary>
        /// Lower limit for the variable current in whole milliamperes, converted from the model's
        /// ampere value by truncation. The validation in ToModel checks the entered value against
        /// this limit and the maximum.
        /// </summary>
        private int _nominalTrippingCurrentThresholdMinInmA;
        private int _nominalTrippingCurrentThresholdMaxInmA;

        /// <summary>
        /// Raw user text for the variable tripping current in milliamperes. It is kept as a string
        /// so that invalid input can be held and reported by validation. It is cleared whenever a
        /// fixed-current flag changes.
        /// </summary>
        private string _nominalTrippingCurrentValueInmA;

        /// <summary>
        /// Selection flags for the time delay. GetRcdTimeDelay reads S before G.
        /// </summary>
        private bool _isRCDDelay_S_Selected;
        private bool _isRCDDelay_G_Selected;

        /// <summary>
        /// RCD type flags. Setting any of them to true reruns the signal-form and tripping-current
        /// filters.
        /// </summary>
        private bool _isRCDType_A_Selected;
        private bool _isRCDType_AC_Selected;
        private bool _isRCDType_B_Selected;

        /// <summary>
        /// Fault voltage limit flags. They only notify, and they are read in 25 V, 50 V, 65 V
        /// order.
        /// </summary>
        private bool _isFaultVoltageLimit_25V_Selected;
        private bool _isFaultVoltageLimit_50V_Selected;
        private bool _isFaultVoltageLimit_65V_Selected;

        /// <summary>
        /// Signal-form selection and enabled flags. Only the DC and half-wave options have Enabled
        /// flags, so both AC options stay selectable for every RCD type.
        /// </summary>
        private bool _isSignalForm_ACPlus_Selected;
        private bool _isSignalForm_ACMinus_Selected;
        private bool _isSignalForm_DCPlus_Enabled;
        private bool _isSignalForm_DCMinus_Enabled;
        private bool _isSignalForm_DCPlus_Selected;
        private bool _isSignalForm_DCMinus_Selected;
        private bool _isSignalForm_HWPlus_Enabled;
        private bool _isSignalForm_HWMinus_Enabled;
        private bool _isSignalForm_HWPlus_Selected;
        private bool _isSignalForm_HWMinus_Selected;

        /// <summary>
        /// Tripping current selection flags. Ivar stands for the user-defined current taken from
        /// the text field.
        /// </summary>
        private bool _isTrippingCurrent_Ivar_Selected;
        private bool _isTrippingCurrent_I10mA_Selected;
        private bool _isTrippingCurrent_I30mA_Selected;
        private bool _isTrippingCurrent_I100mA_Selected;
        private bool _isTrippingCurrent_I300mA_Selected;
        private bool _isTrippingCurrent_I500mA_Selected;
        private bool _isTrippingCurrent_I1A_Selected;

        /// <summary>
        /// Only these three fixed currents can be disabled, by FilterTrippingCurrent. 10 mA, 30 mA,
        /// 100 mA and Ivar have no Enabled flag.
        /// </summary>
        private bool _isTrippingCurrent_I300mA_Enabled;
        private bool _isTrippingCurrent_I500mA_Enabled;
        private bool _isTrippingCurrent_I1A_Enabled;

        #region Constructor
        /// <summary>
        /// A null model throws ArgumentNullException before any flag is touched. ResetProperties
        /// then fills every flag, enabled state and limit from the model, so the form is consistent
        /// as soon as construction ends. The third base argument is passed as an empty string.
        /// </summary>
        public RCDRampViewModel(string title, string iconFileName, RCDRamp rCDRamp) : base(title, iconFileName, "")
        {
            this.rCDRamp = rCDRamp ?? throw new ArgumentNullException(nameof(rCDRamp));
            ResetProperties();
        }
        #endregion

        #region Text
        /// <summary>
        /// Label texts are looked up from Resources each time they are read, not cached in fields.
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
        /// ToUpper without arguments applies the current culture's casing rules.
        /// </summary>
        public string LimitAbbrevationUpperCaseText => Resources.LimitAbbreviation.ToUpper();

        /// <summary>
        /// Voltage option labels are built by FaultVoltageLimitProvider from the same enum values
        /// that GetFaultVoltageLimit returns for the matching flags.
        /// </summary>
        public string U25VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._25V);
        public string U50VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._50V);
        public string U65VText => FaultVoltageLimitProvider.ToResourceString(FaultVoltageLimit._65V);

        public string CurrentWaveformText => Resources.CurrentWaveform;

        public string ACPlusText => Resources.ACPlus;
        public string ACMinusText => Resources.ACMinus;
        public string DCPlusText => Resources.DCPlus;
        public string DCMinusText => Resources.DCMinus;
        public string HWPlusText => Resources.HWPlus;
        public string HWMinusText => Resources.HWMinus;

        public string NominalTrippingCurrentText => Resources.NominalTrippingCurrent;

        public string CurrentSymbolUpperCaseText => Resources.CurrentSymbolUpperCase;

        public string VariableAbbrevationUpperCaseText => Resources.VariableAbbrevation.ToUpper();

        public string MilliAmpereAbbreviationText => Resources.MilliAmpereAbbreviation;

        public string OtherText => Resources.Other;

        /// <summary>
        /// Fixed-current labels are built from the same RCDTrippingCurrent values that
        /// GetSelectedTrippingCurrent returns for each flag. I1AText uses the _1000mA value.
        /// </summary>
        public string I10mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._10mA);

        public string I30mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._30mA);

        public string I100mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._100mA);

        public string I300mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._300mA);

        public string I500mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._500mA);

        public string I1AText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._1000mA);

        /// <summary>
        /// Recomputed by SetNominalTrippingCurrentThresholdsText whenever an RCD type or a signal
        /// form is chosen, and when the form is reset.
        /// </summary>
        public string NominalTrippingCurrentThresholdsText
        {
            get => _nominalTrippingCurrentThresholdsText;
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
        /// Limit in milliamperes, stored after truncation. ValidateNominalTrippingCurrentValueInmA
        /// checks the entered value against this pair of limits.
        /// </summary>
        public int NominalTrippingCurrentThresholdMinInmA
        {
            get => _nominalTrippingCurrentThresholdMinInmA;
            set
            {
                if (_nominalTrippingCurrentThresholdMinInmA != value)
                {
                    _nominalTrippingCurrentThresholdMinInmA = value;
                    OnPropertyChanged(nameof(NominalTrippingCurrentThresholdMinInmA));
                }
            }
        }

        /// <summary>
        /// Upper end of the range checked in ValidateNominalTrippingCurrentValueInmA. It is
        /// recomputed together with the minimum.
        /// </summary>
        public int NominalTrippingCurrentThresholdMaxInmA
        {
            get => _nominalTrippingCurrentThresholdMaxInmA;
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
        /// The entered text is not parsed here. Parsing and range checking happen only in ToModel,
        /// and only when Ivar is selected. Because the setter compares strings first, assigning the
        /// same text again raises no notification.
        /// </summary>
        public string NominalTrippingCurrentValueInmA
        {
            get => _nominalTrippingCurrentValueInmA;
            set
            {
                if (_nominalTrippingCurrentValueInmA != value)
                {
                    _nominalTrippingCurrentValueInmA = value;
                    OnPropertyChanged(nameof(NominalTrippingCurrentValueInmA));
                }
            }
        }
        #endregion

        #region Property IsRCDDelay_S_Selected
        /// <summary>
        /// No side effects beyond notification. The two delay flags are not kept exclusive here; if
        /// both are true, GetRcdTimeDelay returns S.
        /// </summary>
        public bool IsRCDDelay_S_Selected
        {
            get => _isRCDDelay_S_Selected;

            set
            {
                if (_isRCDDelay_S_Selected != value)
                {
                    _isRCDDelay_S_Selected = value;
                    OnPropertyChanged(nameof(IsRCDDelay_S_Selected));
                }
            }
        }
        #endregion

        #region Property IsRCDDelay_G_Selected
        /// <summary>
        /// Read only when S is false.
        /// </summary>
        public bool IsRCDDelay_G_Selected
        {
            get => _isRCDDelay_G_Selected;
   
            set
            {
                if (_isRCDDelay_G_Selected != value)
                {
                    _isRCDDelay_G_Selected = value;
                    OnPropertyChanged(nameof(IsRCDDelay_G_Selected));
                }
            }
        }
        #endregion

        #region Property IsRCDType_A_Selected
        /// <summary>
        /// Filtering runs only when this flag becomes true, so clearing a type flag does nothing
        /// beyond notification. The order matters: FilterSignalForm may force AC+ on, and both the
        /// tripping-current filter and the limits read the resulting signal form.
        /// </summary>
        public bool IsRCDType_A_Selected
        {
            get => _isRCDType_A_Selected;

            set
            {
                if (_isRCDType_A_Selected != value)
                {
                    _isRCDType_A_Selected = value;
                    OnPropertyChanged(nameof(IsRCDType_A_Selected));
                    
                    // The filters read the type through GetRcdType, which checks A, then AC, then
                    // B. If another type flag is still true at this point, the first one in that
                    // order decides the allowed options.
                    if(value)
                    {
                        FilterSignalForm();
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        #endregion

        #region Property IsRCDType_AC_Selected
        /// <summary>
        /// Same reaction as type A. AC is used by the filters only while the A flag is false.
        /// </summary>
        public bool IsRCDType_AC_Selected
        {
            get => _isRCDType_AC_Selected;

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
        #endregion

        #region Property IsRCDType_B_Selected
        /// <summary>
        /// Same reaction as type A. B is checked last, so it decides the options only while A and
        /// AC are both false.
        /// </summary>
        public bool IsRCDType_B_Selected
        {
            get => _isRCDType_B_Selected;
   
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
        #endregion

        #region Property IsFaultVoltageLimit_25V_Selected
        /// <summary>
        /// Fault voltage flags only notify. GetFaultVoltageLimit throws if none of the three is
        /// true when ToModel runs.
        /// </summary>
        public bool IsFaultVoltageLimit_25V_Selected
        {
            get => _isFaultVoltageLimit_25V_Selected;
    
            set
            {
                if (_isFaultVoltageLimit_25V_Selected != value)
                {
                    _isFaultVoltageLimit_25V_Selected = value;
                    OnPropertyChanged(nameof(IsFaultVoltageLimit_25V_Selected));
                }
            }
        }
        #endregion

        #region Property IsFaultVoltageLimit_50V_Selected
        public bool IsFaultVoltageLimit_50V_Selected
        {
            get => _isFaultVoltageLimit_50V_Selected;
        
            set
            {
                if (_isFaultVoltageLimit_50V_Selected != value)
                {
                    _isFaultVoltageLimit_50V_Selected = value;
                    OnPropertyChanged(nameof(IsFaultVoltageLimit_50V_Selected));
                }
            }
        }
        #endregion

        #region Property IsFaultVoltageLimit_65V_Selected
        public bool IsFaultVoltageLimit_65V_Selected
        {
            get => _isFaultVoltageLimit_65V_Selected;
      
            set
            {
                if (_isFaultVoltageLimit_65V_Selected != value)
                {
                    _isFaultVoltageLimit_65V_Selected = value;
                    OnPropertyChanged(nameof(IsFaultVoltageLimit_65V_Selected));
                }
            }
        }
        #endregion

        #region Property IsSignalForm_ACPlus_Selected
        /// <summary>
        /// Choosing a signal form changes which tripping currents are allowed and the
        /// variable-current limits. It never changes the signal-form enabled flags, which depend
        /// only on the RCD type.
        /// </summary>
        public bool IsSignalForm_ACPlus_Selected
        {
            get => _isSignalForm_ACPlus_Selected;
        
            set
            {
                if (_isSignalForm_ACPlus_Selected != value)
                {
                    _isSignalForm_ACPlus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));

                    // FilterSignalForm sets this flag to true when it drops a disabled DC or
                    // half-wave choice. This branch is therefore also how that forced change
                    // reaches the tripping-current filter and the limits.
                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        #endregion

        #region Property IsSignalForm_ACMinus_Selected
        /// <summary>
        /// Same reaction as AC+. GetSignalForm checks AC+ before AC-, so AC+ wins if both are true.
        /// </summary>
        public bool IsSignalForm_ACMinus_Selected
        {
            get => _isSignalForm_ACMinus_Selected;
        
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
        #endregion

        #region Property IsSignalForm_DCPlus_Enabled
        /// <summary>
        /// Written only by FilterSignalForm from the model's allowed list for the current RCD type.
        /// The setter has no side effects.
        /// </summary>
        public bool IsSignalForm_DCPlus_Enabled
        {
            get => _isSignalForm_DCPlus_Enabled;
       
            set
            {
                if (_isSignalForm_DCPlus_Enabled != value)
                {
                    _isSignalForm_DCPlus_Enabled = value;
                    OnPropertyChanged(nameof(IsSignalForm_DCPlus_Enabled));
                }
            }
        }
        #endregion

        #region Property IsSignalForm_DCMinus_Enabled
        public bool IsSignalForm_DCMinus_Enabled
        {
            get => _isSignalForm_DCMinus_Enabled;
   
            set
            {
                if (_isSignalForm_DCMinus_Enabled != value)
                {
                    _isSignalForm_DCMinus_Enabled = value;
                    OnPropertyChanged(nameof(IsSignalForm_DCMinus_Enabled));
                }
            }
        }
        #endregion

        #region Property IsSignalForm_DCPlus_Selected
        /// <summary>
        /// If this is true while DC+ is disabled, the next FilterSignalForm run turns AC+ on in its
        /// place.
        /// </summary>
        public bool IsSignalForm_DCPlus_Selected
        {
            get => _isSignalForm_DCPlus_Selected;
     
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
        #endregion

        #region Property IsSignalForm_DCMinus_Selected
        /// <summary>
        /// Same handling as DC+. It is read after the AC and DC+ flags in GetSignalForm.
        /// </summary>
        public bool IsSignalForm_DCMinus_Selected
        {
            get => _isSignalForm_DCMinus_Selected;
        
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
        #endregion

        #region Property IsSignalForm_HWPlus_Enabled
        /// <summary>
        /// Half-wave enabled flags follow the same rule as the DC ones: only FilterSignalForm
        /// writes them, from the model's list for the selected type.
        /// </summary>
        public bool IsSignalForm_HWPlus_Enabled
        {
            get => _isSignalForm_HWPlus_Enabled;

            set
            {
                if (_isSignalForm_HWPlus_Enabled != value)
                {
                    _isSignalForm_HWPlus_Enabled = value;
                    OnPropertyChanged(nameof(IsSignalForm_HWPlus_Enabled));
                }
            }
        }
        #endregion

        #region Property IsSignalForm_HWMinus_Enabled
        public bool IsSignalForm_HWMinus_Enabled
        {
            get => _isSignalForm_HWMinus_Enabled;
    
            set
            {
                if (_isSignalForm_HWMinus_Enabled != value)
                {
                    _isSignalForm_HWMinus_Enabled = value;
                    OnPropertyChanged(nameof(IsSignalForm_HWMinus_Enabled));
                }
            }
        }
        #endregion

        #region Property IsSignalForm_HWPlus_Selected
        /// <summary>
        /// Half-wave selections react like the DC ones and are checked last in GetSignalForm, HW+
        /// before HW-.
        /// </summary>
        public bool IsSignalForm_HWPlus_Selected
        {
            get => _isSignalForm_HWPlus_Selected;
      
            set
            {
                if (_isSignalForm_HWPlus_Selected != value)
                {
                    _isSignalForm_HWPlus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));

                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        #endregion

        #region Property IsSignalForm_HWMinus_Selected
        public bool IsSignalForm_HWMinus_Selected
        {
            get => _isSignalForm_HWMinus_Selected;
      
            set
            {
                if (_isSignalForm_HWMinus_Selected != value)
                {
                    _isSignalForm_HWMinus_Selected = value;
                    OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

                    if (value)
                    {
                        FilterTrippingCurrent();
                        SetNominalTrippingCurrentThresholdsText();
                    }
                }
            }
        }
        #endregion

        #region Property IsTrippingCurrent_Ivar_Selected
        /// <summary>
        /// Unlike the fixed currents, selecting Ivar neither clears the text field nor recomputes
        /// the limits. The text is only checked in ToModel.
        /// </summary>
        public bool IsTrippingCurrent_Ivar_Selected
        {
            get => _isTrippingCurrent_Ivar_Selected;

            set
            {
                if (_isTrippingCurrent_Ivar_Selected != value)
                {
                    _isTrippingCurrent_Ivar_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_Ivar_Selected));
                }
            }
        }
        #endregion

        #region Property IsTrippingCurrent_I10mA_Selected
        /// <summary>
        /// Changing this flag in either direction clears the variable-current text. Moving from a
        /// fixed current to Ivar therefore empties the text when the fixed flag is cleared.
        /// FilterTrippingCurrent falls back to this option when it disables 300 mA, 500 mA or 1 A.
        /// </summary>
        public bool IsTrippingCurrent_I10mA_Selected
        {
            get => _isTrippingCurrent_I10mA_Selected;
       
            set
            {
                if (_isTrippingCurrent_I10mA_Selected != value)
                {
                    _isTrippingCurrent_I10mA_Selected = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I10mA_Selected));
                    // This runs for true and false alike. If the field is already empty, no extra
                    // notification is raised, because the text setter compares first.
                    ResetNominalTrippingCurrentValueInmA();
                }
            }
        }
        #endregion

        #region Property IsTrippingCurrent_I30mA_Selected
        public bool IsTrippingCurrent_I30mA_Selected
        {
            get => _isTrippingCurrent_I30mA_Selected;
   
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
        #endregion

        #region Property IsTrippingCurrent_I100mA_Selected
        /// <summary>
        /// Like the other fixed currents, any change of this flag empties the variable-current
        /// text.
        /// </summary>
        public bool IsTrippingCurrent_I100mA_Selected
        {
            get => _isTrippingCurrent_I100mA_Selected;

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
        #endregion

        #region Property IsTrippingCurrent_I300mA_Selected
        /// <summary>
        /// SetTrippingCurrent300mA can leave this option disabled when the model no longer allows
        /// 300 mA for the chosen type and signal form. The fallback then sets 10 mA.
        /// </summary>
        public bool IsTrippingCurrent_I300mA_Selected
        {
            get => _isTrippingCurrent_I300mA_Selected;
 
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
        #endregion

        #region Property IsTrippingCurrent_I500mA_Selected
        public bool IsTrippingCurrent_I500mA_Selected
        {
            get => _isTrippingCurrent_I500mA_Selected;
   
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
        #endregion

        #region Property IsTrippingCurrent_I1A_Selected
        public bool IsTrippingCurrent_I1A_Selected
        {
            get => _isTrippingCurrent_I1A_Selected;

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
        #endregion

        #region Property IsTrippingCurrent_I300mA_Enabled
        /// <summary>
        /// The three enabled flags are written only by the SetTrippingCurrent helpers and have no
        /// setter side effects.
        /// </summary>
        public bool IsTrippingCurrent_I300mA_Enabled
        {
            get => _isTrippingCurrent_I300mA_Enabled;

            set
            {
                if (_isTrippingCurrent_I300mA_Enabled != value)
                {
                    _isTrippingCurrent_I300mA_Enabled = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I300mA_Enabled));
                }
            }
        }
        #endregion

        #region Property IsTrippingCurrent_I500mA_Enabled
        public bool IsTrippingCurrent_I500mA_Enabled
        {
            get => _isTrippingCurrent_I500mA_Enabled;
      
            set
            {
                if (_isTrippingCurrent_I500mA_Enabled != value)
                {
                    _isTrippingCurrent_I500mA_Enabled = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I500mA_Enabled));
                }
            }
        }
        #endregion

        #region Property IsTrippingCurrent_I1A_Enabled
        public bool IsTrippingCurrent_I1A_Enabled
        {
            get => _isTrippingCurrent_I1A_Enabled;
   
            set
            {
                if (_isTrippingCurrent_I1A_Enabled != value)
                {
                    _isTrippingCurrent_I1A_Enabled = value;
                    OnPropertyChanged(nameof(IsTrippingCurrent_I1A_Enabled));
                }
            }
        }
        #endregion

        #region Methods public
        #region ToModel
        /// <summary>
        /// Validation runs first, so an invalid variable current is reported before the flags are
        /// read. The getters that follow throw their own exception if a group has no selection. The
        /// held model is not changed; a new instance is returned.
        /// </summary>
        public override RCDRamp ToModel()
        {
            Validate();
            return GetModelFromProperties();
        }
        #endregion
        #endregion

        #region Methods private
        #region Validate
        /// <summary>
        /// Single entry point for checks before the model is built. Only the variable current is
        /// checked here, because each flag group is checked as it is read.
        /// </summary>
        private void Validate()
        {
            ValidateNominalTrippingCurrentValueInmA();
        }
        #endregion

        #region ValidateNominalTrippingCurrentValueInmA
        private void ValidateNominalTrippingCurrentValueInmA()
        {
            // Bad text is ignored while a fixed current is selected. In that case
            // GetVariableCurrentInA returns Nothing, so the text never reaches the model.
            if (IsTrippingCurrent_Ivar_Selected && NominalTrippingCurrentValueInmAIsInvalid())
            {
                // The message fills the InvalidFieldInSingleTest format with the field label and
                // the test name. The exception is tagged with SingleTestType.RCDRamp.
                throw new InvalidSingleTestTypeInputException(message: string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDRamp),
                                                              singleTestType: SingleTestType.RCDRamp);
            }
        }
        #endregion

        #region NominalTrippingCurrentValueInmAIsInvalid
        /// <summary>
        /// The two checks are joined with OR, so text that fails the positive-integer check is
        /// invalid whatever the limits are. The limits used are the ones last computed for the
        /// current type and signal form.
        /// </summary>
        private bool NominalTrippingCurrentValueInmAIsInvalid() =>
            FieldValidator.InputIsNotAPositiveInteger(NominalTrippingCurrentValueInmA) || 
            FieldValidator.InputIsIntegerAndOutOfRange(NominalTrippingCurrentValueInmA, NominalTrippingCurrentThresholdMinInmA, NominalTrippingCurrentThresholdMaxInmA);
        #endregion

        #region GetModelFromProperties
        /// <summary>
        /// Argument order must match the RCDRamp constructor. C# evaluates arguments left to right
        /// and each getter throws if its group has no true flag, so the first empty group in this
        /// list decides which field the error names.
        /// </summary>
        private RCDRamp GetModelFromProperties() => new RCDRamp(GetSignalForm(),
                                                                GetSelectedTrippingCurrent(),
                                                                GetVariableCurrentInA(),
                                                                GetRcdType(),
                                                                GetRcdTimeDelay(),
                                                                GetFaultVoltageLimit());
        #endregion

        #region GetSignalForm
        /// <summary>
        /// Returns the first true flag in a fixed order. Because AC+ is checked first, the AC+ that
        /// FilterSignalForm turns on wins even though the previously chosen flag is left set.
        /// </summary>
        private SignalForm GetSignalForm()
        {
            if (IsSignalForm_ACPlus_Selected)
                return SignalForm.ACPlusMinus;

            if (IsSignalForm_ACMinus_Selected)
                return SignalForm.ACMinusPlus;

            if (IsSignalForm_DCPlus_Selected)
                return SignalForm.DCPlus;

            if (IsSignalForm_DCMinus_Selected)
                return SignalForm.DCMinus;

            if (IsSignalForm_HWPlus_Selected)
                return SignalForm.HalfwavePlus;

            if (IsSignalForm_HWMinus_Selected)
                return SignalForm.HalfwaveMinus;

            // Reached only when no signal-form flag is true, for example if a filter runs before
            // the signal-form fields are loaded.
            throw new InvalidSingleTestTypeInputException(message: string.Format(Resources.InvalidFieldInSingleTest, Resources.CurrentWaveform, Resources.RCDRamp),
                                                          singleTestType: SingleTestType.RCDRamp);
        }
        #endregion

        #region GetSelectedTrippingCurrent
        /// <summary>
        /// Ivar is checked first, then the fixed currents from smallest to largest. When
        /// SetTrippingCurrent300mA turns 10 mA on while 300 mA is still true, 10 mA is returned.
        /// </summary>
        private RCDTrippingCurrent GetSelectedTrippingCurrent()
        {
            if (IsTrippingCurrent_Ivar_Selected)
                return RCDTrippingCurrent.UserDefined;

            if (IsTrippingCurrent_I10mA_Selected)
                return RCDTrippingCurrent._10mA;

            if (IsTrippingCurrent_I30mA_Selected)
                return RCDTrippingCurrent._30mA;

            if (IsTrippingCurrent_I100mA_Selected)
                return RCDTrippingCurrent._100mA;

            if (IsTrippingCurrent_I300mA_Selected)
                return RCDTrippingCurrent._300mA;

            if (IsTrippingCurrent_I500mA_Selected)
                return RCDTrippingCurrent._500mA;

            if (IsTrippingCurrent_I1A_Selected)
                return RCDTrippingCurrent._1000mA;

            throw new InvalidSingleTestTypeInputException(message: string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDRamp),
                                                          singleTestType: SingleTestType.RCDRamp);
        }
        #endregion

        #region GetVariableCurrentInA
        /// <summary>
        /// Converts the entered milliampere text to amperes only for Ivar. For example, "30"
        /// becomes 30 / 1000.0 = 0.03 A; dividing by the double 1000.0 keeps the fraction that
        /// integer division (30 / 1000 = 0) would drop.
        /// </summary>
        private Maybe<double> GetVariableCurrentInA()
        {
            if (IsTrippingCurrent_Ivar_Selected)
            {
                return Maybe<double>.From(NominalTrippingCurrentValueInmA.ToInt()/1000.0);
            }

            return Maybe<double>.Nothing;
        }
        #endregion

        #region GetRcdType
        /// <summary>
        /// Also called by the filters while the user edits, so it throws during filtering too if no
        /// type flag is set. ResetProperties writes all type fields before any filter runs.
        /// </summary>
        private RcdType GetRcdType()
        {
            if (IsRCDType_A_Selected)
                return RcdType.A;

            if (IsRCDType_AC_Selected)
                return RcdType.AC;

            if (IsRCDType_B_Selected)
                return RcdType.B;

            throw new InvalidSingleTestTypeInputException(message: string.Format(Resources.InvalidFieldInSingleTest, Resources.RCDType, Resources.RCDRamp),
                                                          singleTestType: SingleTestType.RCDRamp);
        }
        #endregion

        #region GetRcdTimeDelay
        /// <summary>
        /// S is checked before G. With neither set, ToModel fails with a message naming the delay
        /// field.
        /// </summary>
        private RcdTimeDelay GetRcdTimeDelay()
        {
            if (IsRCDDelay_S_Selected)
                return RcdTimeDelay.S;

            if (IsRCDDelay_G_Selected)
                return RcdTimeDelay.G;

            throw new InvalidSingleTestTypeInputException(message: string.Format(Resources.InvalidFieldInSingleTest, Resources.RCDDelay, Resources.RCDRamp),
                                                          singleTestType: SingleTestType.RCDRamp);
        }
        #endregion

        #region GetFaultVoltageLimit
        /// <summary>
        /// Checked in ascending voltage order. With none set, the error names the fault voltage
        /// field.
        /// </summary>
        private FaultVoltageLimit GetFaultVoltageLimit()
        {
            if (IsFaultVoltageLimit_25V_Selected)
                return FaultVoltageLimit._25V;

            if (IsFaultVoltageLimit_50V_Selected)
                return FaultVoltageLimit._50V;

            if (IsFaultVoltageLimit_65V_Selected)
                return FaultVoltageLimit._65V;

            throw new InvalidSingleTestTypeInputException(message: string.Format(Resources.InvalidFieldInSingleTest, Resources.FaultVoltage, Resources.RCDRamp),
                                                          singleTestType: SingleTestType.RCDRamp);
        }
        #endregion

        #region ResetProperties
        /// <summary>
        /// Loads every flag group from the held model, then runs the filters once so that enabled
        /// flags and limits match the loaded choices. Type and signal-form flags are written to
        /// their fields and announced by hand. Going through their setters would start the filters
        /// while other groups still hold old or no values, and on first load GetSignalForm would
        /// throw with every signal-form flag still false.
        /// </summary>
        public override void ResetProperties()
        {
            // The delay and fault-voltage setters have no side effects, so these use the public
            // setters.
            IsRCDDelay_S_Selected = rCDRamp.RcdTimeDelay == RcdTimeDelay.S;
            IsRCDDelay_G_Selected = rCDRamp.RcdTimeDelay == RcdTimeDelay.G;

            // Matching with "is" against an enum constant compares the same way as == does here.
            _isRCDType_A_Selected = rCDRamp.RcdType is RcdType.A;
            _isRCDType_AC_Selected = rCDRamp.RcdType is RcdType.AC;
            _isRCDType_B_Selected = rCDRamp.RcdType is RcdType.B;
            OnPropertyChanged(nameof(IsRCDType_A_Selected));
            OnPropertyChanged(nameof(IsRCDType_AC_Selected));
            OnPropertyChanged(nameof(IsRCDType_B_Selected));

            IsFaultVoltageLimit_25V_Selected = rCDRamp.FaultVoltageLimit is FaultVoltageLimit._25V;
            IsFaultVoltageLimit_50V_Selected = rCDRamp.FaultVoltageLimit is FaultVoltageLimit._50V;
            IsFaultVoltageLimit_65V_Selected = rCDRamp.FaultVoltageLimit is FaultVoltageLimit._65V;

            _isSignalForm_ACPlus_Selected = rCDRamp.SignalForm == SignalForm.ACPlusMinus;
            _isSignalForm_ACMinus_Selected = rCDRamp.SignalForm == SignalForm.ACMinusPlus;
            _isSignalForm_DCPlus_Selected = rCDRamp.SignalForm == SignalForm.DCPlus;
            _isSignalForm_DCMinus_Selected = rCDRamp.SignalForm == SignalForm.DCMinus;
            _isSignalForm_HWPlus_Selected = rCDRamp.SignalForm == SignalForm.HalfwavePlus;
            _isSignalForm_HWMinus_Selected = rCDRamp.SignalForm == SignalForm.HalfwaveMinus;
            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

            // These go through the setters, so any fixed-current flag that changes value clears
            // NominalTrippingCurrentValueInmA, which is therefore loaded after them. Flags are set
            // one by one, so for a moment two options or none may be selected.
            IsTrippingCurrent_Ivar_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
            IsTrippingCurrent_I10mA_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent._10mA;
            IsTrippingCurrent_I30mA_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent._30mA;
            IsTrippingCurrent_I100mA_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent._100mA;
            IsTrippingCurrent_I300mA_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent._300mA;
            IsTrippingCurrent_I500mA_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent._500mA;
            IsTrippingCurrent_I1A_Selected = rCDRamp.SelectedTrippingCurrent == RCDTrippingCurrent._1000mA;
            // If the model has no VariableCurrent, this loads an empty string.
            NominalTrippingCurrentValueInmA = GetNominalTrippingCurrentValueInmA();

            // FilterSignalForm runs before FilterTrippingCurrent because it may force AC+, which
            // changes the allowed currents. The limits are computed last from the final type and
            // signal form. If FilterTrippingCurrent falls back to 10 mA, the 10 mA setter clears
            // the text just loaded.
            FilterSignalForm();
            FilterTrippingCurrent();
            SetNominalTrippingCurrentThresholdsText();
        }
        #endregion

        #region GetNominalTrippingCurrentValueInmA
        /// <summary>
        /// Inverse of GetVariableCurrentInA: amperes times 1000, cast to int, which truncates
        /// toward zero. For example, 0.03 A gives "30", and 0.0305 A also gives "30".
        /// </summary>
        private string GetNominalTrippingCurrentValueInmA()
        {
            if (rCDRamp.VariableCurrent.HasValue)
            {
                return ((int)(rCDRamp.VariableCurrent.Value * 1000)).ToString();
            }
            return string.Empty;
        }
        #endregion

        #region ResetNominalTrippingCurrentValueInmA
        /// <summary>
        /// Assigns through the property, so a change notification is raised only if the text was
        /// not already empty.
        /// </summary>
        private void ResetNominalTrippingCurrentValueInmA() => NominalTrippingCurrentValueInmA = string.Empty;
        #endregion

        #region FilterSignalForm
        /// <summary>
        /// Asks the model which signal forms the selected RCD type allows and enables only those DC
        /// and half-wave options. Any of these four that is selected but now disabled is replaced
        /// by AC+. Setting AC+ through its setter also reruns the tripping-current filter and the
        /// limits when AC+ was not already selected.
        /// </summary>
        private void FilterSignalForm()
        {
            // GetRcdType throws if no type flag is true, so this needs a loaded type.
            var allowedSignalForms = rCDRamp.GetSignalFormsFor(GetRcdType());

            IsSignalForm_DCPlus_Enabled = allowedSignalForms.Contains(SignalForm.DCPlus);
            IsSignalForm_DCMinus_Enabled = allowedSignalForms.Contains(SignalForm.DCMinus);
            IsSignalForm_HWPlus_Enabled = allowedSignalForms.Contains(SignalForm.HalfwavePlus);
            IsSignalForm_HWMinus_Enabled = allowedSignalForms.Contains(SignalForm.HalfwaveMinus);

            // The four checks are independent. Repeating the AC+ assignment is harmless, because
            // the second true is a no-op once the setter sees the same value.
            if(!IsSignalForm_DCPlus_Enabled && IsSignalForm_DCPlus_Selected)
                IsSignalForm_ACPlus_Selected = true;
            
            if (!IsSignalForm_DCMinus_Enabled && IsSignalForm_DCMinus_Selected)
                IsSignalForm_ACPlus_Selected = true;
            
            if (!IsSignalForm_HWPlus_Enabled && IsSignalForm_HWPlus_Selected)
                IsSignalForm_ACPlus_Selected = true;
            

            if (!IsSignalForm_HWMinus_Enabled && IsSignalForm_HWMinus_Selected)
                IsSignalForm_ACPlus_Selected = true;
        }
        #endregion

        #region FilterTrippingCurrent
        /// <summary>
        /// Sends the current type and signal form to the model as one query. Only 300 mA, 500 mA
        /// and 1 A react to the answer; the smaller fixed currents and Ivar are never disabled
        /// here.
        /// </summary>
        private void FilterTrippingCurrent()
        {
            var rcdType = GetRcdType();
            var signalForm = GetSignalForm();

            var allowedTrippingCurrents = rCDRamp.GetTrippingCurrentsFor(rcdType, signalForm);

            SetTrippingCurrent300mA(allowedTrippingCurrents);
            SetTrippingCurrent500mA(allowedTrippingCurrents);
            SetTrippingCurrent1A(allowedTrippingCurrents);
        }
        #endregion

        #region SetTrippingCurrent300mA
        /// <summary>
        /// Enables 300 mA when allowed and returns early. Otherwise it moves a 300 mA selection to
        /// 10 mA before disabling the option. For example, if the model's list for the chosen type
        /// and form has no 300 mA entry while 300 mA is selected, 10 mA becomes true, the text is
        /// cleared and the 300 mA option is disabled.
        /// </summary>
        private void SetTrippingCurrent300mA(IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
        {
            if(allowedTrippingCurrents.Contains(RCDTrippingCurrent._300mA))
            {
                IsTrippingCurrent_I300mA_Enabled = true;
                return;
            }

            // The 300 mA flag itself is not cleared. GetSelectedTrippingCurrent checks 10 mA
            // first, so 10 mA is what ToModel returns.
            if (IsTrippingCurrent_I300mA_Selected)
                IsTrippingCurrent_I10mA_Selected = true;

            IsTrippingCurrent_I300mA_Enabled = false;
        }
        #endregion

        #region SetTrippingCurrent500mA
        /// <summary>
        /// Same rule as SetTrippingCurrent300mA, applied to 500 mA with the same 10 mA fallback.
        /// </summary>
        private void SetTrippingCurrent500mA(IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
        {
            if (allowedTrippingCurrents.Contains(RCDTrippingCurrent._500mA))
            {
                IsTrippingCurrent_I500mA_Enabled = true;
                return;
            }

            if (IsTrippingCurrent_I500mA_Selected)
                IsTrippingCurrent_I10mA_Selected = true;

            IsTrippingCurrent_I500mA_Enabled = false;
        }
        #endregion

        #region SetTrippingCurrent1A
        /// <summary>
        /// Same rule for 1 A, which the model lists as _1000mA.
        /// </summary>
        private void SetTrippingCurrent1A(IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
        {
            if (allowedTrippingCurrents.Contains(RCDTrippingCurrent._1000mA))
            {
                IsTrippingCurrent_I1A_Enabled = true;
                return;
            }

            if (IsTrippingCurrent_I1A_Selected)
                IsTrippingCurrent_I10mA_Selected = true;

            IsTrippingCurrent_I1A_Enabled = false;
        }
        #endregion

        #region SetNominalTrippingCurrentThresholdsText
        /// <summary>
        /// Both limits are computed before either property is written, so both come from the same
        /// type and signal form. The text is then formatted from the stored values with the
        /// milliampere unit.
        /// </summary>
        private void SetNominalTrippingCurrentThresholdsText()
        {
            var minInmA = GetNominalTrippingCurrentThresholdMinInmA();
            var maxInmA = GetNominalTrippingCurrentThresholdMaxInmA();

            NominalTrippingCurrentThresholdMinInmA = minInmA;
            NominalTrippingCurrentThresholdMaxInmA = maxInmA;

            NominalTrippingCurrentThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets, NominalTrippingCurrentThresholdMinInmA,
                                                                                                            NominalTrippingCurrentThresholdMaxInmA, 
                                                                                                            Resources.MilliAmpereAbbreviation);
            // The entered text itself is unchanged. A change notification is still raised for it
            // after the limits move, so anything bound to it reads it again against the new range.
            OnPropertyChanged(nameof(NominalTrippingCurrentValueInmA));
        }
        #endregion

        #region GetNominalTrippingCurrentThresholdMinInmA
        /// <summary>
        /// Reads the model's lower limit in amperes and converts it to whole milliamperes by
        /// truncation; for example, 0.006 A gives 6 and 1.5 A gives 1500. It throws through
        /// GetRcdType or GetSignalForm if either group has no selection.
        /// </summary>
        private int GetNominalTrippingCurrentThresholdMinInmA()
        {
            var rcdType = GetRcdType();
            var signalForm = GetSignalForm();

            var thresholdMinInA = rCDRamp.GetVariableCurrentThresholdMinFor(rcdType, signalForm);
            return (int)(thresholdMinInA * 1000);    
        }
        #endregion

        #region GetNominalTrippingCurrentThresholdMaxInmA
        /// <summary>
        /// Same conversion as the minimum. Truncation rounds a fractional milliampere limit down,
        /// which narrows the upper end of the allowed range by less than one milliampere.
        /// </summary>
        private int GetNominalTrippingCurrentThresholdMaxInmA()
        {
            var rcdType = GetRcdType();
            var signalForm = GetSignalForm();

            var thresholdMaxInA = rCDRamp.GetVariableCurrentThresholdMaxFor(rcdType, signalForm);
            return (int)(thresholdMaxInA * 1000);
        }
        #endregion
        #endregion

        #region Methods public (inherited)
        /// <summary>
        /// Replaces the held model and reloads every flag, enabled state, limit and the entered
        /// text from it. Edits made in the form since the last load are overwritten.
        /// </summary>
        public override void UpdateWith(RCDRamp rCDRamp)
        {
            this.rCDRamp = rCDRamp;
            ResetProperties();
        }
        #endregion
    }
}

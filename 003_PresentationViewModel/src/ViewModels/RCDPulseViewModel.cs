/*
 * Backs an editor for an RCD pulse test: boolean flags stand for option buttons in six groups
 * (time delay, RCD type, fault voltage limit, signal form, tripping current, current factor), plus
 * a free-text variable current in mA. ResetProperties loads the flags from the held RCDPulse.
 * ToModel validates the variable current and builds a new RCDPulse from the first true flag of
 * each group. Choosing an RCD type, signal form or current factor runs the Filter methods, which
 * ask the held model which dependent options are allowed, update Enabled flags and move a
 * selection off a disabled option. Each such selection ends in
 * SetNominalTrippingCurrentThresholdsText, which recomputes the allowed mA range for the variable
 * current.
 */
using Common;
using Common.Helpers;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Domain.StringProviders;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using System;
using System.Linq;


namespace Presentation.ViewModel.ViewModels
{
  public class RCDPulseViewModel : SingleTestViewModel<RCDPulse>
  {
    /// <summary>
    /// Model the editor was loaded from. ResetProperties reads the initial selections from it, and
    /// the Filter and threshold methods ask it which options and ranges are allowed. ToModel never
    /// writes back to it and builds a fresh RCDPulse instead; only UpdateWith replaces it.
    /// </summary>
    private RCDPulse rCDPulse;

    /// <summary>
    /// Display text of the allowed variable-current range, rebuilt by
    /// SetNominalTrippingCurrentThresholdsText whenever type, form or factor changes.
    /// </summary>
    private string _nominalTrippingCurrentThresholdsText;
    /// <summary>
    /// Bounds in whole mA for the variable current, truncated from the model's ampere thresholds;
    /// ToModel checks the typed value against them when Ivar is selected.
    /// </summary>
    private int _nominalTrippingCurrentThresholdMinInmA;
    private int _nominalTrippingCurrentThresholdMaxInmA;
    /// <summary>
    /// Raw user text of the variable current in mA. It is kept as a string so invalid input can sit
    /// here until ToModel rejects it; any change on a fixed tripping-current flag empties it.
    /// </summary>
    private string _nominalTrippingCurrentValueInmA;

    /// <summary>
    /// Delay flags have plain notifying setters that do not clear each other. ResetProperties
    /// assigns both from one model value, and GetRcdTimeDelay prefers S if both are true.
    /// </summary>
    private bool _isRCDDelay_S_Selected;
    private bool _isRCDDelay_G_Selected;

    /// <summary>
    /// RCD type flags: setting one true through its setter clears the other two and reruns
    /// signal-form and tripping-current filtering.
    /// </summary>
    private bool _isRCDType_A_Selected;
    private bool _isRCDType_AC_Selected;
    private bool _isRCDType_B_Selected;

    /// <summary>
    /// Fault voltage flags behave like the delay flags: plain setters, and GetFaultVoltageLimit
    /// takes the first true one in 25 V, 50 V, 65 V order.
    /// </summary>
    private bool _isFaultVoltageLimit_25V_Selected;
    private bool _isFaultVoltageLimit_50V_Selected;
    private bool _isFaultVoltageLimit_65V_Selected;

    /// <summary>
    /// Only the DC and halfwave forms have Enabled flags, so FilterSignalForm can never disable the
    /// AC forms and uses AC plus as its fallback.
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
    /// Setting a fixed-current flag does not clear its siblings; GetSelectedTrippingCurrent returns
    /// the first true flag, with Ivar checked first. Only 300 mA, 500 mA and 1 A have Enabled
    /// flags, so 10 mA stays available as the fallback of FilterTrippingCurrent.
    /// </summary>
    private bool _isTrippingCurrent_Ivar_Selected;
    private bool _isTrippingCurrent_I10mA_Selected;
    private bool _isTrippingCurrent_I30mA_Selected;
    private bool _isTrippingCurrent_I100mA_Selected;
    private bool _isTrippingCurrent_I300mA_Selected;
    private bool _isTrippingCurrent_I500mA_Selected;
    private bool _isTrippingCurrent_I1A_Selected;
    private bool _isTrippingCurrent_I300mA_Enabled;
    private bool _isTrippingCurrent_I500mA_Enabled;
    private bool _isTrippingCurrent_I1A_Enabled;

    /// <summary>
    /// Current factor flags each have an Enabled flag; FilterCurrentFactor moves a disabled
    /// selection to x2.
    /// </summary>
    private bool _isCurrentFactor_x1_Selected;
    private bool _isCurrentFactor_x2_Selected;
    private bool _isCurrentFactor_x4_Selected;
    private bool _isCurrentFactor_x5_Selected;
    private bool _isCurrentFactor_x10_Selected;
    private bool _isCurrentFactor_x1_Enabled;
    private bool _isCurrentFactor_x2_Enabled;
    private bool _isCurrentFactor_x4_Enabled;
    private bool _isCurrentFactor_x5_Enabled;
    private bool _isCurrentFactor_x10_Enabled;




    /// <summary>
    /// The base receives an empty string as its third argument. A null model is rejected before
    /// ResetProperties, which reads the model throughout.
    /// </summary>
    public RCDPulseViewModel(string title, string iconFileName, RCDPulse rCDPulse) : base(title, iconFileName, "")
    {
      this.rCDPulse = rCDPulse ?? throw new ArgumentNullException(nameof(rCDPulse));

      // Loads all flags and the typed value from the model and runs the filters once, so the
      // Enabled flags match the loaded choice from the start.
      ResetProperties();
    }



    #region Texts

    /// <summary>
    /// Label texts come straight from localized resources through read-only properties; nothing in
    /// this class raises change notifications for them.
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
    /// ToUpper without arguments uses the current culture.
    /// </summary>
    public string LimitAbbrevationUpperCaseText => Resources.LimitAbbreviation.ToUpper();
    /// <summary>
    /// Fault voltage labels are produced by the domain string provider from the enum values rather
    /// than from resource keys.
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
    public string CurrentFactorText => Resources.CurrentFactor;
    public string x1Text => Resources.x1;
    public string x2Text => Resources.x2;
    public string x4Text => Resources.x4;
    public string x5Text => Resources.x5;
    public string x10Text => Resources.x10;

    /// <summary>
    /// The tripping-current labels also come from a domain provider keyed by enum; the 1 A button
    /// maps to RCDTrippingCurrent._1000mA.
    /// </summary>
    public string I10mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._10mA);
    public string I30mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._30mA);
    public string I100mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._100mA);
    public string I300mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._300mA);
    public string I500mAText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._500mA);
    public string I1AText => RCDTrippingCurrentStringProvider.ToResourceString(RCDTrippingCurrent._1000mA);

    /// <summary>
    /// Like every setter here, it writes and notifies only when the value differs, so recalculating
    /// an unchanged range raises no event.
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
    /// Set by SetNominalTrippingCurrentThresholdsText. A value written from outside stays only
    /// until the next type, form or factor selection recomputes it, and ToModel validates against
    /// whatever is current.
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
    /// Holds the typed text unparsed. It is checked only in ValidateNominalTrippingCurrentValueInmA
    /// during ToModel, and then only when Ivar is selected.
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

    #endregion Texts


    /// <summary>
    /// Setting this false leaves G untouched, so both delay flags can end false, and
    /// GetRcdTimeDelay then throws in ToModel.
    /// </summary>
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
    /// Selecting a type clears the sibling fields directly rather than through their setters, so
    /// their side effects do not run again; their notifications are raised by hand instead. Setting
    /// false only notifies. If no type is true afterwards, the next filter call through GetRcdType
    /// throws.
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

          if (value)
          {
            _isRCDType_AC_Selected = false;
            _isRCDType_B_Selected = false;

            OnPropertyChanged(nameof(IsRCDType_AC_Selected));
            OnPropertyChanged(nameof(IsRCDType_B_Selected));

            // Order matters: FilterSignalForm may switch the form to AC plus, whose setter already
            // refilters factors, tripping currents and range. FilterTrippingCurrent then sees the
            // settled form and the new type, and the range text comes last so it uses the final
            // factor and form.
            FilterSignalForm();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as IsRCDType_A_Selected, with AC as the chosen type.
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
            _isRCDType_A_Selected = false;
            _isRCDType_B_Selected = false;

            OnPropertyChanged(nameof(IsRCDType_A_Selected));
            OnPropertyChanged(nameof(IsRCDType_B_Selected));

            FilterSignalForm();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// Same pattern, with type B chosen.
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
            _isRCDType_A_Selected = false;
            _isRCDType_AC_Selected = false;

            OnPropertyChanged(nameof(IsRCDType_A_Selected));
            OnPropertyChanged(nameof(IsRCDType_AC_Selected));

            FilterSignalForm();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// No sibling clearing here; exclusivity among 25 V, 50 V and 65 V is not enforced by the
    /// setter.
    /// </summary>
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
    /// Selecting a form clears the other five through their fields and reruns current-factor and
    /// tripping-current filtering. Signal-form filtering is not rerun, because the allowed forms
    /// depend only on the RCD type.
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

          if (value)
          {
            _isSignalForm_ACMinus_Selected = false;
            _isSignalForm_DCPlus_Selected = false;
            _isSignalForm_DCMinus_Selected = false;
            _isSignalForm_HWPlus_Selected = false;
            _isSignalForm_HWMinus_Selected = false;

            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

            // FilterCurrentFactor runs before FilterTrippingCurrent because the allowed tripping
            // currents depend on the factor. If the new form disables the selected factor, the
            // fallback to x2 goes through the x2 setter, which already filters tripping currents
            // and the range once.
            FilterCurrentFactor();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// Same pattern with AC minus selected; the AC forms have no Enabled flag, so they are always
    /// selectable.
    /// </summary>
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
            _isSignalForm_ACPlus_Selected = false;
            _isSignalForm_DCPlus_Selected = false;
            _isSignalForm_DCMinus_Selected = false;
            _isSignalForm_HWPlus_Selected = false;
            _isSignalForm_HWMinus_Selected = false;

            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

            FilterCurrentFactor();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// Written by FilterSignalForm from the model's allowed forms for the selected RCD type.
    /// Disabling does not by itself change the selection; FilterSignalForm handles that right
    /// afterwards.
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
    /// Same pattern as AC plus. The setter does not consult IsSignalForm_DCPlus_Enabled; only
    /// FilterSignalForm reacts to a disabled form being selected.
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
            _isSignalForm_ACPlus_Selected = false;
            _isSignalForm_ACMinus_Selected = false;
            _isSignalForm_DCMinus_Selected = false;
            _isSignalForm_HWPlus_Selected = false;
            _isSignalForm_HWMinus_Selected = false;

            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

            FilterCurrentFactor();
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
            _isSignalForm_ACPlus_Selected = false;
            _isSignalForm_ACMinus_Selected = false;
            _isSignalForm_DCPlus_Selected = false;
            _isSignalForm_HWPlus_Selected = false;
            _isSignalForm_HWMinus_Selected = false;

            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

            FilterCurrentFactor();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// The halfwave Enabled flags work like the DC ones and are written only by FilterSignalForm.
    /// </summary>
    public bool IsSignalForm_HWPlus_Enabled
    {
      get
      {
        return _isSignalForm_HWPlus_Enabled;
      }
      set
      {
        if (_isSignalForm_HWPlus_Enabled != value)
        {
          _isSignalForm_HWPlus_Enabled = value;
          OnPropertyChanged(nameof(IsSignalForm_HWPlus_Enabled));
        }
      }
    }

    public bool IsSignalForm_HWMinus_Enabled
    {
      get
      {
        return _isSignalForm_HWMinus_Enabled;
      }
      set
      {
        if (_isSignalForm_HWMinus_Enabled != value)
        {
          _isSignalForm_HWMinus_Enabled = value;
          OnPropertyChanged(nameof(IsSignalForm_HWMinus_Enabled));
        }
      }
    }

    /// <summary>
    /// Same pattern as AC plus, with halfwave plus chosen.
    /// </summary>
    public bool IsSignalForm_HWPlus_Selected
    {
      get
      {
        return _isSignalForm_HWPlus_Selected;
      }
      set
      {
        if (_isSignalForm_HWPlus_Selected != value)
        {
          _isSignalForm_HWPlus_Selected = value;
          OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));

          if (value)
          {
            _isSignalForm_ACPlus_Selected = false;
            _isSignalForm_ACMinus_Selected = false;
            _isSignalForm_DCPlus_Selected = false;
            _isSignalForm_DCMinus_Selected = false;
            _isSignalForm_HWMinus_Selected = false;

            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

            FilterCurrentFactor();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    public bool IsSignalForm_HWMinus_Selected
    {
      get
      {
        return _isSignalForm_HWMinus_Selected;
      }
      set
      {
        if (_isSignalForm_HWMinus_Selected != value)
        {
          _isSignalForm_HWMinus_Selected = value;
          OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

          if (value)
          {
            _isSignalForm_ACPlus_Selected = false;
            _isSignalForm_ACMinus_Selected = false;
            _isSignalForm_DCPlus_Selected = false;
            _isSignalForm_DCMinus_Selected = false;
            _isSignalForm_HWPlus_Selected = false;

            OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
            OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));

            FilterCurrentFactor();
            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// Unlike the fixed currents, changing Ivar does not clear the typed mA value, so turning Ivar
    /// on keeps any text already there. No filters or range update run, because the range does not
    /// depend on the tripping current.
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
    /// Any change, true or false, empties the typed variable current. The other tripping-current
    /// flags are not cleared by this setter.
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

          ResetNominalTrippingCurrentValueInmA();
        }
      }
    }

    /// <summary>
    /// Same as 10 mA: any change clears the typed variable current.
    /// </summary>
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

    /// <summary>
    /// The setter does not check IsTrippingCurrent_I300mA_Enabled; that flag only changes what the
    /// view offers.
    /// </summary>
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
    /// Written by SetTrippingCurrent300mA from the model's allowed currents for the selected type,
    /// factor and form.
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
    /// Selecting a factor clears the other four and reruns tripping-current filtering and the range
    /// text. FilterCurrentFactor is not called, because the allowed factors depend only on the
    /// signal form.
    /// </summary>
    public bool IsCurrentFactor_x1_Selected
    {
      get
      {
        return _isCurrentFactor_x1_Selected;
      }
      set
      {
        if (_isCurrentFactor_x1_Selected != value)
        {
          _isCurrentFactor_x1_Selected = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x1_Selected));

          if (value)
          {
            _isCurrentFactor_x2_Selected = false;
            _isCurrentFactor_x4_Selected = false;
            _isCurrentFactor_x5_Selected = false;
            _isCurrentFactor_x10_Selected = false;

            OnPropertyChanged(nameof(IsCurrentFactor_x2_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x4_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x5_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x10_Selected));

            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// x2 is the fallback target of FilterCurrentFactor. When it is set from there, this setter
    /// runs FilterTrippingCurrent and the range update for the new factor.
    /// </summary>
    public bool IsCurrentFactor_x2_Selected
    {
      get
      {
        return _isCurrentFactor_x2_Selected;
      }
      set
      {
        if (_isCurrentFactor_x2_Selected != value)
        {
          _isCurrentFactor_x2_Selected = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x2_Selected));

          if (value)
          {
            _isCurrentFactor_x1_Selected = false;
            _isCurrentFactor_x4_Selected = false;
            _isCurrentFactor_x5_Selected = false;
            _isCurrentFactor_x10_Selected = false;

            OnPropertyChanged(nameof(IsCurrentFactor_x1_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x4_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x5_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x10_Selected));

            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    public bool IsCurrentFactor_x4_Selected
    {
      get
      {
        return _isCurrentFactor_x4_Selected;
      }
      set
      {
        if (_isCurrentFactor_x4_Selected != value)
        {
          _isCurrentFactor_x4_Selected = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x4_Selected));

          if (value)
          {
            _isCurrentFactor_x1_Selected = false;
            _isCurrentFactor_x2_Selected = false;
            _isCurrentFactor_x5_Selected = false;
            _isCurrentFactor_x10_Selected = false;

            OnPropertyChanged(nameof(IsCurrentFactor_x1_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x2_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x5_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x10_Selected));

            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    public bool IsCurrentFactor_x5_Selected
    {
      get
      {
        return _isCurrentFactor_x5_Selected;
      }
      set
      {
        if (_isCurrentFactor_x5_Selected != value)
        {
          _isCurrentFactor_x5_Selected = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x5_Selected));

          if (value)
          {
            _isCurrentFactor_x1_Selected = false;
            _isCurrentFactor_x2_Selected = false;
            _isCurrentFactor_x4_Selected = false;
            _isCurrentFactor_x10_Selected = false;

            OnPropertyChanged(nameof(IsCurrentFactor_x1_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x2_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x4_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x10_Selected));

            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    public bool IsCurrentFactor_x10_Selected
    {
      get
      {
        return _isCurrentFactor_x10_Selected;
      }
      set
      {
        if (_isCurrentFactor_x10_Selected != value)
        {
          _isCurrentFactor_x10_Selected = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x10_Selected));

          if (value)
          {
            _isCurrentFactor_x1_Selected = false;
            _isCurrentFactor_x2_Selected = false;
            _isCurrentFactor_x4_Selected = false;
            _isCurrentFactor_x5_Selected = false;

            OnPropertyChanged(nameof(IsCurrentFactor_x1_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x2_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x4_Selected));
            OnPropertyChanged(nameof(IsCurrentFactor_x5_Selected));

            FilterTrippingCurrent();

            SetNominalTrippingCurrentThresholdsText();
          }
        }
      }
    }

    /// <summary>
    /// Written by FilterCurrentFactor from GetCurrentFactorsFor on the selected signal form.
    /// </summary>
    public bool IsCurrentFactor_x1_Enabled
    {
      get
      {
        return _isCurrentFactor_x1_Enabled;
      }
      set
      {
        if (_isCurrentFactor_x1_Enabled != value)
        {
          _isCurrentFactor_x1_Enabled = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x1_Enabled));
        }
      }
    }

    public bool IsCurrentFactor_x2_Enabled
    {
      get
      {
        return _isCurrentFactor_x2_Enabled;
      }
      set
      {
        if (_isCurrentFactor_x2_Enabled != value)
        {
          _isCurrentFactor_x2_Enabled = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x2_Enabled));
        }
      }
    }

    public bool IsCurrentFactor_x4_Enabled
    {
      get
      {
        return _isCurrentFactor_x4_Enabled;
      }
      set
      {
        if (_isCurrentFactor_x4_Enabled != value)
        {
          _isCurrentFactor_x4_Enabled = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x4_Enabled));
        }
      }
    }

    public bool IsCurrentFactor_x5_Enabled
    {
      get
      {
        return _isCurrentFactor_x5_Enabled;
      }
      set
      {
        if (_isCurrentFactor_x5_Enabled != value)
        {
          _isCurrentFactor_x5_Enabled = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x5_Enabled));
        }
      }
    }

    public bool IsCurrentFactor_x10_Enabled
    {
      get
      {
        return _isCurrentFactor_x10_Enabled;
      }
      set
      {
        if (_isCurrentFactor_x10_Enabled != value)
        {
          _isCurrentFactor_x10_Enabled = value;
          OnPropertyChanged(nameof(IsCurrentFactor_x10_Enabled));
        }
      }
    }




    /// <summary>
    /// Validation runs first, so a bad variable current throws before any group getter. After that,
    /// each group getter throws the same exception type if its group has no selection. The held
    /// model is not changed.
    /// </summary>
    public override RCDPulse ToModel()
    {
      Validate();

      return GetModelFromProperties();
    }

    #region ViewModel to Model


    private void Validate()
    {
      ValidateNominalTrippingCurrentValueInmA();
    }

    /// <summary>
    /// With a fixed current selected, the typed text is ignored and GetVariableCurrentInA yields
    /// Nothing.
    /// </summary>
    private void ValidateNominalTrippingCurrentValueInmA()
    {
      if (IsTrippingCurrent_Ivar_Selected && NominalTrippingCurrentValueInmAIsInvalid())
      {
        // The message is built from the format resource with the field name and the test name; the
        // SingleTestType identifies the test for the catcher.
        throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDPulse), SingleTestType.RCDPulse);
      }
    }

    /// <summary>
    /// Invalid when FieldValidator reports that the text is not a positive integer, or that it is
    /// an integer outside the current min and max in mA. For example, with a range of 6 to 500, a
    /// text of abc fails the first check.
    /// </summary>
    private bool NominalTrippingCurrentValueInmAIsInvalid()
    {
      return FieldValidator.InputIsNotAPositiveInteger(NominalTrippingCurrentValueInmA) ||
             FieldValidator.InputIsIntegerAndOutOfRange(NominalTrippingCurrentValueInmA, NominalTrippingCurrentThresholdMinInmA, NominalTrippingCurrentThresholdMaxInmA);
    }



    /// <summary>
    /// Arguments follow the RCDPulse constructor order: factor, form, tripping current, variable
    /// current, type, delay, limit. Each getter throws if its group has nothing selected, so a
    /// model is only built when all six groups have a choice.
    /// </summary>
    private RCDPulse GetModelFromProperties()
    {
      return new RCDPulse(GetCurrentFactor(),
                          GetSignalForm(),
                          GetSelectedTrippingCurrent(),
                          GetVariableCurrentInA(),
                          GetRcdType(),
                          GetRcdTimeDelay(),
                          GetFaultVoltageLimit());
    }

    /// <summary>
    /// The first true flag wins in x1, x2, x4, x5, x10 order. The filters also call this method, so
    /// an empty factor group makes filtering throw as well.
    /// </summary>
    private CurrentFactor GetCurrentFactor()
    {
      if (_isCurrentFactor_x1_Selected) return CurrentFactor.x1;
      if (_isCurrentFactor_x2_Selected) return CurrentFactor.x2;
      if (_isCurrentFactor_x4_Selected) return CurrentFactor.x4;
      if (_isCurrentFactor_x5_Selected) return CurrentFactor.x5;
      if (_isCurrentFactor_x10_Selected) return CurrentFactor.x10;

      throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.CurrentFactor, Resources.RCDPulse), SingleTestType.RCDPulse);
    }

    /// <summary>
    /// AC plus maps to ACPlusMinus and AC minus to ACMinusPlus. The filters call this too, so an
    /// empty form group makes filtering throw.
    /// </summary>
    private SignalForm GetSignalForm()
    {
      if (_isSignalForm_ACPlus_Selected) return SignalForm.ACPlusMinus;
      if (_isSignalForm_ACMinus_Selected) return SignalForm.ACMinusPlus;
      if (_isSignalForm_DCPlus_Selected) return SignalForm.DCPlus;
      if (_isSignalForm_DCMinus_Selected) return SignalForm.DCMinus;
      if (_isSignalForm_HWPlus_Selected) return SignalForm.HalfwavePlus;
      if (_isSignalForm_HWMinus_Selected) return SignalForm.HalfwaveMinus;

      throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.CurrentWaveform, Resources.RCDPulse), SingleTestType.RCDPulse);
    }

    /// <summary>
    /// Ivar is checked first, so it wins if a fixed-current flag is also true; it maps to
    /// UserDefined and pairs with GetVariableCurrentInA.
    /// </summary>
    private RCDTrippingCurrent GetSelectedTrippingCurrent()
    {
      if (IsTrippingCurrent_Ivar_Selected) return RCDTrippingCurrent.UserDefined;
      if (IsTrippingCurrent_I10mA_Selected) return RCDTrippingCurrent._10mA;
      if (IsTrippingCurrent_I30mA_Selected) return RCDTrippingCurrent._30mA;
      if (IsTrippingCurrent_I100mA_Selected) return RCDTrippingCurrent._100mA;
      if (IsTrippingCurrent_I300mA_Selected) return RCDTrippingCurrent._300mA;
      if (IsTrippingCurrent_I500mA_Selected) return RCDTrippingCurrent._500mA;
      if (IsTrippingCurrent_I1A_Selected) return RCDTrippingCurrent._1000mA;

      throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.NominalTrippingCurrent, Resources.RCDPulse), SingleTestType.RCDPulse);
    }

    /// <summary>
    /// Converts the typed mA to amperes only when Ivar is selected. Example: a text of 30 gives 30
    /// / 1000.0 = 0.03 A. ToModel runs Validate first, so for Ivar the text has already passed the
    /// integer and range checks.
    /// </summary>
    private Maybe<double> GetVariableCurrentInA()
    {
      if (IsTrippingCurrent_Ivar_Selected)
      {
        return Maybe<double>.From(NominalTrippingCurrentValueInmA.ToInt() / 1000.0);
      }

      return Maybe<double>.Nothing;
    }

    /// <summary>
    /// Prefers A, then AC, then B; used by the filters and the range getters as well as ToModel.
    /// </summary>
    private RcdType GetRcdType()
    {
      if (IsRCDType_A_Selected) return RcdType.A;
      if (IsRCDType_AC_Selected) return RcdType.AC;
      if (IsRCDType_B_Selected) return RcdType.B;

      throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.RCDType, Resources.RCDPulse), SingleTestType.RCDPulse);
    }

    /// <summary>
    /// S wins over G if both are true; with neither true, this throws.
    /// </summary>
    private RcdTimeDelay GetRcdTimeDelay()
    {
      if (IsRCDDelay_S_Selected) return RcdTimeDelay.S;
      if (IsRCDDelay_G_Selected) return RcdTimeDelay.G;

      throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.RCDDelay, Resources.RCDPulse), SingleTestType.RCDPulse);
    }

    /// <summary>
    /// The first true flag wins in 25 V, 50 V, 65 V order.
    /// </summary>
    private FaultVoltageLimit GetFaultVoltageLimit()
    {
      if (IsFaultVoltageLimit_25V_Selected) return FaultVoltageLimit._25V;
      if (IsFaultVoltageLimit_50V_Selected) return FaultVoltageLimit._50V;
      if (IsFaultVoltageLimit_65V_Selected) return FaultVoltageLimit._65V;

      throw new InvalidSingleTestTypeInputException(string.Format(Resources.InvalidFieldInSingleTest, Resources.FaultVoltage, Resources.RCDPulse), SingleTestType.RCDPulse);
    }

    #endregion ViewModel to Model




    /// <summary>
    /// Loads every group from the held model. Groups whose setters have side effects (type, form,
    /// factor) are written through fields with manual notifications. Their setters would call the
    /// filters, which read all three groups through the Get methods, and on a fresh instance the
    /// factor flags are all false, so GetCurrentFactor would throw. The filters run once at the
    /// end, after every group is loaded.
    /// </summary>
    public override void ResetProperties()
    {
      // Delay flags have no side effects, so the setters are used; the flag matching the model's
      // delay ends true and the other false.
      IsRCDDelay_S_Selected = rCDPulse.RcdTimeDelay == RcdTimeDelay.S;
      IsRCDDelay_G_Selected = rCDPulse.RcdTimeDelay == RcdTimeDelay.G;

      _isRCDType_A_Selected = rCDPulse.RcdType == RcdType.A;
      _isRCDType_AC_Selected = rCDPulse.RcdType == RcdType.AC;
      _isRCDType_B_Selected = rCDPulse.RcdType == RcdType.B;
      OnPropertyChanged(nameof(IsRCDType_A_Selected));
      OnPropertyChanged(nameof(IsRCDType_AC_Selected));
      OnPropertyChanged(nameof(IsRCDType_B_Selected));

      IsFaultVoltageLimit_25V_Selected = rCDPulse.FaultVoltageLimit == FaultVoltageLimit._25V;
      IsFaultVoltageLimit_50V_Selected = rCDPulse.FaultVoltageLimit == FaultVoltageLimit._50V;
      IsFaultVoltageLimit_65V_Selected = rCDPulse.FaultVoltageLimit == FaultVoltageLimit._65V;

      _isSignalForm_ACPlus_Selected = rCDPulse.SignalForm == SignalForm.ACPlusMinus;
      _isSignalForm_ACMinus_Selected = rCDPulse.SignalForm == SignalForm.ACMinusPlus;
      _isSignalForm_DCPlus_Selected = rCDPulse.SignalForm == SignalForm.DCPlus;
      _isSignalForm_DCMinus_Selected = rCDPulse.SignalForm == SignalForm.DCMinus;
      _isSignalForm_HWPlus_Selected = rCDPulse.SignalForm == SignalForm.HalfwavePlus;
      _isSignalForm_HWMinus_Selected = rCDPulse.SignalForm == SignalForm.HalfwaveMinus;
      OnPropertyChanged(nameof(IsSignalForm_ACPlus_Selected));
      OnPropertyChanged(nameof(IsSignalForm_ACMinus_Selected));
      OnPropertyChanged(nameof(IsSignalForm_DCPlus_Selected));
      OnPropertyChanged(nameof(IsSignalForm_DCMinus_Selected));
      OnPropertyChanged(nameof(IsSignalForm_HWPlus_Selected));
      OnPropertyChanged(nameof(IsSignalForm_HWMinus_Selected));

      // These go through the setters. A change on any fixed current clears
      // NominalTrippingCurrentValueInmA, so the stored variable current is set after them.
      IsTrippingCurrent_Ivar_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
      IsTrippingCurrent_I10mA_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent._10mA;
      IsTrippingCurrent_I30mA_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent._30mA;
      IsTrippingCurrent_I100mA_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent._100mA;
      IsTrippingCurrent_I300mA_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent._300mA;
      IsTrippingCurrent_I500mA_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent._500mA;
      IsTrippingCurrent_I1A_Selected = rCDPulse.SelectedTrippingCurrent == RCDTrippingCurrent._1000mA;
      NominalTrippingCurrentValueInmA = GetNominalTrippingCurrentValueInmA();

      _isCurrentFactor_x1_Selected = rCDPulse.CurrentFactor == CurrentFactor.x1;
      _isCurrentFactor_x2_Selected = rCDPulse.CurrentFactor == CurrentFactor.x2;
      _isCurrentFactor_x4_Selected = rCDPulse.CurrentFactor == CurrentFactor.x4;
      _isCurrentFactor_x5_Selected = rCDPulse.CurrentFactor == CurrentFactor.x5;
      _isCurrentFactor_x10_Selected = rCDPulse.CurrentFactor == CurrentFactor.x10;
      OnPropertyChanged(nameof(IsCurrentFactor_x1_Selected));
      OnPropertyChanged(nameof(IsCurrentFactor_x2_Selected));
      OnPropertyChanged(nameof(IsCurrentFactor_x4_Selected));
      OnPropertyChanged(nameof(IsCurrentFactor_x5_Selected));
      OnPropertyChanged(nameof(IsCurrentFactor_x10_Selected));

      // The filters run in dependency order: allowed forms from the type, allowed factors from the
      // form, then allowed tripping currents from all three. A fallback inside one filter goes
      // through the setters and refilters what depends on it.
      FilterSignalForm();
      FilterCurrentFactor();
      FilterTrippingCurrent();

      // The range text comes last, so it reflects any fallback the filters made.
      SetNominalTrippingCurrentThresholdsText();
    }

    /// <summary>
    /// Converts the model's amperes to whole mA with a truncating cast, so 0.5 A gives 500. Returns
    /// empty text when the model holds no variable current.
    /// </summary>
    private string GetNominalTrippingCurrentValueInmA()
    {
      if (rCDPulse.VariableCurrent.HasValue)
      {
        return ((int)(rCDPulse.VariableCurrent.Value * 1000)).ToString();
      }

      return string.Empty;
    }

    /// <summary>
    /// Goes through the property so the cleared text is announced to the view.
    /// </summary>
    private void ResetNominalTrippingCurrentValueInmA()
    {
      NominalTrippingCurrentValueInmA = string.Empty;
    }

    /// <summary>
    /// Enables the DC and halfwave forms according to the model's list for the selected type. A
    /// selected form that is now disabled is replaced by AC plus through its setter, which clears
    /// the others and refilters factors, tripping currents and range. After one replacement the
    /// remaining checks find nothing selected.
    /// </summary>
    private void FilterSignalForm()
    {
      RcdType rcdType = GetRcdType();
      var allowedSignalForms = rCDPulse.GetSignalFormsFor(rcdType);

      IsSignalForm_DCPlus_Enabled = allowedSignalForms.Contains(SignalForm.DCPlus);
      IsSignalForm_DCMinus_Enabled = allowedSignalForms.Contains(SignalForm.DCMinus);
      IsSignalForm_HWPlus_Enabled = allowedSignalForms.Contains(SignalForm.HalfwavePlus);
      IsSignalForm_HWMinus_Enabled = allowedSignalForms.Contains(SignalForm.HalfwaveMinus);

      if (!IsSignalForm_DCPlus_Enabled && IsSignalForm_DCPlus_Selected)
      {
        IsSignalForm_ACPlus_Selected = true;
      }

      if (!IsSignalForm_DCMinus_Enabled && IsSignalForm_DCMinus_Selected)
      {
        IsSignalForm_ACPlus_Selected = true;
      }

      if (!IsSignalForm_HWPlus_Enabled && IsSignalForm_HWPlus_Selected)
      {
        IsSignalForm_ACPlus_Selected = true;
      }

      if (!IsSignalForm_HWMinus_Enabled && IsSignalForm_HWMinus_Selected)
      {
        IsSignalForm_ACPlus_Selected = true;
      }
    }

    /// <summary>
    /// Enables each factor according to the model's list for the selected form. A disabled x1, x4,
    /// x5 or x10 selection falls back to x2 through its setter, which refilters tripping currents
    /// and the range.
    /// </summary>
    private void FilterCurrentFactor()
    {
      SignalForm signalForm = GetSignalForm();
      var allowedCurrentFactors = rCDPulse.GetCurrentFactorsFor(signalForm);

      IsCurrentFactor_x1_Enabled = allowedCurrentFactors.Contains(CurrentFactor.x1);
      IsCurrentFactor_x2_Enabled = allowedCurrentFactors.Contains(CurrentFactor.x2);
      IsCurrentFactor_x4_Enabled = allowedCurrentFactors.Contains(CurrentFactor.x4);
      IsCurrentFactor_x5_Enabled = allowedCurrentFactors.Contains(CurrentFactor.x5);
      IsCurrentFactor_x10_Enabled = allowedCurrentFactors.Contains(CurrentFactor.x10);

      if (!IsCurrentFactor_x1_Enabled && IsCurrentFactor_x1_Selected)
      {
        IsCurrentFactor_x2_Selected = true;
      }

      if (!IsCurrentFactor_x4_Enabled && IsCurrentFactor_x4_Selected)
      {
        IsCurrentFactor_x2_Selected = true;
      }

      if (!IsCurrentFactor_x5_Enabled && IsCurrentFactor_x5_Selected)
      {
        IsCurrentFactor_x2_Selected = true;
      }

      if (!IsCurrentFactor_x10_Enabled && IsCurrentFactor_x10_Selected)
      {
        IsCurrentFactor_x2_Selected = true;
      }
    }

    /// <summary>
    /// Reads all three groups, so it throws if type, factor or form has nothing selected. Only the
    /// 300 mA, 500 mA and 1 A buttons can be disabled; 10, 30 and 100 mA and Ivar are left as they
    /// are.
    /// </summary>
    private void FilterTrippingCurrent()
    {
      RcdType rcdType = GetRcdType();
      CurrentFactor currentFactor = GetCurrentFactor();
      SignalForm signalForm = GetSignalForm();
      // The allowed list is checked with LINQ Contains once per button.
      var allowedTrippingCurrents = rCDPulse.GetTrippingCurrentsFor(rcdType, currentFactor, signalForm);

      SetTrippingCurrent300mA(allowedTrippingCurrents);
      SetTrippingCurrent500mA(allowedTrippingCurrents);
      SetTrippingCurrent1A(allowedTrippingCurrents);
    }

    /// <summary>
    /// When 300 mA is allowed, only the button is enabled. Otherwise, if 300 mA is selected, 10 mA
    /// is set, and that setter empties the typed variable current if the flag changes. The button
    /// is disabled after that.
    /// </summary>
    private void SetTrippingCurrent300mA(System.Collections.Generic.IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
    {
      if (allowedTrippingCurrents.Contains(RCDTrippingCurrent._300mA))
      {
        IsTrippingCurrent_I300mA_Enabled = true;
      }
      else
      {
        if (IsTrippingCurrent_I300mA_Selected)
        {
          IsTrippingCurrent_I10mA_Selected = true;
        }

        IsTrippingCurrent_I300mA_Enabled = false;
      }
    }

    /// <summary>
    /// Same rule for 500 mA.
    /// </summary>
    private void SetTrippingCurrent500mA(System.Collections.Generic.IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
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

    /// <summary>
    /// Same rule for 1 A, checked against RCDTrippingCurrent._1000mA.
    /// </summary>
    private void SetTrippingCurrent1A(System.Collections.Generic.IEnumerable<RCDTrippingCurrent> allowedTrippingCurrents)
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
    /// Reads the range from the model for the selected type, factor and form, stores it in mA, and
    /// formats the display text. The last line re-raises the change event for the typed value even
    /// though it did not change, so bindings re-read it against the new range.
    /// </summary>
    private void SetNominalTrippingCurrentThresholdsText()
    {
      int thresholdMin = GetNominalTrippingCurrentThresholdMinInmA();
      int thresholdMax = GetNominalTrippingCurrentThresholdMaxInmA();

      NominalTrippingCurrentThresholdMinInmA = thresholdMin;
      NominalTrippingCurrentThresholdMaxInmA = thresholdMax;

      // The resource pattern receives min, max and the mA unit as format arguments 0, 1 and 2.
      NominalTrippingCurrentThresholdsText = string.Format(Resources.BetweenXandYWithUnitAndBrackets,
                                                           NominalTrippingCurrentThresholdMinInmA,
                                                           NominalTrippingCurrentThresholdMaxInmA,
                                                           Resources.MilliAmpereAbbreviation);

      OnPropertyChanged(nameof(NominalTrippingCurrentValueInmA));
    }

    /// <summary>
    /// Converts the model's ampere bound to mA with a truncating cast: 0.5 A gives 500. For
    /// positive bounds that are not whole mA the fraction is dropped, so the stored minimum can be
    /// lower than the model's.
    /// </summary>
    private int GetNominalTrippingCurrentThresholdMinInmA()
    {
      RcdType rcdType = GetRcdType();
      CurrentFactor currentFactor = GetCurrentFactor();
      SignalForm signalForm = GetSignalForm();

      return (int)(rCDPulse.GetVariableCurrentThresholdMinFor(rcdType, currentFactor, signalForm) * 1000.0);
    }

    /// <summary>
    /// Same conversion for the upper bound; truncation can put it below the model's value, for
    /// example 0.0055 A becomes 5 mA.
    /// </summary>
    private int GetNominalTrippingCurrentThresholdMaxInmA()
    {
      RcdType rcdType = GetRcdType();
      CurrentFactor currentFactor = GetCurrentFactor();
      SignalForm signalForm = GetSignalForm();

      return (int)(rCDPulse.GetVariableCurrentThresholdMaxFor(rcdType, currentFactor, signalForm) * 1000.0);
    }




    /// <summary>
    /// Replaces the model and reloads every flag, the typed value and the filters from it. Unlike
    /// the constructor, there is no null check here, so a null argument surfaces as an exception
    /// from the first model read in ResetProperties.
    /// </summary>
    public override void UpdateWith(RCDPulse rCDPulse)
    {
      this.rCDPulse = rCDPulse;

      ResetProperties();
    }
  }
}

/*
 * Turns one stored power-and-leakage measurement into display rows. The constructor pulls the
 * typed result and its settings out of the measure result. Results lists ten measured values in a
 * fixed order, with at most one row highlighted. Settings lists the configured limits and options,
 * adding some rows only when their setting is active. Each row pairs a localized label from
 * Resources with a formatted value, and both collections are rebuilt from the two readonly fields
 * on every read.
 */
using Common;
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels;

public class PowerAndLeakageResultViewModel : SingleTestResultViewModel
{
    #region —[ Initialization

    /// <summary>
    /// Typed result captured once in the constructor; every Results row reads its value and the
    /// highlight name from it.
    /// </summary>
    private readonly PowerAndLeakageResult powerAndLeakageResult;
    /// <summary>
    /// Test configuration carried by the result itself; Settings reads every row and both
    /// conditional branches from it.
    /// </summary>
    private readonly PowerAndLeakage settings;

    public PowerAndLeakageResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
        : base(measureResult, dateTimeHumanizer)
    {
        // Uses MeasureResult, which the base constructor has already received, to extract the
        // power-and-leakage result; Name and settings below both depend on this assignment.
        this.powerAndLeakageResult = MeasureResult.GetResult<PowerAndLeakageResult>();
        this.Name = powerAndLeakageResult.Name;
        this.settings = powerAndLeakageResult.Settings;
    }

    #endregion

    #region —[ View specific code ]—

    /// <summary>
    /// Expression-bodied, so a fresh array of ten rows is built on each read; the array order is
    /// the display order.
    /// </summary>
    protected override IEnumerable<ResultItem> Results => new ResultItem[]
    {
        GetDifferentialCurrent(),
        GetApparentPower(),
        GetActivePower(),
        GetTotalHarmonicDistortionCurrent(),
        GetTotalHarmonicDistortionVoltage(),
        GetTouchCurrent(),
        GetCurrent(),
        GetPowerFactor(),
        GetFrequency(),
        GetElapsedTime()
    };

    public override IEnumerable<KeyValuePair<string, string>> Settings
    {
        get
        {
            // The fixed rows come first and the optional ones are appended after them, so a
            // duration row, when shown, sits directly after the stop criterion.
            var list = new List<KeyValuePair<string, string>>()
            {
                GetLowLimitIntensity(),
                GetHighLimitIntensity(),
                GetLowLimitDifferentialCurrent(),
                GetHighLimitDifferentialCurrent(),
                GetLowLimitActivePower(),
                GetHighLimitActivePower(),
                GetLowLimitApparentPower(),
                GetHighLimitApparentPower(),
                GetContactCurrentEN60990(),
                GetStopCriterion()
            };

            // A duration only applies to a timer stop, so other stop criteria get no duration row.
            if (settings.StopCriterionType == StopCriterionType.Timer)
                list.Add(GetDuration());

            // Always shown, after the optional duration, whether inversion is on or off.
            list.Add(GetLN_Inversion());

            // The delay row is added only when inversion is enabled. For example, a timer stop
            // with inversion on gives 10 + 1 + 1 + 1 = 13 rows, while another criterion with
            // inversion off gives 10 + 1 = 11.
            if (settings.LN_Inversion)
                list.Add(GetDelay());

            return list;
        }
    }

    private ResultItem GetDifferentialCurrent()
    {
        var name = Resources.DifferentialCurrent;
        var value = Humanize(powerAndLeakageResult.DifferentialCurrentInAmpere, Resources.AmpereSymbolUpperCase);
        // The highlight comes from comparing the property name stored on the result with nameof,
        // so at most one row in Results can match, and a name matching no row highlights nothing.
        // Renaming a result property changes this string as well, so the stored name must use the
        // same spelling.
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.DifferentialCurrentInAmpere);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetApparentPower()
    {
        var name = Resources.ApparentPower;
        var value = Humanize(powerAndLeakageResult.ApparentPowerInVoltAmpere, Resources.VoltAmpereSymbolUpperCase);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.ApparentPowerInVoltAmpere);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetActivePower()
    {
        var name = Resources.ActivePower;
        var value = Humanize(powerAndLeakageResult.ActivePowerInWatt, Resources.PowerSymbolUpperCase);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.ActivePowerInWatt);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetTotalHarmonicDistortionCurrent()
    {
        var name = Resources.TotalHarmonicDistortionCurrent;
        // The percent sign is a literal rather than a Resources entry, so it is the same in every
        // language.
        var value = Humanize(powerAndLeakageResult.TotalHarmonicDistortionCurrent, "%");
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.TotalHarmonicDistortionCurrent);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetTotalHarmonicDistortionVoltage()
    {
        var name = Resources.TotalHarmonicDistortionVoltage;
        var value = Humanize(powerAndLeakageResult.TotalHarmonicDistortionVoltage, "%");
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.TotalHarmonicDistortionVoltage);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetTouchCurrent()
    {
        var name = Resources.TouchCurrent;
        var value = Humanize(powerAndLeakageResult.TouchCurrentInAmpere, Resources.AmpereSymbolUpperCase);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.TouchCurrentInAmpere);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetCurrent()
    {
        var name = Resources.Current;
        var value = Humanize(powerAndLeakageResult.CurrentInAmpere, Resources.AmpereSymbolUpperCase);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.CurrentInAmpere);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetPowerFactor()
    {
        var name = Resources.PowerFactor;
        // No unit is passed here, since a power factor is a plain ratio.
        var value = Humanize(powerAndLeakageResult.PowerFactor);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.PowerFactor);
        return new ResultItem(name, value, highlighted);
    }

    /// <summary>
    /// Formats a present value with at most two decimals in the current culture. For example, 0.956
    /// gives "0.96", 1 gives "1" and -0.5 gives "-0.5". The value -0.001 rounds to zero and is
    /// printed from the positive section as "0". A missing value yields the localized undefined
    /// text instead of a number.
    /// </summary>
    private string Humanize(Maybe<double> powerFactor)
    {
        if (powerFactor.HasValue)
            return powerFactor.Value.ToString("0.##;-0.##");

        return Resources.UndefinedResult;
    }

    private ResultItem GetFrequency()
    {
        var name = Resources.Frequency;
        var value = Humanize(powerAndLeakageResult.FrequencyInHertz, Resources.HertzSymbolUpperCase);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.FrequencyInHertz);
        return new ResultItem(name, value, highlighted);
    }

    private ResultItem GetElapsedTime()
    {
        var name = Resources.ElapsedTime;
        var value = Humanize(powerAndLeakageResult.ElapsedTime);
        var highlighted = powerAndLeakageResult.HighlightedPropertyName == nameof(PowerAndLeakageResult.ElapsedTime);
        return new ResultItem(name, value, highlighted);
    }

    #endregion

    #region —[ Helpers ]—

    private KeyValuePair<string, string> GetLowLimitIntensity()
        => new(Resources.LowLimitIntensity, Humanize(settings.CurrentLimitLow, Resources.AmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitIntensity()
        => new(Resources.HighLimitIntensity, Humanize(settings.CurrentLimitHigh, Resources.AmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetLowLimitDifferentialCurrent()
        => new(Resources.LowLimitDifferentialCurrent, Humanize(settings.CurrentLimitDiffLow, Resources.AmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitDifferentialCurrent()
        => new(Resources.HighLimitDifferentialCurrent, Humanize(settings.CurrentLimitDiffHigh, Resources.AmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetLowLimitActivePower()
        => new(Resources.LowLimitActivePower, Humanize(settings.ActivePowerThresholdLowInW, Resources.PowerSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitActivePower()
        => new(Resources.HighLimitActivePower, Humanize(settings.ActivePowerThresholdHighInW, Resources.PowerSymbolUpperCase));

    private KeyValuePair<string, string> GetLowLimitApparentPower()
        => new(Resources.LowLimitApparentPower, Humanize(settings.ApparentPowerThresholdLowInVA, Resources.VoltAmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitApparentPower()
        => new(Resources.HighLimitApparentPower, Humanize(settings.ApparentPowerThresholdHighInVA, Resources.VoltAmpereSymbolUpperCase));

    /// <summary>
    /// The configured standard is shown under the contact-current label, formatted by the Humanize
    /// overload for its type.
    /// </summary>
    private KeyValuePair<string, string> GetContactCurrentEN60990()
        => new(Resources.ContactCurrentEN60990, Humanize(settings.Standard));

    private KeyValuePair<string, string> GetLN_Inversion()
    {
        // Shown as localized enabled or disabled text rather than the raw boolean.
        var value = settings.LN_Inversion ? Resources.Enabled : Resources.Disabled;
        return new(Resources.LN_Inversion, value);
    }

    /// <summary>
    /// Only reached when inversion is enabled, from the Settings getter.
    /// </summary>
    private KeyValuePair<string, string> GetDelay()
        => new(Resources.Delay, Humanize(settings.Delay));

    private KeyValuePair<string, string> GetStopCriterion()
        => new(Resources.StopCriterion, Humanize(settings.StopCriterionType));

    /// <summary>
    /// Only reached for a timer stop criterion, from the Settings getter.
    /// </summary>
    private KeyValuePair<string, string> GetDuration()
        => new(Resources.Duration, Humanize(settings.StopCriterionDuration));

    #endregion
}

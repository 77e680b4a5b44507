/*
 * Turns one stored power-socket measurement into display rows. The constructor extracts the typed
 * result and the settings it carries. Results lists ten measured values, with apparent power
 * always highlighted. Settings lists the current, active-power and apparent-power limits and the
 * stop criterion, plus a duration for a timer stop. Labels come from Resources, values are
 * formatted from the captured fields, and both collections are rebuilt on every read.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels;

public class PowerSocketResultViewModel : SingleTestResultViewModel
{
    #region —[ Initialization

    /// <summary>
    /// Set once in the constructor; all measured values in Results are read from it.
    /// </summary>
    private readonly PowerSocketResult powerSocketResult;
    /// <summary>
    /// Configuration carried on the result; it drives every Settings row and decides whether a
    /// duration row appears.
    /// </summary>
    private readonly PowerSocket settings;

    public PowerSocketResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
        : base(measureResult, dateTimeHumanizer)
    {
        // Depends on the MeasureResult handed to the base constructor; Name and settings are both
        // taken from the extracted result.
        this.powerSocketResult = MeasureResult.GetResult<PowerSocketResult>();
        this.Name = powerSocketResult.Name;
        this.settings = powerSocketResult.Settings;
    }

    #endregion

    #region —[ View specific code ]—

    /// <summary>
    /// Rebuilt on each access; the array order is the order the rows are displayed in.
    /// </summary>
    protected override IEnumerable<ResultItem> Results => new ResultItem[]
    {
        GetApparentPower(),
        GetActivePower(),
        GetCurrent(),
        GetVoltageLineNeutral(),
        GetFrequency(),
        GetPowerFactor(),
        GetCosineOfPhaseShift(),
        GetTotalHarmonicDistortionVoltage(),
        GetTotalHarmonicDistortionCurrent(),
        GetElapsedTime()
    };

    public override IEnumerable<KeyValuePair<string, string>> Settings
    {
        get
        {
            // Seven fixed rows; an optional duration is appended after the stop criterion.
            var list = new List<KeyValuePair<string, string>>()
            {
                GetLowLimitIntensity(),
                GetHighLimitIntensity(),
                GetLowLimitActivePower(),
                GetHighLimitActivePower(),
                GetLowLimitApparentPower(),
                GetHighLimitApparentPower(),
                GetStopCriterion()
            };

            // Only a timer stop has a duration, so the list holds eight rows for a timer and seven
            // otherwise.
            if (settings.StopCriterionType == StopCriterionType.Timer)
                list.Add(GetDuration());

            return list;
        }
    }

    private ResultItem GetApparentPower()
    {
        var value = Humanize(powerSocketResult.ApparentPowerInVoltAmpere, Resources.VoltAmpereSymbolUpperCase);
        // Always highlighted, regardless of the measured values; every other row passes false.
        return new ResultItem(Resources.ApparentPower, value, IsHighlighted: true);
    }

    private ResultItem GetActivePower()
    {
        var value = Humanize(powerSocketResult.ActivePowerInWatt, Resources.PowerSymbolUpperCase);
        return new ResultItem(Resources.ActivePower, value, false);
    }

    private ResultItem GetCurrent()
    {
        var value = Humanize(powerSocketResult.CurrentInAmpere, Resources.AmpereSymbolUpperCase);
        return new ResultItem(Resources.Current, value, false);
    }

    private ResultItem GetVoltageLineNeutral()
    {
        var value = Humanize(powerSocketResult.VoltageLineNeutralInVolt, Resources.VoltSymbolUpperCase);
        return new ResultItem(Resources.VoltageLineNeutral, value, false);
    }

    private ResultItem GetFrequency()
    {
        var value = Humanize(powerSocketResult.FrequencyInHertz, Resources.HertzSymbolUpperCase);
        return new ResultItem(Resources.Frequency, value, false);
    }

    private ResultItem GetPowerFactor()
    {
        // Plain ToString with no format, so the double's default string form is shown, for example
        // "0.956". A missing value shows the localized undefined text.
        var value = powerSocketResult.PowerFactor.HasValue ? powerSocketResult.PowerFactor.Value.ToString() : Resources.UndefinedResult;
        return new ResultItem(Resources.PowerFactor, value, false);
    }

    private ResultItem GetCosineOfPhaseShift()
    {
        // Same handling as the power factor: the default string when present, the undefined text
        // when absent.
        var value = powerSocketResult.CosineOfPhaseShift.HasValue ? powerSocketResult.CosineOfPhaseShift.Value.ToString() : Resources.UndefinedResult;
        return new ResultItem(Resources.CosineOfPhaseShift, value, false);
    }

    private ResultItem GetTotalHarmonicDistortionVoltage()
    {
        // The percent sign is a literal, not localized.
        var value = Humanize(powerSocketResult.TotalHarmonicDistortionVoltage, "%");
        return new ResultItem(Resources.TotalHarmonicDistortionVoltage, value, false);
    }

    private ResultItem GetTotalHarmonicDistortionCurrent()
    {
        var value = Humanize(powerSocketResult.TotalHarmonicDistortionCurrent, "%");
        return new ResultItem(Resources.TotalHarmonicDistortionCurrent, value, false);
    }

    private ResultItem GetElapsedTime()
    {
        var value = Humanize(powerSocketResult.ElapsedTime);
        return new ResultItem(Resources.ElapsedTime, value, false);
    }

    #endregion

    #region —[ Helpers ]—

    private KeyValuePair<string, string> GetLowLimitIntensity()
        => new(Resources.LowLimitIntensity, Humanize(settings.CurrentLimitLow, Resources.AmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitIntensity()
        => new(Resources.HighLimitIntensity, Humanize(settings.CurrentLimitHigh, Resources.AmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetLowLimitActivePower()
        => new(Resources.LowLimitActivePower, Humanize(settings.ActivePowerThresholdLowInW, Resources.PowerSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitActivePower()
        => new(Resources.HighLimitActivePower, Humanize(settings.ActivePowerThresholdHighInW, Resources.PowerSymbolUpperCase));

    private KeyValuePair<string, string> GetLowLimitApparentPower()
        => new(Resources.LowLimitApparentPower, Humanize(settings.ApparentPowerThresholdLowInVA, Resources.VoltAmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetHighLimitApparentPower()
        => new(Resources.HighLimitApparentPower, Humanize(settings.ApparentPowerThresholdHighInVA, Resources.VoltAmpereSymbolUpperCase));

    private KeyValuePair<string, string> GetStopCriterion()
        => new(Resources.StopCriterion, Humanize(settings.StopCriterionType));

    /// <summary>
    /// Reached only when the stop criterion is a timer, from the Settings getter.
    /// </summary>
    private KeyValuePair<string, string> GetDuration()
        => new(Resources.Duration, Humanize(settings.StopCriterionDuration));

    #endregion
}

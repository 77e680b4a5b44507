/*
 * Turns one stored power-clamp measurement into display rows. The constructor extracts the typed
 * result and its settings from the measure result. Results then yields ten measured values, with
 * apparent power always the highlighted row. Settings yields the electrical network, the current
 * and power limits and the stop criterion. Each row pairs a localized label from Resources with a
 * formatted value, and both collections are rebuilt from the captured fields on every read.
 */
using Domain.Application.Humanizers;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels;

public class PowerClampResultViewModel : SingleTestResultViewModel
{
    #region —[ Initialization

    /// <summary>
    /// Captured once in the constructor and read by every Results row.
    /// </summary>
    private readonly PowerClampResult powerClampResult;
    /// <summary>
    /// Configuration stored on the result; it is the source of every Settings row and of the timer
    /// check.
    /// </summary>
    private readonly PowerClamp settings;

    public PowerClampResultViewModel(MeasureResult measureResult, IDateTimeHumanizer dateTimeHumanizer)
        : base(measureResult, dateTimeHumanizer)
    {
        // Relies on the MeasureResult the base constructor received; Name and settings both come
        // from the extracted result.
        this.powerClampResult = MeasureResult.GetResult<PowerClampResult>();
        this.Name = powerClampResult.Name;
        this.settings = powerClampResult.Settings;
    }

    #endregion

    #region —[ View specific code ]—

    /// <summary>
    /// A new array is built on each read; its order is the display order, starting with the one
    /// highlighted row.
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
            // The electrical network leads the list; a duration, when present, is appended right
            // after the stop criterion.
            var list = new List<KeyValuePair<string, string>>()
            {
                GetElectricalNetwork(),
                GetLowLimitIntensity(),
                GetHighLimitIntensity(),
                GetLowLimitActivePower(),
                GetHighLimitActivePower(),
                GetLowLimitApparentPower(),
                GetHighLimitApparentPower(),
                GetStopCriterion()
            };

            // Only a timer stop has a duration to show, so the list has nine rows for a timer and
            // eight otherwise.
            if (settings.StopCriterionType == StopCriterionType.Timer)
                list.Add(GetDuration());

            return list;
        }
    }

    private ResultItem GetApparentPower()
    {
        var value = Humanize(powerClampResult.ApparentPowerInVoltAmpere, Resources.VoltAmpereSymbolUpperCase);
        // The highlight is fixed here rather than taken from the result, so apparent power is
        // highlighted for every power-clamp result.
        return new ResultItem(Resources.ApparentPower, value, IsHighlighted: true);
    }

    private ResultItem GetActivePower()
    {
        var value = Humanize(powerClampResult.ActivePowerInWatt, Resources.PowerSymbolUpperCase);
        return new ResultItem(Resources.ActivePower, value, false);
    }

    private ResultItem GetCurrent()
    {
        var value = Humanize(powerClampResult.CurrentInAmpere, Resources.AmpereSymbolUpperCase);
        return new ResultItem(Resources.Current, value, false);
    }

    private ResultItem GetVoltageLineNeutral()
    {
        var value = Humanize(powerClampResult.VoltageLineNeutralInVolt, Resources.VoltSymbolUpperCase);
        return new ResultItem(Resources.VoltageLineNeutral, value, false);
    }

    private ResultItem GetFrequency()
    {
        var value = Humanize(powerClampResult.FrequencyInHertz, Resources.HertzSymbolUpperCase);
        return new ResultItem(Resources.Frequency, value, false);
    }

    private ResultItem GetPowerFactor()
    {
        // No format string is given, so a value such as 0.956 shows as "0.956" in the current
        // culture rather than being cut to two decimals. A missing value shows the localized
        // undefined text.
        var value = powerClampResult.PowerFactor.HasValue ? powerClampResult.PowerFactor.Value.ToString() : Resources.UndefinedResult;
        return new ResultItem(Resources.PowerFactor, value, false);
    }

    private ResultItem GetCosineOfPhaseShift()
    {
        // Same pattern as the power factor: the default string form when present, the localized
        // undefined text when not.
        var value = powerClampResult.CosineOfPhaseShift.HasValue ? powerClampResult.CosineOfPhaseShift.Value.ToString() : Resources.UndefinedResult;
        return new ResultItem(Resources.CosineOfPhaseShift, value, false);
    }

    private ResultItem GetTotalHarmonicDistortionVoltage()
    {
        // A literal percent sign, identical in every language.
        var value = Humanize(powerClampResult.TotalHarmonicDistortionVoltage, "%");
        return new ResultItem(Resources.TotalHarmonicDistortionVoltage, value, false);
    }

    private ResultItem GetTotalHarmonicDistortionCurrent()
    {
        var value = Humanize(powerClampResult.TotalHarmonicDistortionCurrent, "%");
        return new ResultItem(Resources.TotalHarmonicDistortionCurrent, value, false);
    }

    private ResultItem GetElapsedTime()
    {
        var value = Humanize(powerClampResult.ElapsedTime);
        return new ResultItem(Resources.ElapsedTime, value, false);
    }

    #endregion

    #region —[ Helpers ]—

    /// <summary>
    /// The first settings row, formatted by the Humanize overload for the network's type.
    /// </summary>
    private KeyValuePair<string, string> GetElectricalNetwork()
        => new(Resources.ElectricalNetwork, Humanize(settings.ElectricalNetwork));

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
    /// Only reached for a timer stop criterion, from the Settings getter.
    /// </summary>
    private KeyValuePair<string, string> GetDuration()
        => new(Resources.Duration, Humanize(settings.StopCriterionDuration));

    #endregion
}

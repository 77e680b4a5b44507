/*
 * Converts power-and-leakage test settings between the domain model and a JSON object keyed by
 * labels such as "S Low" or "Stop Criterion". It also builds a stored power-and-leakage result
 * from a JSON record. FillWith writes the thresholds, standard, inversion flag and delay, and adds
 * "Duration" only for a timer stop. TryParsePowerAndLeakage reads the same keys back and is
 * reached through ParsePowerAndLeakage, which wraps it in ParseOrDefault. The result parser reuses
 * that settings parser for its "Settings" block.
 */
using Common;
using Common.Logging;
using Domain.Models.SingleTests;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class PowerAndLeakageExtensions
{
    public static void FillWith(this JsonNode settingsNode, Domain.Models.SingleTests.PowerAndLeakage settings)
    {
        settingsNode["S Low"] = settings.ApparentPowerThresholdLowInVA.ToVoltAmpere();
        settingsNode["S High"] = settings.ApparentPowerThresholdHighInVA.ToVoltAmpere();
        settingsNode["P Low"] = settings.ActivePowerThresholdLowInW.ToWatt();
        settingsNode["P High"] = settings.ActivePowerThresholdHighInW.ToWatt();
        settingsNode["I Low"] = settings.CurrentLimitLow.ToAmpere(5);
        settingsNode["I High"] = settings.CurrentLimitHigh.ToAmpere(5);
        settingsNode["I Diff Low"] = settings.CurrentLimitDiffLow.ToAmpere(5);
        settingsNode["I Diff High"] = settings.CurrentLimitDiffHigh.ToAmpere(5);
        settingsNode["Standard"] = settings.Standard.ToNormalized();
        settingsNode["L-N Inversion"] = settings.LN_Inversion.ToOptionFlag();
        settingsNode["Delay"] = settings.Delay.ToSeconds();
        // The stop criterion text is the enum's ToString name; TryParsePowerAndLeakage reads it
        // back with ParseStopCriterion and branches on Timer in the same way.
        settingsNode["Stop Criterion"] = settings.StopCriterionType.ToString();
        // StopCriterionDuration.Value is read without a check here, so a Timer setting must carry
        // a duration.
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            settingsNode["Duration"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    /// <summary>
    /// Passes the strict parser as a lambda and CreateWithDefaults as the defaults factory to
    /// SettingsExtensions.ParseOrDefault.
    /// </summary>
    public static Domain.Models.SingleTests.PowerAndLeakage ParsePowerAndLeakage(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParsePowerAndLeakage(), Domain.Models.SingleTests.PowerAndLeakage.CreateWithDefaults);

    /// <summary>
    /// Each key is read with node[key].ToString(), so a missing key yields a null node and a
    /// NullReferenceException. The constructor receives the current limits first, then P, then S.
    /// </summary>
    static Domain.Models.SingleTests.PowerAndLeakage TryParsePowerAndLeakage(this JsonNode node)
    {
        var sLow = node["S Low"].ToString().ParseVoltAmpere();
        var sHigh = node["S High"].ToString().ParseVoltAmpere();
        var pLow = node["P Low"].ToString().ParseWatt();
        var pHigh = node["P High"].ToString().ParseWatt();
        var iLow = node["I Low"].ToString().ParseAmpere();
        var iHigh = node["I High"].ToString().ParseAmpere();
        var iDiffLow = node["I Diff Low"].ToString().ParseAmpere();
        var iDiffHigh = node["I Diff High"].ToString().ParseAmpere();

        var standard = node["Standard"].ToString().ParseTouchLeakageStandard();
        var hasLNInvertion = node["L-N Inversion"].ToString().ParseOptionFlag();
        Maybe<TimeSpan> delay = Maybe<TimeSpan>.Nothing;
        // Delay is read only when "L-N Inversion" parses true; otherwise it stays Nothing even
        // though FillWith always writes a "Delay" key.
        if (hasLNInvertion)
        {
            delay = node["Delay"].ToString().ParseSeconds();
        }

        var stopCriterion = node["Stop Criterion"].ToString().ParseStopCriterion();
        Maybe<TimeSpan> duration = Maybe<TimeSpan>.Nothing;
        // The parsed duration's Value is re-wrapped with Maybe.From; any other criterion keeps
        // Nothing.
        if (stopCriterion == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            duration = Maybe<TimeSpan>.From(node["Duration"].ToString().ParseDuration().Value);
        }

        return new Domain.Models.SingleTests.PowerAndLeakage(iLow, iHigh, iDiffLow, iDiffHigh, pLow, pHigh, sLow, sHigh,
            stopCriterion, duration, delay, standard, hasLNInvertion);
    }

    /// <summary>
    /// Expects a "Values" object of readings and a "Settings" object; if "Values" is missing,
    /// valuesCode is null and the first indexing throws.
    /// </summary>
    public static Domain.Models.History.SingleTestResults.PowerAndLeakageResult ParsePowerAndLeakageResult(this JsonObject rootNode)
    {
        var valuesCode = rootNode["Values"];

        var currentDifference = valuesCode["I Diff"].ToString().ParseAmpere();
        var apparentPower = valuesCode["S"].ToString().ParseVoltAmpere();
        var activePower = valuesCode["P"].ToString().ParseWatt();
        var thdi = valuesCode["THDi"].ToString().ParsePercentage();
        var thdu = valuesCode["THDu"].ToString().ParsePercentage();
        var touchCurrent = valuesCode["I Touch"].ToString().ParseAmpere();
        var current = valuesCode["I"].ToString().ParseAmpere();
        // ParseOptionalNumber gets an identity selector, so the power factor is kept as parsed.
        var pf = valuesCode["PF"].ToString().ParseOptionalNumber(x => x);
        var f = valuesCode["F"].ToString().ParseHertz();
        var duration = valuesCode["Time"].ToString().ParseDuration();

        // AsObject throws unless "Settings" is a JSON object.
        var settings = rootNode["Settings"].AsObject().ParsePowerAndLeakage();
        var testResultInfo = rootNode.GetResultInfo();

        return new Domain.Models.History.SingleTestResults.PowerAndLeakageResult(testResultInfo.Description, testResultInfo.Status, testResultInfo.ExecutedAt, settings,
            currentDifference, apparentPower, activePower, thdi, thdu, touchCurrent, current, pf, f, duration);
    }
}

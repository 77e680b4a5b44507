/*
 * Maps the two power test configurations, socket and clamp, between domain models and one JSON
 * settings object, and builds their stored results. Socket and clamp keys carry "Socket" or
 * "Clamp" suffixes, and the clamp power thresholds also embed a network id from GetNetworkIdFor.
 * This lets both live in the one "Power" section that ProfileExtensions hands to both parsers.
 * Each public Parse method wraps a strict TryParse in ParseOrDefault with the model's
 * CreateWithDefaults. Each result parser reads the same measurement keys plus its own settings
 * block.
 */
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class PowerExtensions
{
    /// <summary>
    /// The apparent and active thresholds use the unsuffixed "S Low"/"P Low" keys; only the current
    /// limits, stop criterion and duration are marked "Socket". The duration is written only for a
    /// timer stop.
    /// </summary>
    public static void FillWith(this JsonNode settingsNode, PowerSocket settings)
    {
        settingsNode["S Low"] = settings.ApparentPowerThresholdLowInVA.ToVoltAmpere();
        settingsNode["S High"] = settings.ApparentPowerThresholdHighInVA.ToVoltAmpere();
        settingsNode["P Low"] = settings.ActivePowerThresholdLowInW.ToWatt();
        settingsNode["P High"] = settings.ActivePowerThresholdHighInW.ToWatt();
        settingsNode["I Low Socket"] = settings.CurrentLimitLow.ToAmpere(5);
        settingsNode["I High Socket"] = settings.CurrentLimitHigh.ToAmpere(5);

        settingsNode["Stop Criterion Socket"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            settingsNode["Duration Socket"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static PowerSocket ParsePowerSocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParsePowerSocket(), PowerSocket.CreateWithDefaults);

    /// <summary>
    /// Variable names do not match the keys: iLow and iHigh hold the S thresholds, while sLow and
    /// sHigh hold the I Socket current limits. The constructor takes the current limits first, then
    /// P, then S, which is why sLow and sHigh lead the argument list.
    /// </summary>
    static PowerSocket TryParsePowerSocket(this JsonNode node)
    {
        var iLow = node["S Low"].ToString().ParseVoltAmpere();
        var iHigh = node["S High"].ToString().ParseVoltAmpere();
        var pLow = node["P Low"].ToString().ParseWatt();
        var pHigh = node["P High"].ToString().ParseWatt();
        var sLow = node["I Low Socket"].ToString().ParseAmpere();
        var sHigh = node["I High Socket"].ToString().ParseAmpere();
        var stopCriterion = node["Stop Criterion Socket"].ToString().ParseStopCriterion();
        Common.Maybe<TimeSpan> duration = Common.Maybe<TimeSpan>.Nothing;
        // Only a Timer stop reads "Duration Socket", and its parsed Value is re-wrapped with
        // Maybe.From. Any other criterion keeps Nothing.
        if (stopCriterion == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            duration = Common.Maybe<TimeSpan>.From(node["Duration Socket"].ToString().ParseDuration().Value);
        }

        return new Domain.Models.SingleTests.PowerSocket(sLow, sHigh, pLow, pHigh, iLow, iHigh, stopCriterion, duration);
    }

    /// <summary>
    /// Reads power, current, line-to-neutral voltage ("Ul-n"), frequency, optional PF and Cos Phi
    /// through an identity selector, the THD percentages and elapsed time. "Settings" is passed to
    /// ParsePowerSocket as a JsonNode, without AsObject.
    /// </summary>
    public static PowerSocketResult ParsePowerSocketResult(this JsonObject rootNode)
    {
        var valuesCode = rootNode["Values"];
        var apparentPower = valuesCode["S"].ToString().ParseVoltAmpere();
        var activePower = valuesCode["P"].ToString().ParseWatt();
        var current = valuesCode["I"].ToString().ParseAmpere();
        var voltage = valuesCode["Ul-n"].ToString().ParseVolt();
        var f = valuesCode["F"].ToString().ParseHertz();
        var pf = valuesCode["PF"].ToString().ParseOptionalNumber(x => x);
        var cosPhi = valuesCode["Cos Phi"].ToString().ParseOptionalNumber(x => x);
        var thdu = valuesCode["THDu"].ToString().ParsePercentage();
        var thdi = valuesCode["THDi"].ToString().ParsePercentage();
        var duration = valuesCode["Time"].ToString().ParseDuration();

        var testResultInfo = rootNode.GetResultInfo();
        var settings = rootNode["Settings"].ParsePowerSocket();
        return new PowerSocketResult(testResultInfo.Description, testResultInfo.Status, testResultInfo.ExecutedAt,
            settings, apparentPower, activePower, current, voltage, f, pf, cosPhi, thdu, thdi, duration);
    }

    /// <summary>
    /// Network is written first because it selects the threshold keys. A single-phase network
    /// writes "S Single Low", "P Single High" and so on, while any other network writes the "Three"
    /// variants. Only the selected network's thresholds are touched, so the other set stays as it
    /// was in the node.
    /// </summary>
    public static void FillWith(this JsonNode settingsNode, Domain.Models.SingleTests.PowerClamp settings)
    {
        settingsNode["Network"] = settings.ElectricalNetwork.ToNormalized();
        string networkId = GetNetworkIdFor(settings.ElectricalNetwork);
        settingsNode[$"S {networkId} Low"] = settings.ApparentPowerThresholdLowInVA.ToVoltAmpere();
        settingsNode[$"S {networkId} High"] = settings.ApparentPowerThresholdHighInVA.ToVoltAmpere();
        settingsNode[$"P {networkId} Low"] = settings.ActivePowerThresholdLowInW.ToWatt();
        settingsNode[$"P {networkId} High"] = settings.ActivePowerThresholdHighInW.ToWatt();
        settingsNode["I Low Clamp"] = settings.CurrentLimitLow.ToAmpere(5);
        settingsNode["I High Clamp"] = settings.CurrentLimitHigh.ToAmpere(5);

        settingsNode["Stop Criterion Clamp"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            settingsNode["Duration Clamp"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static Domain.Models.SingleTests.PowerClamp ParsePowerClamp(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParsePowerClamp(), Domain.Models.SingleTests.PowerClamp.CreateWithDefaults);

    /// <summary>
    /// Network must be parsed before the thresholds because their keys depend on it. As in the
    /// socket parser, iLow and iHigh hold S values and sLow and sHigh hold the clamp current
    /// limits. The constructor order is network, current limits, P, then S.
    /// </summary>
    static Domain.Models.SingleTests.PowerClamp TryParsePowerClamp(this JsonNode node)
    {
        var network = node["Network"].ToString().ParseElectricalNetwork();
        string networkId = GetNetworkIdFor(network);
        var iLow = node[$"S {networkId} Low"].ToString().ParseVoltAmpere();
        var iHigh = node[$"S {networkId} High"].ToString().ParseVoltAmpere();
        var pLow = node[$"P {networkId} Low"].ToString().ParseWatt();
        var pHigh = node[$"P {networkId} High"].ToString().ParseWatt();
        var sLow = node["I Low Clamp"].ToString().ParseAmpere();
        var sHigh = node["I High Clamp"].ToString().ParseAmpere();

        var stopCriterion = node["Stop Criterion Clamp"].ToString().ParseStopCriterion();
        Common.Maybe<TimeSpan> duration = Common.Maybe<TimeSpan>.Nothing;
        if (stopCriterion == Domain.Models.SingleTests.SharedTypes.StopCriterionType.Timer)
        {
            duration = Common.Maybe<TimeSpan>.From(node["Duration Clamp"].ToString().ParseDuration().Value);
        }

        return new Domain.Models.SingleTests.PowerClamp(network, sLow, sHigh, pLow, pHigh, iLow, iHigh, stopCriterion, duration);
    }

    /// <summary>
    /// Every value other than SinglePhase maps to "Three", so all non-single-phase networks share
    /// the three-phase keys.
    /// </summary>
    static string GetNetworkIdFor(Domain.Models.SingleTests.SharedTypes.ElectricalNetwork network)
        => network == Domain.Models.SingleTests.SharedTypes.ElectricalNetwork.SinglePhase ? "Single" : "Three";

    /// <summary>
    /// Reads the same value keys as ParsePowerSocketResult; only the settings parser and the result
    /// type differ.
    /// </summary>
    public static PowerClampResult ParsePowerClampResult(this JsonObject rootNode)
    {
        var valuesCode = rootNode["Values"];
        var apparentPower = valuesCode["S"].ToString().ParseVoltAmpere();
        var activePower = valuesCode["P"].ToString().ParseWatt();
        var current = valuesCode["I"].ToString().ParseAmpere();
        var voltage = valuesCode["Ul-n"].ToString().ParseVolt();
        var f = valuesCode["F"].ToString().ParseHertz();
        var pf = valuesCode["PF"].ToString().ParseOptionalNumber(x => x);
        var cosPhi = valuesCode["Cos Phi"].ToString().ParseOptionalNumber(x => x);
        var thdu = valuesCode["THDu"].ToString().ParsePercentage();
        var thdi = valuesCode["THDi"].ToString().ParsePercentage();
        var duration = valuesCode["Time"].ToString().ParseDuration();

        var testResultInfo = rootNode.GetResultInfo();
        var settings = rootNode["Settings"].ParsePowerClamp();
        return new PowerClampResult(testResultInfo.Description, testResultInfo.Status, testResultInfo.ExecutedAt,
            settings, apparentPower, activePower, current, voltage, f, pf, cosPhi, thdu, thdi, duration);
    }
}

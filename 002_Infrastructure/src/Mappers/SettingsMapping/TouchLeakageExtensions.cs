/*
 * Maps the socket and tripod variants of the touch-leakage test between their settings objects and
 * JSON nodes, and parses their stored history results. Most keys carry a 'Socket' or 'Tripod'
 * suffix. Each variant has a FillWith, a ParseX guarded by ParseOrDefault that falls back to
 * CreateWithDefaults, and a TryParseX that reads back what FillWith writes. Each also has a
 * ParseXResult that reads the Values block and then the nested Settings. Only the socket variant
 * carries a delay and the PE, neutral and L-N flags.
 */
#region Usings

using System;
using System.Text.Json.Nodes;
using Common;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;

#endregion

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class TouchLeakageExtensions
{
    public static void FillWith(this JsonNode settingsNode, TouchLeakageSocket settings)
    {
        settingsNode["Iac High Socket"] = settings.ACThresholdCurrent.ToAmpere(5);
        settingsNode["Idc High Socket"] = settings.DCThresholdCurrent.ToAmpere(5);
        settingsNode["Imax High Socket"] = settings.MaxThresholdCurrent.ToAmpere(5);

        settingsNode["Standard Socket"] = settings.Standard.ToNormalized();

        // Delay is written on every call, but TryParseTouchLeakageSocket reads it back only when
        // L-N Inversion is on; otherwise the parsed delay is Nothing.
        settingsNode["Delay"] = settings.Delay.ToSeconds();
        settingsNode["PE Fault"] = settings.PE_Fault.ToOptionFlag();
        settingsNode["Neutral Fault"] = settings.NeutralFault.ToOptionFlag();
        settingsNode["L-N Inversion"] = settings.LN_Inversion.ToOptionFlag();

        settingsNode["Stop Criterion Socket"] = settings.StopCriterionType.ToNormalized();
        // Duration Socket is written only for the Timer criterion, and in that case
        // StopCriterionDuration.Value is accessed, so the settings must carry a duration.
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Socket"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static TouchLeakageSocket ParseTouchLeakageSocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseTouchLeakageSocket(), TouchLeakageSocket.CreateWithDefaults);

    private static TouchLeakageSocket TryParseTouchLeakageSocket(this JsonNode node)
    {
        var acThresholdCurrent = node["Iac High Socket"]!.ToString().ParseAmpere();
        var dcThresholdCurrent = node["Idc High Socket"]!.ToString().ParseAmpere();
        var maxThresholdCurrent = node["Imax High Socket"]!.ToString().ParseAmpere();

        var standard = node["Standard Socket"]!.ToString().ParseTouchLeakageStandard();

        var isPE_Fault = node["PE Fault"]!.ToString().ParseOptionFlag();
        var isNeutralFault = node["Neutral Fault"]!.ToString().ParseOptionFlag();

        var isLN_Inverted = node["L-N Inversion"]!.ToString().ParseOptionFlag();
        // Delay starts as Nothing and is replaced only when L-N inversion is on, so a node with
        // inversion off parses to an empty delay even if it stored one.
        var delay = Maybe<TimeSpan>.Nothing;
        if (isLN_Inverted)
        {
            delay = node["Delay"]!.ToString().ParseSeconds();
        }

        var stopCriterion = node["Stop Criterion Socket"]!.ToString().ParseStopCriterion();
        var durationSocket = Maybe<TimeSpan>.Nothing;
        // A Timer criterion makes Duration Socket mandatory: a missing key or a ParseDuration
        // result without a value throws, and ParseOrDefault then swaps in the default socket
        // settings.
        if (stopCriterion == StopCriterionType.Timer)
        {
            durationSocket = Maybe<TimeSpan>.From(node["Duration Socket"]!.ToString().ParseDuration()!.Value);
        }

        // The constructor takes the stop criterion and duration before delay, standard and the
        // three flags, an order that differs from the key order in the node.
        return new TouchLeakageSocket(acThresholdCurrent, dcThresholdCurrent, maxThresholdCurrent, stopCriterion,
            durationSocket, delay, standard, isPE_Fault, isNeutralFault, isLN_Inverted);
    }

    public static TouchLeakageSocketResult ParseTouchLeakageSocketResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;

        var maxCurrent = valuesNode["Imax"]!.ToString().ParseAmpere();
        var acCurrent = valuesNode["Iac"]!.ToString().ParseAmpere();
        var dcCurrent = valuesNode["Idc"]!.ToString().ParseAmpere();
        var peakCurrent = valuesNode["Ipeak"]!.ToString().ParseAmpere();
        var frequency = valuesNode["F"]!.ToString().ParseHertz();
        var voltage = valuesNode["U"]!.ToString().ParseVolt();

        // Settings are parsed after the measured values; a missing Settings entry throws here
        // rather than falling back.
        var settings = ParseTouchLeakageSocket(rootNode["Settings"]!.AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new TouchLeakageSocketResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings,
            maxCurrent, acCurrent, dcCurrent, peakCurrent, frequency, voltage);
    }

    public static void FillWith(this JsonNode settingsNode, TouchLeakageTripod settings)
    {
        settingsNode["Iac High Tripod"] = settings.ACThresholdCurrent.ToAmpere(5);
        settingsNode["Idc High Tripod"] = settings.DCThresholdCurrent.ToAmpere(5);
        settingsNode["Imax High Tripod"] = settings.MaxThresholdCurrent.ToAmpere(5);

        settingsNode["Standard Tripod"] = settings.Standard.ToNormalized();
        settingsNode["Stop Criterion Tripod"] = settings.StopCriterionType.ToNormalized();
        // The tripod variant has no delay or fault flags; only the stop criterion can add Duration
        // Tripod, and only for Timer.
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Tripod"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static TouchLeakageTripod ParseTouchLeakageTripod(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseTouchLeakageTripod(), TouchLeakageTripod.CreateWithDefaults);

    private static TouchLeakageTripod TryParseTouchLeakageTripod(this JsonNode node)
    {
        var acThresholdCurrent = node["Iac High Tripod"]!.ToString().ParseAmpere();
        var dcThresholdCurrent = node["Idc High Tripod"]!.ToString().ParseAmpere();
        var maxThresholdCurrent = node["Imax High Tripod"]!.ToString().ParseAmpere();

        var standard = node["Standard Tripod"]!.ToString().ParseTouchLeakageStandard();

        var stopCriterion = node["Stop Criterion Tripod"]!.ToString().ParseStopCriterion();
        var durationSocket = Maybe<TimeSpan>.Nothing;
        // As with the socket, a Timer criterion requires a readable Duration Tripod entry; any
        // failure there sends the whole parse to TouchLeakageTripod.CreateWithDefaults.
        if (stopCriterion == StopCriterionType.Timer)
        {
            durationSocket = Maybe<TimeSpan>.From(node["Duration Tripod"]!.ToString().ParseDuration()!.Value);
        }

        return new TouchLeakageTripod(acThresholdCurrent, dcThresholdCurrent, maxThresholdCurrent, stopCriterion,
            durationSocket, standard);
    }

    public static TouchLeakageTripodResult ParseTouchLeakageTripodResult(this JsonObject rootNode)
    {
        // The tripod result reads the same six Values keys as the socket result.
        var valuesNode = rootNode["Values"]!;

        var maxCurrent = valuesNode["Imax"]!.ToString().ParseAmpere();
        var acCurrent = valuesNode["Iac"]!.ToString().ParseAmpere();
        var dcCurrent = valuesNode["Idc"]!.ToString().ParseAmpere();
        var peakCurrent = valuesNode["Ipeak"]!.ToString().ParseAmpere();
        var frequency = valuesNode["F"]!.ToString().ParseHertz();
        var voltage = valuesNode["U"]!.ToString().ParseVolt();

        var settings = ParseTouchLeakageTripod(rootNode["Settings"]!.AsObject());
        var resultInfo = rootNode.GetResultInfo();

        // Here voltage is passed before frequency, the reverse of the socket result call, so the
        // argument order must follow this constructor's parameters.
        return new TouchLeakageTripodResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings,
            maxCurrent, acCurrent, dcCurrent, peakCurrent, voltage, frequency);
    }
}

/*
 * Maps differential leakage settings for the socket and clamp variants between domain objects and
 * JSON nodes, and rebuilds their stored results. Threshold currents are written through ToAmpere
 * with an argument of 5 and read back with ParseAmpere. The socket variant also carries an L-N
 * inversion flag and a delay. Both variants store a stop-criterion duration only for the Timer
 * criterion. The result parsers read current, power, line voltage and duration from Values and
 * pair them with the parsed settings and the shared result info.
 */
using System.Text.Json;
using System.Text.Json.Nodes;

using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;

using Infrastructure.Mappers.MeasureResultsMapping;
using Infrastructure.Mappers.SettingsMapping;
using Infrastructure.Helpers;

using Common;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class LeakageDifferentialExtensions
{
    // ------------------- LeakageDifferentialSocket -------------------

    public static void FillWith(this JsonNode settingsNode, LeakageDifferentialSocket settings)
    {
        settingsNode["I Socket Diff Low"] = settings.LowThresholdCurrent.ToAmpere(5);
        settingsNode["I Socket Diff High"] = settings.HighThresholdCurrent.ToAmpere(5);
        settingsNode["L-N Inversion Diff"] = settings.LN_Inversion.ToOptionFlag();
        // The delay is written whatever the inversion flag is, but
        // TryParseLeakageDifferentialSocket reads it back only when the flag is set. A delay
        // stored with inversion off therefore comes back as Nothing.
        settingsNode["Delay Diff"] = settings.Delay.ToSeconds();
        settingsNode["Stop Criterion Diff Socket"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Diff Socket"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static LeakageDifferentialSocket ParseLeakageDifferentialSocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLeakageDifferentialSocket(), LeakageDifferentialSocket.CreateWithDefaults);

    private static LeakageDifferentialSocket TryParseLeakageDifferentialSocket(this JsonNode node)
    {
        var low = node["I Socket Diff Low"].ToString().ParseAmpere();
        var high = node["I Socket Diff High"].ToString().ParseAmpere();
        var lnInv = node["L-N Inversion Diff"].ToString().ParseOptionFlag();

        // Example: if L-N Inversion Diff parses to false, delay stays Nothing and Delay Diff is
        // never read. If it parses to true, the delay is the Maybe returned by ParseSeconds,
        // stored without .Value.
        Maybe<TimeSpan> delay = Maybe<TimeSpan>.Nothing;
        if (lnInv)
        {
            delay = node["Delay Diff"].ToString().ParseSeconds();
        }

        var stopCriterion = node["Stop Criterion Diff Socket"].ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopCriterionDuration = Maybe<TimeSpan>.Nothing;
        if (stopCriterion == StopCriterionType.Timer)
        {
            // Unlike the delay, the timer duration is unwrapped with .Value and rewrapped with
            // Maybe.From. A Timer criterion without a Duration Diff Socket key throws on ToString
            // here, inside ParseOrDefault.
            stopCriterionDuration = Maybe<TimeSpan>.From(node["Duration Diff Socket"].ToString().ParseDuration().Value);
        }

        // The argument order places the stop criterion and its duration before the delay and the
        // flag, not in the order they were read.
        return new LeakageDifferentialSocket(low, high, stopCriterion, stopCriterionDuration, delay, lnInv);
    }

    public static LeakageDifferentialSocketResult ParseLeakageDifferentialSocketResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];
        // Each measured value stays a Maybe. A missing Values object or a missing key within it
        // throws on ToString before the settings are parsed.
        Maybe<double> i = values["I"].ToString().ParseAmpere();
        Maybe<double> p = values["P"].ToString().ParseWatt();
        Maybe<TimeSpan> time = values["Time"].ToString().ParseDuration();
        Maybe<double> uln = values["ULN"].ToString().ParseVolt();

        // AsObject runs here, outside ParseOrDefault, so a missing or non-object Settings entry
        // throws from this method instead of producing defaults.
        var settings = ParseLeakageDifferentialSocket(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new LeakageDifferentialSocketResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            i,
            p,
            uln,
            time);
    }

    // ------------------- LeakageDifferentialClamp -------------------

    public static void FillWith(this JsonNode settingsNode, LeakageDifferentialClamp settings)
    {
        // The clamp variant has no inversion flag or delay, so it writes only the thresholds, the
        // criterion and, for Timer, the duration.
        settingsNode["I Clamp Diff Low"] = settings.LowThresholdCurrent.ToAmpere(5);
        settingsNode["I Clamp Diff High"] = settings.HighThresholdCurrent.ToAmpere(5);
        settingsNode["Stop Criterion Diff Clamp"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Diff Clamp"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static LeakageDifferentialClamp ParseLeakageDifferentialClamp(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLeakageDifferentialClamp(), LeakageDifferentialClamp.CreateWithDefaults);

    private static LeakageDifferentialClamp TryParseLeakageDifferentialClamp(this JsonNode node)
    {
        var low = node["I Clamp Diff Low"].ToString().ParseAmpere();
        var high = node["I Clamp Diff High"].ToString().ParseAmpere();
        var stopCriterion = node["Stop Criterion Diff Clamp"].ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopCriterionDuration = Maybe<TimeSpan>.Nothing;
        if (stopCriterion == StopCriterionType.Timer)
        {
            // As with the socket variant, a Timer criterion requires Duration Diff Clamp to be
            // present, or the try-parse throws inside ParseOrDefault.
            stopCriterionDuration = Maybe<TimeSpan>.From(node["Duration Diff Clamp"].ToString().ParseDuration().Value);
        }

        return new LeakageDifferentialClamp(low, high, stopCriterion, stopCriterionDuration);
    }

    public static LeakageDifferentialClampResult ParseLeakageDifferentialClampResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];
        Maybe<double> i = values["I"].ToString().ParseAmpere();
        Maybe<double> p = values["P"].ToString().ParseWatt();
        Maybe<TimeSpan> time = values["Time"].ToString().ParseDuration();
        Maybe<double> uln = values["ULN"].ToString().ParseVolt();

        var settings = ParseLeakageDifferentialClamp(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new LeakageDifferentialClampResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            i,
            p,
            uln,
            time);
    }
}

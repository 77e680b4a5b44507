/*
 * Maps direct leakage settings for the socket and clamp variants between domain objects and JSON
 * nodes, and rebuilds their stored results. It follows the same pattern as the differential
 * mapping with its own key names, and the socket variant adds a touch-leakage standard stored
 * under Standard. The settings parsers pass a private try-parse method and the CreateWithDefaults
 * factory to SettingsExtensions.ParseOrDefault. The result parsers parse the values first, then
 * the nested Settings, then the result info, and pass them all to the result constructor.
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

public static partial class LeakageDirectExtensions
{
    // ------------------- LeakageDirectSocket -------------------

    public static void FillWith(this JsonNode settingsNode, LeakageDirectSocket settings)
    {
        settingsNode["I Socket Dir Low"] = settings.LowThresholdCurrent.ToAmpere(5);
        settingsNode["I Socket Dir High"] = settings.HighThresholdCurrent.ToAmpere(5);
        // The Standard key has no Socket or Dir suffix, unlike the other keys written here.
        settingsNode["Standard"] = settings.Standard.ToNormalized();
        settingsNode["L-N Inversion Dir"] = settings.LN_Inversion.ToOptionFlag();
        // Delay is written regardless of the inversion flag, while the parser reads Delay Dir only
        // when that flag is true, so a stored delay with inversion off is dropped on parse.
        settingsNode["Delay Dir"] = settings.Delay.ToSeconds();
        settingsNode["Stop Criterion Direct Socket"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Direct Socket"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static LeakageDirectSocket ParseLeakageDirectSocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLeakageDirectSocket(), LeakageDirectSocket.CreateWithDefaults);

    private static LeakageDirectSocket TryParseLeakageDirectSocket(this JsonNode node)
    {
        var low = node["I Socket Dir Low"].ToString().ParseAmpere();
        var high = node["I Socket Dir High"].ToString().ParseAmpere();
        // Standard is read whatever the flag is, so a node without a Standard key throws on
        // ToString inside the try-parse.
        var standard = node["Standard"].ToString().ParseTouchLeakageStandard();
        var lnInv = node["L-N Inversion Dir"].ToString().ParseOptionFlag();

        Maybe<TimeSpan> delay = Maybe<TimeSpan>.Nothing;
        if (lnInv)
        {
            // Kept as the Maybe returned by ParseSeconds, without the .Value unwrapping used for
            // the timer duration below.
            delay = node["Delay Dir"].ToString().ParseSeconds();
        }

        var stopCriterion = node["Stop Criterion Direct Socket"].ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopCriterionDuration = Maybe<TimeSpan>.Nothing;
        if (stopCriterion == StopCriterionType.Timer)
        {
            // With a Timer criterion and no Duration Direct Socket key, the ToString call on null
            // throws inside ParseOrDefault.
            stopCriterionDuration = Maybe<TimeSpan>.From(node["Duration Direct Socket"].ToString().ParseDuration().Value);
        }

        // The constructor takes the standard after the delay and the flag last, so its positional
        // order differs from the order of reading.
        return new LeakageDirectSocket(low, high, stopCriterion, stopCriterionDuration, delay, standard, lnInv);
    }

    public static LeakageDirectSocketResult ParseLeakageDirectSocketResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];
        Maybe<double> i = values["I"].ToString().ParseAmpere();
        Maybe<double> p = values["P"].ToString().ParseWatt();
        Maybe<TimeSpan> time = values["Time"].ToString().ParseDuration();
        Maybe<double> uln = values["ULN"].ToString().ParseVolt();

        // A missing or non-object Settings entry throws from AsObject before
        // ParseLeakageDirectSocket and its defaults are reached.
        var settings = ParseLeakageDirectSocket(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new LeakageDirectSocketResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            i,
            p,
            uln,
            time);
    }

    // ------------------- LeakageDirectClamp -------------------

    public static void FillWith(this JsonNode settingsNode, LeakageDirectClamp settings)
    {
        settingsNode["I Clamp Dir Low"] = settings.LowThresholdCurrent.ToAmpere(5);
        settingsNode["I Clamp Dir High"] = settings.HighThresholdCurrent.ToAmpere(5);
        settingsNode["Stop Criterion Direct Clamp"] = settings.StopCriterionType.ToNormalized();
        // For criteria other than Timer, no duration key is written and StopCriterionDuration is
        // not read, so it may be Nothing in that case.
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Direct Clamp"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static LeakageDirectClamp ParseLeakageDirectClamp(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLeakageDirectClamp(), LeakageDirectClamp.CreateWithDefaults);

    private static LeakageDirectClamp TryParseLeakageDirectClamp(this JsonNode node)
    {
        var low = node["I Clamp Dir Low"].ToString().ParseAmpere();
        var high = node["I Clamp Dir High"].ToString().ParseAmpere();
        var stopCriterion = node["Stop Criterion Direct Clamp"].ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopCriterionDuration = Maybe<TimeSpan>.Nothing;
        if (stopCriterion == StopCriterionType.Timer)
        {
            // Only a Timer criterion requires Duration Direct Clamp. Other criteria leave the
            // duration as Nothing even if the key exists.
            stopCriterionDuration = Maybe<TimeSpan>.From(node["Duration Direct Clamp"].ToString().ParseDuration().Value);
        }

        return new LeakageDirectClamp(low, high, stopCriterion, stopCriterionDuration);
    }

    public static LeakageDirectClampResult ParseLeakageDirectClampResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];
        // The four measured values stay as Maybe, but a missing Values object or a missing key
        // within it throws on ToString.
        Maybe<double> i = values["I"].ToString().ParseAmpere();
        Maybe<double> p = values["P"].ToString().ParseWatt();
        Maybe<TimeSpan> time = values["Time"].ToString().ParseDuration();
        Maybe<double> uln = values["ULN"].ToString().ParseVolt();

        var settings = ParseLeakageDirectClamp(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new LeakageDirectClampResult(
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

/*
 * Maps insulation test settings for the external and socket variants between domain objects and
 * JSON nodes, and rebuilds their stored results. The two variants have the same shape and differ
 * only in the key suffix, External or Socket. The stop-criterion duration is written and read only
 * when the criterion is Timer, so the node and the domain object agree on when a duration exists.
 * The result parsers read six measured values, parse the nested settings, and take description,
 * status and execution time from GetResultInfo.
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

public static partial class InsulationExtensions
{
    // ------------------------ InsulationExternal ------------------------

    public static void FillWith(this JsonNode insulationNode, InsulationExternal settings)
    {
        insulationNode["Unom External"] = settings.NominalVoltage.ToNormalized();
        insulationNode["R Low External"] = settings.LowResistance.ToOhm();
        insulationNode["R High External"] = settings.HighResistance.ToOhm();
        insulationNode["Stop Criterion External"] = settings.StopCriterionType.ToNormalized();
        // Only the Timer criterion writes Duration External. StopCriterionDuration.Value is
        // reached only in that case, so settings with a Timer criterion are expected to hold a
        // duration.
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            insulationNode["Duration External"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static InsulationExternal ParseInsulationExternal(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseInsulationExternal(), InsulationExternal.CreateWithDefaults);

    private static InsulationExternal TryParseInsulationExternal(this JsonNode node)
    {
        var uNom = node["Unom External"].ToString().ParseNominalVoltage();
        var rLow = node["R Low External"].ToString().ParseOhm();
        var rHigh = node["R High External"].ToString().ParseOhm();
        var stopCriterion = node["Stop Criterion External"].ToString().ParseStopCriterion();

        // Starts as Nothing so that non-timer criteria yield an empty duration; a Duration
        // External key left in the node is ignored in that case.
        Maybe<TimeSpan> stopDuration = Maybe<TimeSpan>.Nothing;
        if (stopCriterion == StopCriterionType.Timer)
        {
            // With a Timer criterion and no Duration External key, the ToString call on null
            // throws inside ParseOrDefault.
            stopDuration = Maybe<TimeSpan>.From(node["Duration External"].ToString().ParseDuration().Value);
        }

        // The constructor arguments are positional, and their order (low, high, nominal voltage,
        // criterion, duration) differs from the order in which the keys are read, so keep them
        // aligned when editing.
        return new InsulationExternal(rLow, rHigh, uNom, stopCriterion, stopDuration);
    }

    public static InsulationExternalResult ParseInsulationExternalResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];
        Maybe<double> fini = values["Fini"].ToString().ParseHertz();
        Maybe<double> i = values["I"].ToString().ParseAmpere();
        Maybe<double> r = values["R"].ToString().ParseOhm();
        // Time is parsed with ParseDuration, while the discharge results parse their T value with
        // ParseSeconds.
        Maybe<TimeSpan> time = values["Time"].ToString().ParseDuration();
        Maybe<double> u = values["U"].ToString().ParseVolt();
        Maybe<double> uini = values["Uini"].ToString().ParseVolt();

        var settings = ParseInsulationExternal(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        // The measured values are passed as r, u, i, uini, fini, time, which is not the order in
        // which they are read above.
        return new InsulationExternalResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            r,
            u,
            i,
            uini,
            fini,
            time);
    }

    // ------------------------ InsulationSocket ------------------------

    public static void FillWith(this JsonNode insulationNode, InsulationSocket settings)
    {
        insulationNode["Unom Socket"] = settings.NominalVoltage.ToNormalized();
        insulationNode["R Low Socket"] = settings.LowResistance.ToOhm();
        insulationNode["R High Socket"] = settings.HighResistance.ToOhm();
        insulationNode["Stop Criterion Socket"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            insulationNode["Duration Socket"] = settings.StopCriterionDuration.Value.ToDuration();
        }
    }

    public static InsulationSocket ParseInsulationSocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.AsObject().TryParseInsulationSocket(), InsulationSocket.CreateWithDefaults);

    private static InsulationSocket TryParseInsulationSocket(this JsonObject node)
    {
        var uNom = node["Unom Socket"].ToString().ParseNominalVoltage();
        var rLow = node["R Low Socket"].ToString().ParseOhm();
        var rHigh = node["R High Socket"].ToString().ParseOhm();
        var stopCriterion = node["Stop Criterion Socket"].ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopDuration = Maybe<TimeSpan>.Nothing;
        if (stopCriterion == StopCriterionType.Timer)
        {
            stopDuration = Maybe<TimeSpan>.From(node["Duration Socket"].ToString().ParseDuration().Value);
        }

        return new InsulationSocket(rLow, rHigh, uNom, stopCriterion, stopDuration);
    }

    public static InsulationSocketResult ParseInsulationSocketResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];
        Maybe<double> fini = values["Fini"].ToString().ParseHertz();
        Maybe<double> i = values["I"].ToString().ParseAmpere();
        Maybe<double> r = values["R"].ToString().ParseOhm();
        Maybe<TimeSpan> time = values["Time"].ToString().ParseDuration();
        Maybe<double> u = values["U"].ToString().ParseVolt();
        Maybe<double> uini = values["Uini"].ToString().ParseVolt();

        // Settings is already converted with AsObject here, so the second AsObject inside
        // ParseInsulationSocket receives an object node.
        var settings = ParseInsulationSocket(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new InsulationSocketResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            r,
            u,
            i,
            uini,
            fini,
            time);
    }
}

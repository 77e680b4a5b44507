/*
 * Converts socket continuity test settings between the ContinuitySocket model and a flat JSON
 * settings object, and builds a socket continuity result from a stored record. The layout matches
 * the external variant but uses " Socket" key suffixes, has no wire keys, and always writes and
 * reads "Rcomp Socket". The limit keys come from the normalized "Iout Socket" value, so reading
 * has to parse that value before the limits.
 */
using Common;
using Common.Helpers;
using Domain.Models;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class ContinuitySocketExtensions
{
    public static void FillWith(this JsonNode continuityNode, ContinuitySocket settings)
    {
        FillIOutSelectionAndResistanceLimits(continuityNode, settings);
        FillCompensationResistance(continuityNode, settings);
        FillStopCriterion(continuityNode, settings);
    }

    private static void FillIOutSelectionAndResistanceLimits(JsonNode node, ContinuitySocket settings)
    {
        var (strResistance, strLowResistance, strHighResistance) = GetSelectedResistanceThreshold(settings);

        // The same normalized text serves as the value of "Iout Socket" and as part of the two
        // limit key names built in GetResistanceLimitsKeys.
        node["Iout Socket"] = strResistance;
        node[strLowResistance] = settings.LowResistance.ToOhm();
        node[strHighResistance] = settings.HighResistance.ToOhm();
    }

    private static void FillCompensationResistance(JsonNode node, ContinuitySocket settings)
    {
        // Unlike the external variant, the compensation resistance does not depend on any wire
        // type, so this key is always present after FillWith.
        node["Rcomp Socket"] = settings.CompensationResistance.ToOhm();
    }

    private static void FillStopCriterion(JsonNode node, ContinuitySocket settings)
    {
        node["Stop Criterion Socket"] = settings.StopCriterionType.ToNormalized();

        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            // Only a timer criterion gets "Duration Socket". The duration is unwrapped with ! and
            // Value, so it has to be set for a timer.
            node["Duration Socket"] = settings.StopCriterionDuration!.Value.ToDuration();
        }
    }

    private static (string nominalCurrent, string lowResistance, string highResistance) GetSelectedResistanceThreshold(ContinuitySocket settings)
    {
        var resistanceThreshold = settings.SelectedNominalCurrent.ToNormalized();
        var (lowKey, highKey) = GetResistanceLimitsKeys(resistanceThreshold);

        return (resistanceThreshold, lowKey, highKey);
    }

    private static (string lowKey, string highKey) GetResistanceLimitsKeys(string nominalResistanceThreshold)
    {
        string noEmptySpaces = nominalResistanceThreshold.Remove(" ");

        // For example, if the normalized current is "10 mA" and its space is removed, the keys
        // become "R10mA Low Socket" and "R10mA High Socket"; the parse side rebuilds exactly these
        // names.
        return ($"R{noEmptySpaces} Low Socket", $"R{noEmptySpaces} High Socket");
    }

    public static ContinuitySocket ParseContinuitySocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.AsObject().TryParseContinuitySocket(), ContinuitySocket.CreateWithDefaults);

    private static ContinuitySocket TryParseContinuitySocket(this JsonObject node)
    {
        var nominalCurrent = GetResistanceThreshold(node);

        // A missing limit key gives null, and the ToString call on it throws inside the parser
        // lambda.
        var lowResistanceThreshold = node[GetLowResistanceKey(nominalCurrent)]!.ToString().ParseOhm();
        var highResistanceThreshold = node[GetHighResistanceKey(nominalCurrent)]!.ToString().ParseOhm();

        var compensationResistance = node["Rcomp Socket"]!.ToString().ParseOhm();
        var stopCriterionType = node["Stop Criterion Socket"]!.ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopCriterionDuration = Maybe<TimeSpan>.Nothing;

        if (stopCriterionType == StopCriterionType.Timer)
        {
            // Other criteria keep Nothing. For a timer, an unparsable duration throws through the
            // ! and Value.
            stopCriterionDuration = Maybe<TimeSpan>.From(node["Duration Socket"]!.ToString().ParseDuration()!.Value);
        }

        return new ContinuitySocket(nominalCurrent, lowResistanceThreshold, highResistanceThreshold, compensationResistance, stopCriterionDuration, stopCriterionType);
    }

    private static string GetLowResistanceKey(NominalCurrent nominalCurrent)
    {
        var (lowKey, _) = GetResistanceLimitsKeys(nominalCurrent.ToNormalized());
        return lowKey;
    }

    private static string GetHighResistanceKey(NominalCurrent nominalCurrent)
    {
        var (_, highKey) = GetResistanceLimitsKeys(nominalCurrent.ToNormalized());
        return highKey;
    }

    private static WireType GetWireType(JsonObject node)
    {
        return node["Wires"]!.ToString().ParseWireType();
    }

    private static NominalCurrent GetResistanceThreshold(JsonObject node)
    {
        return node["Iout Socket"]!.ToString().ParseNominalCurrent();
    }

    public static ContinuitySocketResult ParseContinuitySocketResult(this JsonObject rootNode)
    {
        var measures = rootNode["Values"]!;

        // The constructor takes the measures in the order r, u, i, rmax, uini, fini, time, not in
        // the order they are read here.
        var fini = measures["Fini"]!.ToString().ParseHertz();
        var i = measures["I"]!.ToString().ParseAmpere();
        var r = measures["R"]!.ToString().ParseOhm();
        var rmax = measures["Rmax"]!.ToString().ParseOhm();
        var time = measures["Time"]!.ToString().ParseDuration();
        var u = measures["U"]!.ToString().ParseVolt();
        var uini = measures["Uini"]!.ToString().ParseVolt();

        var settings = ParseContinuitySocket(rootNode["Settings"]!.AsObject());

        var resultInfo = rootNode.GetResultInfo();

        return new ContinuitySocketResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings, r, u, i, rmax, uini, fini, time);
    }
}

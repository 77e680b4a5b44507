/*
 * Converts external continuity test settings between the ContinuityExternal model and a flat JSON
 * settings object, and builds an external continuity result from a stored record. The low and high
 * resistance limits are stored under keys built from the selected nominal current, so parsing has
 * to read "Iout External" first and rebuild those keys from it. Some keys exist only in one case:
 * the duration only for a timer stop criterion, and the compensation value and wires section
 * depending on the wire type.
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

public static partial class ContinuityExternalExtensions
{
    public static void FillWith(this JsonNode continuityNode, ContinuityExternal settings)
    {
        FillIOutSelectionAndResistanceLimits(continuityNode, settings);
        FillCompensationResistance(continuityNode, settings);
        FillStopCriterion(continuityNode, settings);
        FillWires(continuityNode, settings);
    }

    private static void FillIOutSelectionAndResistanceLimits(JsonNode node, ContinuityExternal settings)
    {
        // The normalized nominal current is both the value of "Iout External" and part of both
        // limit key names, so changing how it is normalized moves the limits and must match the
        // parse side.
        var (strResistance, strLowResistance, strHighResistance) = GetSelectedResistanceThreshold(settings);

        node["Iout External"] = strResistance;
        node[strLowResistance] = settings.LowResistance.ToOhm();
        node[strHighResistance] = settings.HighResistance.ToOhm();
    }

    private static void FillWires(JsonNode node, ContinuityExternal settings)
    {
        node["Wires"] = settings.WireType.ToNormalized();
        // "Delta U" records whether a wires section is set, and "Wires Section" is added only when
        // it is, so a node without a section has no such key at all.
        node["Delta U"] = settings.WiresSection.ToOptionFlag();

        if (settings.WiresSection.HasValue)
        {
            node["Wires Section"] = settings.WiresSection.Value.ToNormalized();
        }
    }

    private static void FillCompensationResistance(JsonNode node, ContinuityExternal settings)
    {
        // Two-wire setups store the configured compensation resistance and four-wire setups store
        // the converted empty value. Any other wire type throws, which leaves the node with the
        // current and limits already written but no stop criterion or wires.
        node["Rcomp External"] = settings.WireType switch
        {
            WireType.TwoWires => settings.CompensationResistance.ToOhm(),
            WireType.FourWires => Maybe<double>.Nothing.ToOhm(),
            _ => throw new InvalidOperationException("Invalid Wire Type")
        };
    }

    private static void FillStopCriterion(JsonNode node, ContinuityExternal settings)
    {
        node["Stop Criterion External"] = settings.StopCriterionType.ToNormalized();

        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            node["Duration External"] = settings.StopCriterionDuration!.Value.ToDuration();
        }
    }

    private static (string nominalCurrent, string lowResistance, string highResistance) GetSelectedResistanceThreshold(ContinuityExternal settings)
    {
        var resistanceThreshold = settings.SelectedNominalCurrent.ToNormalized();
        var (lowKey, highKey) = GetResistanceLimitsKeys(resistanceThreshold);

        return (resistanceThreshold, lowKey, highKey);
    }

    private static (string lowKey, string highKey) GetResistanceLimitsKeys(string nominalResistanceThreshold)
    {
        // Both keys share the same stripped text between "R" and the suffix; for example, if the
        // normalized text is "10 mA" and its space is removed, the keys are "R10mA Low External"
        // and "R10mA High External".
        string noEmptySpaces = nominalResistanceThreshold.Remove(" ");

        return ($"R{noEmptySpaces} Low External", $"R{noEmptySpaces} High External");
    }

    public static ContinuityExternal ParseContinuityExternal(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.AsObject().TryParseContinuityExternal(), ContinuityExternal.CreateWithDefaults);

    private static ContinuityExternal TryParseContinuityExternal(this JsonObject node)
    {
        var nominalCurrent = GetNominalCurrent(node);

        // A missing key yields null, and the ToString call on it then throws inside the lambda;
        // the ! only silences the nullable warning.
        var lowResistanceThreshold = node[GetLowResistanceKey(nominalCurrent)]!.ToString().ParseOhm();
        var highResistanceThreshold = node[GetHighResistanceKey(nominalCurrent)]!.ToString().ParseOhm();
        var stopCriterionType = node["Stop Criterion External"]!.ToString().ParseStopCriterion();

        Maybe<TimeSpan> stopCriterionDuration = Maybe<TimeSpan>.Nothing;

        if (stopCriterionType == StopCriterionType.Timer)
        {
            // The duration is read only for a timer criterion. Because of the ! and Value, a timer
            // without a parsable duration throws instead of giving Nothing.
            stopCriterionDuration = Maybe<TimeSpan>.From(node["Duration External"]!.ToString().ParseDuration()!.Value);
        }

        var wireType = GetWireType(node);
        // The wire type decides the other reads: compensation resistance is read only for two
        // wires and the wires section only for four wires, and both are otherwise Nothing.
        var compensationResistance = GetCompensationResistance(wireType, node);

        var wireSection = GetWiresSection(node, wireType);

        return new ContinuityExternal(nominalCurrent, lowResistanceThreshold, highResistanceThreshold, compensationResistance, stopCriterionDuration, stopCriterionType, wireType, wireSection);
    }

    private static Maybe<double> GetCompensationResistance(WireType wireType, JsonObject node)
    {
        var compensationResistance = Maybe<double>.Nothing;

        if (wireType == WireType.TwoWires)
        {
            compensationResistance = node["Rcomp External"]!.ToString().ParseOhm();
        }

        return compensationResistance;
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

    private static Maybe<WiresSection> GetWiresSection(JsonObject node, WireType wireType)
    {
        return wireType == WireType.FourWires
            ? node["Wires Section"]!.ToString().ParseOptionalWiresSection()
            : Maybe<WiresSection>.Nothing;
    }

    private static NominalCurrent GetNominalCurrent(JsonObject node)
    {
        return node["Iout External"]!.ToString().ParseNominalCurrent();
    }

    public static ContinuityExternalResult ParseContinuityExternalResult(this JsonObject rootNode)
    {
        var measures = rootNode["Values"]!;

        // Each measure under "Values" goes through the parser for its unit. The constructor takes
        // them in a different order (r, u, i, rmax, uini, fini, time), so match arguments by name,
        // not by read order.
        var fini = measures["Fini"]!.ToString().ParseHertz();
        var i = measures["I"]!.ToString().ParseAmpere();
        var r = measures["R"]!.ToString().ParseOhm();
        var rmax = measures["Rmax"]!.ToString().ParseOhm();
        var time = measures["Time"]!.ToString().ParseDuration();
        var u = measures["U"]!.ToString().ParseVolt();
        var uini = measures["Uini"]!.ToString().ParseVolt();

        var settings = ParseContinuityExternal(rootNode["Settings"]!.AsObject());

        var resultInfo = rootNode.GetResultInfo();

        return new ContinuityExternalResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings, r, u, i, rmax, uini, fini, time);
    }
}

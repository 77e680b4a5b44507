/*
 * Converts dielectric single-voltage test settings between the DielectricSingleVoltage model and a
 * flat JSON settings object, and builds the matching result from a stored record. Parsing falls
 * back through SettingsExtensions.ParseOrDefault with DielectricSingleVoltage.CreateWithDefaults.
 */
using Domain.Models;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class DielectricSingleVoltageExtensions
{
    public static void FillWith(this JsonNode settingsNode, DielectricSingleVoltage settings)
    {
        settingsNode["Unom-var"] = settings.NominalVoltage.ToVolt();
        settingsNode["I Low"] = settings.LowIntensity.ToAmpere(5);
        settingsNode["I High"] = settings.HighIntensity.ToAmpere(5);
        // The stop criterion is written but not read back, since the constructor takes only
        // currents, nominal voltage and duration. The duration is always written here.
        settingsNode["Stop Criterion"] = settings.StopCriterionType.ToNormalized();
        settingsNode["Duration"] = settings.StopCriterionDuration.ToDuration();
    }

    public static DielectricSingleVoltage ParseDielectricSingleVoltage(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseDielectricSingleVoltage(), DielectricSingleVoltage.CreateWithDefaults);

    private static DielectricSingleVoltage TryParseDielectricSingleVoltage(this JsonNode node)
    {
        var nominalVoltage = node["Unom-var"]!.ToString().ParseVoltAsInteger()!.Value;
        var lowIntensity = node["I Low"]!.ToString().ParseAmpere();
        var highIntensity = node["I High"]!.ToString().ParseAmpere();
        // The ! and Value unwrap the parsed duration, so an unparsable "Duration" value throws
        // within the parser lambda.
        var duration = node["Duration"]!.ToString().ParseDuration()!.Value;

        return new DielectricSingleVoltage(lowIntensity, highIntensity, nominalVoltage, duration);
    }

    public static DielectricSingleVoltageResult ParseDielectricSingleVoltageResult(this JsonObject rootNode)
    {
        var measures = rootNode["Values"]!;

        var i = measures["I"]!.ToString().ParseAmpere();
        var imax = measures["Imax"]!.ToString().ParseAmpere();
        var time = measures["Time"]!.ToString().ParseDuration();
        var u = measures["U"]!.ToString().ParseVolt();
        var uini = measures["Uini"]!.ToString().ParseVolt();
        // The measure key is the lowercase "fini", and the constructor takes i, u, imax, uini,
        // fini, time in that order.
        var fini = measures["fini"]!.ToString().ParseHertz();

        var settings = ParseDielectricSingleVoltage(rootNode["Settings"]!.AsObject());

        var resultInfo = rootNode.GetResultInfo();

        return new DielectricSingleVoltageResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings, i, u, imax, uini, fini, time);
    }
}

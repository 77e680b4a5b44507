/*
 * Converts dielectric ramp test settings between the DielectricRamp model and a flat JSON settings
 * object, and builds a ramp test result from a stored record. Settings are parsed through
 * SettingsExtensions.ParseOrDefault with DielectricRamp.CreateWithDefaults as the fallback
 * factory.
 */
using Domain.Models;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class DielectricRampExtensions
{
    public static void FillWith(this JsonNode settingsNode, DielectricRamp settings)
    {
        settingsNode["I Low"] = settings.LowIntensity.ToAmpere(5);
        settingsNode["I High"] = settings.HighIntensity.ToAmpere(5);
        settingsNode["Ustart-var"] = settings.StartingVoltage.ToVolt();
        settingsNode["Unom-var"] = settings.NominalVoltage.ToVolt();
        // The stop criterion is written here, but the DielectricRamp constructor has no such
        // parameter, so parsing reads no "Stop Criterion" key.
        settingsNode["Stop Criterion"] = settings.StopCriterionType.ToNormalized();
        settingsNode["T Ramp Up"] = settings.RampUpDuration.ToDuration();
        settingsNode["T Test"] = settings.TestDuration.ToDuration();
        settingsNode["T Ramp Down"] = settings.RampDownDuration.ToDuration();
    }

    public static DielectricRamp ParseDielectricRamp(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseDielectricRamp(), DielectricRamp.CreateWithDefaults);

    private static DielectricRamp TryParseDielectricRamp(this JsonNode node)
    {
        var lowIntensity = node["I Low"]!.ToString().ParseAmpere();
        var highIntensity = node["I High"]!.ToString().ParseAmpere();
        // Voltages are parsed as integers and durations as durations, each unwrapped with ! and
        // Value, so a missing or unparsable value throws inside the parser lambda.
        var startingVoltage = node["Ustart-var"]!.ToString().ParseVoltAsInteger()!.Value;
        var nominalVoltage = node["Unom-var"]!.ToString().ParseVoltAsInteger()!.Value;
        var rampUpDuration = node["T Ramp Up"]!.ToString().ParseDuration()!.Value;
        var testDuration = node["T Test"]!.ToString().ParseDuration()!.Value;
        var rampDownDuration = node["T Ramp Down"]!.ToString().ParseDuration()!.Value;

        // The constructor expects ramp-up, ramp-down, then test duration, which differs from the
        // order in which the keys are read.
        return new DielectricRamp(lowIntensity, highIntensity, startingVoltage, nominalVoltage, rampUpDuration, rampDownDuration, testDuration);
    }

    public static DielectricRampResult ParseDielectricRampResult(this JsonObject rootNode)
    {
        var measures = rootNode["Values"]!;

        var i = measures["I"]!.ToString().ParseAmpere();
        var imax = measures["Imax"]!.ToString().ParseAmpere();
        var time = measures["Time"]!.ToString().ParseDuration();
        var u = measures["U"]!.ToString().ParseVolt();
        var uini = measures["Uini"]!.ToString().ParseVolt();
        // This key is spelled "fini" in lowercase here, while continuity results use "Fini". Keep
        // the exact spelling when changing either one.
        var fini = measures["fini"]!.ToString().ParseHertz();

        var settings = ParseDielectricRamp(rootNode["Settings"]!.AsObject());

        var resultInfo = rootNode.GetResultInfo();

        return new DielectricRampResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings, i, u, imax, uini, fini, time);
    }
}

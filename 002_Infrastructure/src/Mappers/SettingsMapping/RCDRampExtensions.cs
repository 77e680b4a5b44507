/*
 * Maps the RCD ramp test's settings to and from a JSON node, and builds a ramp history result
 * holding Itrip and Ttrip next to the supply voltages. The ramp settings have no duration or
 * current-factor key. They hold only the signal form, tripping-current selection, RCD type, time
 * delay and fault-voltage limit. Parsing them goes through ParseOrDefault, so failures yield
 * RCDRamp.CreateWithDefaults.
 */
#region Usings

using System.Text.Json.Nodes;
using Common;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;

#endregion

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class RCDRampExtensions
{
    public static void FillWith(this JsonNode settingsNode, RCDRamp settings)
    {
        settingsNode["I Form"] = settings.SignalForm.ToNormalized();
        settingsNode["Idn Selection"] = settings.SelectedTrippingCurrent.ToNormalized();

        var isCurrentVariable = settings.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
        // A selection other than UserDefined writes an empty Maybe here, so Idn-var appears on
        // every saved node.
        settingsNode["Idn-var"] = isCurrentVariable
            ? settings.VariableCurrent.ToAmpere(5)
            : Maybe<double>.Nothing.ToAmpere(3);

        settingsNode["RCD Type"] = settings.RcdType.ToNormalized();
        settingsNode["Time Delay"] = settings.RcdTimeDelay.ToNormalized();
        settingsNode["Ul"] = settings.FaultVoltageLimit.ToNormalized();
    }

    public static RCDRamp ParseRCDRamp(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseRCDRamp(), RCDRamp.CreateWithDefaults);

    private static RCDRamp TryParseRCDRamp(this JsonNode node)
    {
        var signalForm = node["I Form"]!.ToString().ParseSignalForm();

        var selectedTrippingCurrent = node["Idn Selection"]!.ToString().ParseRCDTrippingCurrent();

        var isVariableCurrent = selectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
        // Because Idn-var is read only under UserDefined, a missing key matters just for that
        // selection; any other selection never touches it.
        var variableCurrent = isVariableCurrent
            ? node["Idn-var"]!.ToString().ParseAmpere()
            : Maybe<double>.Nothing;

        var rcdType = node["RCD Type"]!.ToString().ParseRcdType();
        var rcdTimeDelay = node["Time Delay"]!.ToString().ParseRcdTimeDelay();
        var faultVoltageLimit = node["Ul"]!.ToString().ParseFaultVoltageLimit();

        return new RCDRamp(signalForm, selectedTrippingCurrent, variableCurrent, rcdType, rcdTimeDelay,
            faultVoltageLimit);
    }

    public static RCDRampResult ParseRCDRampResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;

        // Among these mappers only the ramp result reads Itrip; like the other Values entries, a
        // missing key throws straight to the caller.
        var current = valuesNode["Itrip"]!.ToString().ParseAmpere();
        var voltageUl_n = valuesNode["Ul-n"]!.ToString().ParseVolt();
        var voltageUl_pe = valuesNode["Ul-pe"]!.ToString().ParseVolt();
        var voltageUn_pe = valuesNode["Un-pe"]!.ToString().ParseVolt();
        var frequency = valuesNode["F"]!.ToString().ParseHertz();
        var voltageUf = valuesNode["Uf"]!.ToString().ParseVolt();
        var time = valuesNode["Ttrip"]!.ToString().ParseSeconds();

        // The Settings lookup and AsObject run outside the fallback, so only errors inside the
        // settings object become defaults.
        var settings = ParseRCDRamp(rootNode["Settings"]!.AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new RCDRampResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings,
            current, voltageUl_n, voltageUl_pe, voltageUn_pe, frequency, voltageUf, time);
    }
}

/*
 * Maps the RCD pulse test's settings, led by the current factor, to and from a JSON node. It also
 * builds a pulse history result that adds the trip time to the voltages and frequency.
 * TryParseRCDPulse reads back each key FillWith writes and runs inside ParseOrDefault. Any missing
 * key or unparsable value therefore replaces the whole settings object with
 * RCDPulse.CreateWithDefaults.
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

public static partial class RCDPulseExtensions
{
    public static void FillWith(this JsonNode settingsNode, RCDPulse settings)
    {
        settingsNode["I Factor"] = settings.CurrentFactor.ToNormalized();
        settingsNode["I Form"] = settings.SignalForm.ToNormalized();
        settingsNode["Idn Selection"] = settings.SelectedTrippingCurrent.ToNormalized();

        // For selections other than UserDefined, Idn-var still receives an empty ampere value,
        // keeping the key present on every write.
        var isCurrentVariable = settings.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
        settingsNode["Idn-var"] = isCurrentVariable
            ? settings.VariableCurrent.ToAmpere(5)
            : Maybe<double>.Nothing.ToAmpere(3);

        settingsNode["RCD Type"] = settings.RcdType.ToNormalized();
        settingsNode["Time Delay"] = settings.RcdTimeDelay.ToNormalized();
        settingsNode["Ul"] = settings.FaultVoltageLimit.ToNormalized();
    }

    public static RCDPulse ParseRCDPulse(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseRCDPulse(), RCDPulse.CreateWithDefaults);

    private static RCDPulse TryParseRCDPulse(this JsonNode node)
    {
        var currentFactor = node["I Factor"]!.ToString().ParseCurrentFactor();
        var signalForm = node["I Form"]!.ToString().ParseSignalForm();

        var selectedTrippingCurrent = node["Idn Selection"]!.ToString().ParseRCDTrippingCurrent();

        // The stored Idn-var is consulted only when the selection is UserDefined; otherwise the
        // variable current is Nothing regardless of the node's contents.
        var isVariableCurrent = selectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
        var variableCurrent = isVariableCurrent
            ? node["Idn-var"]!.ToString().ParseAmpere()
            : Maybe<double>.Nothing;

        var rcdType = node["RCD Type"]!.ToString().ParseRcdType();
        var rcdTimeDelay = node["Time Delay"]!.ToString().ParseRcdTimeDelay();
        var faultVoltageLimit = node["Ul"]!.ToString().ParseFaultVoltageLimit();

        return new RCDPulse(currentFactor, signalForm, selectedTrippingCurrent, variableCurrent, rcdType, rcdTimeDelay,
            faultVoltageLimit);
    }

    public static RCDPulseResult ParseRCDPulseResult(this JsonObject rootNode)
    {
        // Unlike the settings, the Values reads are not wrapped in a fallback: a missing key makes
        // the null-forgiven ToString throw to the caller.
        var valuesNode = rootNode["Values"]!;

        var voltageUl_n = valuesNode["Ul-n"]!.ToString().ParseVolt();
        var voltageUl_pe = valuesNode["Ul-pe"]!.ToString().ParseVolt();
        var voltageUn_pe = valuesNode["Un-pe"]!.ToString().ParseVolt();
        var frequency = valuesNode["F"]!.ToString().ParseHertz();
        var voltageUf = valuesNode["Uf"]!.ToString().ParseVolt();
        // Ttrip is parsed as seconds and passed last to the result constructor, after the voltage
        // Uf.
        var time = valuesNode["Ttrip"]!.ToString().ParseSeconds();

        var settings = ParseRCDPulse(rootNode["Settings"]!.AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new RCDPulseResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings,
            voltageUl_n, voltageUl_pe, voltageUn_pe, frequency, voltageUf, time);
    }
}

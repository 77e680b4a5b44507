/*
 * Maps the RCD no-trip test's settings to and from a JSON node, and builds a no-trip history
 * result from a stored result object. FillWith and TryParseRCDNoTrip share one key set. Settings
 * parsing is guarded by ParseOrDefault, so a bad settings node becomes default settings.
 * ParseRCDNoTripResult reads the measured values without that guard and hands the settings part to
 * ParseRCDNoTrip.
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

public static partial class RCDNoTripExtensions
{
    public static void FillWith(this JsonNode settingsNode, RCDNoTrip settings)
    {
        settingsNode["Duration"] = settings.TestDuration.ToNormalized();
        settingsNode["I Form"] = settings.SignalForm.ToNormalized();
        settingsNode["Idn Selection"] = settings.SelectedTrippingCurrent.ToNormalized();

        // The Idn-var key is always written so the node keeps the same shape; for any selection
        // other than UserDefined it holds an empty Maybe formatted as amperes.
        var isCurrentVariable = settings.SelectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
        settingsNode["Idn-var"] = isCurrentVariable
            ? settings.VariableCurrent.ToAmpere(5)
            : Maybe<double>.Nothing.ToAmpere(3);

        settingsNode["RCD Type"] = settings.RcdType.ToNormalized();
        settingsNode["Time Delay"] = settings.RcdTimeDelay.ToNormalized();
        settingsNode["Ul"] = settings.FaultVoltageLimit.ToNormalized();
    }

    public static RCDNoTrip ParseRCDNoTrip(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseRCDNoTrip(), RCDNoTrip.CreateWithDefaults);

    private static RCDNoTrip TryParseRCDNoTrip(this JsonNode node)
    {
        var testDuration = node["Duration"]!.ToString().ParseRCDNoTripDuration();
        var signalForm = node["I Form"]!.ToString().ParseSignalForm();

        var selectedTrippingCurrent = node["Idn Selection"]!.ToString().ParseRCDTrippingCurrent();

        // Idn-var is read only for UserDefined, so whatever a node with another selection holds
        // there is ignored and the variable current becomes Nothing.
        var isVariableCurrent = selectedTrippingCurrent == RCDTrippingCurrent.UserDefined;
        var variableCurrent = isVariableCurrent
            ? node["Idn-var"]!.ToString().ParseAmpere()
            : Maybe<double>.Nothing;

        var rcdType = node["RCD Type"]!.ToString().ParseRcdType();
        var rcdTimeDelay = node["Time Delay"]!.ToString().ParseRcdTimeDelay();
        var faultVoltageLimit = node["Ul"]!.ToString().ParseFaultVoltageLimit();

        return new RCDNoTrip(testDuration, signalForm, selectedTrippingCurrent, variableCurrent, rcdType,
            rcdTimeDelay, faultVoltageLimit);
    }

    public static RCDNoTripResult ParseRCDNoTripResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;

        var voltageUl_n = valuesNode["Ul-n"]!.ToString().ParseVolt();
        var voltageUl_pe = valuesNode["Ul-pe"]!.ToString().ParseVolt();
        var voltageUn_pe = valuesNode["Un-pe"]!.ToString().ParseVolt();
        // The frequency key is lowercase 'f' here, while the pulse and ramp results read 'F';
        // JsonObject key lookup is case-sensitive by default.
        var frequency = valuesNode["f"]!.ToString().ParseHertz();
        var voltageUf = valuesNode["Uf"]!.ToString().ParseVolt();

        // A missing or non-object Settings entry throws here, before ParseOrDefault is entered, so
        // it propagates to the caller instead of producing defaults.
        var settings = ParseRCDNoTrip(rootNode["Settings"]!.AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new RCDNoTripResult(resultInfo.Description, resultInfo.Status, resultInfo.ExecutedAt, settings,
            voltageUl_n, voltageUl_pe, voltageUn_pe, frequency, voltageUf);
    }
}

/*
 * Converts discharge test settings for the socket and tripod variants to and from JSON nodes, and
 * builds their result objects from a stored result node. Each FillWith writes settings under fixed
 * keys, and the matching try-parse method reads the same keys back, so a key renamed in one must
 * be renamed in the other. The public settings parsers pass the try-parse method and the type's
 * CreateWithDefaults factory to SettingsExtensions.ParseOrDefault. The result parsers read the
 * measured values from Values, parse Settings through those settings parsers, and combine both
 * with the shared result info.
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

public static partial class DischargeExtensions
{
    // ------------------- DischargeSocket -------------------

    public static void FillWith(this JsonNode settingsNode, DischargeSocket settings)
    {
        settingsNode["U High Socket"] = settings.DischargeVoltage.ToNormalized();
        settingsNode["Measure"] = settings.DischargeMeasureType.ToNormalized();
        settingsNode["T High Socket"] = settings.MaximumDischargeTime.ToSeconds();
        settingsNode["Duration"] = settings.Duration.ToDuration();
    }

    /// <summary>
    /// Both the try-parse method and the defaults factory are passed as delegates, so neither runs
    /// until ParseOrDefault calls it. Any key access or .Value unwrapping in the try-parse
    /// therefore happens inside that call.
    /// </summary>
    public static DischargeSocket ParseDischargeSocket(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseDischargeSocket(), DischargeSocket.CreateWithDefaults);

    private static DischargeSocket TryParseDischargeSocket(this JsonNode node)
    {
        var uHigh = node["U High Socket"].ToString().ParseDischargeVoltage();
        var measure = node["Measure"].ToString().ParseDischargeMeasureType();
        // Seconds and duration are unwrapped with .Value here, while the result parser keeps its
        // timings as Maybe.
        var tHigh = node["T High Socket"].ToString().ParseSeconds().Value;
        var duration = node["Duration"].ToString().ParseDuration().Value;

        return new DischargeSocket(
            uHigh,
            measure,
            tHigh,
            duration);
    }

    public static DischargeSocketResult ParseDischargeSocketResult(this JsonObject rootNode)
    {
        // If Values is absent, or any of its four keys is absent, the indexer yields null and the
        // following ToString call throws, so this method fails instead of falling back to
        // defaults.
        var values = rootNode["Values"];

        Maybe<TimeSpan> time = values["T"].ToString().ParseSeconds();
        Maybe<double> voltage = values["Ul-n"].ToString().ParseVolt();
        Maybe<double> vup = values["Vup"].ToString().ParseVolt();
        Maybe<double> vupStart = values["VupStart"].ToString().ParseVolt();

        // AsObject runs before ParseDischargeSocket is entered, so a missing or non-object
        // Settings entry throws from this method.
        var settings = ParseDischargeSocket(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new DischargeSocketResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            time,
            voltage,
            vup,
            vupStart);
    }

    // ------------------- DischargeTripod -------------------

    public static void FillWith(this JsonNode settingsNode, DischargeTripod settings)
    {
        settingsNode["U High Tripod"] = settings.DischargeVoltage.ToNormalized();
        // Tripod settings have no measure type or duration, so only these two keys are written,
        // and TryParseDischargeTripod reads only these two back.
        settingsNode["T High Tripod"] = settings.MaximumDischargeTime.ToSeconds();
    }

    public static DischargeTripod ParseDischargeTripod(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseDischargeTripod(), DischargeTripod.CreateWithDefaults);

    private static DischargeTripod TryParseDischargeTripod(this JsonNode node)
    {
        var uHigh = node["U High Tripod"].ToString().ParseDischargeVoltage();
        var tHigh = node["T High Tripod"].ToString().ParseSeconds().Value;

        return new DischargeTripod(uHigh, tHigh);
    }

    public static DischargeTripodResult ParseDischargeTripodResult(this JsonObject rootNode)
    {
        var values = rootNode["Values"];

        Maybe<TimeSpan> time = values["T"].ToString().ParseSeconds();
        Maybe<double> voltage = values["Ul-n"].ToString().ParseVolt();
        Maybe<double> vup = values["Vup"].ToString().ParseVolt();
        Maybe<double> vupStart = values["VupStart"].ToString().ParseVolt();

        var settings = ParseDischargeTripod(rootNode["Settings"].AsObject());
        var resultInfo = rootNode.GetResultInfo();

        return new DischargeTripodResult(
            resultInfo.Description,
            resultInfo.Status,
            resultInfo.ExecutedAt,
            settings,
            time,
            voltage,
            vup,
            vupStart);
    }
}

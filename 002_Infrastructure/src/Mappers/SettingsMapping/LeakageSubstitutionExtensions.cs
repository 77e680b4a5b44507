/*
 * Converts leakage-substitution settings to and from a JSON settings node keyed by display-style
 * names, and builds a LeakageSubstitutionResult from a stored result object. FillWith and
 * TryParseLeakageSubstitution mirror each other key for key, including the rule that the duration
 * key is present only under the Timer stop criterion, so a key or condition changed on one side
 * must change on the other too. Result parsing reads measured values from "Values", reuses the
 * settings parser on "Settings", and takes description, status and execution time from
 * GetResultInfo.
 */
using System.Text.Json.Nodes;
using Common;
using Infrastructure.Helpers;
using Domain.Models.History.SingleTestResults;
using Domain.Models.SingleTests;
using Domain.Models.SingleTests.SharedTypes;
using Infrastructure.Mappers.MeasureResultsMapping;

namespace Infrastructure.Mappers.SettingsMapping;

public static partial class LeakageSubstitutionExtensions
{
    /// <summary>
    /// Both thresholds are written in amperes with a precision argument of 5; the duration is
    /// written only for Timer, and then StopCriterionDuration must hold a value because it is
    /// unwrapped with the null-forgiving operator.
    /// </summary>
    public static void FillWith(this JsonNode settingsNode, LeakageSubstitution settings)
    {
        settingsNode["I Subs Low"] = settings.LowThresholdCurrent.ToAmpere(5);
        settingsNode["I Subs High"] = settings.HighThresholdCurrent.ToAmpere(5);
        settingsNode["Stop Criterion Substitution"] = settings.StopCriterionType.ToNormalized();
        if (settings.StopCriterionType == StopCriterionType.Timer)
        {
            settingsNode["Duration Substitution"] = settings.StopCriterionDuration!.Value.ToDuration();
        }
    }

    /// <summary>
    /// The real read runs inside a lambda handed to SettingsExtensions.ParseOrDefault, with
    /// LeakageSubstitution.CreateWithDefaults passed as the default.
    /// </summary>
    public static LeakageSubstitution ParseLeakageSubstitution(this JsonNode node)
        => SettingsExtensions.ParseOrDefault(() => node.TryParseLeakageSubstitution(), LeakageSubstitution.CreateWithDefaults);

    private static LeakageSubstitution TryParseLeakageSubstitution(this JsonNode node)
    {
        // A missing key makes the indexer return null, so ToString throws NullReferenceException
        // inside the parse lambda.
        Maybe<double> LowThresholdCurrent = node["I Subs Low"].ToString().ParseAmpere();
        Maybe<double> HighThresholdCurrent = node["I Subs High"].ToString().ParseAmpere();
        StopCriterionType StopCriterionType = node["Stop Criterion Substitution"].ToString().ParseStopCriterion();
        Maybe<TimeSpan> StopCriterionDuration = Maybe<TimeSpan>.Nothing;
        if (StopCriterionType == StopCriterionType.Timer)
        {
            // Read only for Timer, matching FillWith; for every other criterion the duration stays
            // Nothing.
            StopCriterionDuration = Maybe<TimeSpan>.From(node["Duration Substitution"].ToString().ParseDuration().Value);
        }

        return new LeakageSubstitution(LowThresholdCurrent, HighThresholdCurrent, StopCriterionType, StopCriterionDuration);
    }

    public static LeakageSubstitutionResult ParseLeakageSubstitutionResult(this JsonObject rootNode)
    {
        var valuesNode = rootNode["Values"]!;
        Maybe<double> I = valuesNode["I"].ToString().ParseAmpere();
        Maybe<double> P = valuesNode["P"].ToString().ParseWatt();
        Maybe<TimeSpan> Time = valuesNode["Time"].ToString().ParseDuration();
        Maybe<double> UL_N = valuesNode["ULN"].ToString().ParseVolt();

        // AsObject throws InvalidOperationException when "Settings" is not a JSON object.
        var settingsNode = rootNode["Settings"]!.AsObject();
        LeakageSubstitution leakageSubstitutionSettings = ParseLeakageSubstitution(settingsNode);
        TestResultInfo results = rootNode.GetResultInfo();
        return new LeakageSubstitutionResult(results.Description, results.Status, results.ExecutedAt, leakageSubstitutionSettings, I, P, UL_N, Time);
    }
}

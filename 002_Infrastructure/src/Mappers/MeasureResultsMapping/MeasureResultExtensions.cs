/*
 * Turns JSON result documents into MeasureResult values. The header's "File Type" picks single
 * test, visual inspection or automatic script. A single test is then routed to one of 24 typed
 * parsers, chosen from "Function Name" and the Settings section. Automatic scripts need their
 * related result nodes, so they enter only through ParseAutomaticScriptResult. That method first
 * sends each related node through the single-test and inspection path, then parses the script
 * itself.
 */
using System.Text.Json.Nodes;
using Domain.Models.History;
using Domain.Models.History.SingleTestResults;
using Domain.Models.History.VisualInspections;
using Domain.Models.SingleTests;
using Infrastructure.Helpers;
using Infrastructure.Mappers.AutomaticScripts;
using Infrastructure.Mappers.SettingsMapping;
using Infrastructure.Mappers.VisualInspections;

namespace Infrastructure.Mappers.MeasureResultsMapping;

public static class MeasureResultExtensions
{
    /// <summary>
    /// The node must be a JSON object holding a "Header" section, or the lookups and AsObject calls
    /// throw.
    /// </summary>
    public static MeasureResult ParseSingleTestOrInspectionResult(this JsonNode rootNode)
    {
        var measureType = GetMeasureType(rootNode);

        // An automatic script cannot be parsed here because its related result nodes are not
        // available. That arm throws and points callers to the dedicated method.
        return measureType switch
        {
            MeasureType.SingleTest => ParseSingleTest(rootNode.AsObject()),
            MeasureType.VisualInspection => ParseVisualInspection(rootNode.AsObject()),
            MeasureType.AutomaticScript => throw InvalidOperation(),
            _ => throw new InvalidOperationException($"Uknown measure type '{measureType}'."),
        };
    }

    /// <summary>
    /// Returns the exception rather than throwing it, so the switch arm can use it in a throw
    /// expression.
    /// </summary>
    private static InvalidOperationException InvalidOperation() 
        => new("Automatic script result should be parsed using the dedicated method 'ParseAutomaticScriptResult'.");

    private static MeasureType GetMeasureType(JsonNode rootNode)
    {
        // A missing "Header" or "File Type" yields null and the call throws. For a string value,
        // ToString gives its content without quotes.
        var measureTypeText = rootNode["Header"]["File Type"].ToString();

        return measureTypeText.ParseMeasureType();
    }

    private static MeasureResult ParseSingleTest(JsonObject rootNode)
    {
        var testType = GetTestType(rootNode);

        // Each arm passes its typed result through From, so the returned object's runtime type is
        // MeasureResult<TResult> for that test. An enum value with no arm falls to the default
        // case and throws.
        return testType switch
        {
            SingleTestType.ContinuityExternal => From(rootNode.ParseContinuityExternalResult()),
            SingleTestType.ContinuitySocket => From(rootNode.ParseContinuitySocketResult()),
            SingleTestType.InsulationExternal => From(rootNode.ParseInsulationExternalResult()),
            SingleTestType.InsulationSocket => From(rootNode.ParseInsulationSocketResult()),
            SingleTestType.DielectricSingleVoltage => From(rootNode.ParseDielectricSingleVoltageResult()),
            SingleTestType.DielectricRamp => From(rootNode.ParseDielectricRampResult()),
            SingleTestType.RCDNoTrip => From(rootNode.ParseRCDNoTripResult()),
            SingleTestType.RCDPulse => From(rootNode.ParseRCDPulseResult()),
            SingleTestType.RCDRamp => From(rootNode.ParseRCDRampResult()),
            SingleTestType.LoopImpedance => From(rootNode.ParseLoopImpedanceResult()),
            SingleTestType.LineImpedance => From(rootNode.ParseLineImpedanceResult()),
            SingleTestType.PowerSocket => From(rootNode.ParsePowerSocketResult()),
            SingleTestType.PowerClamp => From(rootNode.ParsePowerClampResult()),
            SingleTestType.PowerAndLeakage => From(rootNode.ParsePowerAndLeakageResult()),
            SingleTestType.LeakageDirectSocket => From(rootNode.ParseLeakageDirectSocketResult()),
            SingleTestType.LeakageDirectClamp => From(rootNode.ParseLeakageDirectClampResult()),
            SingleTestType.LeakageDifferentialSocket => From(rootNode.ParseLeakageDifferentialSocketResult()),
            SingleTestType.LeakageDifferentialClamp => From(rootNode.ParseLeakageDifferentialClampResult()),
            SingleTestType.LeakageSubstitution => From(rootNode.ParseLeakageSubstitutionResult()),
            SingleTestType.TouchLeakageSocket => From(rootNode.ParseTouchLeakageSocketResult()),
            SingleTestType.TouchLeakageTripod => From(rootNode.ParseTouchLeakageTripodResult()),
            SingleTestType.DischargeSocket => From(rootNode.ParseDischargeSocketResult()),
            SingleTestType.DischargeTripod => From(rootNode.ParseDischargeTripodResult()),
            SingleTestType.PhaseRotation => From(rootNode.ParsePhaseRotationResult()),
            _ => throw new InvalidOperationException($"Invalid single test type '{testType}'."),
        };
    }

    private static SingleTestType GetTestType(JsonNode rootNode)
    {
        var functionName = rootNode["Header"]["Function Name"].ToString();
        // The test type depends on two inputs: the function name and the value
        // GetSenseIfApplicableFor extracts from the Settings section for that name.
        var sense = rootNode["Settings"].GetSenseIfApplicableFor(functionName);

        return functionName.ParseSingleTestType(sense);
    }

    /// <summary>
    /// A generic helper, so each switch arm keeps its concrete result type while the method returns
    /// the shared MeasureResult type.
    /// </summary>
    private static MeasureResult<T> From<T>(T result) where T : SingleTestResult
        => MeasureResult<T>.FromSingleTest(result);

    private static MeasureResult ParseVisualInspection(JsonObject rootNode)
    {
        var result = rootNode.ParseVisualInspectionResult();

        return MeasureResult<VisualInspectionResult>.FromVisualInspection(result);
    }

    /// <summary>
    /// Reads the header fields common to results: description, status via ParseMeasureStatus, and
    /// execution time via ParseDateTime. Each key must be present.
    /// </summary>
    internal static TestResultInfo GetResultInfo(this JsonObject rootNode)
    {
        var description = rootNode["Header"]["Description"].ToString();
        var status = rootNode["Header"]["Status"].ToString().ParseMeasureStatus();
        var executedAt = rootNode["Header"]["Date Time"].ToString().ParseDateTime();

        return new TestResultInfo(description, status, executedAt);
    }

    public static MeasureResult ParseAutomaticScriptResult(
        this JsonNode rootNode,
        IEnumerable<JsonNode> relatedResultsNodes)
    {
        // Related nodes are parsed eagerly and in order. A bad node, including one that is itself
        // an automatic script, throws before the script is parsed.
        var relatedResultsByMeasure = relatedResultsNodes
            .Select(node => node.ParseSingleTestOrInspectionResult())
            .ToArray();

        // This binds to a different overload: a JsonObject extension taking the parsed results. It
        // does not recurse, since MeasureResult[] is not IEnumerable<JsonNode>.
        var scriptResult = rootNode.AsObject().ParseAutomaticScriptResult(relatedResultsByMeasure);
        var measureResult = MeasureResult<Domain.Models.AutomaticScripts.AutomaticScript>.FromAutomaticScript(scriptResult);

        return measureResult;
    }
}

/// <summary>
/// Holds the header values shared by results; as a record it compares by value.
/// </summary>
public record TestResultInfo(string Description, MeasureStatus Status, DateTime ExecutedAt)
{
}

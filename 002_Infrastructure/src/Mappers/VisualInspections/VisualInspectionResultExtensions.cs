/*
 * Turns a stored visual inspection record into a VisualInspectionResult by walking the "Settings"
 * object level by level and reading name, description and time from "Header". At each of the first
 * two levels, an object that has any key besides "QUESTION" and "Evaluation" is treated as a
 * section: both keys are removed from it in place, and its remaining properties are parsed as the
 * next level. The caller's JSON object is changed by this walk.
 */
using Domain.Models.History.VisualInspections;
using Infrastructure.Helpers;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.VisualInspections;

// Visual inspection results are json objects.
// JSON structure:
// - Header: information about the visual inspection.
// - Settings: the 3 instruction levels.
// We have to reconstruct the instructions structure from the json file (3 levels):
// - FirstLevel - Instructions are sections with several instructions inside.
// - SecondLevel - Instructions are sections with several instructions inside.
// - ThirdLevel - Instructions are single instructions with a result.
// FirstLevel instruction is a section / has several second level instructions / or it's a SecondLevel instruction (with results)
// SecondLevel instruction is a section / has several third level instructions / or it's a ThirdLevel instruction (with results)
public static class VisualInspectionResultExtensions
{
    private const string EvaluationKey = "Evaluation";

    public static VisualInspectionResult ParseVisualInspectionResult(this JsonObject rootNode)
    {
        var instructionsResults = ParseFirstLevelInstructions(rootNode["Settings"]!.AsObject());

        return CreateVisualInspectionResult(rootNode, instructionsResults);
    }

    private static VisualInspectionResult CreateVisualInspectionResult(JsonObject rootNode, IEnumerable<FirstLevelInstructionResult> instructionsResults)
    {
        var name = rootNode["Header"]!["Visual Inspection Name"]!.ToString();
        var description = rootNode["Header"]!["Description"]!.ToString();
        var executedAt = rootNode["Header"]!["Date Time"]!.ToString().ParseDateTime();

        return new VisualInspectionResult(name, description, executedAt, instructionsResults);
    }

    private static IEnumerable<FirstLevelInstructionResult> ParseFirstLevelInstructions(JsonObject instructionsNode)
    {
        List<FirstLevelInstructionResult> instructionsResults = [];

        // Every property of "Settings" is parsed as one first-level instruction, in the object's
        // property order, and each value must be a JSON object or AsObject throws.
        foreach (var node in instructionsNode)
        {
            var instructionResult = ParseFirstLevelInstruction(node.Value!.AsObject());
            instructionsResults.Add(instructionResult);
        }

        return instructionsResults;
    }

    private static FirstLevelInstructionResult ParseFirstLevelInstruction(JsonObject instructionNode)
    {
        var question = instructionNode["QUESTION"]!.ToString();
        // For example, {"QUESTION":"q","Evaluation":"x","A":{...}} has the extra key "A", so it
        // becomes a section and its "Evaluation" is dropped and never parsed.
        if (ContainsSubLevel(instructionNode))
        {
            // Both removals are needed because the next level iterates every remaining property
            // and calls AsObject on it, and that call would throw on the question or evaluation
            // value.
            instructionNode.Remove("QUESTION");
            instructionNode.Remove(EvaluationKey);
            var subLevelInstructions = ParseSecondLevelInstructions(instructionNode);
            return new FirstLevelInstructionResult(question, subLevelInstructions);
        }

        var status = instructionNode[EvaluationKey]!.ToString().ParseMeasureStatus();
        return new FirstLevelInstructionResult(question, status);
    }

    private static bool ContainsSubLevel(JsonObject instructionNode)
    {
        return instructionNode.Any(IsSubLevelNode);
    }

    private static bool IsSubLevelNode(KeyValuePair<string, JsonNode?> entry)
    {
        // Key comparison is ordinal and case-sensitive, so a key such as "Question" counts as a
        // sub-level entry.
        bool isQuestionNode = entry.Key.Equals("QUESTION");
        bool isEvaluationNode = entry.Key.Equals(EvaluationKey);
        return !isQuestionNode && !isEvaluationNode;
    }

    private static IEnumerable<SecondLevelInstructionResult> ParseSecondLevelInstructions(JsonObject instructionsNode)
    {
        List<SecondLevelInstructionResult> instructionsResults = [];

        foreach (var node in instructionsNode)
        {
            var instructionResult = ParseSecondLevelInstruction(node.Value!.AsObject());
            instructionsResults.Add(instructionResult);
        }

        return instructionsResults;
    }

    private static SecondLevelInstructionResult ParseSecondLevelInstruction(JsonObject instructionNode)
    {
        var question = instructionNode["QUESTION"]!.ToString();
        if (ContainsSubLevel(instructionNode))
        {
            instructionNode.Remove("QUESTION");
            instructionNode.Remove(EvaluationKey);
            var thirdLevelInstructions = ParseThirdLevelInstructions(instructionNode);
            return new SecondLevelInstructionResult(question, thirdLevelInstructions);
        }

        var status = instructionNode[EvaluationKey]!.ToString().ParseMeasureStatus();
        return new SecondLevelInstructionResult(question, status);
    }

    private static IEnumerable<ThirdLevelInstructionResult> ParseThirdLevelInstructions(JsonObject instructionsNode)
    {
        List<ThirdLevelInstructionResult> instructionsResults = [];

        foreach (var node in instructionsNode)
        {
            // Third-level instructions are always leaves: only "QUESTION" and "Evaluation" are
            // read, and any other keys on them are ignored.
            var instructionResult = ParseThirdLevelInstruction(node.Value!.AsObject());
            instructionsResults.Add(instructionResult);
        }

        return instructionsResults;
    }

    private static ThirdLevelInstructionResult ParseThirdLevelInstruction(JsonObject instructionNode)
    {
        var question = instructionNode["QUESTION"]!.ToString();
        var status = instructionNode[EvaluationKey]!.ToString().ParseMeasureStatus();

        return new ThirdLevelInstructionResult(question, status);
    }
}

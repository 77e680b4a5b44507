/*
 * Converts a VisualInspection to and from a three-level JSON layout. Writing produces a Header
 * object (name, description, a fixed file type and the count of checks) and a Settings object. In
 * Settings each check is keyed "Check nnn" with its text under QUESTION, and nests children keyed
 * "Sub-check nnn" and then "Sub-sub-check nnn". Reading walks Settings in document order, takes
 * each QUESTION as the name and treats every other key as a child, so key names are not checked.
 * Parsing removes QUESTION keys, so the JsonObject passed in is changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Domain.Models.VisualInspections;

namespace Infrastructure.Mappers.VisualInspections;

public static class VisualInspectionExtensions
{
    /// <summary>
    /// Key holding an instruction's text at every level; when parsing, any other key in a node
    /// counts as a child instruction.
    /// </summary>
    internal const string NameKey = "QUESTION";

    public static void FillWith(this JsonObject rootNode, VisualInspection inspection)
    {
        FillHeader(rootNode, inspection);
        FillInstructions(rootNode, inspection);
    }

    private static void FillHeader(JsonObject rootNode, VisualInspection inspection)
    {
        rootNode["Header"] = new JsonObject()
        {
            ["Visual Inspection Name"] = inspection.Name,
            ["Description"] = inspection.Description,
            ["File Type"] = "Visual Inspection Definition",
            ["Number Of Checks"] = GetFirstLevelInstructionCount(inspection)
        };
    }

    private static int GetFirstLevelInstructionCount(VisualInspection inspection)
    {
        return inspection.Instructions.Count();
    }

    private static void FillInstructions(JsonObject rootNode, VisualInspection inspection)
    {
        var instructionsNode = new JsonObject();
        
        var instructionNumber = 0;
        foreach (var firstLevelInstruction in inspection.Instructions)
        {
            // Pre-increment starts numbering at 1, and each parent restarts it, e.g. the second
            // sub-check under any check is "Sub-check 002".
            var identifier = GetIdentifierFor(firstLevelInstruction, ++instructionNumber);
            var instructionNode = CreateInstructionNodeFor(firstLevelInstruction.Name);
            
            // Add throws on a duplicate key; the running counter keeps identifiers unique within
            // one parent.
            instructionsNode.Add(identifier, instructionNode);
            
            // The node is fetched back through the indexer because CreateInstructionNodeFor
            // returns a JsonNode, and the next level needs a JsonObject to add keys to.
            var node = instructionsNode[identifier].AsObject();
            FillSecondLevel(firstLevelInstruction.SubInstructions, node);
        }

        rootNode["Settings"] = instructionsNode;
    }

    private static string GetIdentifierFor(FirstLevelInstruction firstLevelInstruction, int instructionNumber)
    {
        var strInstructionNumber = FormatThreePositionNumber(instructionNumber);
        return "Check " + strInstructionNumber;
    }

    private static string FormatThreePositionNumber(int instructionNumber)
    {
        // "000" pads to at least three digits: 7 gives "007", 1234 stays "1234".
        return instructionNumber.ToString("000");
    }
    
    private static JsonNode CreateInstructionNodeFor(string instructionName)
    {
        return new JsonObject()
        {
            [NameKey] = instructionName
        };
    }

    private static void FillSecondLevel(IEnumerable<SecondLevelInstruction> instructions,
        JsonObject firstLevelInstructionNode)
    {
        var instructionNumber = 0;
        foreach (var secondLevelInstruction in instructions)
        {
            var identifier = GetIdentifierFor(secondLevelInstruction, ++instructionNumber);
            var instructionNode = CreateInstructionNodeFor(secondLevelInstruction.Name);
            
            firstLevelInstructionNode.Add(identifier, instructionNode);
            
            var node = firstLevelInstructionNode[identifier].AsObject();
            FillThirdLevel(secondLevelInstruction.SubInstructions, node);
        }
    }

    private static string GetIdentifierFor(SecondLevelInstruction instruction, int instructionNumber)
    {
        var strInstructionNumber = FormatThreePositionNumber(instructionNumber);
        return "Sub-check " + strInstructionNumber;
    }

    private static void FillThirdLevel(IEnumerable<ThirdLevelInstruction> instructions,
        JsonObject secondLevelInstructionNode)
    {
        var instructionNumber = 0;
        foreach (var thirdLevelInstruction in instructions)
        {
            var identifier = GetIdentifierFor(thirdLevelInstruction, ++instructionNumber);
            var instructionNode = CreateInstructionNodeFor(thirdLevelInstruction.Name);
            
            secondLevelInstructionNode.Add(identifier, instructionNode);
        }
    }
    
    private static string GetIdentifierFor(ThirdLevelInstruction instruction, int instructionNumber)
    {
        var strInstructionNumber = FormatThreePositionNumber(instructionNumber);
        return "Sub-sub-check " + strInstructionNumber;
    }
    
    public static VisualInspection ParseVisualInspection(this JsonObject rootNode)
    {
        // Settings must exist and be an object, and so must each value under it, since AsObject
        // throws otherwise.
        var instructions = ParseFirstLevelInstructions(rootNode["Settings"].AsObject());
        return CreateVisualInspection(rootNode, instructions);
    }

    private static VisualInspection CreateVisualInspection(JsonObject rootNode, 
        IEnumerable<FirstLevelInstruction> instructions)
    {
        var name = rootNode["Header"]["Visual Inspection Name"].ToString();
        var description = rootNode["Header"]["Description"].ToString();
        return new VisualInspection(name, description, instructions);
    }

    private static IEnumerable<FirstLevelInstruction> ParseFirstLevelInstructions(JsonObject resultsNode)
    {
        var instructions = new List<FirstLevelInstruction>();
            
        // JsonObject keeps keys in document order, so checks come back in file order, not sorted
        // by their numbers.
        foreach (var resultNode in resultsNode)
        {
            var instruction = ParseFirstLevelInstruction(resultNode.Value.AsObject());
            instructions.Add(instruction);
        }

        return instructions;
    }
    
    private static FirstLevelInstruction ParseFirstLevelInstruction(JsonObject instructionNode)
    {
        // A node without QUESTION yields null here, and calling ToString on it throws.
        var instructionName = instructionNode[NameKey].ToString();

        var subLevelInstructions = Enumerable.Empty<SecondLevelInstruction>();

        if (ContainsSubLevel(instructionNode))
        {
            // Removing the name key leaves only child entries, so the next level treats every
            // remaining key as a sub-instruction.
            instructionNode.Remove(NameKey);
            subLevelInstructions = ParseSecondLevelInstructions(instructionNode);
        }

        return new FirstLevelInstruction(instructionName, subLevelInstructions);
    }

    private static bool ContainsSubLevel(JsonObject instructionNode)
    {
        // A node whose only key is QUESTION has no children and keeps the empty sequence.
        return instructionNode.Any(pair => !pair.Key.Equals(NameKey));
    }
    
    private static IEnumerable<SecondLevelInstruction> ParseSecondLevelInstructions(JsonObject instructionsNode)
    {
        var instructions = new List<SecondLevelInstruction>();
            
        foreach (var resultNode in instructionsNode)
        {
            var instruction = ParseSecondLevelInstruction(resultNode.Value.AsObject());
            instructions.Add(instruction);
        }

        return instructions;
    }
    
    private static SecondLevelInstruction ParseSecondLevelInstruction(JsonObject instructionNode)
    {
        var instructionName = instructionNode[NameKey].ToString();

        var subLevelInstructions = Enumerable.Empty<ThirdLevelInstruction>();
        if (ContainsSubLevel(instructionNode))
        {
            instructionNode.Remove(NameKey);
            subLevelInstructions = ParseThirdLevelInstructions(instructionNode);
        }
        
        return new SecondLevelInstruction(instructionName, subLevelInstructions);
    }
    
    private static IEnumerable<ThirdLevelInstruction> ParseThirdLevelInstructions(JsonObject instructionsNode)
    {
        var instructions = new List<ThirdLevelInstruction>();
            
        foreach (var resultNode in instructionsNode)
        {
            var instruction = ParseThirdLevelInstruction(resultNode.Value.AsObject());
            instructions.Add(instruction);
        }

        return instructions;
    }
    
    private static ThirdLevelInstruction ParseThirdLevelInstruction(JsonObject instructionNode)
    {
        // The third level is the deepest: only QUESTION is read, and any other keys in the node
        // are ignored.
        return new ThirdLevelInstruction(instructionNode[NameKey].ToString());
    }
}

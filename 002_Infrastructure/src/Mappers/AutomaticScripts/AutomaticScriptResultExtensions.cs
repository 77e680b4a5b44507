/*
 * Builds an AutomaticScriptResult from a JSON root node: the name and description come from its
 * Header object, and the execution date comes from the last related result.
 */
using Domain.Models.History;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.AutomaticScripts;

public static class AutomaticScriptResultExtensions
{
    public static AutomaticScriptResult ParseAutomaticScriptResult(
        this JsonObject rootNode,
        IEnumerable<MeasureResult> relatedResults)
    {
        var headerNode = rootNode["Header"]!.AsObject();
        var name = headerNode["Sequence Name"]!.ToString();
        var description = headerNode["Description"]!.ToString();
        // Last() throws when relatedResults is empty.
        var executionDate = relatedResults.Last().ExecutedAt;
        return new AutomaticScriptResult(name, description, executionDate, relatedResults);
    }
}

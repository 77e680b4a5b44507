/*
 * Builds a FuseTable from JSON nested three object levels deep under "Table". The shape is
 * {"Table": {"<delay>": {"<type>": {"<current>": "<interval>"}}}}. Each level is walked in
 * property order, and its keys become the delay, type and current names. Each leaf value is kept
 * as text describing the fusible interval.
 */
using System.Text.Json.Nodes;
using Domain.Models.Fuses;

namespace Infrastructure.Mappers.FuseTables;

public static class FuseTableExtensions
{
    public static FuseTable ParseFuseTable(this JsonObject rootNode)
    {
        // A missing "Table" gives null, and AsObject then throws. If "Table" is not an object,
        // AsObject throws as well.
        var delays = ParseDelays(rootNode["Table"].AsObject());

        return new FuseTable(delays);
    }

    private static IEnumerable<FuseDelay> ParseDelays(JsonObject delaysNode)
    {
        var delays = new List<FuseDelay>();

        foreach (var delayEntry in delaysNode)
        {
            var parsedDelay = ParseDelay(delayEntry);

            delays.Add(parsedDelay);
        }

        return delays;
    }

    private static FuseDelay ParseDelay(KeyValuePair<string, JsonNode?> delayEntry)
    {
        var delay = delayEntry.Key;
        // Every delay value must be a JSON object; a null or non-object value throws here. The
        // same holds at the type level below.
        var types = ParseFuseTypes(delayEntry.Value.AsObject());

        return new FuseDelay(delay, types);
    }

    private static IEnumerable<FuseType> ParseFuseTypes(JsonObject typesNode)
    {
        var types = new List<FuseType>();

        foreach (var typeEntry in typesNode)
        {
            var parsedType = ParseFuseType(typeEntry);

            types.Add(parsedType);
        }

        return types;
    }

    private static FuseType ParseFuseType(KeyValuePair<string, JsonNode?> typeEntry)
    {
        var type = typeEntry.Key;
        var fuses = ParseFuses(typeEntry.Value.AsObject());

        return new FuseType(type, fuses);
    }

    private static IEnumerable<Fuse> ParseFuses(JsonObject fusesNode)
    {
        var fuses = new List<Fuse>();

        foreach (var fuseEntry in fusesNode)
        {
            var parsedFuse = ParseFuse(fuseEntry);

            fuses.Add(parsedFuse);
        }

        return fuses;
    }

    private static Fuse ParseFuse(KeyValuePair<string, JsonNode?> fuseEntry)
    {
        var current = fuseEntry.Key;
        // The value is kept as text whatever its JSON kind. A string gives its content without
        // quotes, and other values give their JSON text.
        var fusibleIntervalText = fuseEntry.Value.ToString();

        return new Fuse(current, fusibleIntervalText);
    }
}

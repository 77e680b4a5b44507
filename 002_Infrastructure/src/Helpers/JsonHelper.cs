/*
 * Reads and writes JSON text through one shared serializer configuration (indented output,
 * case-insensitive property matching, relaxed escaping), with file access going through
 * FileHelper. Directory loading takes the paths DirectoryHelper returns for the .json extension,
 * deserializes each one and passes it through a mapper. The single-type overload uses an identity
 * mapper. The JsonArray extensions compare elements by their ToString text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Common.Helpers;

namespace Infrastructure.Helpers;

internal static class JsonHelper
{
    private static readonly JsonSerializerOptions SerializationOptions 
        = new() { WriteIndented = true, PropertyNameCaseInsensitive = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public const string JsonExtension = ".json";

    public static string Serialize<T>(T @object)
    {
        return JsonSerializer.Serialize(@object, SerializationOptions);
    }

    public static void SerializeToFile<T>(T @object, string path)
    {
        var serializedObject = Serialize(@object);

        FileHelper.WriteFile(path, serializedObject);
    }

    public static T DeserializeFile<T>(string path)
    {
        // The null-forgiving operator only silences the compiler, so a file holding a literal JSON
        // null returns null.
        return JsonSerializer.Deserialize<T>(FileHelper.ReadFile(path), SerializationOptions)!;
    }

    public static IEnumerable<T> DeserializeFiles<T>(IEnumerable<string> paths)
    {
        // Results are built into a list, so a failing file throws during this call rather than
        // later when the results are enumerated.
        var objects = new List<T>();

        foreach (var path in paths)
        {
            var @object = DeserializeFile<T>(path);

            objects.Add(@object);
        }

        return objects;
    }

    public static IEnumerable<T> DeserializeDirectory<T>(string directory)
    {
        return DeserializeDirectory<T, T>(directory, x => x);
    }

    public static IEnumerable<TMapped> DeserializeDirectory<TSerialized, TMapped>(
        string directory, Func<TSerialized, TMapped> additionalMapper)
    {
        // Files are read in the order DirectoryHelper returns them, and each one is mapped as soon
        // as it is deserialized.
        var paths = DirectoryHelper.GetFilesByExtension(directory, JsonExtension);
        
        var mappedObjects = new List<TMapped>();

        foreach (var path in paths)
        {
            var serializedObject = DeserializeFile<TSerialized>(path);

            var mappedObject = additionalMapper(serializedObject);

            mappedObjects.Add(mappedObject);
        }

        return mappedObjects;
    }

    public static string[] GetStrings(this JsonArray arrayNode)
    {
        return arrayNode.Select(e => e.ToString()).ToArray();
    }
    
    public static bool ContainsValue(this JsonArray arrayNode, string value)
    {
        // Matching is on text, so a JSON string "5" and a JSON number 5 both equal the value "5".
        return arrayNode.Any(e => e.ToString() == value);
    }
    
    public static bool DoesNotContainValue(this JsonArray arrayNode, string value)
    {
        return !ContainsValue(arrayNode, value);
    }

    public static void RemoveByValue(this JsonArray arrayNode, string value)
    {
        // Only the first match is removed, so duplicates stay, and a missing value throws instead
        // of being ignored.
        var node = arrayNode.FirstOrDefault(x => x.ToString() == value);

        if (node != null) arrayNode.Remove(node);
        else throw new InvalidOperationException($"Element '{value}' not found in Json array.");
    }

    public static void ReplaceValue(this JsonArray arrayNode, string oldValue, string newValue)
    {
        for (var i = 0; i < arrayNode.Count; i++)
        {
            // Only the first match is replaced, and a missing value changes nothing without
            // throwing, unlike RemoveByValue.
            if (arrayNode[i]!.ToString() == oldValue)
            {
                arrayNode[i] = newValue;
                break;
            }
        }
    }
}

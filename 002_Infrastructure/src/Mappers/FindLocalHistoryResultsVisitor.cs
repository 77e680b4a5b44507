/*
 * Finds the stored measure results of one tested object in a Tests folder under the system temp
 * directory and maps each result file into a MeasureResult. Visit lists the files in
 * <temp>/Tests/<site name>/<object name>, drops object files and per-step files, and parses each
 * remaining JSON file. A file whose name starts with SEQ_ is mapped together with the step files
 * that share its three-digit id. The result list is kept in a field that MeasureResults reads, so
 * Visit must run before that property is used.
 */
using System.Text.Json.Nodes;
using Common.Helpers;
using Common.Logging;
using Infrastructure.Connection;
using Infrastructure.Helpers;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.RegularExpressions;
using Common;
using Domain.Models.History;

namespace Infrastructure.Mappers;

internal class FindLocalHistoryResultsVisitor(TestedObject testedObject) : ConnectionGatewayVisitorBase
{
    /// <summary>
    /// Throws until Visit has stored a list; an object folder holding no result files yields an
    /// empty list, not an exception.
    /// </summary>
    public IEnumerable<MeasureResult> MeasureResults =>
        retrievedMeasureResults ?? throw new InvalidOperationException("Measure results have not been retrieved yet.");

    private readonly string LocalMeasureResultsDirectory = 
        Path.Combine(Path.GetTempPath(), "Tests");

    private readonly TestedObject testedObject = testedObject;

    private IEnumerable<MeasureResult>? retrievedMeasureResults;

    protected override void Visit()
    {
        var resultFilesOfTestedObject = GetAllResultFilesOfTestObject();

        var mapped = MapMeasureResults(resultFilesOfTestedObject);

        retrievedMeasureResults = mapped;
    }

    private IEnumerable<string> GetAllResultFilesOfTestObject()
    {
        var objectDirectory = GetObjectDirectory();

        var resultFiles = GetFilesIn(objectDirectory);

        return resultFiles;
    }

    private string GetObjectDirectory()
    {
        var siteName = testedObject.Site.Name;

        var testObjectName = testedObject.Name;

        var objectDirectory = Path.Combine(LocalMeasureResultsDirectory, siteName, testObjectName);

        return objectDirectory;
    }

    private IEnumerable<string> GetFilesIn(string directoryPath)
    {
        // Directory.GetFiles throws if the object directory does not exist, so an object without a
        // results folder fails the whole visit instead of giving no results.
        var filePaths = Directory.GetFiles(directoryPath).Where(IsResult);

        return filePaths;
    }

    private IEnumerable<MeasureResult> MapMeasureResults(IEnumerable<string> filePaths)
    {
        var mappedMeasureResults = new List<MeasureResult>();

        foreach (var filePath in filePaths)
        {
            var mappedMeasureResult = ParseMeasureResultFrom(filePath);

            mappedMeasureResults.Add(mappedMeasureResult);
        }

        return mappedMeasureResults;
    }

    private bool IsResult(string filePath)
    {
        var fileName = Path.GetFileName(filePath);

        return fileName.DoesNotStartsWith("object")
               && IsNotScriptRelated(fileName);
    }

    /// <summary>
    /// Rejects names with two consecutive underscore-plus-three-digit groups, e.g.
    /// "SEQ_001_004.json"; those step files are read only through their script file, while
    /// "SEQ_001.json" has one group and passes.
    /// </summary>
    private static bool IsNotScriptRelated(string fileName) =>
        !Regex.IsMatch(fileName, @"(_\d{3}){2}");

    private MeasureResult ParseMeasureResultFrom(string filePath)
    {
        var resultNode = ParseJsonNode(filePath);

        return !IsScriptResult(filePath) 
            ? resultNode.ParseSingleTestOrInspectionResult() 
            : resultNode.ParseAutomaticScriptResult(EnumerateResultsRelatedToScriptFile(filePath));
    }

    private bool IsScriptResult(string filePath) => 
        Path.GetFileName(filePath).StartsWith("SEQ_");

    /// <summary>
    /// Iterator: each related file is read and parsed only when the consumer enumerates the
    /// sequence, and again on every enumeration.
    /// </summary>
    private IEnumerable<JsonNode> EnumerateResultsRelatedToScriptFile(string scriptFilePath)
    {
        var scriptRelatedResults = GetScriptRelatedResultFiles(scriptFilePath);

        foreach (var resultFile in scriptRelatedResults)
        {
            var resultNode = ParseJsonNode(resultFile);

            yield return resultNode;
        }
    }

    private IEnumerable<string> GetScriptRelatedResultFiles(string scriptFilePath)
    {
        var scriptId = GetScriptIdFrom(scriptFilePath);

        return GetScriptRelatedResultFilesOfTestObject(scriptId);
    }

    private string GetScriptIdFrom(string filePath)
    {
        // For "SEQ_007.json" group 1 is "007", which is then used to find the step files of that
        // script.
        var match = Regex.Match(filePath, @"SEQ_(\d{3}).json");

        return match.Groups[1]
                    .Value;
    }

    private IEnumerable<string> GetScriptRelatedResultFilesOfTestObject(string scriptId)
    {
        string objectDirectory = GetObjectDirectory();

        return GetScriptRelatedResultFilesIn(objectDirectory, scriptId);
    }

    private IEnumerable<string> GetScriptRelatedResultFilesIn(string directoryPath, string scriptId)
    {
        Log.Debug($"Retrieving script-related results files in directory '{directoryPath}'");

        return Directory.GetFiles(directoryPath).Where(filePath =>
        {
            // With scriptId "007", "X_007_002.json" matches; the full path is tested, so any path
            // containing that pattern counts.
            bool isScriptRelatedToCurrentOne = Regex.IsMatch(filePath, $"_{scriptId}_\\d{{3}}.json");

            return isScriptRelatedToCurrentOne;
        });
    }

    /// <summary>
    /// Static so it needs no visitor state; invalid JSON makes JsonNode.Parse throw a
    /// JsonException, which aborts Visit.
    /// </summary>
    public static JsonNode ParseJsonNode(string path)
    {
        var text = File.ReadAllText(path);

        return JsonNode.Parse(text)!;
    }
}

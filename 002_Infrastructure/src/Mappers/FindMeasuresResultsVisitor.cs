/*
 * Does the same lookup as the local history finder but through the connection's FTP client. It
 * lists /tests/<site name>/<object name> on the device, filters out object files and per-step
 * files, and parses each remaining JSON entry into a MeasureResult. A SEQ_ file is mapped together
 * with the step files carrying its three-digit id, which are fetched through the same Ftp member.
 * Results are held in a field that MeasureResults exposes, so the property is valid only after
 * Visit has run.
 */
using System.Text.Json.Nodes;
using Common.Logging;
using Infrastructure.Connection;
using Infrastructure.Mappers.MeasureResultsMapping;
using System.Text.RegularExpressions;
using Common;
using Common.Helpers;
using Domain.Models.History;

namespace Infrastructure.Mappers;

internal class FindMeasuresResultsVisitor(TestedObject testedObject) : ConnectionGatewayVisitorBase
{
    /// <summary>
    /// Throws InvalidOperationException until Visit has stored a list; no result files give an
    /// empty list.
    /// </summary>
    public IEnumerable<MeasureResult> MeasureResults =>
        retrievedMeasureResults ?? throw new InvalidOperationException("Measure results have not been retrieved yet.");

    private readonly TestedObject testedObject = testedObject;

    private IEnumerable<MeasureResult>? retrievedMeasureResults;

    protected override void Visit()
    {
        var resultFilesOfTestedObject = GetResultFilesOfTestObject();

        var mapped = MapMeasureResults(resultFilesOfTestedObject);

        retrievedMeasureResults = mapped;
    }

    private IEnumerable<string> GetResultFilesOfTestObject()
    {
        var objectDirectory = GetObjectDirectory();

        var resultFiles = GetResultFilesIn(objectDirectory);

        return resultFiles;
    }

    private string GetObjectDirectory()
    {
        var siteName = testedObject.Site.Name;

        var testObjectName = testedObject.Name;

        // Fixed server root; with site "North" and object "Pump1" this gives /tests/North/Pump1.
        var objectDirectory = Path.Combine("/tests/", siteName, testObjectName);

        return objectDirectory;
    }

    private IEnumerable<string> GetResultFilesIn(string directoryPath)
    {
        Log.Debug($"Retrieving measures results files in directory '{directoryPath}'");

        var allFilesInDirectory = Ftp.GetEntriesIn(directoryPath);

        // Deferred filter; MapMeasureResults enumerates it once, so entries are filtered as
        // parsing proceeds.
        var filePaths = allFilesInDirectory.Where(IsResult);

        return filePaths;
    }

    private bool IsResult(string filePath)
    {
        var fileName = Path.GetFileName(filePath);

        return fileName.DoesNotStartsWith("object")
               && IsNotScriptRelated(fileName);
    }

    /// <summary>
    /// Two adjacent _ddd groups mark a step file belonging to a script, e.g. "SEQ_003_001.json";
    /// such files are skipped here and pulled in by their script file instead.
    /// </summary>
    private static bool IsNotScriptRelated(string fileName) =>
        !Regex.IsMatch(fileName, @"(_\d{3}){2}");

    private IEnumerable<MeasureResult> MapMeasureResults(IEnumerable<string> filePaths)
    {
        var mappedMeasureResults = new List<MeasureResult>();

        foreach (var filePath in filePaths)
        {
            Log.Debug($"Parsing measure result file '{filePath}'");

            var mappedMeasureResult = ParseMeasureResultFrom(filePath);

            mappedMeasureResults.Add(mappedMeasureResult);
        }

        return mappedMeasureResults;
    }

    private MeasureResult ParseMeasureResultFrom(string filePath)
    {
        var resultNode = Ftp.ParseJsonNode(filePath);

        // A SEQ_ file gets the lazy sequence of its step results; any other file is parsed on its
        // own.
        return !IsScriptResult(filePath) 
            ? resultNode.ParseSingleTestOrInspectionResult() 
            : resultNode.ParseAutomaticScriptResult(EnumerateResultsRelatedToScriptFile(filePath));
    }

    private bool IsScriptResult(string filePath) => 
        Path.GetFileName(filePath).StartsWith("SEQ_");

    /// <summary>
    /// Iterator: each step file is downloaded and parsed only when the sequence is enumerated, and
    /// again on every enumeration, so Ftp is used at that later point.
    /// </summary>
    private IEnumerable<JsonNode> EnumerateResultsRelatedToScriptFile(string scriptFilePath)
    {
        var scriptRelatedResults = GetScriptRelatedResultFiles(scriptFilePath);

        foreach (var resultFile in scriptRelatedResults)
        {
            var resultNode = Ftp.ParseJsonNode(resultFile);

            yield return resultNode;
        }
    }

    private IEnumerable<string> GetScriptRelatedResultFiles(string scriptFilePath)
    {
        var scriptId = GetScriptIdFrom(scriptFilePath);

        return GetScriptRelatedResultFilesOfTestObject(scriptId);
    }

    private IEnumerable<string> GetScriptRelatedResultFilesOfTestObject(string scriptId)
    {
        string objectDirectory = GetObjectDirectory();

        return GetScriptRelatedResultFilesIn(objectDirectory, scriptId);
    }

    private IEnumerable<string> GetScriptRelatedResultFilesIn(string directoryPath, string scriptId)
    {
        Log.Debug($"Retrieving script-related results files in directory '{directoryPath}'");

        // The directory is listed again for every script file, since nothing from the first
        // listing is kept.
        var allFilesInDirectory = Ftp.GetEntriesIn(directoryPath);

        return allFilesInDirectory.Where(filePath =>
        {
            // For scriptId "003" this is _003_\d{3}.json, matching e.g. "SEQ_003_001.json"
            // anywhere in the path.
            var scriptRelatedPattern = $"_{scriptId}_\\d{{3}}.json";

            bool isScriptRelatedToCurrentOne = Regex.IsMatch(filePath, scriptRelatedPattern);

            return isScriptRelatedToCurrentOne;
        });
    }

    private string GetScriptIdFrom(string filePath)
    {
        var match = Regex.Match(filePath, @"SEQ_(\d{3}).json");

        return match.Groups[1]
                    .Value;
    }
}

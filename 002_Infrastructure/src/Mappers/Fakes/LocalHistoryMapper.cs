/*
 * Reads test history from a local folder tree laid out as tests/<site>/<object>/, turning folders
 * into Site and TestedObject values and JSON files into MeasureResult values. GetSites walks the
 * site folders and then each site's object folders, reading object.json for each object's header
 * fields. GetResults rebuilds an object's folder from its site name and object name, then parses
 * each result file found there. A file named SEQ_nnn.json is parsed together with its sibling
 * files whose names contain _nnn_ followed by three digits, and those sibling files are left out
 * of the top-level list. GetSites and GetResults each block for one second before doing any work.
 */
using Common;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.History;
using Infrastructure.Mappers.MeasureResultsMapping;
using Infrastructure.Languages;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Infrastructure.Mappers.Fakes;

public class LocalHistoryMapper : IHistoryMapper
{
	private const string TestsDirectoryName = "tests";

	private readonly ILocalHistoryContext context;

	private readonly string TestsDirectoryPath;

	public LocalHistoryMapper(ILocalHistoryContext context)
	{
		this.context = context ?? throw new ArgumentNullException(nameof(context));
		TestsDirectoryPath = Path.Combine(context.LocalHistoryDirectory, TestsDirectoryName);
	}

	public IEnumerable<Site> GetSites(Device _)
	{
		SimulateWaiting();

		IEnumerable<string> sitesDirectories = GetSitesDirectories();
		return MapSites(sitesDirectories);
	}

	private IEnumerable<string> GetSitesDirectories()
	{
		return GetDirectoriesIn(TestsDirectoryPath);
	}

	/// <summary>
	/// Used for both the tests root and each site folder, so a missing folder at either level stops
	/// mapping with an InfrastructureException instead of returning an empty list.
	/// </summary>
	private static IEnumerable<string> GetDirectoriesIn(string path)
	{
		if (Directory.Exists(path) == false)
		{
			Log.Warning($"Directory '{path}' does not exist");
			throw new InfrastructureException(Resources.NoLocalHistoryFound);
		}

		return Directory.GetDirectories(path);
	}

	private IEnumerable<Site> MapSites(IEnumerable<string> sitesDirectories)
	{
		var sites = new List<Site>();

		foreach (var directory in sitesDirectories)
		{
			Log.Debug($"Mapping site '{directory}'");
			Site site = MapSite(directory);
			sites.Add(site);
		}

		return sites;
	}

	private Site MapSite(string directory)
	{
		IEnumerable<TestedObject> testedObjects = GetTestedObjectsIn(directory);

		return new(GetSiteName(directory), testedObjects);
	}

	private IEnumerable<TestedObject> GetTestedObjectsIn(string siteDirectory)
	{

		IEnumerable<string> directories = GetDirectoriesIn(siteDirectory);
		var testedObjects = new List<TestedObject>();

		foreach (var directory in directories)
		{
			TestedObject testedObject = MapTestedObject(directory);
			testedObjects.Add(testedObject);
		}

		return testedObjects;
	}

	private TestedObject MapTestedObject(string objectDirectory)
	{
		string objectName = GetTestedObjectName(objectDirectory);
		string objectFilePath = Path.Combine(objectDirectory, "object.json");
		Site site = GetSiteFrom(objectDirectory);

		return CreateTestedObjectWith(site, objectName, objectFilePath);
	}

	/// <summary>
	/// Rebuilds the owning site from the parent folder's name with an empty object list, so a
	/// tested object's Site carries only the name, which is all GetObjectDirectory needs later.
	/// </summary>
	private static Site GetSiteFrom(string objectDirectory)
	{
		return new(GetSiteName(Path.GetDirectoryName(objectDirectory)), Array.Empty<TestedObject>());
	}

	private string GetTestedObjectName(string objectDirectory)
	{
		return Path.GetFileName(objectDirectory);
	}

	private static string GetSiteName(string? directory)
	{
		return Path.GetFileName(directory);
	}

	/// <summary>
	/// Any failure falls back to an object whose note, RFID and barcode are all Nothing, so one bad
	/// object folder does not stop site mapping. This covers a missing file, invalid JSON, or a
	/// missing Header key, where the null returned by the indexer makes the next lookup throw.
	/// </summary>
	private TestedObject CreateTestedObjectWith(Site site, string objectName, string objectFilePath)
	{
		try
		{
			var objectJson = ParseJsonNode(objectFilePath);

			string note = objectJson["Header"]["Note"].ToString();
			string rfid = objectJson["Header"]["RFID"].ToString();
			string barcode = objectJson["Header"]["Barcode"].ToString();
			return new(objectName, Maybe<string>.From(note), Maybe<string>.From(rfid), Maybe<string>.From(barcode), site);
		}
		catch (Exception exception)
		{
			Log.Warning($"Object file '{objectFilePath}' not found!");
			Log.Warning(exception.Message);
			return new(objectName, Maybe<string>.Nothing, Maybe<string>.Nothing, Maybe<string>.Nothing, site);
		}
	}

	/// <summary>
	/// Unlike GetSites, a missing object folder surfaces here as the exception from
	/// Directory.GetFiles, and an unreadable result file propagates out of this method.
	/// </summary>
	public IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device _)
	{
		SimulateWaiting();

		IEnumerable<string> filePaths = GetResultFiles(testedObject);
		return MapMeasureResults(filePaths, testedObject);
	}

	private IEnumerable<string> GetResultFiles(TestedObject testedObject)
	{
		string objectDirectory = GetObjectDirectory(testedObject);

		return GetResultFilesIn(objectDirectory);
	}

	private string GetObjectDirectory(TestedObject testedObject)
	{
		string siteName = testedObject.Site.Name;
		string objectName = testedObject.Name;
		return Path.Combine(context.LocalHistoryDirectory, TestsDirectoryName, siteName, objectName);
	}

	private IEnumerable<string> GetResultFilesIn(string directoryPath)
	{
		Log.Debug($"Retrieving measures results files in directory '{directoryPath}'");
		return Directory.GetFiles(directoryPath)
			.Where(IsResult);
	}

	private bool IsResult(string filePath)
	{
		string fileName = Path.GetFileName(filePath);

		// Keeps SEQ_nnn.json script files but drops object.json and script step files. For
		// example, SEQ_004.json has only one _ddd group and passes, while run_004_017.json
		// contains _004_017 and is excluded.
		return fileName.DoesNotStartsWith("object") && IsNotScriptRelated(fileName);
	}

	private static bool IsNotScriptRelated(string fileName)
	{
		// The pattern is unanchored, so two consecutive underscore-plus-three-digit groups
		// anywhere in the name mark the file as script-related.
		return Regex.IsMatch(fileName, @"(_\d{3}){2}") is false;
	}

	private IEnumerable<MeasureResult> MapMeasureResults(IEnumerable<string> filePaths, TestedObject testedObject)
	{
		var results = new List<MeasureResult>();

		foreach (var filePath in filePaths)
		{
			Log.Debug($"Parsing measure result file '{filePath}'");
			MeasureResult result = ParseMeasureResultFrom(filePath, testedObject);
			results.Add(result);
		}

		return results;
	}

	private MeasureResult ParseMeasureResultFrom(string filePath, TestedObject testedObject)
	{
		var resultJson = ParseJsonNode(filePath);

		// A file not named SEQ_ is treated as a standalone test or inspection result with no
		// related files.
		if (IsScriptResult(filePath) is false) return resultJson.ParseSingleTestOrInspectionResult();

		return resultJson.ParseAutomaticScriptResult(EnumerateResultsRelatedToScriptFile(filePath, testedObject));
	}

	private static bool IsScriptResult(string filePath)
	{
		return Path.GetFileName(filePath).StartsWith("SEQ_");
	}

	/// <summary>
	/// This is a lazy iterator, so the related files are only listed and read when
	/// ParseAutomaticScriptResult enumerates the sequence, and again on each re-enumeration.
	/// </summary>
	private IEnumerable<JsonNode> EnumerateResultsRelatedToScriptFile(string scriptFilePath, TestedObject testedObject)
	{
		IEnumerable<string> filePaths = GetScriptRelatedResultFiles(scriptFilePath, testedObject);

		foreach (var filePath in filePaths)
		{
			var json = ParseJsonNode(filePath);
			yield return json;
		}
	}

	private IEnumerable<string> GetScriptRelatedResultFiles(string scriptFilePath, TestedObject testedObject)
	{
		string scriptId = GetScriptIdFrom(scriptFilePath);

		return GetScriptRelatedResultFilesOfTestObject(scriptId, testedObject);
	}

	private IEnumerable<string> GetScriptRelatedResultFilesOfTestObject(string scriptId, TestedObject testedObject)
	{
		string objectDirectory = GetObjectDirectory(testedObject);

		return GetScriptRelatedResultFilesIn(objectDirectory, scriptId);
	}

	private IEnumerable<string> GetScriptRelatedResultFilesIn(string directoryPath, string scriptId)
	{
		Log.Debug($"Retrieving script-related results files in directory '{directoryPath}'");
		return Directory.GetFiles(directoryPath)
			.Where(filePath => Regex.IsMatch(filePath, $"_{scriptId}_" + @"\d{3}.json"));
	}

	private string GetScriptIdFrom(string filePath)
	{
		// For a path ending SEQ_004.json, group 1 captures 004, which then selects the step files
		// above.
		return Regex.Match(filePath, @"SEQ_(\d{3}).json").Groups[1].Value;
	}

	public static JsonNode ParseJsonNode(string path)
	{
		// Throws if the file is missing or is not valid JSON. Only CreateTestedObjectWith catches
		// that.
		return JsonNode.Parse(File.ReadAllText(path))!;
	}

	private void SimulateWaiting()
	{
		// Blocks the calling thread for one second rather than yielding it.
		Thread.Sleep(1000);
	}
}

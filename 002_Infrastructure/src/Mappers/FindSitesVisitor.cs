/*
 * Builds the site and tested-object tree from the device's /tests/ folder: each subdirectory is a
 * site, and each directory inside a site is a tested object. Every object's Header Note, RFID and
 * Barcode come from its object.json, and a missing file gives an object with no values. Visit
 * stores the list that Sites returns, so Sites throws until Visit has run.
 */
using System.Text.Json.Nodes;
using Common.Logging;
using FluentFTP.Exceptions;
using Infrastructure.Connection;
using Infrastructure.Helpers;
using Common;
using Domain.Models.History;

namespace Infrastructure.Mappers;

internal class FindSitesVisitor : ConnectionGatewayVisitorBase
{
    public IEnumerable<Site> Sites =>
        retrievedSites ?? throw new InvalidOperationException("Measure results have not been retrieved yet.");

    private IEnumerable<Site>? retrievedSites;

    protected override void Visit()
    {
        var sitesDirectories = GetSitesDirectories();

        var sites = MapSites(sitesDirectories);

        retrievedSites = sites;
    }

    private IEnumerable<string> GetSitesDirectories() =>
        GetDirectoriesIn("/tests/");

    private IEnumerable<string> GetDirectoriesIn(string path) =>
        Ftp.GetDirectoriesIn(path);

    private IEnumerable<Site> MapSites(IEnumerable<string> sitesDirectories)
    {
        var mappedSites = new List<Site>();

        foreach (var directory in sitesDirectories)
        {
            Log.Debug($"Mapping site '{directory}'");

            var mapped = MapSite(directory);

            mappedSites.Add(mapped);
        }

        return mappedSites;
    }

    private Site MapSite(string directory)
    {
        var testedObjects = GetTestedObjectsIn(directory);

        return new Site(GetSiteName(directory), testedObjects);
    }

    private IEnumerable<TestedObject> GetTestedObjectsIn(string siteDirectory)
    {
        var testedObjectsDirectories = GetDirectoriesIn(siteDirectory);

        var testedObjects = new List<TestedObject>();

        foreach (var directory in testedObjectsDirectories)
        {
            var mapped = MapTestedObject(directory);

            testedObjects.Add(mapped);
        }
        
        return testedObjects;
    }

    /// <summary>
    /// For /tests/North/Pump1 the name is Pump1 and the object file is
    /// /tests/North/Pump1/object.json.
    /// </summary>
    private TestedObject MapTestedObject(string objectDirectory)
    {
        var objectName = GetTestedObjectName(objectDirectory);

        var objectFilePath = Path.Combine(objectDirectory, "object.json");

        var site = GetSiteFrom(objectDirectory);

        var testedObject = CreateTestedObjectWith(site, objectName, objectFilePath);
        
        return testedObject;
    }

    /// <summary>
    /// Builds a separate Site with an empty object list from the parent directory name, so an
    /// object's Site carries only the name, not its sibling objects.
    /// </summary>
    private static Site GetSiteFrom(string objectDirectory)
    {
        return new Site(GetSiteName(Path.GetDirectoryName(objectDirectory)!)!, Array.Empty<TestedObject>());
    }

    private TestedObject CreateTestedObjectWith(Site site, string objectName, string objectFilePath)
    {
        try
        {
            JsonNode? objectNode = Ftp.ParseJsonNode(objectFilePath);

            // The ! operators assume Header and its keys exist; a missing Header makes the next
            // index throw a NullReferenceException, which the catch below does not handle.
            var note = objectNode["Header"]!["Note"]!.ToString();

            var rfid = objectNode["Header"]!["RFID"]!.ToString();

            var barcode = objectNode["Header"]!["Barcode"]!.ToString();

            return new TestedObject(objectName, Maybe<string>.From(note)!, Maybe<string>.From(rfid), Maybe<string>.From(barcode), site);
        }
        catch (FtpMissingObjectException exception)
        {
            // Only a file missing on the server is tolerated, and the object is kept with all
            // three values empty.
            Log.Warning($"Object file '{objectFilePath}' not found!");
            Log.Warning(exception.Message);

            return new TestedObject(objectName, Maybe<string>.Nothing, Maybe<string>.Nothing, Maybe<string>.Nothing, site);
        }
    }

    private string GetTestedObjectName(string objectDirectory) =>
        Path.GetFileName(objectDirectory);

    /// <summary>
    /// The site name is the last path segment, e.g. North for /tests/North.
    /// </summary>
    private static string GetSiteName(string directory) =>
        Path.GetFileName(directory)!;
}

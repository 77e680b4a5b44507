/*
 * Lists the automatic scripts stored on the FTP server and maps each one to an AutomaticScript.
 * Visit finds every Sequence directory and requires exactly one SQD_ file in each. It parses that
 * JSON, fetches the images it names from the directory's images folder as Base64, and stores the
 * resulting array for Scripts. Any failure is logged and rethrown, so one bad directory aborts the
 * whole listing.
 */
using Common.Logging;
using Domain.Models.AutomaticScripts;
using Infrastructure.Connection;
using System.Text.Json.Nodes;

namespace Infrastructure.Mappers.AutomaticScripts;

internal class FindAutomaticScriptsVisitor : ConnectionGatewayVisitorBase
{
    private const string ScriptFileNamePrefix = "SQD_";

    /// <summary>
    /// Stays null until Visit completes, and Scripts throws before that.
    /// </summary>
    private IEnumerable<AutomaticScript>? retrievedScripts;

    public IEnumerable<AutomaticScript> Scripts
        => retrievedScripts ?? throw new InvalidOperationException("Scripts have not been retrieved yet.");

    protected override void Visit()
    {
        var scriptFiles = GetScriptFiles();
        var scripts = MapScriptFiles(scriptFiles);
        retrievedScripts = scripts;
    }

    private IEnumerable<string> GetScriptFiles()
    {
        Log.Debug("Getting script files from FTP server.");
        var scriptDirectories = GetScriptDirectories();

        var scriptFiles = new List<string>();
        foreach (var scriptDirectory in scriptDirectories)
        {
            var scriptFile = GetScriptFileIn(scriptDirectory);
            scriptFiles.Add(scriptFile);
        }
        return scriptFiles;
    }

    private IEnumerable<string> GetScriptDirectories()
        => SaveAutomaticScriptVisitor.GetScriptDirectoriesUsing(Ftp);

    private string GetScriptFileIn(string directory)
    {
        try
        {
            // Single throws InvalidOperationException when the directory holds no SQD_ entry or
            // more than one; the exception is logged and rethrown.
            return Ftp.GetEntriesIn(directory).Single(IsScriptFile);
        }
        catch (InvalidOperationException)
        {
            Log.Debug($"Script directory does not contain exactly one script file => \'{directory}\'.");
            throw;
        }
    }

    private static bool IsScriptFile(string filePath)
        => Path.GetFileName(filePath).StartsWith(ScriptFileNamePrefix);

    /// <summary>
    /// ToArray maps every file inside Visit, so mapping errors surface there rather than later,
    /// when Scripts is enumerated.
    /// </summary>
    private IEnumerable<AutomaticScript> MapScriptFiles(IEnumerable<string> scriptFiles)
        => scriptFiles.Select(FileToScript).ToArray();

    private AutomaticScript FileToScript(string scriptFilePath)
    {
        try
        {
            Log.Debug($"Mapping script file '{scriptFilePath}'.");
            var script = TryFileToScript(scriptFilePath);
            Log.Debug("Mapping completed successfully.");
            return script;
        }
        catch (Exception)
        {
            // The raw file is read only to put its content in the critical log; the original
            // exception is then rethrown.
            var content = Ftp.ReadFileAsSingleLine(scriptFilePath);
            Log.Critical($"Failed to map script file '{scriptFilePath}'. Content: '{content}'.");
            throw;
        }
    }

    private AutomaticScript TryFileToScript(string scriptFilePath)
    {
        var rootNode = Ftp.ParseJsonNode(scriptFilePath).AsObject();
        var script = rootNode.ParseAutomaticScript(GetImageThrough);
        // Records where the script came from, so the save and delete visitors can locate its
        // directory later.
        script.LowLevelFilePath = scriptFilePath;
        return script;

        (string Base64Image, ImageType ImageType) GetImageThrough(string imageName)
            => ReadImageOrDefaultThrough(scriptFilePath, imageName);
    }

    private (string base64Image, ImageType imageType) ReadImageOrDefaultThrough(string scriptFilePath, string imageName)
    {
        // An empty or whitespace image name yields the helper's default image instead of a
        // download.
        if (string.IsNullOrWhiteSpace(imageName))
        {
            return AutomaticScriptImageHelper.GetDefaultImage();
        }
        return ReadImageThrough(scriptFilePath, imageName);
    }

    private (string base64Image, ImageType imageType) ReadImageThrough(string scriptFilePath, string imageName)
    {
        var imageType = AutomaticScriptImageHelper.GetImageType(imageName);
        var base64Image = GetBase64ImageThrough(scriptFilePath, imageName);
        return (base64Image, imageType);
    }

    private string GetBase64ImageThrough(string scriptFilePath, string imageName)
    {
        var remoteImagePath = GetRemoteImagePath(imageName, scriptFilePath);
        return Convert.ToBase64String(Ftp.DownloadBytes(remoteImagePath));
    }

    /// <summary>
    /// Images live in an images folder beside the script file, e.g. image a.png for
    /// .../Sequence3/SQD_003.json resolves to .../Sequence3/images/a.png.
    /// </summary>
    private static string GetRemoteImagePath(string imageName, string scriptFilePath)
        => Path.Combine(Path.Combine(Path.GetDirectoryName(scriptFilePath)!, "images"), imageName);
}

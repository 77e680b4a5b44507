/*
 * Imports an automatic script from a local folder into a device through IAutomaticScriptService.
 * The folder is checked at construction. Visit finds the single "SQD_" file, parses it as JSON
 * into an AutomaticScript and resolves each image name against the folder's "images" subfolder as
 * base64. It then renames the script against the device's existing scripts, saves it and records
 * the final name. Domain exceptions pass through unchanged, while all other failures become
 * InfrastructureException.
 */
using System.Text.Json.Nodes;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Services;
using Domain.Exceptions;
using Domain.Models;
using Domain.Models.AutomaticScripts;
using Infrastructure.Mappers;
using Infrastructure.Mappers.AutomaticScripts;
using Infrastructure.Connection;

namespace Infrastructure.Exporters;

internal class ImportAutomaticScriptVisitor : ConnectionGatewayVisitorBase
{
    private readonly string folderPath;
    private readonly IAutomaticScriptService automaticScriptService;
    private readonly Device device;
    private const string ScriptFileNamePrefix = "SQD_";
    private string? importedAutomaticScriptName;
    public string? ImportedAutomaticScriptName => importedAutomaticScriptName;

    public ImportAutomaticScriptVisitor(string folderPath, Device device, IAutomaticScriptService automaticScriptService)
    {
        this.folderPath = folderPath ?? throw new ArgumentNullException(nameof(folderPath));
        this.device = device ?? throw new ArgumentNullException(nameof(device));
        this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException(nameof(automaticScriptService));
        // This runs in the constructor, so a missing folder throws DirectoryNotFoundException
        // before any visit and is not wrapped.
        ValidateFolderPath(folderPath);
    }

    private static void ValidateFolderPath(string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            throw new DirectoryNotFoundException("Script folder not found at " + folderPath);
        }
    }

    protected override void Visit()
    {
        try
        {
            Log.Debug("Trying to import automatic scripts...");
            TryVisit();
            Log.Debug("Automatic scripts imported successfully.");
        }
        catch (DomainException)
        {
            throw;
        }
        catch (Exception e)
        {
            throw new InfrastructureException("Failed to import automatic scripts from " + folderPath, e);
        }
    }

    private void TryVisit()
    {
        var filePath = GetScriptFileIn(folderPath);

        var script = FileToScript(filePath);

        IEnumerable<string> scriptNames = GetAutomaticScriptNames();

        // GenerateNextAvailableName gets the parsed name and every script name already on the
        // device. Its result is the name that is saved and reported.
        script.Name = IncrementalNameGenerator.GenerateNextAvailableName(script.Name, scriptNames);

        automaticScriptService.Save(script, device);
        // Set only after Save returns, so it stays null when any earlier step fails.
        importedAutomaticScriptName = script.Name;
    }

    private string GetScriptFileIn(string directory)
    {
        try
        {
            // Only top-level files are searched, and the prefix test is case-sensitive. Single
            // throws when no name, or more than one, starts with "SQD_", for example "SQD_a.json"
            // together with "SQD_b.json". Visit then wraps that exception.
            return Directory.GetFiles(directory).Single(IsScriptFile);
        }
        catch (InvalidOperationException)
        {
            Log.Debug($"Script directory does not contain exactly one script file => '{directory}'.");
            throw;
        }
    }

    private static bool IsScriptFile(string filePath)
    {
        return Path.GetFileName(filePath).StartsWith(ScriptFileNamePrefix);
    }

    private IEnumerable<string> GetAutomaticScriptNames()
    {
        Log.Debug("Getting automatic script names");
        IEnumerable<AutomaticScript> profiles = automaticScriptService.GetAll(device);
        return profiles.Select(p => p.Name);
    }

    private AutomaticScript FileToScript(string scriptFilePath)
    {
        Log.Trace("Parsing script file from " + scriptFilePath);
        var scriptJson = File.ReadAllText(scriptFilePath);
        var automaticScript = JsonNode
            .Parse(scriptJson)!
            .AsObject()
            .ParseAutomaticScript(imageName => ReadImageOrDefault(imageName));

        return automaticScript;
    }

    private (string serialized, ImageType type) ReadImageOrDefault(string imageName)
    {
        // A blank or whitespace-only name gets the default image and its type, with no file
        // lookup.
        if (string.IsNullOrWhiteSpace(imageName))
        {
            return AutomaticScriptImageHelper.GetDefaultImage();
        }
        else
        {
            return ReadImage(imageName);
        }
    }

    private (string serialized, ImageType type) ReadImage(string imageName)
    {
        // The type comes from the name even when the data falls back to the default, so a missing
        // "logo.png" pairs the default image data with the type derived from "logo.png".
        var imageType = AutomaticScriptImageHelper.GetImageType(imageName);
        var serializedImage = GetBase64Image(imageName);

        return (serializedImage, imageType);
    }

    private string GetBase64Image(string imageName)
    {
        var imagesDirectory = Path.Combine(folderPath, "images");

        if (!Directory.Exists(imagesDirectory))
        {
            Log.Warning("Images directory not found: " + imagesDirectory);
            return AutomaticScriptImageHelper.GetDefaultImage().Item1;
        }

        // GetFullPath resolves ".." segments, so "../other.png" points outside "images" and fails
        // the prefix check below.
        var imagePath = Path.GetFullPath(Path.Combine(imagesDirectory, imageName));
        var imagesRoot = Path.GetFullPath(imagesDirectory) + Path.DirectorySeparatorChar;

        // The root ends with a separator, so a sibling folder such as "images2" cannot match.
        // Names outside the root, or files not on disk, fall back to the default image data with a
        // warning.
        if (!imagePath.StartsWith(imagesRoot, StringComparison.OrdinalIgnoreCase) || !File.Exists(imagePath))
        {
            Log.Warning("Image file not found: " + imagePath);
            return AutomaticScriptImageHelper.GetDefaultImage().Item1;
        }

        var imageBase64 = Convert.ToBase64String(File.ReadAllBytes(imagePath));

        return imageBase64;
    }
}

/*
 * Writes an automatic script to the FTP server as a JSON file, along with its images and visual
 * inspection copies, then calls Tcp.UpdateAutomaticScripts. Visit runs three steps in order: it
 * prepares the directory, uploads the content and applies the changes. A script without
 * LowLevelFilePath gets the next free Sequence number, a new directory and an images folder, and
 * its LowLevelFilePath is set. An existing script's directory is emptied and its images folder is
 * recreated. The JSON filler is given SaveImage and SaveVisualInspectionCopy as callbacks, and
 * both write into that same directory.
 */
using Common.Helpers;
using Common.Logging;
using Domain.Models.AutomaticScripts;
using Domain.Models.VisualInspections;
using Infrastructure.Connection;
using Infrastructure.Mappers.VisualInspections;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Infrastructure.Mappers.AutomaticScripts;

internal class SaveAutomaticScriptVisitor(AutomaticScript script)
    : ConnectionGatewayVisitorBase
{
    internal const string ScriptFileNamePrefix = "SQD_";

    private readonly AutomaticScript script = script ?? throw new ArgumentNullException(nameof(script));

    /// <summary>
    /// Order matters: preparation sets LowLevelFilePath for new scripts, and SaveScript and the
    /// image callbacks need it to build their paths.
    /// </summary>
    protected override void Visit()
    {
        PrepareScriptDirecotory();
        SaveScript();
        ApplyChanges();
    }

    private void PrepareScriptDirecotory()
    {
        if (IsNewScript())
        {
            PrepareScriptDirectoryStructure();
            return;
        }
        CleanScriptDirectory();
    }

    private bool IsNewScript()
        => script.LowLevelFilePath == null;

    private void PrepareScriptDirectoryStructure()
    {
        Log.Debug("Creating the directory structure for the new script");
        // Besides returning the new file path, this call assigns it to script.LowLevelFilePath.
        var scriptDirectory = Path.GetDirectoryName(GetAScriptFilePathAndSetLowLevelIdentifier())!;
        Ftp.CreateDirectory(scriptDirectory);
        var imagesSubDirectory = GetImagesSubDirectoryWithin(scriptDirectory);
        Ftp.CreateDirectory(imagesSubDirectory);
    }

    private void CleanScriptDirectory()
    {
        var scriptDirectory = GetRemoteScriptDirectory();
        Ftp.EmptyDirectory(scriptDirectory);
        var imagesSubDirectory = GetImagesSubDirectoryWithin(scriptDirectory);
        Ftp.CreateDirectory(imagesSubDirectory);
    }

    private string GetAScriptFilePathAndSetLowLevelIdentifier()
    {
        var scriptDirectories = GetScriptDirectories();
        // Example: directories Sequence1 and Sequence4 give a maximum of 4, so the number is 5,
        // the directory is Sequence5 and the file is SQD_005.json. The :000 format pads to three
        // digits, but longer numbers are kept whole.
        var freeSequenceNumber = GetFreeSequenceNumber(scriptDirectories);
        var subDirectory = $"Sequence{freeSequenceNumber}";
        var fileName = $"{ScriptFileNamePrefix}{freeSequenceNumber:000}.json";
        var scriptFilePath = Path.Combine("/definitions/sequences/", subDirectory, fileName);
        script.LowLevelFilePath = scriptFilePath;
        return scriptFilePath;
    }

    private IEnumerable<string> GetScriptDirectories()
        => GetScriptDirectoriesUsing(Ftp);

    /// <summary>
    /// Shared with FindAutomaticScriptsVisitor; ToArray makes the FTP listing happen once per call.
    /// </summary>
    internal static IEnumerable<string> GetScriptDirectoriesUsing(FtpGateway ftpGateway)
        => ftpGateway.GetEntriesIn("/definitions/sequences/").Where(IsScriptDirectory).ToArray();

    private static bool IsScriptDirectory(string directoryPath)
        => Path.GetFileName(directoryPath).StartsWith("Sequence");

    /// <summary>
    /// DefaultIfEmpty("0") makes the first script on an empty server get number 1.
    /// </summary>
    private int GetFreeSequenceNumber(IEnumerable<string> scriptDirectories)
        => scriptDirectories.DefaultIfEmpty("0").Max(ExtractScriptNumber) + 1;

    private int ExtractScriptNumber(string filePath)
    {
        // Takes the trailing run of digits in the path, e.g. 12 from .../Sequence12.
        const string lastDigitsPattern = @"(\d+)$";
        var digitsText = Regex.Match(filePath, lastDigitsPattern).Groups[1].Value;
        return digitsText.ToInt();
    }

    private static string GetImagesSubDirectoryWithin(string scriptDirectoryPath)
        => Path.Combine(scriptDirectoryPath, "images");

    private void SaveScript()
    {
        var scriptFilePath = GetScriptFilePath();
        var rootNode = GetEmptyRootNode();
        // The callbacks passed to FillWith upload into the script directory, so that directory
        // must already exist.
        rootNode.FillWith(script, SaveImage, SaveVisualInspectionCopy);
        Ftp.UploadJsonNode(rootNode, scriptFilePath);
        Log.Information($"Script saved to '{scriptFilePath}' successfully");
    }

    private string GetScriptFilePath()
        => script.LowLevelFilePath
            ?? throw new InvalidOperationException("The script's low level identifier is not supposed to be null at this stage.");

    private static JsonObject GetEmptyRootNode() => new();

    private void SaveImage(ImageStep imageStep, string imageName)
    {
        try
        {
            TrySaveImage(imageStep, imageName);
        }
        catch (Exception ex)
        {
            // Logs the failure with the image name for context; the exception still propagates.
            Log.Critical($"Failed to save script image step (image name: {imageName})", ex.Message);
            throw;
        }
    }

    private void TrySaveImage(ImageStep imageStep, string imageName)
    {
        // FromBase64String throws FormatException when Base64Image is not valid Base64, which
        // SaveImage logs and rethrows.
        var imageBytes = Convert.FromBase64String(imageStep.Base64Image);
        Ftp.UploadBytes(imageBytes, GetRemoteImagePath(imageName));
        Log.Debug($"Image '{imageName}' saved successfully for current script step");
    }

    private string GetRemoteImagePath(string imageName)
        => Path.Combine(Path.Combine(GetRemoteScriptDirectory(), "images", imageName));

    private void SaveVisualInspectionCopy(VisualInspection inspection, string fileName)
    {
        try
        {
            TrySaveVisualInspectionCopy(inspection, fileName);
        }
        catch (Exception ex)
        {
            Log.Critical($"Failed to save a visual inspection copy (file name: {fileName})", ex.Message);
            throw;
        }
    }

    private void TrySaveVisualInspectionCopy(VisualInspection inspection, string fileName)
    {
        var rootNode = Serialize(inspection);
        // Copies are stored beside the script JSON under the caller-supplied fileName.
        var inspectionCopyFilePath = Path.Combine(GetRemoteScriptDirectory(), fileName);
        Ftp.UploadJsonNode(rootNode, inspectionCopyFilePath);
        Log.Debug($"Visual inspection '{inspection.Name}' copy saved successfully to '{inspectionCopyFilePath}' for current script step");
    }

    private static JsonObject Serialize(VisualInspection inspection)
    {
        var node = new JsonObject();
        node.FillWith(inspection);
        return node;
    }

    private string GetRemoteScriptDirectory()
        => Path.GetDirectoryName(script.LowLevelFilePath)!;

    private void ApplyChanges()
    {
        Log.Information($"Applying and saving all script changes");
        // Runs only after every earlier step in Visit has returned, since any exception escaping
        // them leaves Visit first.
        Tcp.UpdateAutomaticScripts();
    }
}

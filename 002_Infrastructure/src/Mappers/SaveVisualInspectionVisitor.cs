/*
 * Saves a visual inspection definition onto a device. A new inspection, one with no
 * LowLevelFileName, first gets a full path under /definitions/visual_inspections/, named after the
 * next free VID_ number. Visit then builds a fresh JSON document from the inspection alone,
 * uploads it to that path and asks the device over TCP to reload its visual inspections. Nothing
 * is downloaded first, so the whole file is replaced on every save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Common.Helpers;
using Domain.Models.VisualInspections;
using Infrastructure.Connection;
using Infrastructure.Mappers.VisualInspections;
using Log = Common.Logging.Log;

namespace Infrastructure.Mappers;

/// <summary>
/// As part of the open/save visitor suite this visitor visits the connection gateway to save the visual inspection.
/// </summary>
internal class SaveVisualInspectionVisitor : ConnectionGatewayVisitorBase
{
    private const string InspectionFileNamePrefix = "VID_";
    private readonly VisualInspection inspection;

    public SaveVisualInspectionVisitor(VisualInspection inspection)
    {
        this.inspection = inspection ?? throw new ArgumentNullException(nameof(inspection));
    }

    protected override void Visit()
    {
        PrepareInspectionIfNew();
        SaveInspection();
        ApplyChanges();
    }

    private void PrepareInspectionIfNew()
    {
        if (IsNewInspection())
        {
            Log.Debug($"New inspection '{inspection.Name}' will be created");
            PrepareLowLevelFileName();
        }
        else
        {
            Log.Debug($"Updating inspection '{inspection.Name}' (path: {inspection.LowLevelFileName})");
        }
    }

    private bool IsNewInspection()
    {
        return inspection.LowLevelFileName == null;
    }

    private void PrepareLowLevelFileName()
    {
        var fileName = GetInspectionFileName(GetFreeInspectionNumber());
        // The full remote path is stored, not just the file name, and GetInspectionFilePath
        // returns it unchanged.
        inspection.LowLevelFileName = Path.Combine("/definitions/visual_inspections/", fileName);
    }

    private static string GetInspectionFileName(int freeInspectionNumber)
    {
        // e.g. 8 gives "VID_008.json" and 1000 gives "VID_1000.json".
        return $"{InspectionFileNamePrefix}{freeInspectionNumber:000}.json";
    }

    private int GetFreeInspectionNumber()
    {
        var otherInspections = GetInspectionFiles();
        // Only VID_ files count: with VID_002.json and VID_007.json present the result is 8, and
        // with none it is 1.
        return !otherInspections.Any()
            ? 1
            : otherInspections.Max(ExtractInspectionNumber) + 1;
    }

    private IEnumerable<string> GetInspectionFiles()
    {
        // ToArray materializes the listing once, so Any and Max in GetFreeInspectionNumber both
        // run over the same entries.
        return Ftp.GetEntriesIn("/definitions/visual_inspections/")
            .Where(IsInspectionFile)
            .ToArray();
    }

    private static bool IsInspectionFile(string filePath)
    {
        return Path.GetFileName(filePath).StartsWith(InspectionFileNamePrefix);
    }

    private int ExtractInspectionNumber(string filePath)
    {
        var strNumber = Regex.Match(filePath, @"_(\d+).json").Groups[1].Value;
        return strNumber.ToInt();
    }

    private void SaveInspection()
    {
        var inspectionFilePath = GetInspectionFilePath();
        // Starting from an empty object means keys in the old file that FillWith does not produce
        // are dropped.
        var rootNode = GetEmptyRootNode();

        rootNode.FillWith(inspection);
        
        Ftp.UploadJsonNode(rootNode, inspectionFilePath);

        Log.Information($"Inspection saved to '{inspectionFilePath}' successfully");
    }

    private string GetInspectionFilePath()
    {
        // PrepareInspectionIfNew must run first, since a new inspection gets its path only there;
        // without it this throws.
        if (inspection.LowLevelFileName != null) return inspection.LowLevelFileName;

        var exception = new InvalidOperationException(
            "The inspection's low level file name is not supposed to be null at this stage.");

        throw exception;
    }
    
    private static JsonObject GetEmptyRootNode()
    {
        return new JsonObject();
    }
    
    private void ApplyChanges()
    {
        Tcp.UpdateVisualInspections();
    }
}

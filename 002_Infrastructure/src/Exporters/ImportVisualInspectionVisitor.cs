/*
 * Imports one visual inspection from a local JSON file and saves it to a device's store. The
 * file's existence is checked when the visitor is built. When visited, it parses the file into a
 * VisualInspection and changes its name if the device already has one with that name. It then
 * saves the inspection through the visual inspection service and records the final name for the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.Json.Nodes;
using Common.Helpers;
using Common.Logging;

using Domain.Exceptions;
using Domain.Models;
using Domain.Models.VisualInspections;
using Domain.Application.Services;
using Infrastructure.Mappers.VisualInspections;
using Infrastructure.Mappers;


namespace Infrastructure.Exporters
{
    internal class ImportVisualInspectionVisitor : ConnectionGatewayVisitorBase
    {
        /// <summary>
        /// Stays null until Visit has saved an inspection. Afterwards it holds the name actually
        /// saved, which may differ from the name in the file.
        /// </summary>
        public string ImportedVisualInspectionName { get => importedVisualInspectionName; }

        private readonly string filePath;
        private readonly Device device;
        private readonly IVisualInspectionService visualInspectionService;
        string importedVisualInspectionName;

        /// <summary>
        /// All three arguments are required. A missing file fails here with FileNotFoundException,
        /// before any visit and outside the InfrastructureException wrapping that Visit applies.
        /// </summary>
        public ImportVisualInspectionVisitor(string filePath, Device device, IVisualInspectionService visualInspectionService)
        {
            this.filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            this.device = device ?? throw new ArgumentNullException(nameof(device));
            this.visualInspectionService = visualInspectionService ?? throw new ArgumentNullException(nameof(visualInspectionService));

            ValidateFilePath(filePath);
        }

        private static void ValidateFilePath(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"Visual inspection file not found at {filePath}");
            }
        }

        /// <summary>
        /// Any failure while parsing, renaming or saving is rethrown as InfrastructureException,
        /// carrying the file path and the original exception.
        /// </summary>
        protected override void Visit()
        {
            try
            {
                Log.Debug("Trying to import visual inspection...");

                TryVisit();

                Log.Debug("Visual inspection successfully.");
            }
            catch (Exception exception)
            {
                throw new InfrastructureException($"Failed to visual inspection from {filePath}", exception);
            }
        }

        /// <summary>
        /// The rename happens before Save, so the stored name and ImportedVisualInspectionName
        /// agree. The name is recorded only after Save returns, so a failed save leaves it unset.
        /// </summary>
        private void TryVisit()
        {
            VisualInspection visualInspection = FileToVisualInspection(filePath);
            RenameIfNecessary(visualInspection);
            visualInspectionService.Save(visualInspection, device);
            importedVisualInspectionName = visualInspection.Name;
        }

        private VisualInspection FileToVisualInspection(string filePath)
        {
            Log.Trace($"Parsing visual inspection file from { filePath}");
            // The whole file is read into memory. The root of the JSON must be an object, because
            // AsObject throws for any other kind of node.
            VisualInspection visualInspection = JsonNode.Parse(File.ReadAllText(filePath)).AsObject().ParseVisualInspection();
            Log.Trace($"Visual inspection parsed: {visualInspection.Name}");
            return visualInspection;
        }

        private void RenameIfNecessary(VisualInspection visualInspection)
        {
            Log.Trace($"Checking if visual inspection name '{visualInspection.Name}' already exists");
            var names = GetVisualInspectionNames();
            // The result from the generator replaces the name in every case. It is compared
            // against all names the service currently holds for this device.
            visualInspection.Name = IncrementalNameGenerator.GenerateNextAvailableName(visualInspection.Name, names);
        }

        private IEnumerable<string> GetVisualInspectionNames()
        {
            Log.Debug("Getting visual inspection names");
            // The projection is lazy, so GetAll is enumerated only when the name generator reads
            // the sequence.
            var names = visualInspectionService.GetAll(device).Select(p => p.Name);
            return names;
        }
    }
}

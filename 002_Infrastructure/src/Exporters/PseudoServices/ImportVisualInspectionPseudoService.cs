/*
 * Imports a visual inspection archive into a connected device. Each call clears a fixed temp
 * folder and extracts the archive there. It picks the first extracted file and passes it to an
 * ImportVisualInspectionVisitor through ConnectionGateway.Accept. The visitor parses the file,
 * renames the inspection to avoid a clash with existing names and saves it. The saved name is
 * handed back through the out parameter, and any failure is logged with user notification and
 * rethrown as InfrastructureException.
 */
using System;
using System.IO;
using System.Linq;
using Common.Archivers;
using Common.Logging;

using Domain.Exceptions;
using Domain.Models;
using Domain.Application.Services;

using Infrastructure.Connection;
using Infrastructure.Exporters;


namespace Infrastructure.Exporters.PseudoServices
{
    public class ImportVisualInspectionPseudoService : IDeviceImportService
    {
        #region Constructors

        /// <summary>
        /// The service parameter and field start with a capital letter. That name is used
        /// consistently in the constructor and in ImportFilePath.
        /// </summary>
        public ImportVisualInspectionPseudoService(IArchiver archiver,
                  ConnectionGateway connectionGateway,
                  IVisualInspectionService VisualInspectionService)
        {
            this.archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
            this.VisualInspectionService = VisualInspectionService ?? throw new ArgumentNullException(nameof(VisualInspectionService));
            // The folder name is constant, so every call and instance extracts into the same temp
            // folder.
            tempDirectoryPath = Path.Combine(Path.GetTempPath(), VisualInspectionImportDirectoryName);
        }
        #endregion

        /// <summary>
        /// importedItemName receives the name after any renaming by the visitor. That name can
        /// differ from the one inside the file, and it is set only on success.
        /// </summary>
        public void Import(string filePath, Device device, out string importedItemName)
        {
            try
            {
                Log.Debug("Trying to import visual inspection...");

                // Clears the folder first, so only this archive's files can be found as the first
                // file.
                CleanTemporaryFolder();
                var extractedFilePath = ExtractImportFile(filePath);
                ImportFilePath(extractedFilePath, device, out importedItemName);

                DeleteLocalFile(extractedFilePath);

                Log.Information("Visual inspection imported successfully");
            }
            catch (Exception exception)
            {
                const string technicalMessage = $"An error occurred during visual inspection import";
                Log.Critical(technicalMessage);

                const string message = $"An error occurred during visual inspection import";
                Log.Critical(exception, isUserNotified: true);

                throw new InfrastructureException(message, exception);
            }
        }

        #region Private Methods
        /// <summary>
        /// The folder is deleted with its contents. If it does not exist yet, nothing happens.
        /// </summary>
        private void CleanTemporaryFolder()
        {
            if (Directory.Exists(tempDirectoryPath))
            {
                Directory.Delete(tempDirectoryPath, true);
            }
        }

        private string ExtractImportFile(string archiveFilePath)
        {
            Log.Debug($"Extracting import file from {archiveFilePath}");
            archiver.ExtractArchive(archiveFilePath, tempDirectoryPath);
            // Only top-level files count, and this is null when none exists. A null path then
            // makes the visitor's constructor throw ArgumentNullException.
            var path = Directory.GetFiles(tempDirectoryPath).FirstOrDefault();
            Log.Debug($"Import file extracted to {path}");
            return path;
        }

        private void ImportFilePath(string extractedFilePath, Device device, out string importedItemName)
        {
            ImportVisualInspectionVisitor importVisualInspectionVisitor = new(extractedFilePath, device, VisualInspectionService);
            Log.Debug($"Import file to device {device}");
            // The visitor receives the device's FTP and TCP gateways and saves the inspection
            // through the service. The name is read only after Accept has returned.
            connectionGateway.Accept(importVisualInspectionVisitor, device);
            importedItemName = importVisualInspectionVisitor.ImportedVisualInspectionName;
        }

        /// <summary>
        /// Deletes just the extracted file. The temp folder stays until the next import clears it,
        /// and the file is also left behind when the import fails.
        /// </summary>
        private void DeleteLocalFile(string exportFilePath)
        {
            if (File.Exists(exportFilePath))
            {
                File.Delete(exportFilePath);
            }
        }
        #endregion

        #region Private Fields
        readonly IArchiver archiver;
        readonly ConnectionGateway connectionGateway;
        readonly IVisualInspectionService VisualInspectionService;
        readonly string tempDirectoryPath;

        private const string VisualInspectionImportDirectoryName = "MTT2ImportVisualInspection";
        #endregion
    }
}

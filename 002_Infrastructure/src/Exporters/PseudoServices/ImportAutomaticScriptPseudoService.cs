/*
 * Imports an automatic script archive into a connected device. Each call clears a fixed temp
 * folder and extracts the archive there. It takes the first extracted subdirectory as the script
 * and passes it to an ImportAutomaticScriptVisitor through ConnectionGateway.Accept. The script's
 * final name is handed back through the out parameter. Any failure is logged with user
 * notification and rethrown as InfrastructureException.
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
    public class ImportAutomaticScriptPseudoService : IDeviceImportService
    {
        #region Constructors
        public ImportAutomaticScriptPseudoService(IArchiver archiver,
                                                  ConnectionGateway connectionGateway,
                                                  IAutomaticScriptService automaticScriptService)
        {
            this.archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
            this.automaticScriptService = automaticScriptService ?? throw new ArgumentNullException(nameof(automaticScriptService));
            // The folder name is constant, so every instance and every call uses the same temp
            // folder. Imports of this kind share it.
            tempDirectoryPath = Path.Combine(Path.GetTempPath(), AutomaticScriptImportDirectoryName);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// importedItemName is set only when the visit completes. On any failure, the exception
        /// leaves the method instead.
        /// </summary>
        public void Import(string filePath, Device device, out string importedItemName)
        {
            try
            {
                Log.Debug("Trying to import automatic script...");

                // Clears the previous contents first, so the first subdirectory found after
                // extraction comes from this archive.
                CleanTemporaryFolder();
                var extractedFilePath = ExtractImportFile(filePath);
                ImportFilePath(extractedFilePath, device, out importedItemName);

                DeleteLocalFile(extractedFilePath);

                Log.Information("Automatic script imported successfully");
            }
            catch (Exception exception)
            {
                const string technicalMessage = $"An error occurred during automatic script import";
                Log.Critical(technicalMessage);

                const string message = $"An error occurred during automatic script import";
                Log.Critical(exception, isUserNotified: true);

                throw new InfrastructureException(message, exception);
            }
        }

        /// <summary>
        /// Deletes recursively. When the folder does not exist yet, nothing happens.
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
            // Takes a subdirectory, not a file. This returns null if the archive held no folder.
            // With several folders, which one is first depends on file-system enumeration order.
            var path = Directory.GetDirectories(tempDirectoryPath).FirstOrDefault();
            Log.Debug($"Import file extracted to {path}");
            return path;
        }

        private void ImportFilePath(string extractedFilePath, Device device, out string importedItemName)
        {
            ImportAutomaticScriptVisitor importAutomaticScriptVisitor = new(extractedFilePath, device, automaticScriptService);
            Log.Debug($"Import file to device {device}");
            // Accept passes the device's FTP and TCP gateways to the visitor. The imported name is
            // read only after the visit returns.
            connectionGateway.Accept(importAutomaticScriptVisitor, device);
            importedItemName = importAutomaticScriptVisitor.ImportedAutomaticScriptName;
        }

        /// <summary>
        /// File.Exists is false for a directory, so the extracted folder is left where it is. The
        /// next call's CleanTemporaryFolder clears it.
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
        readonly IAutomaticScriptService automaticScriptService;
        readonly string tempDirectoryPath;

        private const string AutomaticScriptImportDirectoryName = "MTT2ImportAutomaticScript";
        #endregion
    }
}

/*
 * Imports a profile archive into a connected device. Each call clears a fixed temp folder and
 * extracts the archive there. It takes the first extracted file as the profile and passes it to an
 * ImportProfileVisitor through ConnectionGateway.Accept. The profile's final name is handed back
 * through the out parameter. Any failure is logged with user notification and rethrown as
 * InfrastructureException.
 */
using System;
using System.IO;
using Common.Archivers;
using Common.Logging;

using Domain.Exceptions;
using Domain.Models;

using Domain.Application.Services;

using Infrastructure.Connection;
using Infrastructure.Exporters;
using Infrastructure.Importers;
using System.Linq;


namespace Infrastructure.Exporters.PseudoServices
{
    public class ImportProfilePseudoService : IDeviceImportService
    {
        /// <summary>
        /// The folder name is constant, so all instances and calls extract into the same folder
        /// under the temp path.
        /// </summary>
        private const string ProfileImportDirectoryName = "MTT2ImportProfile";
        private readonly IArchiver archiver;
        private readonly ConnectionGateway connectionGateway;
        private readonly IProfileService profileService;
        private readonly string tempDirectoryPath;

        public ImportProfilePseudoService(IArchiver archiver, ConnectionGateway connectionGateway, IProfileService profileService)
        {
            this.archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            tempDirectoryPath = Path.Combine(Path.GetTempPath(), ProfileImportDirectoryName);
        }

        /// <summary>
        /// importedItemName is assigned only on success. On failure, the wrapped exception
        /// propagates instead.
        /// </summary>
        public void Import(string filePath, Device device, out string importedItemName)
        {
            try
            {
                Log.Debug("Trying to import profile...");

                // Clears the folder first, so files left by an earlier import cannot be picked up
                // as this archive's profile.
                CleanTemporaryFolder();
                var extractedFilePath = ExtractImportFile(filePath);
                ImportFilePath(extractedFilePath, device, out importedItemName);

                DeleteLocalFile(extractedFilePath);

                Log.Information("Profile imported successfully");
            }
            catch (Exception exception)
            {
                const string technicalMessage = $"An error occurred during profile import";
                Log.Critical(technicalMessage);

                const string message = $"An error occurred during profile import";
                Log.Critical(exception, isUserNotified: true);

                throw new InfrastructureException(message, exception);
            }
        }

        /// <summary>
        /// The folder is deleted recursively. A folder that does not exist is skipped.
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
            // Only files at the top level of the folder are considered. This is null if the
            // archive put everything in subfolders. With several files, the one chosen follows
            // file-system enumeration order.
            var path = Directory.GetFiles(tempDirectoryPath).FirstOrDefault();
            Log.Debug($"Import file extracted to {path}");
            return path;
        }

        private void ImportFilePath(string extractedFilePath, Device device, out string importedItemName)
        {
            ImportProfileVisitor importProfileVisitor = new(extractedFilePath, device, profileService);
            Log.Debug($"Import file to device {device}");
            // The visitor receives the device's FTP and TCP gateways. Its result name is read once
            // Accept has returned.
            connectionGateway.Accept(importProfileVisitor, device);
            importedItemName = importProfileVisitor.ImportedProfileName;
        }

        /// <summary>
        /// Removes only the extracted file. The temp folder itself remains until the next import
        /// clears it.
        /// </summary>
        private void DeleteLocalFile(string exportFilePath)
        {
            if (File.Exists(exportFilePath))
            {
                File.Delete(exportFilePath);
            }
        }
    }
}

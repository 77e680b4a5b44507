/*
 * Exports a profile from a connected device into an archive file. An ExportProfileVisitor, run
 * through ConnectionGateway.Accept, writes the profile to a local file and reports its path. The
 * directory containing that file is archived to the requested path, and then the file alone is
 * deleted. Any failure is logged with user notification and rethrown as InfrastructureException.
 */
using System;
using System.IO;
using Common.Archivers;
using Common.Logging;

using Domain.Exceptions;
using Domain.Models;

using Domain.Application.Services;

using Infrastructure.Connection;


namespace Infrastructure.Exporters.PseudoServices
{
    public class ExportProfilePseudoService : IExportService<Profile>
    {
        public ExportProfilePseudoService(IArchiver archiver, ConnectionGateway connectionGateway)
        {
            this.archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
        }

        /// <summary>
        /// The steps run as export, archive, then delete. The archive exists before the local file
        /// is removed, so a failed delete still throws after the archive was written.
        /// </summary>
        public void Export(Profile profile, Device device, string archiveFilePath)
        {
            try
            {
                Log.Debug("Trying to export profile...");

                var exportFilePath = GetExportFilePath(profile, device);
                ArchiveExportFile(exportFilePath, archiveFilePath);

                DeleteLocalFile(exportFilePath);

                Log.Information("Profile exported successfully");
            }
            catch (Exception exception)
            {
                const string technicalMessage = $"An error occurred during profile export";
                Log.Critical(technicalMessage);

                const string message = $"An error occurred during profile export";
                Log.Critical(exception, isUserNotified: true);

                throw new InfrastructureException(message, exception);
            }
        }

        private string GetExportFilePath(Profile profile, Device device)
        {
            var exportFilePath = ExportProfileToLocal(profile, device);
            Log.Trace($"Local export file path: {exportFilePath}");
            return exportFilePath;
        }

        /// <summary>
        /// The visitor receives the device's FTP and TCP gateways. ExportedProfileFilePath is read
        /// only after the visit has finished.
        /// </summary>
        private string ExportProfileToLocal(Profile profile, Device device)
        {
            var visitor = new ExportProfileVisitor(profile);
            connectionGateway.Accept(visitor, device);
            var path = visitor.ExportedProfileFilePath;
            return path;
        }

        private void ArchiveExportFile(string exportFilePath, string archiveFilePath)
        {
            Log.Trace($"Archiving export file to {archiveFilePath}");
            // The whole directory holding the exported file is archived, not just the file. For
            // example, temp/X/profile.json archives temp/X.
            var directoryPath = Path.GetDirectoryName(exportFilePath);
            archiver.CreateFormDirectory(directoryPath, archiveFilePath);
            Log.Trace($"Export file archived successfully");
        }

        /// <summary>
        /// Only the exported file is removed. The directory around it is left in place, and a
        /// missing file is ignored.
        /// </summary>
        private void DeleteLocalFile(string exportFilePath)
        {
            if (File.Exists(exportFilePath))
            {
                File.Delete(exportFilePath);
            }
        }

        private readonly IArchiver archiver;
        private readonly ConnectionGateway connectionGateway;
    }
}

/*
 * Exports a visual inspection from a connected device into an archive file. An
 * ExportVisualInspectionVisitor, run through ConnectionGateway.Accept, writes the inspection to a
 * local file and reports its path. The directory containing that file is archived to the requested
 * path, and the file is then deleted. Any failure is logged with user notification and rethrown as
 * InfrastructureException.
 */
using System;
using System.IO;
using Common.Archivers;
using Common.Logging;

using Domain.Exceptions;
using Domain.Models;
using Domain.Models.VisualInspections;
using Domain.Application.Services;

using Infrastructure.Connection;


namespace Infrastructure.Exporters.PseudoServices
{

    public class ExportVisualInspectionPseudoService : IExportService<VisualInspection>
    {
        public ExportVisualInspectionPseudoService(IArchiver archiver, ConnectionGateway connectionGateway)
        {
            this.archiver = archiver ?? throw new ArgumentNullException(nameof(archiver));
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
        }

        /// <summary>
        /// The steps run as export, archive, then delete. If the delete fails, the archive has
        /// already been written, yet the method still throws.
        /// </summary>
        public void Export(VisualInspection visualInspection, Device device, string archiveFilePath)
        {
            try
            {
                Log.Debug("Trying to export visual inspection...");

                var exportFilePath = GetExportFilePath(visualInspection, device);
                ArchiveExportFile(exportFilePath, archiveFilePath);

                DeleteLocalFile(exportFilePath);

                Log.Information("Visual inspection exported successfully");
            }
            catch (Exception exception)
            {
                const string technicalMessage = $"An error occurred during visual inspection export";
                Log.Critical(technicalMessage);

                const string message = $"An error occurred during visual inspection export";
                Log.Critical(exception, isUserNotified: true);

                throw new InfrastructureException(message, exception);
            }
        }

        private string GetExportFilePath(VisualInspection visualInspection, Device device)
        {
            var exportFilePath = ExportVisualInspectionToLocal(visualInspection, device);
            Log.Trace($"Local export file path: {exportFilePath}");
            return exportFilePath;
        }

        /// <summary>
        /// Accept passes the device's FTP and TCP gateways to the visitor. ExportedFilePath is
        /// meaningful only after Accept returns.
        /// </summary>
        private string ExportVisualInspectionToLocal(VisualInspection visualInspection, Device device)
        {
            var visitor = new ExportVisualInspectionVisitor(visualInspection);
            connectionGateway.Accept(visitor, device);
            var path = visitor.ExportedFilePath;
            return path;
        }

        private void ArchiveExportFile(string exportFilePath, string archiveFilePath)
        {
            Log.Trace($"Archiving export file to {archiveFilePath}");
            // The archive covers the whole containing directory. For example, an export at
            // temp/X/inspection.json archives temp/X.
            var directoryPath = Path.GetDirectoryName(exportFilePath);
            archiver.CreateFormDirectory(directoryPath, archiveFilePath);
            Log.Trace($"Export file archived successfully");
        }

        /// <summary>
        /// Deletes only the exported file and leaves its directory. A file that is already gone is
        /// ignored.
        /// </summary>
        private void DeleteLocalFile(string exportFilePath)
        {
            if (File.Exists(exportFilePath))
            {
                File.Delete(exportFilePath);
            }
        }

        readonly IArchiver archiver;
        readonly ConnectionGateway connectionGateway;
    }
}

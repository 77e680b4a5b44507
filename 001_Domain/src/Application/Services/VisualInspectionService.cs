/*
 * Wraps the visual inspection mapper to list, save and delete a device's inspections. Each
 * operation runs in the same order: a debug log, a one-second Waiting pause, the mapper call, then
 * a success log. An InfrastructureException from the mapper is logged as critical and rethrown as
 * a DomainException. That exception carries the localized get, save or delete message and wraps
 * the original. Any other exception propagates as it is.
 */
using System;
using System.Linq;
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Domain.Application.Services
{
    public class VisualInspectionService : IVisualInspectionService
    {
        private readonly IVisualInspectionMapper visualInspectionMapper;

        public VisualInspectionService(IVisualInspectionMapper visualInspectionMapper)
        {
            // Null mapper rejected at construction.
            this.visualInspectionMapper =
                visualInspectionMapper ?? throw new ArgumentNullException(nameof(visualInspectionMapper));
        }

        public System.Collections.Generic.IEnumerable<VisualInspection> GetAll(Device device)
        {
            try
            {
                Log.Debug("Getting all visual inspection from visual inspection mapper");

                // The delay sits inside the try block after the first log line, so every call
                // takes at least a second even when the mapper returns at once.
                Waiting();

                var result = visualInspectionMapper.FindByDevice(device);

                // Count() enumerates the sequence here, and it is enumerated again by whoever uses
                // the returned value.
                Log.Debug($"{result.Count()} visual inspection(s) were loaded");

                return result;
            }
            catch (InfrastructureException e)
            {
                Log.Critical("Cannot get visual inspection from visual inspection Mapper. " +
                             $"Exception: {e}");

                throw NewDomainException(Resources.ErrorGet, e);
            }
        }

        public void Save(VisualInspection visualInspection, Device device)
        {
            try
            {
                // Reads visualInspection.Name and device.ModelName. A null argument raises
                // NullReferenceException, which the catch below does not handle.
                Log.Debug(
                    $"Trying to save visual inspection'{visualInspection.Name}' for device '{device.ModelName}' using visual inspection mapper...");

                Waiting();

                visualInspectionMapper.Save(visualInspection, device);

                Log.Information("Visual inspection saved successfully");
            }
            catch (InfrastructureException e)
            {
                // This handler also reads visualInspection.Name while building the log message.
                Log.Critical($"Cannot save visual inspection'{visualInspection.Name}'. " +
                             $"Exception: {e}");

                throw NewDomainException(Resources.ErrorSave, e);
            }
        }

        public void Delete(VisualInspection visualInspection, Device device)
        {
            try
            {
                // Logs the inspection through its ToString, not its Name.
                Log.Debug(
                    $"Deleting the visual inspection'{visualInspection}' for device '{device.ModelName}' using visual inspection mapper...");

                Waiting();

                visualInspectionMapper.Delete(visualInspection, device);

                Log.Information("Visual inspection deleted successfully");
            }
            catch (InfrastructureException e)
            {
                // Unlike the save failure message, this one does not identify the inspection.
                Log.Critical($"Cannot delete visual inspection. Exception: {e}");

                throw NewDomainException(Resources.ErrorDelete, e);
            }
        }

        private static DomainException NewDomainException(string message, InfrastructureException innerException)
        {
            return new DomainException(message, innerException);
        }

        /// <summary>
        /// Uses no instance state and blocks the thread for 1000 ms; all three public methods call
        /// it once.
        /// </summary>
        private void Waiting()
        {
            System.Threading.Thread.Sleep(1000);
        }
    }
}

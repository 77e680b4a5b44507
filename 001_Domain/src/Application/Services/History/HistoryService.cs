/*
 * Reads measure results and sites for a device through the history mapper and logs how many were
 * loaded. When the mapper throws an InfrastructureException, the error is logged as critical and
 * rethrown as a DomainException. That exception carries the localized get-error message and keeps
 * the original as its inner exception. Any other exception type passes through without being
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging;
using Domain.Application.Mappers;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;
using Domain.Models.History;

namespace Domain.Application.Services.History
{
    public class HistoryService : IHistoryService
    {
        private readonly IHistoryMapper historyMapper;

        public HistoryService(IHistoryMapper historyMapper)
        {
            // Fails at construction instead of at the first call when no mapper is supplied.
            this.historyMapper = historyMapper ?? throw new ArgumentNullException(nameof(historyMapper));
        }

        public IEnumerable<MeasureResult> GetResults(TestedObject testedObject, Device device)
        {
            try
            {
                // Only GetResults has this half-second delay; GetSites runs immediately.
                SimulateWaiting();
                Log.Debug("Getting all measure results from history mapper");

                var result = historyMapper.GetResults(testedObject, device);

                // Count() walks the whole sequence. An InfrastructureException raised during this
                // walk is caught below, but errors raised when the caller walks the sequence later
                // are not.
                Log.Debug($"{result.Count()} measure results(s) were loaded");

                return result;
            }
            catch (InfrastructureException e)
            {
                Log.Critical($"Cannot get measure results from HistoryMapper. Exception: {e}");
                throw NewDomainException(Resources.ErrorGet, e);
            }
        }


        public IEnumerable<Site> GetSites(Device device)
        {
            try
            {
                Log.Debug("Getting all sites from history mapper");

                var result = historyMapper.GetSites(device);

                Log.Debug($"{result.Count()} site(s) were loaded");

                return result;
            }
            catch (InfrastructureException e)
            {
                Log.Critical($"Cannot get sites from HistoryMapper. Exception: {e}");
                throw NewDomainException(Resources.ErrorGet, e);
            }
        }

        /// <summary>
        /// Wraps the mapper error so callers see only domain exceptions, with the original kept as
        /// the inner exception.
        /// </summary>
        private static DomainException NewDomainException(string message, InfrastructureException innerException)
        {
            return new DomainException(message, innerException);
        }

        private static void SimulateWaiting()
        {
            // Blocks the current thread for 500 ms on every call.
            Thread.Sleep(500);
        }
    }
}

/*
 * Decorator around another visual inspection service that adds a duplicate-name check to Save. The
 * store decides whether the name is duplicated; if it is, a DomainException with the localized
 * duplicate-name message is thrown and the wrapped service is never called. GetAll and Delete are
 * forwarded unchanged.
 */
using System;
using Domain.Exceptions;
using Domain.Languages;
using Domain.Models;
using Domain.Models.VisualInspections;

namespace Domain.Application.Services.VisualInspections
{
    public class VisualInspectionNameUniquenessValidator : IVisualInspectionService
    {
        private readonly IVisualInspectionService decorated;
        private readonly IVisualInspectionStore inspectionStore;

        public VisualInspectionNameUniquenessValidator(IVisualInspectionService decorated,
            IVisualInspectionStore inspectionStore)
        {
            // The wrapped service is stored without a null check, so a null value fails only at
            // the first forwarded call.
            this.decorated = decorated;
            this.inspectionStore = inspectionStore ??
                                   throw new ArgumentNullException(nameof(inspectionStore));
        }

        public void Save(VisualInspection inspection, Device device)
        {
            // The check runs before anything is written, so a rejected inspection leaves the
            // wrapped service untouched.
            if (inspectionStore.NameIsDuplicated(inspection))
            {
                throw new DomainException(Resources.ErrorDuplicateVisualInspectionName);
            }

            decorated.Save(inspection, device);
        }

        public System.Collections.Generic.IEnumerable<VisualInspection> GetAll(Device device)
        {
            return decorated.GetAll(device);
        }

        public void Delete(VisualInspection inspection, Device device)
        {
            decorated.Delete(inspection, device);
        }
    }
}

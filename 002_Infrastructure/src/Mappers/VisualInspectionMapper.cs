/*
 * Exposes visual inspection storage for a device by wrapping each operation in a gateway visitor.
 * Save and Delete pass a save or delete visitor with the device to ConnectionGateway.Accept.
 * FindByDevice passes a find visitor the same way and returns what it collected.
 */
using System;
using System.Collections.Generic;
using Domain.Application.Mappers;
using Domain.Models;
using Domain.Models.VisualInspections;
using Infrastructure.Connection;

namespace Infrastructure.Mappers
{
    public class VisualInspectionMapper : IVisualInspectionMapper
    {
        private readonly ConnectionGateway connectionGateway;

        public VisualInspectionMapper(ConnectionGateway connectionGateway)
        {
            this.connectionGateway = connectionGateway ?? throw new ArgumentNullException(nameof(connectionGateway));
        }
        
        public void Save(VisualInspection inspection, Device device)
        {
            connectionGateway.Accept(new SaveVisualInspectionVisitor(inspection), device);
        }

        public void Delete(VisualInspection inspection, Device device)
        {
            connectionGateway.Accept(new DeleteVisualInspectionVisitor(inspection), device);
        }

        public IEnumerable<VisualInspection> FindByDevice(Device device)
        {
            var findInspectionsVisitor = new FindVisualInspectionsVisitor();
            
            connectionGateway.Accept(findInspectionsVisitor, device);
            
            // The result is read from the visitor only after Accept has run it against the device.
            return findInspectionsVisitor.Inspections;
        }
    }
}

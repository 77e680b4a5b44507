/*
 * Forwards profile save, delete and lookup for a device to the connection gateway, wrapping each
 * request in a new visitor. FindByDevice reads the visitor's profiles after Accept, ordered as
 * FindProfilesVisitor sorts them.
 */
using System.Text.Json.Nodes;
using Domain.Application.Mappers;
using Domain.Models;
using Infrastructure.Connection;

namespace Infrastructure.Mappers;

public class ProfileMapper(ConnectionGateway connectionGateway) : IProfileMapper
{
    private readonly ConnectionGateway connectionGateway = 
        connectionGateway ?? throw new ArgumentNullException(nameof (connectionGateway));

    public void Save(Profile profile, Device device)
    {
        connectionGateway.Accept(new SaveProfileVisitor(profile), device);
    }
    
    public void Delete(Profile profile, Device device)
    {
        connectionGateway.Accept(new DeleteProfileVisitor(profile), device);
    }
    
    public IEnumerable<Profile> FindByDevice(Device device)
    {
        var visitor = new FindProfilesVisitor();
        
        connectionGateway.Accept(visitor, device);
        
        return visitor.Profiles;
    }
}

/*
 * Flat JSON shape for a Device, read back by DeviceMapper.GetAll. The constructor copies a
 * device's fields, and ToDevice builds a new Device from them. The device's ModelName is stored
 * under Name, so the files use that key for the model name.
 */
using Domain.Models;

namespace Infrastructure.Mappers;

class DeviceDTO
{
    public Guid Id { get; init; }
    public string? Name { get; set; }
    public string? Alias { get; set; }
    public ConnectionMode ConnectionMode { get; set; }
    public string? IpAddress { get; set; }
    public DateTime? LastConnectionDate { get; set; }
    public string? SerialNumber { get; set; }

    /// <summary>
    /// Parameterless constructor so the deserializer can create the object before setting its
    /// properties.
    /// </summary>
    public DeviceDTO() { }
    public DeviceDTO(Device device)
    {
        Id = device.Id;
        Name = device.ModelName;
        Alias = device.Alias;
        ConnectionMode = device.ConnectionMode;
        IpAddress = device.IpAddress;
        LastConnectionDate = device.LastConnectionDate;
        SerialNumber = device.SerialNumber;
    }

    public Device ToDevice() =>
        new()
        {
            Id = Id,
            ModelName = Name,
            Alias = Alias,
            ConnectionMode = ConnectionMode,
            IpAddress = IpAddress,
            LastConnectionDate = LastConnectionDate,
            SerialNumber = SerialNumber
        };
}

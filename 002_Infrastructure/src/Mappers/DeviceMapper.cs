/*
 * Stores devices as one JSON file per device Id in the device directory. Writes go through the
 * injected IDeviceSerializer, which receives the Device itself. Reads go through JsonHelper into
 * DeviceDTO and then ToDevice, so stored files must fit the DTO's shape. The constructor creates
 * the directory before storing the serializer.
 */
using Common.Helpers;
using Domain.Application.Mappers;
using Domain.Application.Services;
using Domain.Models;
using Infrastructure.Connection;
using Infrastructure.Helpers;

namespace Infrastructure.Mappers;

public class DeviceMapper : IDeviceMapper
{
    private readonly IDeviceSerializer serializer;

    public DeviceMapper(IDeviceSerializer serializer)
    {
        EnsureDeviceDirectoryExists();
        this.serializer = serializer;
    }

    static void EnsureDeviceDirectoryExists()
    {
        DirectoryHelper.CreateDirectoryIfNotExisting(Paths.DeviceDirectory);
    }

    public void Save(Device device)
    {
        Serialize(device);
    }

    void Serialize(Device device)
    {
        // The DTO is built here only to take its Id for the path; the serializer is given the
        // Device, not the DTO.
        var filePathToSerialize = GetFilePathFor(new DeviceDTO(device));
        serializer.SerializeToFile(device, filePathToSerialize);
    }

    public IEnumerable<Device> GetAll()
    {
        return DeserializeDevices();
    }

    static IEnumerable<Device> DeserializeDevices()
        => JsonHelper.DeserializeDirectory<DeviceDTO, Device>(Paths.DeviceDirectory, dto => dto.ToDevice());

    public void Delete(Device device)
    {
        FileHelper.DeleteIfExisting(GetFilePathFor(device));
    }

    static string GetFilePathFor(DeviceDTO dto) => GetFilePathFor(dto.Id);
    static string GetFilePathFor(Device device) => GetFilePathFor(device.Id);
    /// <summary>
    /// The file name is the Id's string form plus .json, and Save, GetAll and Delete share this
    /// rule.
    /// </summary>
    static string GetFilePathFor(Guid id) => Path.Combine(Paths.DeviceDirectory, $"{id}.json");
}

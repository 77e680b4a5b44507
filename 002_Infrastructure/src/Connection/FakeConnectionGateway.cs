/*
 * Simulates device connections with one empty marker file per device, named after the device Id,
 * in a "Devices" folder under the temp directory. Connect creates the marker and records the
 * device, and Disconnect deletes both. A FileSystemWatcher on the folder treats any delete or
 * rename as a possible drop. On each such event it rescans the recorded devices and raises
 * DeviceDisconnected for each device whose marker is gone. The devices list is shared with the
 * watcher's thread, so it is always accessed under its own lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Domain.Application.Services.Connection;
using Domain.Models;

using System.IO;

namespace Infrastructure.Connection
{
    public class FakeConnectionGateway : IConnectionGateway
    {
        private readonly List<Device> devices = new List<Device>();
        private readonly FileSystemWatcher watcher = new FileSystemWatcher();
        private readonly string devicesStorePath = Path.Combine(Path.GetTempPath(), "Devices");

        public event EventHandler<DeviceDisconnectedEventArgs>? DeviceDisconnected;

        public FakeConnectionGateway()
        {
            CreateDirectotyIfNotExist();
            StartConnectionMonitor();
        }

        /// <summary>
        /// Deletes the folder with all its contents before recreating it. Each new instance
        /// therefore starts with no markers, and any markers left from an earlier run are removed.
        /// </summary>
        private void CreateDirectotyIfNotExist()
        {
            if (Directory.Exists(devicesStorePath))
            {
                Directory.Delete(devicesStorePath, true);
            }
            Directory.CreateDirectory(devicesStorePath);
        }

        private void StartConnectionMonitor()
        {

            watcher.Path = devicesStorePath;

            watcher.NotifyFilter = NotifyFilters.FileName
                                 | NotifyFilters.DirectoryName
                                 | NotifyFilters.LastWrite;

            watcher.Filter = "*";
            watcher.Deleted += OnDeviceDisconnected;
            watcher.Renamed += OnDeviceDisconnected;
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// This runs on the watcher's thread. It does not look at which file changed but rescans
        /// every recorded device. Missing devices are collected first, because a List cannot be
        /// changed during its own foreach. The event is raised after the lock is released, so
        /// handlers do not hold it.
        /// </summary>
        private void OnDeviceDisconnected(object sender, FileSystemEventArgs e)
        {
            var disconnectedDevices = new List<Device>();
            lock (devices)
            {
                foreach (var device in devices)
                {
                    var isNotFound = !File.Exists(Path.Join(devicesStorePath, device.Id.ToString()));
                    if (isNotFound)
                    {
                        disconnectedDevices.Add(device);
                    }
                }

                foreach (var device in disconnectedDevices)
                {
                    devices.Remove(device);
                }
            }

            foreach (var device in disconnectedDevices)
            {
                DeviceDisconnected?.Invoke(this, new DeviceDisconnectedEventArgs(device));
            }
        }

        /// <summary>
        /// If the marker already exists, nothing happens: the device is not added again and its
        /// ModelName is left alone. Otherwise ModelName becomes "Device1" to "Device9", since
        /// Next's upper bound of 10 is exclusive.
        /// </summary>
        public void Connect(Device device)
        {
            var filePath = Path.Combine(devicesStorePath, device.Id.ToString());

            lock (devices)
            {
                if (!File.Exists(filePath))
                {
                    File.Create(filePath).Dispose();
                    device.ModelName = "Device" + new Random().Next(1, 10).ToString();
                    device.LastConnectionDate = DateTime.Now;
                    devices.Add(device);
                }
            }
        }

        /// <summary>
        /// The file is deleted and the device removed under the same lock the watcher handler
        /// takes. The handler therefore never sees this device with its marker gone, so an explicit
        /// Disconnect raises no DeviceDisconnected.
        /// </summary>
        public void Disconnect(Device device)
        {
            var filePath = Path.Combine(devicesStorePath, device.Id.ToString());
            lock (devices)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                devices.Remove(device);
            }
        }
    }
}

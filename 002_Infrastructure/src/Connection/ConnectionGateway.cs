/*
 * Keeps one FTP gateway and one TCP gateway per connected device and hands both to visitors that
 * work on the device. Connect removes any old gateways for the device, opens new FTP and TCP
 * gateways with standard access, reads the device's ID file over FTP into the Device model, then
 * sets the device clock over TCP. A 5-second timer checks each FTP gateway. Any device whose
 * gateway reports it is no longer connected has its gateways disposed, and DeviceDisconnected is
 * raised for it. Both dictionaries are shared with the timer thread, so every read or write takes
 * the @object lock.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Linq;
using System.Text;
using System.Timers;

using Domain.Exceptions;
using Domain.Models;

using Domain.Application.Services.Connection;
using Infrastructure.Mappers;
using Common.Logging;
using System.Threading;

namespace Infrastructure.Connection
{
    public class ConnectionGateway : IConnectionGateway
    {
        /// <summary>
        /// Lookups use Device's own equality, so a device must be passed as an instance that
        /// compares equal to the one used at connect time. After a successful connect, a device has
        /// an entry in both maps.
        /// </summary>
        private readonly Dictionary<Device, FtpGateway> ftpGateways = new();
        private readonly Dictionary<Device, TcpGateway> tcpGateways = new();
        private readonly FtpGatewayFactory ftpGatewayFactory;
        private readonly TcpGatewayFactory tcpGatewayFactory;
        /// <summary>
        /// This is a System.Timers.Timer, so Elapsed runs on a thread-pool thread alongside
        /// callers' threads. That concurrency is why the dictionaries are locked.
        /// </summary>
        private readonly System.Timers.Timer connectionCheckTimer;
        /// <summary>
        /// This single lock guards both dictionaries. Monitor locks are reentrant, so
        /// CheckConnections can hold it while OnDeviceDisconnected and RemoveGatewaysOf take it
        /// again on the same thread.
        /// </summary>
        private object @object = new object();

        /// <summary>
        /// Raised from the timer thread when a link drops, or from the caller's thread during
        /// Disconnect. Handlers run synchronously on that thread.
        /// </summary>
        public event EventHandler<DeviceDisconnectedEventArgs>? DeviceDisconnected;

        public ConnectionGateway(FtpGatewayFactory ftpGatewayFactory, TcpGatewayFactory tcpGatewayFactory)
        {
            this.ftpGatewayFactory = ftpGatewayFactory;
            this.tcpGatewayFactory = tcpGatewayFactory;
            // The timer starts in the constructor, so connection checks begin as soon as the
            // gateway exists, even before any device is connected.
            connectionCheckTimer = new System.Timers.Timer(TimeSpan.FromSeconds(5));
            connectionCheckTimer.Elapsed += CheckConnections;
            connectionCheckTimer.Start();
        }

        /// <summary>
        /// Makes a single attempt and does not retry. On any failure it logs the error and disposes
        /// whatever gateways were already created. Nothing half-open remains in the maps, and the
        /// error is rethrown wrapped.
        /// </summary>
        public void Connect(Device device)
        {
            try
            {
                TryConnect(device);
            }
            catch (Exception exception)
            {
                Log.Critical(exception, false);
                RemoveGatewaysOf(device);
                throw new InfrastructureException("An error occurred while trying to connect to the device after multiple attempts.", exception);
            }
        }
        /// <summary>
        /// Only ConnectForFirmwareUpdate uses this. With the value 2, it allows two attempts in
        /// total.
        /// </summary>
        const int MaxRetryCount = 2;
        /// <summary>
        /// The order matters because FillDeviceInfo and SynchronizeDeviceDateTime look up the
        /// gateways in the dictionaries. They throw KeyNotFoundException if TryConnectWithAccess
        /// has not stored them first.
        /// </summary>
        private void TryConnect(Device device)
        {
            TryConnectWithAccess(CreateFTPGatewayWithStandardAccessFor, device);
            FillDeviceInfo(device);
            SynchronizeDeviceDateTime(device);
        }

        /// <summary>
        /// Existing gateways are disposed first, so a reconnect replaces them instead of leaking
        /// them. FTP is created before TCP. If TCP creation throws, the new FTP gateway stays
        /// stored until the caller's error path removes it.
        /// </summary>
        private void TryConnectWithAccess(Func<Device, FtpGateway> ftpGatewayCreator, Device device)
        {
            RemoveGatewaysOf(device);
            CreateFtpGatewayUsing(ftpGatewayCreator, device);
            CreateTcpGatewayFor(device);
        }

        private void SynchronizeDeviceDateTime(Device device) => TcpGatewayOf(device).SynchronizeWithMachineDateTime();

        /// <summary>
        /// GetProperty throws KeyNotFoundException if a key is missing from the JSON. For example,
        /// a "Model Number" of "300" becomes ModelName "CA 300". The firmware version is trimmed of
        /// surrounding whitespace.
        /// </summary>
        private void FillDeviceInfo(Device device)
        {
            var deviceInfoJson = ReadDeviceInfoFile(device);

            device.ModelName = $"CA {deviceInfoJson.GetProperty("Model Number").GetString()}";
            device.SerialNumber = deviceInfoJson.GetProperty("Fabrication ID").GetString();
            device.FirmwareVersion = deviceInfoJson.GetProperty("Display Software Version").GetString()!.Trim();
        }

        /// <summary>
        /// The path is on the device's FTP server, not the local disk.
        /// </summary>
        private JsonElement ReadDeviceInfoFile(Device device) => FtpGatewayOf(device).ReadJsonFile("/IDs/Ids.json");

        private void CreateTcpGatewayFor(Device device)
        {
            Log.Debug($"Creating TCP gateway for '{device}'");
            TcpGateway tcpGateway = tcpGatewayFactory.CreateFor(device);
            // The write is locked because the timer thread may be enumerating the maps at the same
            // moment.
            lock (@object) tcpGateways[device] = tcpGateway;
        }

        private void CreateFtpGatewayUsing(Func<Device, FtpGateway> ftpGatewayCreator, Device device)
        {
            // The creator decides the access level, either standard or firmware update. Only the
            // resulting gateway is stored.
            FtpGateway ftpGateway = ftpGatewayCreator.Invoke(device);
            lock (@object) ftpGateways[device] = ftpGateway;
        }

        private FtpGateway CreateFTPGatewayWithStandardAccessFor(Device device)
        {
            Log.Debug($"Creating FTP gateway for '{device}' with standard access");
            var ftpGateway = ftpGatewayFactory.CreateWithStandardAccessFor(device);
            return ftpGateway;
        }

        private FtpGateway CreateFTPGatewayWithFirmwareUpdateAccessFor(Device device)
        {
            Log.Debug($"Creating FTP gateway for '{device}' with firmware update access");
            return ftpGatewayFactory.CreateWithFirmwareUpdateAccessFor(device);
        }

        /// <summary>
        /// Traced for MaxRetryCount 2: failCount starts at 1 and the first attempt runs. A failure
        /// raises failCount to 2, which is still within the limit, so the loop retries. A second
        /// failure raises it to 3, which exceeds the limit, so the gateways are removed and the
        /// exception is wrapped and thrown. A success breaks out at once.
        /// </summary>
        internal void ConnectForFirmwareUpdate(Device device)
        {
            int failCount = 1;
            while (failCount <= MaxRetryCount)
            {
                try
                {
                    TryConnectForFirmwareUpdate(device);
                    break;
                }
                catch (Exception exception)
                {
                    failCount++;
                    Log.Warning($"Attempt {failCount}/{MaxRetryCount} failed to connect to device '{device}'.");
                    Log.Critical(exception, false);

                    if (failCount > MaxRetryCount)
                    {
                        Log.Critical(exception, false);
                        RemoveGatewaysOf(device);
                        throw new InfrastructureException("An error occurred while trying to connect to the device after multiple attempts.", exception);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the gateways with firmware-update access only. Device info is not read and the
        /// clock is not synchronised.
        /// </summary>
        private void TryConnectForFirmwareUpdate(Device device)
        {
            TryConnectWithAccess(CreateFTPGatewayWithFirmwareUpdateAccessFor, device);
        }

        public void Disconnect(Device device)
        {
            try
            {
                TryDisconnect(device);
            }
            catch (Exception exception)
            {
                throw new InfrastructureException("An error occured while trying to disconnect from the device.", exception);
            }
        }

        /// <summary>
        /// Gateways are removed first, then the event is raised. OnDeviceDisconnected calls
        /// RemoveGatewaysOf again, which finds nothing left and does nothing. The pause comes last
        /// and blocks the caller.
        /// </summary>
        private void TryDisconnect(Device device)
        {
            RemoveGatewaysOf(device);
            OnDeviceDisconnected(device);
            WaitForSafeDisconnect();
        }

        /// <summary>
        /// Blocks the calling thread for 200 ms before Disconnect returns.
        /// </summary>
        private static void WaitForSafeDisconnect()
        {
            const int milliseconds = 200;
            Log.Debug($"Waiting for {milliseconds} ms before connecting to the device");
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Does nothing for a device with no entries. Each gateway is disposed before its entry is
        /// removed, and both steps happen under the lock, so the timer never sees a disposed
        /// gateway still in the map.
        /// </summary>
        private void RemoveGatewaysOf(Device device)
        {
            lock (@object)
            {
                if (ftpGateways.ContainsKey(device))
                {
                    ftpGateways[device].Dispose();
                    ftpGateways.Remove(device);
                }
                if (tcpGateways.ContainsKey(device))
                {
                    tcpGateways[device].Dispose();
                    tcpGateways.Remove(device);
                }
            }
        }

        /// <summary>
        /// Holds the lock for the whole check. Event handlers are therefore invoked while the lock
        /// is held, and other threads needing a gateway wait until the handlers return.
        /// </summary>
        private void CheckConnections(object sender, ElapsedEventArgs e)
        {
            lock (@object)
            {
                Log.Trace("Checking Connection");
                var disconnectedDevices = GetDisconnectedDevices();

                foreach (var device in disconnectedDevices)
                {
                    Log.Trace($"Publish disconnected device : {device}");
                    OnDeviceDisconnected(device);
                }
            }

        }

        /// <summary>
        /// Devices are collected into a separate list because OnDeviceDisconnected removes entries
        /// from ftpGateways. Removing while enumerating the dictionary would throw
        /// InvalidOperationException. Only the FTP gateway's state is checked.
        /// </summary>
        private IEnumerable<Device> GetDisconnectedDevices()
        {
            var disconnectedDevices = new List<Device>();

            foreach (var device in ftpGateways.Keys)
            {
                if (!ftpGateways[device].IsConnected)
                {
                    Log.Trace($"Device disconnected : {device}");
                    disconnectedDevices.Add(device);
                }
            }
            return disconnectedDevices;
        }
        private void OnDeviceDisconnected(Device device)
        {
            Log.Trace($"ftpGateways : {ftpGateways.Count}");
            // Disposes and removes the gateways, so a dropped link leaks no socket.
            RemoveGatewaysOf(device);
            // The event is raised only after removal, so handlers see the device with no gateways.
            DeviceDisconnected?.Invoke(this, new DeviceDisconnectedEventArgs(device));
        }

        /// <summary>
        /// Both gateways are looked up under the lock. A device that is not connected makes this
        /// throw KeyNotFoundException before the visitor runs.
        /// </summary>
        internal void Accept(IConnectionGatewayVisitor visitor, Device device)
        {
            visitor.Visit(FtpGatewayOf(device), TcpGatewayOf(device));
        }

        private FtpGateway FtpGatewayOf(Device device)
        {
            lock (@object) return ftpGateways[device];
        }

        private TcpGateway TcpGatewayOf(Device device)
        {
            lock (@object) return tcpGateways[device];
        }
    }
}

/*
 * Keeps the latest Device reported by each discovery client for one UUID and merges them into a
 * single Device on demand. Add and remove calls only change the per-client map and mark the cached
 * merge as stale. MostUpToDateDevice rebuilds the merge on its next read, and all of this runs
 * under one lock. The merge takes the hostname, and the device type when the stored type is
 * Unknown, from the report with the latest LastDetectionTime. It unions the IP addresses of every
 * client.
 */
using Discovery.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Discovery.Types
{
    internal class MergedDevice
    {
        /// <summary>
        /// Starts false, so the first read of MostUpToDateDevice computes the merge.
        /// </summary>
        private bool isUpToDate = false;
        private readonly object syncLock = new object();
        private readonly Dictionary<IDeviceDiscoveryClient, Device> devicesPerClient = new Dictionary<IDeviceDiscoveryClient, Device>();
        private Device mostMostUpToDateDeviceCache;

        internal MergedDevice(string hostname, string uuid, DeviceType deviceType, string deviceLabel, Dictionary<IDeviceDiscoveryClient, Device>? initialValues = null)
        {
            Hostname = hostname;
            Uuid = uuid;
            DeviceType = deviceType;
            DeviceLabel = deviceLabel;

            if (initialValues is not null)
            {
                // The caller's dictionary is copied, so later changes to it do not affect this
                // device.
                devicesPerClient = new Dictionary<IDeviceDiscoveryClient, Device>(initialValues);
            }
        }

        internal string Hostname { get; }

        internal string Uuid { get; }
        internal DeviceType DeviceType { get; }
        internal string DeviceLabel { get; }

        internal Device MostUpToDateDevice
        {
            get
            {
                lock (syncLock)
                {
                    if (!isUpToDate)
                    {
                        mostMostUpToDateDeviceCache = GenerateMostUpToDateDevice(Hostname, Uuid, DeviceType, devicesPerClient, DeviceLabel);
                        isUpToDate = true;
                    }

                    return mostMostUpToDateDeviceCache;
                }
            }
        }

        internal void AddClientDeviceData(IDeviceDiscoveryClient client, Device device)
        {
            lock (syncLock)
            {
                // The first report from a client always invalidates the cache. A later report
                // replaces the stored one only when it compares unequal, so an identical repeat
                // keeps the cached merge valid.
                if (devicesPerClient.TryAdd(client, device))
                {
                    isUpToDate = false;
                }
                else if (devicesPerClient[client] != device)
                {
                    devicesPerClient[client] = device;
                    isUpToDate = false;
                }
            }
        }

        internal void RemoveClientDeviceData(IDeviceDiscoveryClient client)
        {
            lock (syncLock)
            {
                if (devicesPerClient.Remove(client))
                {
                    isUpToDate = false;
                }
            }
        }


        private static Device GenerateMostUpToDateDevice(string hostname, string uuid, DeviceType deviceType, Dictionary<IDeviceDiscoveryClient, Device> devicesPerClient, string deviceLabel)
        {
            // With no client data the result has an empty address dictionary, which the tracker
            // treats as the device being gone.
            if (devicesPerClient.Count == 0)
            {
                return new Device(hostname, new Dictionary<string, (bool, DateTimeOffset)>(), uuid, deviceType, deviceLabel);
            }

            var sortedListDesc = devicesPerClient.OrderByDescending(x => x.Value.LastDetectionTime);
            
            // A null hostname in the latest report falls back to the hostname given at
            // construction.
            return new Device(
                sortedListDesc.FirstOrDefault().Value.Hostname ?? hostname,
                devicesPerClient.SelectMany(i => i.Value.IPAddressesAndLastPresenceStatus)
                    .GroupBy(i => i.Key)
                    .ToDictionary(i => i.Key, i => MergePresenceStatus(i)),
                uuid,
                deviceType == DeviceType.Unknown ? sortedListDesc.FirstOrDefault().Value.DeviceType : deviceType,
                deviceLabel);
        }

        /// <summary>
        /// For one IP address, takes the latest detection time across the clients' entries. The
        /// address counts as present only if every entry at that time says so. Example: (true, T1)
        /// and (false, T2) with T1 &lt; T2 gives (false, T2). Two entries (true, T2) and (false,
        /// T2) also give (false, T2).
        /// </summary>
        internal static (bool, DateTimeOffset) MergePresenceStatus(IGrouping<string, KeyValuePair<string, (bool, DateTimeOffset)>> input)
        {
            var maxDetectionTime = input.Max(i => i.Value.Item2);

            return (input.Where(i => i.Value.Item2 == maxDetectionTime).All(i => i.Value.Item1), maxDetectionTime);
        }
    }
}

/*
 * Tracks devices announced over multicast DNS and reports each addition, change or removal through
 * DeviceUpdated. Start creates the multicast service through the factory only when the settings
 * are active, hooks its answers and sends a PTR query; each answer then runs through
 * MulticastService_AnswerReceived, which rebuilds the matching Device records. Every update call
 * and with expression yields a new Device, and a change is noticed by comparing it with the stored
 * one. serviceLock guards the running service, devicesLock the list, and events are raised from a
 * collected list only after the devices lock is released.
 */
using Discovery.Extensions;
using Discovery.Interfaces;
using Discovery.MulticastDns.Interfaces;
using Discovery.Types;
using InternalTypes.Discovery;
using Makaretu.Dns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Discovery.MulticastDns
{
    /// <summary>
    /// Detects devices that announce themselves over multicast DNS under the service name of its
    /// settings: one SRV record per device, a TXT record with SN=, MODE= and LABEL=, and one A
    /// record per IPv4 address. Records with a time-to-live of zero announce that the device or
    /// the address has gone.
    /// </summary>
    public class MulticastDnsDiscoveryClient : IDeviceDiscoveryClient, IDisposable
    {
        private readonly IMulticastServiceFactory multicastServiceFactory;

        private readonly IMulticastDnsDiscoveryClientSettings settings;

        /// <summary>
        /// Guards multicastService and serviceName; C# locks are reentrant, so Restart can hold it
        /// while calling Stop and Start, and no other thread can start or stop the service in
        /// between.
        /// </summary>
        private readonly object serviceLock = new();

        private readonly object devicesLock = new();

        /// <summary>
        /// Kept in the order the devices were first announced.
        /// </summary>
        private readonly List<Device> devices = new();

        private IMulticastService? multicastService;

        /// <summary>
        /// Copied from the settings at Start, so answers are matched against the name the running
        /// service queried; an empty or blank name makes every answer be ignored.
        /// </summary>
        private string serviceName = string.Empty;

        public MulticastDnsDiscoveryClient(string name, IMulticastServiceFactory multicastServiceFactory, IEnumerable<IDeviceDiscoveryClientSettings> initialSettingsList)
        {
            Name = name;
            this.multicastServiceFactory = multicastServiceFactory;
            // The list must hold at least one multicast DNS settings object, since First throws
            // otherwise; any further ones are ignored.
            settings = initialSettingsList.OfType<IMulticastDnsDiscoveryClientSettings>().First();
            settings.Updated += Settings_Updated;
        }

        public event EventHandler<DeviceUpdatedEventArgs>? DeviceUpdated;

        public string Name { get; }

        public bool IsActive
        {
            get
            {
                lock (serviceLock)
                {
                    return multicastService != null;
                }
            }
        }

        public List<Device> Devices
        {
            get
            {
                lock (devicesLock)
                {
                    // Returns a copy, so callers may enumerate it while answers keep changing the
                    // live list.
                    return devices.ToList();
                }
            }
        }

        public bool Start()
        {
            lock (serviceLock)
            {
                // Calling Start while already running, or with inactive settings, creates nothing;
                // the result tells whether a service is running afterwards.
                if (multicastService == null && settings.Active)
                {
                    // With allowed names {"eth0"}, the filter below passes only the interface
                    // named eth0.
                    var allowedNetworkInterfaceNames = settings.AllowedNetworkInterfaceNames;
                    serviceName = settings.ServiceName;

                    // No names means no restriction.
                    multicastService = multicastServiceFactory.CreateInstance(allowedNetworkInterfaceNames.Count == 0
                        ? null
                        : networkInterfaces => networkInterfaces.Where(i => allowedNetworkInterfaceNames.Contains(i.Name)));
                    // The handler is attached before Start, so answers to the query below cannot
                    // arrive unheard.
                    multicastService.AnswerReceived += MulticastService_AnswerReceived;
                    multicastService.Start();

                    if (!string.IsNullOrWhiteSpace(serviceName))
                    {
                        // Leading and trailing dots are removed for the query, so a name written
                        // as "_svc._tcp.local." is sent as "_svc._tcp.local".
                        multicastService.SendQuery(serviceName.Trim('.'), type: DnsType.PTR);
                    }
                }

                return multicastService != null;
            }
        }

        public void Stop()
        {
            lock (serviceLock)
            {
                if (multicastService != null)
                {
                    multicastService.AnswerReceived -= MulticastService_AnswerReceived;
                    multicastService.Stop();
                    multicastService = null;
                }
            }

            // Nothing is heard of the devices any more.
            CleanUpDetectedDevices(DateTimeOffset.MaxValue);
        }

        public void Restart()
        {
            lock (serviceLock)
            {
                Stop();
                Start();
            }
        }

        public void CleanUpDetectedDevices(TimeSpan expiredSince)
        {
            // Turns an age into a cutoff: an age of 30 seconds gives the current time minus 30
            // seconds.
            CleanUpDetectedDevices(DateTimeOffset.Now - expiredSince);
        }

        public void CleanUpDetectedDevices(DateTimeOffset expiredSince)
        {
            var updates = new List<DeviceUpdatedEventArgs>();

            lock (devicesLock)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited, and inserts
                // each update at the front so events follow the list order, oldest announcement
                // first.
                for (int i = devices.Count - 1; i >= 0; i--)
                {
                    var cleanedDevice = devices[i].CleanIPAddressAndLastDetectionTime(expiredSince);

                    // A device left with no addresses is removed and reported with its last stored
                    // record.
                    if (cleanedDevice.IPAddressesAndLastPresenceStatus.Count == 0)
                    {
                        updates.Insert(0, new DeviceUpdatedEventArgs(devices[i], DeviceUpdateType.Removed));
                        devices.RemoveAt(i);
                    }
                    else if (cleanedDevice != devices[i])
                    {
                        updates.Insert(0, new DeviceUpdatedEventArgs(cleanedDevice, DeviceUpdateType.AddedOrUpdated));
                        devices[i] = cleanedDevice;
                    }
                }
            }

            // Raised after the lock is released, so a handler never runs while the device list is
            // locked.
            updates.ForEach(update => DeviceUpdated?.Invoke(this, update));
        }

        /// <summary>
        /// Takes the values of other multicast DNS client settings over into this client's
        /// settings, which restarts the client when any of them changed.
        /// </summary>
        public void UpdateSettings(object newSettings)
        {
            if (newSettings is not IMulticastDnsDiscoveryClientSettings newClientSettings)
            {
                throw new ArgumentException($"{Name}: settings of type {newSettings?.GetType().Name ?? "null"} do not apply to a multicast DNS discovery client.", nameof(newSettings));
            }

            settings.Update(newClientSettings.ServiceName, newClientSettings.AllowedNetworkInterfaceNames, newClientSettings.Active);
        }

        public void Dispose()
        {
            // Detached before stopping, so a settings change arriving afterwards cannot restart
            // the disposed client.
            settings.Updated -= Settings_Updated;
            Stop();

            GC.SuppressFinalize(this);
        }

        private void Settings_Updated(object? sender, EventArgs e)
        {
            Restart();
        }

        private void MulticastService_AnswerReceived(object? sender, MessageEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(serviceName))
            {
                return;
            }

            // SRV, TXT and A records are searched across both sections together.
            var records = e.Message.Answers.Concat(e.Message.AdditionalRecords).ToList();
            var updates = new List<DeviceUpdatedEventArgs>();

            lock (devicesLock)
            {
                // Only SRV records whose name ends with the service name, ignoring case, describe
                // a device; the full SRV name becomes the hostname that keys the list.
                foreach (var serviceRecord in records.OfType<SRVRecord>().Where(r => r.Name.ToString().EndsWith(serviceName, StringComparison.OrdinalIgnoreCase)))
                {
                    var hostname = serviceRecord.Name.ToString();
                    var index = devices.FindIndex(d => d.Hostname == hostname);

                    // A time-to-live of zero or less is a goodbye: a listed device is removed and
                    // reported, an unknown one is ignored.
                    if (serviceRecord.TTL <= TimeSpan.Zero)
                    {
                        if (index >= 0)
                        {
                            updates.Add(new DeviceUpdatedEventArgs(devices[index], DeviceUpdateType.Removed));
                            devices.RemoveAt(index);
                        }

                        continue;
                    }

                    // A device heard of for the first time starts with no addresses and
                    // DeviceType.Unknown.
                    var device = index >= 0
                        ? devices[index]
                        : new Device(hostname, new Dictionary<string, (bool, DateTimeOffset)>(), hostname, DeviceType.Unknown, string.Empty);

                    foreach (var text in records.OfType<TXTRecord>().Where(r => r.Name == serviceRecord.Name).SelectMany(r => r.Strings))
                    {
                        // Splitting at the first "=" only keeps later ones in the value, so
                        // "LABEL=A=B" sets the label "A=B"; strings without "=" are skipped, and
                        // keys match in any case, so "sn=" counts as "SN=".
                        var keyValue = text.Split('=', 2);
                        if (keyValue.Length == 2)
                        {
                            device = keyValue[0].ToUpperInvariant() switch
                            {
                                "SN" => device.UpdateSerialNumber(keyValue[1]),
                                "MODE" => device.UpdateDeviceType(DeviceTypeExtensions.FromString(keyValue[1])),
                                "LABEL" => device with { DeviceLabel = keyValue[1] },
                                _ => device
                            };
                        }
                    }

                    // The addresses are held by the SRV record's name or by its target host.
                    foreach (var addressRecord in records.OfType<ARecord>().Where(r => r.Name == serviceRecord.Name || r.Name == serviceRecord.Target))
                    {
                        // An A record with zero time-to-live marks that address as gone; the
                        // record's creation time becomes the address's detection time.
                        device = device.UpdateIPAddressAndLastDetectionTime(addressRecord.Address.ToString(), addressRecord.TTL > TimeSpan.Zero, new DateTimeOffset(addressRecord.CreationTime));
                    }

                    // New devices are appended and changed ones replaced in place; an unchanged
                    // device raises no event.
                    if (index < 0)
                    {
                        devices.Add(device);
                    }
                    else if (device != devices[index])
                    {
                        devices[index] = device;
                    }
                    else
                    {
                        continue;
                    }

                    updates.Add(new DeviceUpdatedEventArgs(device, DeviceUpdateType.AddedOrUpdated));
                }
            }

            updates.ForEach(update => DeviceUpdated?.Invoke(this, update));
        }
    }
}

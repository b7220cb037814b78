/*
 * Describes a discovered device as an immutable value: hostname, identifier, type, label and a map
 * from IP address to whether it was last seen present and when. Overall presence and last
 * detection time are derived from that map on each read. Equality and hashing are written by hand
 * so the map's contents count, not its reference. The internal update methods each return a new
 * instance holding a fresh copy of the map, so a device already handed out never sees its map
 * change.
 */
using SignalR.Attributes;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;
using System;
using FrameworkExt;

namespace Discovery.Types
{
    [SignalRPublicName("internal.info.source")]
    public readonly record struct Device
    {
        #region Ctor

        /// <summary>
        /// Stores the map reference as given, without copying it, so later writes by the caller
        /// through that reference show in this device.
        /// </summary>
        public Device
        (
            string Hostname,
            Dictionary<string, (bool IsPresent, DateTimeOffset LastDetectionTime)> IPAddressesAndLastPresenceStatus,
            string Uuid,
            DeviceType DeviceType,
            string DeviceLabel
        )
        {
            this.Hostname = Hostname;
            this.IPAddressesAndLastPresenceStatus = IPAddressesAndLastPresenceStatus;
            this.Uuid = Uuid;
            this.DeviceType = DeviceType;
            this.DeviceLabel = DeviceLabel;
        }

        public void Deconstruct
        (
            out string Hostname,
            out Dictionary<string, (bool IsPresent, DateTimeOffset LastDetectionTime)> IPAddressesAndLastPresenceStatus,
            out string Uuid,
            out DeviceType DeviceType,
            out string DeviceLabel
        )
        {
            Hostname = this.Hostname;
            IPAddressesAndLastPresenceStatus = this.IPAddressesAndLastPresenceStatus;
            Uuid = this.Uuid;
            DeviceType = this.DeviceType;
            DeviceLabel = this.DeviceLabel;
        }
        #endregion

        #region Props

        public string Hostname { get; init; }

        public Dictionary<string, (bool IsPresent, DateTimeOffset LastDetectionTime)> IPAddressesAndLastPresenceStatus { get; init; }

        public string Uuid { get; init; }

        public DeviceType DeviceType { get; init; }

        public string DeviceLabel { get; init; }

        /// <summary>
        /// True when at least one address is marked present; an empty map gives false.
        /// </summary>
        public bool IsPresent => IPAddressesAndLastPresenceStatus.Any(i => i.Value.IsPresent);

        /// <summary>
        /// The newest detection time across all addresses, or DateTimeOffset.MinValue when the map
        /// is empty, since Max would otherwise throw on an empty sequence.
        /// </summary>
        public DateTimeOffset LastDetectionTime => IPAddressesAndLastPresenceStatus.Select(i => i.Value.LastDetectionTime).DefaultIfEmpty(DateTimeOffset.MinValue).Max();

        #endregion

        #region Randoms funcs
        /// <summary>
        /// Replaces the generated record equality, which would compare the map by reference, with a
        /// comparison of its contents through the dictionary helper.
        /// </summary>
        public bool Equals(Device other)
        => Hostname == other.Hostname
           && Uuid == other.Uuid
           && DeviceLabel == other.DeviceLabel
           && DeviceType == other.DeviceType
           && FrameworkExt.DictionaryHelper.CompareDictionaries(IPAddressesAndLastPresenceStatus, other.IPAddressesAndLastPresenceStatus);

        /// <summary>
        /// Each step shifts the running hash left two bits, ORs in the bits shifted right thirty,
        /// and adds the next field's hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Hostname?.GetHashCode() ?? 0;
            hash = ((hash << 2) | (hash >> 30)) + (Uuid?.GetHashCode() ?? 0);
            hash = ((hash << 2) | (hash >> 30)) + (DeviceLabel?.GetHashCode() ?? 0);
            hash = ((hash << 2) | (hash >> 30)) + DeviceType.GetHashCode();
            if (IPAddressesAndLastPresenceStatus != null)
            {
                hash = (hash << 2) | (hash >> 30);
                // Entries are visited in key order, so two maps holding the same entries inserted
                // in a different order give the same hash.
                foreach (KeyValuePair<string, (bool IsPresent, DateTimeOffset LastDetectionDate)> item in IPAddressesAndLastPresenceStatus.OrderBy(i => i.Key))
                {
                    (string Key, (bool IsPresent, DateTimeOffset LastDetectionDate) value) = item;
                    hash = ((hash << 2) | (hash >> 30)) + (Key?.GetHashCode() ?? 0);
                    hash = ((hash << 2) | (hash >> 30)) + value.IsPresent.GetHashCode();
                    hash = ((hash << 2) | (hash >> 30)) + value.LastDetectionDate.GetHashCode();
                }
            }
            return hash;
        }

        public override string ToString()
        => $"{nameof(Hostname)}={Hostname}, " +
           $"{nameof(Uuid)}={Uuid}, " +
           $"{nameof(DeviceType)}={DeviceType}, " +
           $"{nameof(DeviceLabel)}={DeviceLabel}, " +
           $"{nameof(IPAddressesAndLastPresenceStatus)}=" +
           $"[{string.Join(", ", IPAddressesAndLastPresenceStatus.Select(i => $"[IPAddress={i.Key} IsPresent={i.Value.IsPresent} LastDetectionTime={i.Value.LastDetectionTime}]"))}]";
        #endregion

        #region Misc.
        /// <summary>
        /// The indexer adds the address or overwrites its earlier status; for example, setting an
        /// address already in the map to (false, t) replaces its old pair.
        /// </summary>
        internal Device UpdateIPAddressAndLastDetectionTime(string ipAddress, bool isPresent, DateTimeOffset lastDetectionTime)
        {
            return this with { IPAddressesAndLastPresenceStatus = new(IPAddressesAndLastPresenceStatus) { [ipAddress] = (isPresent, lastDetectionTime) } };
        }

        internal Device CleanIPAddressAndLastDetectionTime(DateTimeOffset expiredOn)
        {
            // Keeps only entries seen strictly after expiredOn; an entry whose time equals
            // expiredOn is dropped.
            return this with { IPAddressesAndLastPresenceStatus = new(IPAddressesAndLastPresenceStatus.Where(i => i.Value.LastDetectionTime > expiredOn)) };
        }

        internal Device UpdateSerialNumber(string serialNumber)
        {
            // The map is copied here too, though unchanged, so the result shares no map with this
            // instance.
            return this with { IPAddressesAndLastPresenceStatus = new(IPAddressesAndLastPresenceStatus), Uuid = serialNumber };
        }

        internal Device UpdateDeviceType(DeviceType deviceType)
        {
            return this with { IPAddressesAndLastPresenceStatus = new(IPAddressesAndLastPresenceStatus), DeviceType = deviceType };
        }

        #endregion
    }

}

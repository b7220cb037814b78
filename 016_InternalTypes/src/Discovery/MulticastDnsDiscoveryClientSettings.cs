/*
 * Holds mDNS discovery client settings guarded by one lock. Properties are read under syncLock,
 * and Update changes any subset of the values and raises Updated once when at least one of them
 * actually changed. Equality and hashing compare the service name, active flag and interface names
 * by value rather than by reference. The interface list is copied on every read and write, so
 * callers never share the stored list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkExt;

namespace InternalTypes.Discovery;
public sealed record MulticastDnsDiscoveryClientSettings : IMulticastDnsDiscoveryClientSettings
{
    /// <summary>
    /// Raised after Update releases the lock, so handlers run without holding syncLock.
    /// </summary>
    public event EventHandler? Updated;
    private readonly object syncLock = new();

    private string serviceName = string.Empty;
    public string ServiceName
    {
        get
        {
            lock (syncLock)
            {
                return serviceName;
            }
        }
        init => serviceName = value;
    }

    private List<string> allowedNetworkInterfaceNames = new();
    public List<string> AllowedNetworkInterfaceNames
    {
        get
        {
            lock (syncLock)
            {
                // Returns a copy, so changes made by the caller never reach the stored list.
                return allowedNetworkInterfaceNames.ToList();
            }
        }
        init => allowedNetworkInterfaceNames = value?.ToList() ?? new();
    }

    private bool active;
    public bool Active { get { lock (syncLock) { return active; } } init => active = value; }

    public MulticastDnsDiscoveryClientSettings()
    {

    }

    /// <summary>
    /// Compares by value, and the interface lists are compared with ContentEqual instead of by
    /// reference.
    /// </summary>
    public bool Equals(MulticastDnsDiscoveryClientSettings? other)
        => ServiceName == other?.ServiceName
        && Active == (other?.Active ?? false)
        && (AllowedNetworkInterfaceNames?.ContentEqual(other?.AllowedNetworkInterfaceNames ?? new()) ?? false)
        ;

    public override int GetHashCode()
    {
        int hashCode = ServiceName?.GetHashCode() ?? 0;

        // Each step shifts the running value left by two bits, ORs in its high bits and adds the
        // next part, so interface names are hashed in list order.
        hashCode = (hashCode << 2 | hashCode >> 30) + Active.GetHashCode();
        if (AllowedNetworkInterfaceNames is not null)
        {
            hashCode = (hashCode << 2 | hashCode >> 30);

            foreach (string n in AllowedNetworkInterfaceNames)
                hashCode = (hashCode << 2 | hashCode >> 30) + (n?.GetHashCode() ?? 0);
        }

        return hashCode;
    }

    public override string ToString()
        => $"{nameof(ServiceName)}={ServiceName} {nameof(Active)}={Active}"
        + $"{nameof(AllowedNetworkInterfaceNames)}={(AllowedNetworkInterfaceNames is { } ? ("[ " + string.Join(",", AllowedNetworkInterfaceNames)) + " ]" : "null")}"
        ;

    /// <summary>Applies each argument that is not null and raises <see cref="Updated"/> if a value changed.</summary>
    public void Update(
          string? serviceName = null
        , IEnumerable<string>? allowedNetworkInterfaceNames = null
        , bool? active = null
        )
    {
        // Each argument left null keeps its current value, and an argument equal to the current
        // value does not count as a change.
        bool hasChanged = false;
        lock (syncLock)
        {
            if (serviceName is not null
                && this.serviceName != serviceName)
            {
                this.serviceName = serviceName;
                hasChanged = true;
            }

            if (active is bool newActive
                && this.active != newActive)
            {
                this.active = newActive;
                hasChanged = true;
            }

            if (allowedNetworkInterfaceNames is not null
                && !this.allowedNetworkInterfaceNames.ContentEqual(allowedNetworkInterfaceNames))
            {
                this.allowedNetworkInterfaceNames = allowedNetworkInterfaceNames.ToList();
                hasChanged = true;
            }
        }
        if (hasChanged)
            Updated?.Invoke(this, EventArgs.Empty);
    }
}

/*
 * Records the state of one network interface: its addresses, gateways, DNS list, MTU, link status
 * and host name. Equality is written by hand. Equals compares every field except Name and
 * DnsAddresses, and it compares the IPv6 list by content. The hash uses InterfaceID alone.
 * IPv4Address adds static helpers that turn a dotted netmask into a prefix length and back; both
 * use 32-bit arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using FrameworkExt;
using SignalR.Attributes;

namespace InternalTypes.Network;

[SignalRPublicName("internal.status.network.interface")]
public sealed record EthernetInterfaceStatus
{
    public string Name { get; init; } = string.Empty;

    public string InterfaceID { get; init; } = string.Empty;

    public string PhysicalAddress { get; init; } = string.Empty;
    
    public IPv4Address? IPv4Address { get; init; }

    public IReadOnlyList<IPv6Address>? IPv6Addresses { get; init; } = new List<IPv6Address>();

    public string Ipv4Gateway { get; init; } = string.Empty;

    public string Ipv6Gateway { get; init; } = string.Empty;
    
    public IReadOnlyList<string>? DnsAddresses { get; init; } = new List<string>();

    public int MTU { get; init; } = 1400;
    
    public OperationalStatus OperationalStatus { get; init; } = OperationalStatus.Unknown;
    
    public string LinkSpeed { get; init; } = string.Empty;

    public string Hostname { get; init; } = string.Empty;

    public IpConfiguration IpConfig { get; init; }

    /// <summary>
    /// Name and DnsAddresses are left out of the comparison, so two statuses that differ only in
    /// those fields count as equal. IPv4Address uses record value equality.
    /// </summary>
    public bool Equals(EthernetInterfaceStatus? other)
    {
        if (other == null)
        {
            return false;
        }

        return InterfaceID == other.InterfaceID &&
               PhysicalAddress == other.PhysicalAddress &&
               IPv4Address == other.IPv4Address &&
               IPv6Addresses!.ContentEqual(other.IPv6Addresses!) &&
               Ipv4Gateway == other.Ipv4Gateway &&
               Ipv6Gateway == other.Ipv6Gateway &&
               MTU == other.MTU &&
               OperationalStatus == other.OperationalStatus &&
               LinkSpeed == other.LinkSpeed &&
               Hostname == other.Hostname &&
               IpConfig == other.IpConfig;
    }

    /// <summary>
    /// Uses InterfaceID only. Two statuses that are equal must share InterfaceID, so they always
    /// get the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        return InterfaceID.GetHashCode();
    }
}

public sealed record IPv4Address
{
    public required string Address { get; init; }

    public required string NetMask { get; init; }

    public static int? GetPrefixLenFromNetmask(string netMask)
    {
        if (string.IsNullOrWhiteSpace(netMask))
        {
            return null;
        }

        byte[] bytes = IPAddress.Parse(netMask).GetAddressBytes();
        var bits = 0;

        foreach (byte b in bytes)
        {
            bits = (bits << 8) | b;
        }

        var prefix = 0;

        // Each turn checks the top bit and then shifts left; the loop ends at the first zero bit,
        // after at most 32 turns.
        while ((bits & 0x80000000) != 0)
        {
            prefix++;
            bits <<= 1;
        }

        return prefix;
    }

    /// <summary>
    /// Returns null for null text, for text that isn't an integer, or for values above 32.
    /// </summary>
    public static string? GetNetmaskFromPrefixLen(string prefix)
    {
        if (prefix == null ||
            !int.TryParse(prefix, out int val) ||
            val > 32)
        {
            return null;
        }

        int shift = 32 - val;

        unchecked
        {
            // For 24, ((1<<24)-1)<<8 is 0xFFFFFF00. This is too big for int, so the unchecked
            // block lets the cast wrap it to a negative value. For 0 the mask is 0, and for 32 it
            // is all ones.
            int mask1 = (int)(((1L << val) - 1) << shift);
            byte[] mask2 = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(mask1));
            var maskIp = string.Join(".", mask2.Select(b => b.ToString()));

            return maskIp;
        }
    }
}

public sealed record IPv6Address
{
    public string Address { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to 64 when no prefix length is set.
    /// </summary>
    public int PrefixLength { get; init; } = 64;
}

/*
 * Defines three immutable records that carry device state: HDMI connection and EDID data, one
 * network interface's addressing setup, and a set of miscellaneous settings. Each record writes
 * its own ToString, which calls PrintMembers to fill the text between the braces, and its own
 * equality and hash code. HdmiStatus and OtherSettings combine every property in a fixed order.
 * NetworkInterface compares a chosen subset and ignores address details whenever the address
 * itself is empty. Equal instances must yield equal hash codes, so Equals and GetHashCode have to
 * be changed together.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using FrameworkExt;

namespace ConvertIP.Types;

public record HdmiStatus
{
    public required bool IsInputConnected { get; init; }
    /// <summary>
    /// EqualityComparer&lt;byte[]&gt;.Default compares arrays by reference, so two statuses holding
    /// EDIDs with identical bytes in separate arrays are unequal. The same holds for
    /// CurrentOutputEdid, and the hash follows the reference too.
    /// </summary>
    public required byte[] CurrentInputEdid { get; init; }
    public required bool IsOutputConnected { get; init; }
    public required byte[] CurrentOutputEdid { get; init; }

    /// <summary>
    /// Produces text of the form "HdmiStatus { IsInputConnected = True, ... }". The space before
    /// the closing brace is added only when PrintMembers reports that it wrote something, which
    /// here it always does.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("HdmiStatus");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Protected and virtual so a derived record can append its own members.
    /// EnsureSufficientExecutionStack throws rather than letting nested ToString calls overflow the
    /// stack. Arrays are appended as objects, so the EDIDs print as the array type name, not their
    /// bytes.
    /// </summary>
    protected virtual bool PrintMembers(StringBuilder stringBuilder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        stringBuilder.Append("IsInputConnected = ");
        stringBuilder.Append((object)IsInputConnected);
        stringBuilder.Append(", CurrentInputEdid = ");
        stringBuilder.Append((object)CurrentInputEdid);
        stringBuilder.Append(", IsOutputConnected = ");
        stringBuilder.Append((object)IsOutputConnected);
        stringBuilder.Append(", CurrentOutputEdid = ");
        stringBuilder.Append((object)CurrentOutputEdid);
        return true;
    }

    /// <summary>
    /// Starts from the hash of the runtime type in EqualityContract. It then folds in each property
    /// by multiplying the running value by -1521134295 and adding that property's hash, so swapping
    /// two terms changes the result.
    /// </summary>
    public override int GetHashCode()
    {
        return (((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.IsInputConnected)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<byte[]>.Default.GetHashCode(this.CurrentInputEdid)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.IsOutputConnected)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<byte[]>.Default.GetHashCode(this.CurrentOutputEdid);
    }

    /// <summary>
    /// Reference identity short-circuits the check. Otherwise both objects must share the runtime
    /// type through EqualityContract, so a derived record never equals a base instance. Each
    /// property must then match, in the same order the hash uses.
    /// </summary>
    public virtual bool Equals(HdmiStatus? other)
    {
        return (object)this == (object?)other 
            || ((object?)other != null && EqualityContract == other!.EqualityContract 
            && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(IsInputConnected, other!.IsInputConnected) 
            && System.Collections.Generic.EqualityComparer<byte[]>.Default.Equals(CurrentInputEdid, other!.CurrentInputEdid) 
            && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(IsOutputConnected, other!.IsOutputConnected) 
            && System.Collections.Generic.EqualityComparer<byte[]>.Default.Equals(CurrentOutputEdid, other!.CurrentOutputEdid));
    }
}

/// <summary>
/// Equality is hand-written here: IsConnected and the LLMNR and mDNS flags never take part, so two
/// snapshots differing only in those compare equal.
/// </summary>
public sealed record NetworkInterface
{
    public string Name { get; init; } = string.Empty;
    public required PhysicalAddress MacAddress { get; init; }
    /// <summary>
    /// Defaults to -1 when not set and counts in both Equals and the hash, so an unset speed never
    /// matches an interface reporting 0.
    /// </summary>
    public int LinkSpeed { get; init; } = -1;

    public bool IsConnected { get; init; } = false;
    /// <summary>
    /// IPv4Enabled defaults to true and IPv6Enabled to false, but each flag counts in Equals only
    /// while its matching address is non-empty.
    /// </summary>
    public bool IPv4Enabled { get; init; } = true;
    public string IPv4Address { get; init; } = string.Empty;
    public string IPv4Netmask { get; init; } = string.Empty;
    public string IPv4Gateway { get; init; } = string.Empty;
    public string IPv4Dns { get; init; } = string.Empty;
    /// <summary>
    /// Init only blocks replacing the list, not adding to it. Changing a list's entries can change
    /// what Equals returns through ContentEqual, yet the hash stays the same because search domains
    /// are left out of GetHashCode.
    /// </summary>
    public List<string> IPv4SearchDomain { get; init; } = new();
    public bool IsIpv4Static { get; init; } = false;
    public bool IsIpv4LlmnrActive { get; init; } = false;
    public bool IsIpv4MdnsActive { get; init; } = false;

    public bool IPv6Enabled { get; init; } = false;
    public string IPv6Address { get; init; } = string.Empty;
    public uint IPv6PrefixLen { get; init; } = 64;
    public string IPv6Gateway { get; init; } = string.Empty;
    public string IPv6Dns { get; init; } = string.Empty;
    public List<string> IPv6SearchDomain { get; init; } = new();
    public bool IsIpv6Static { get; init; } = false;
    public bool IsIpv6LlmnrActive { get; init; } = false;
    public bool IsIpv6MdnsActive { get; init; } = false;

    /// <summary>
    /// Replaces the record's generated equality, and == and != on records call it. Name, the MAC
    /// address text from PhysicalAddress.ToString, both static flags and LinkSpeed must match
    /// before any address is looked at.
    /// </summary>
    public bool Equals(NetworkInterface? other)
    {
        if ((object?)other == null) return false;
        if ((object)other == (object)this) return true;

        if (this.Name == other.Name
            && this.MacAddress.ToString() == other.MacAddress.ToString()
            && this.IsIpv4Static == other.IsIpv4Static
            && this.IsIpv6Static == other.IsIpv6Static
            && this.LinkSpeed == other.LinkSpeed
        )
        {
            if (string.IsNullOrEmpty(this.IPv4Address))
            {
                if (this.IPv4Address != other.IPv4Address)
                    return false;
            }
            else if (this.IPv4Enabled != other.IPv4Enabled
                  || this.IPv4Address != other.IPv4Address
                  || this.IPv4Netmask != other.IPv4Netmask
                  || this.IPv4Gateway != other.IPv4Gateway
                  || this.IPv4Dns != other.IPv4Dns
                  || !this.IPv4SearchDomain.ContentEqual(other.IPv4SearchDomain))
            {
                return false;
            }

            // The IPv6 block follows the same rule: with no address, prefix length, gateway, DNS,
            // search domains and IPv6Enabled are all skipped.
            if (string.IsNullOrEmpty(this.IPv6Address))
            {
                if (this.IPv6Address != other.IPv6Address)
                    return false;
            }
            else if (this.IPv6Enabled != other.IPv6Enabled
                  || this.IPv6Address != other.IPv6Address
                  || this.IPv6PrefixLen != other.IPv6PrefixLen
                  || this.IPv6Dns != other.IPv6Dns
                  || this.IPv6Gateway != other.IPv6Gateway
                  || !this.IPv6SearchDomain.ContentEqual(other.IPv6SearchDomain))
            {
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Hashes only fields that Equals also checks. Netmask, gateway and DNS are blanked, and the
    /// prefix length set to 0, whenever the matching address is empty, mirroring how Equals skips
    /// them. Enabled flags and search domains are left out, which only makes collisions more
    /// likely. The IPv6 values sit in a nested six-element tuple together with IsIpv4Static.
    /// </summary>
    public override int GetHashCode()
    {
        (bool, string, uint, string, string, bool) tuple
            = new(this.IsIpv4Static, this.IPv6Address,
                string.IsNullOrEmpty(this.IPv6Address) ? 0u : this.IPv6PrefixLen,
                string.IsNullOrEmpty(this.IPv6Address) ? string.Empty : this.IPv6Gateway,
                string.IsNullOrEmpty(this.IPv6Address) ? string.Empty : this.IPv6Dns, this.IsIpv6Static);

        return (
            this.Name,
            this.LinkSpeed,
            this.MacAddress,
            this.IPv4Address,
            string.IsNullOrEmpty(this.IPv4Address) ? string.Empty : this.IPv4Netmask,
            string.IsNullOrEmpty(this.IPv4Address) ? string.Empty : this.IPv4Gateway,
            string.IsNullOrEmpty(this.IPv4Address) ? string.Empty : this.IPv4Dns,
            tuple
        ).GetHashCode();
    }

    /// <summary>
    /// Prints every property in declaration order, including those that Equals ignores.
    /// </summary>
    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("NetworkInterface");
        stringBuilder.Append(" { ");
        if (this.PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Private rather than protected virtual because the record is sealed. The two search domain
    /// lists are appended as objects, so they print as the list type name, not their entries.
    /// </summary>
    private bool PrintMembers(StringBuilder stringBuilder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        stringBuilder.Append("Name = ");
        stringBuilder.Append((object)this.Name);
        stringBuilder.Append(", MacAddress = ");
        stringBuilder.Append((object)this.MacAddress);
        stringBuilder.Append(", LinkSpeed = ");
        stringBuilder.Append((object)this.LinkSpeed);
        stringBuilder.Append(", IsConnected = ");
        stringBuilder.Append((object)this.IsConnected);
        stringBuilder.Append(", IPv4Enabled = ");
        stringBuilder.Append((object)this.IPv4Enabled);
        stringBuilder.Append(", IPv4Address = ");
        stringBuilder.Append((object)this.IPv4Address);
        stringBuilder.Append(", IPv4Netmask = ");
        stringBuilder.Append((object)this.IPv4Netmask);
        stringBuilder.Append(", IPv4Gateway = ");
        stringBuilder.Append((object)this.IPv4Gateway);
        stringBuilder.Append(", IPv4Dns = ");
        stringBuilder.Append((object)this.IPv4Dns);
        stringBuilder.Append(", IPv4SearchDomain = ");
        stringBuilder.Append((object)this.IPv4SearchDomain);
        stringBuilder.Append(", IsIpv4Static = ");
        stringBuilder.Append((object)this.IsIpv4Static);
        stringBuilder.Append(", IsIpv4LlmnrActive = ");
        stringBuilder.Append((object)this.IsIpv4LlmnrActive);
        stringBuilder.Append(", IsIpv4MdnsActive = ");
        stringBuilder.Append((object)this.IsIpv4MdnsActive);
        stringBuilder.Append(", IPv6Enabled = ");
        stringBuilder.Append((object)this.IPv6Enabled);
        stringBuilder.Append(", IPv6Address = ");
        stringBuilder.Append((object)this.IPv6Address);
        stringBuilder.Append(", IPv6PrefixLen = ");
        stringBuilder.Append((object)this.IPv6PrefixLen);
        stringBuilder.Append(", IPv6Gateway = ");
        stringBuilder.Append((object)this.IPv6Gateway);
        stringBuilder.Append(", IPv6Dns = ");
        stringBuilder.Append((object)this.IPv6Dns);
        stringBuilder.Append(", IPv6SearchDomain = ");
        stringBuilder.Append((object)this.IPv6SearchDomain);
        stringBuilder.Append(", IsIpv6Static = ");
        stringBuilder.Append((object)this.IsIpv6Static);
        stringBuilder.Append(", IsIpv6LlmnrActive = ");
        stringBuilder.Append((object)this.IsIpv6LlmnrActive);
        stringBuilder.Append(", IsIpv6MdnsActive = ");
        stringBuilder.Append((object)this.IsIpv6MdnsActive);
        return true;
    }
}

/// <summary>
/// Every property is required, so an object initializer must set all seven before the record can be
/// built.
/// </summary>
public sealed record OtherSettings
{
    public required bool IsClientServerRole { get; init; }
    public required bool EnableTestSignal { get; init; }
    public required StreamType TestSignalMode { get; init; }
    public required bool EnableWatchdog { get; init; }
    public required double TroubleshootingControl { get; init; }
    public required double DaisyChainingPosition { get; init; }
    public required double Reserved { get; init; }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("OtherSettings");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    private bool PrintMembers(StringBuilder stringBuilder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        stringBuilder.Append("IsClientServerRole = ");
        stringBuilder.Append((object)IsClientServerRole);
        stringBuilder.Append(", EnableTestSignal = ");
        stringBuilder.Append((object)EnableTestSignal);
        stringBuilder.Append(", TestSignalMode = ");
        stringBuilder.Append(TestSignalMode.ToString());
        stringBuilder.Append(", EnableWatchdog = ");
        stringBuilder.Append((object)EnableWatchdog);
        stringBuilder.Append(", TroubleshootingControl = ");
        stringBuilder.Append((object)TroubleshootingControl);
        stringBuilder.Append(", DaisyChainingPosition = ");
        stringBuilder.Append((object)DaisyChainingPosition);
        stringBuilder.Append(", Reserved = ");
        stringBuilder.Append((object)Reserved);
        return true;
    }

    /// <summary>
    /// Uses the same multiply-and-add fold as HdmiStatus over the runtime type and all seven
    /// properties in declaration order. A new property needs adding here and in Equals at the same
    /// position.
    /// </summary>
    public override int GetHashCode()
    {
        return ((((((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.IsClientServerRole)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.EnableTestSignal)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<StreamType>.Default.GetHashCode(this.TestSignalMode)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.EnableWatchdog)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.TroubleshootingControl)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.DaisyChainingPosition)) 
        * -1521134295 + System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(this.Reserved);
    }

    /// <summary>
    /// Doubles are compared through EqualityComparer&lt;double&gt;.Default, which uses
    /// double.Equals. Two NaN values therefore count as equal, unlike with ==, and 0.0 and -0.0
    /// also compare equal.
    /// </summary>
    public bool Equals(OtherSettings? other)
    {
        return (object)this == (object?)other 
            || ((object?)other != null && EqualityContract == other!.EqualityContract 
            && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(IsClientServerRole, other!.IsClientServerRole) 
            && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(EnableTestSignal, other!.EnableTestSignal) 
            && System.Collections.Generic.EqualityComparer<StreamType>.Default.Equals(TestSignalMode, other!.TestSignalMode) 
            && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(EnableWatchdog, other!.EnableWatchdog) 
            && System.Collections.Generic.EqualityComparer<double>.Default.Equals(TroubleshootingControl, other!.TroubleshootingControl) 
            && System.Collections.Generic.EqualityComparer<double>.Default.Equals(DaisyChainingPosition, other!.DaisyChainingPosition) 
            && System.Collections.Generic.EqualityComparer<double>.Default.Equals(Reserved, other!.Reserved));
    }
}

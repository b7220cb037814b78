using System.Net.NetworkInformation;

namespace FrameworkExt;

public static class NetworkExtensions
{
    /// <summary>
    /// MAC address as lower-case hex bytes separated by colons, e.g. "aa:bb:cc:dd:ee:ff".
    /// </summary>
    public static string ToFormattedString(this PhysicalAddress address)
    {
        return string.Join(":", address.GetAddressBytes().Select(b => b.ToString("x2")));
    }
}

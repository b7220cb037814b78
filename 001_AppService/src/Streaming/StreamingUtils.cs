using System.Net;
using System.Net.Sockets;

namespace AppService.Streaming;

public static class StreamingUtils
{
    /// <summary>
    /// Checks whether the given IP is in the multicast range.
    /// By design this does a simplified check looking at the first number of the IP and ignoring the rest, but for now that's enough.
    /// </summary>
    /// <param name="addressString">The IP address with no trailing port.</param>
    public static bool IsMulticastAddress(string addressString)
    {
        bool parsed = IPAddress.TryParse(addressString, out IPAddress? address);
        if (!parsed)
        {
            return false;
        }

        // An IPv6 address is also tested on its first byte only, so the answer for IPv6 input
        // depends on that byte alone.
        var firstByte = address.GetAddressBytes()[0];
        // The top three bits set and the fourth clear give 224 to 239; for example 239 passes,
        // while 240 fails the second test.
        var isMaskedCorrectly = (firstByte & 0b_1110_0000) == 0b_1110_0000;
        var isClassD = (firstByte & 0b_0001_0000) == 0b_0000_0000;
        var isMulticast = isMaskedCorrectly && isClassD;

        return isMulticast;
    }
}

using System;
using Discovery.Types;

namespace Discovery.Extensions
{
    /// <summary>
    /// Convenience extension methods that are related to DeviceType and responsibilites
    /// </summary>
    internal static class DeviceTypeExtensions
    {
        /// <summary>
        /// Converts the device type as written out in NMOS to a short format used in for example websites and overviews
        /// </summary>
        internal static string ToShortString(this DeviceType deviceType) => deviceType switch
        {
            DeviceType.Receiver => "RX",
            DeviceType.Transmitter => "TX",
            _ => "?"
        };

        /// <summary>
        /// Interprets a string and returns the corresponding device type. Handles both the short and the long versions.
        /// </summary>
        internal static DeviceType FromString(string str) => str.ToUpperInvariant() switch
        {
            "RECEIVER" => DeviceType.Receiver,
            "RX" => DeviceType.Receiver,
            "TRANSMITTER" => DeviceType.Transmitter,
            "TX" => DeviceType.Transmitter,
            _ => DeviceType.Unknown
        };
    }
}

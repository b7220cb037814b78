/*
 * A single read yields the interface list, hostname and IGMP control, all three non-null when it
 * returns true. Writes can be done separately or all at once, though WriteNetworkSettings takes
 * just one interface.
 */
using ConvertIP.Types;
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP
{
    public interface ICipNetworkProvider
    {
        bool TryReadNetworkSettings(
            [NotNullWhen(true)] out List<NetworkInterface>? settings,
            [NotNullWhen(true)] out string? hostname,
            [NotNullWhen(true)] out IgmpControl? igmpControl);

        bool WriteNetworkSettings(NetworkInterface networkInterfaces);

        bool WriteHostname(string hostname);

        bool WriteIgmpControl(IgmpControl igmpControl);

        bool WriteAllNetworkSettings(List<NetworkInterface> networkInterfaces, string hostname, IgmpControl igmpControl);
    }
}

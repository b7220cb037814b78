/*
 * Creates multicast services, optionally given a function that filters the sequence of network
 * interfaces.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Discovery.MulticastDns.Interfaces
{
    public interface IMulticastServiceFactory
    {
        IMulticastService CreateInstance(Func<IEnumerable<NetworkInterface>, IEnumerable<NetworkInterface>>? filter = null);
    }
}

using Discovery.MulticastDns.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Discovery.MulticastDns
{
    /// <summary>
    /// Creates a live <see cref="MulticastDnsService"/> on each call.
    /// </summary>
    public class MulticastServiceFactory : IMulticastServiceFactory
    {
        public IMulticastService CreateInstance(Func<IEnumerable<NetworkInterface>, IEnumerable<NetworkInterface>>? filter = null) => new MulticastDnsService(filter);
    }
}

using Discovery.MulticastDns.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Discovery.MulticastDns
{
    /// <summary>
    /// The live multicast DNS service of Makaretu.Dns.Multicast behind the narrow interface.
    /// </summary>
    public class MulticastDnsService : Makaretu.Dns.MulticastService, IMulticastService
    {
        public MulticastDnsService(Func<IEnumerable<NetworkInterface>, IEnumerable<NetworkInterface>>? filter = null) : base(filter)
        {
        }
    }
}

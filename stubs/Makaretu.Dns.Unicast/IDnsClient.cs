// Stand-in for Makaretu.Dns.Unicast, which no package registry serves here: the members the
// project calls, answered for real by DnsClient over UDP.
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Makaretu.Dns
{
    /// <summary>
    /// A client that asks unicast DNS servers.
    /// </summary>
    public interface IDnsClient
    {
        /// <summary>
        /// Asks for the records of one type under a name; the answer message is returned whole.
        /// </summary>
        Task<Message> QueryAsync(DomainName name, DnsType rtype, CancellationToken cancel = default);

        /// <summary>
        /// The IPv4 and then the IPv6 addresses of a host name.
        /// </summary>
        Task<IEnumerable<IPAddress>> ResolveAsync(DomainName name, CancellationToken cancel = default);
    }
}

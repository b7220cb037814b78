// Stand-in for Makaretu.Dns.Unicast, which no package registry serves here: a small unicast DNS
// client over UDP, on the message model of the served Makaretu.Dns package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Makaretu.Dns
{
    /// <summary>
    /// Sends each query over UDP to the first server that answers, port 53.
    /// </summary>
    public class DnsClient : IDnsClient
    {
        private const string ResolvConf = "/etc/resolv.conf";

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(4);

        private static int lastQueryId = Environment.TickCount & ushort.MaxValue;

        /// <summary>
        /// The servers to ask, in order; null asks the nameservers of /etc/resolv.conf.
        /// </summary>
        public IEnumerable<IPAddress>? Servers { get; set; }

        private static ushort NextQueryId() => (ushort)Interlocked.Increment(ref lastQueryId);

        public Task<Message> QueryAsync(DomainName name, DnsType rtype, CancellationToken cancel = default)
        {
            var query = new Message { Id = NextQueryId(), RD = true };
            query.Questions.Add(new Question { Name = name, Type = rtype, Class = DnsClass.IN });
            return QueryAsync(query, cancel);
        }

        public async Task<IEnumerable<IPAddress>> ResolveAsync(DomainName name, CancellationToken cancel = default)
        {
            var answers = await Task.WhenAll(QueryAsync(name, DnsType.A, cancel), QueryAsync(name, DnsType.AAAA, cancel)).ConfigureAwait(false);
            return answers.SelectMany(m => m.Answers.OfType<AddressRecord>()).Select(r => r.Address).ToList();
        }

        /// <summary>
        /// Sends the request to each server in turn until one answers it. Throws an IOException
        /// when none does, or when the answer's status is not NoError (e.g. NameError for a name
        /// that does not exist).
        /// </summary>
        public async Task<Message> QueryAsync(Message request, CancellationToken cancel = default)
        {
            var datagram = request.ToByteArray();
            var servers = (Servers ?? ReadSystemServers()).ToList();

            foreach (var server in servers)
            {
                using var udp = new UdpClient(server.AddressFamily);
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancel);
                timeout.CancelAfter(Timeout);
                try
                {
                    var endPoint = new IPEndPoint(server, 53);
                    await udp.SendAsync(datagram, endPoint, timeout.Token).ConfigureAwait(false);
                    while (true)
                    {
                        var received = await udp.ReceiveAsync(timeout.Token).ConfigureAwait(false);
                        var response = new Message();
                        response.Read(received.Buffer, 0, received.Buffer.Length);

                        // Datagrams that do not answer this request are dropped.
                        if (!received.RemoteEndPoint.Equals(endPoint) || !response.IsResponse || response.Id != request.Id)
                        {
                            continue;
                        }

                        if (response.Status != MessageStatus.NoError)
                        {
                            throw new IOException($"DNS server {server} answered {response.Status} for {string.Join(", ", request.Questions)}.");
                        }

                        return response;
                    }
                }
                catch (OperationCanceledException) when (!cancel.IsCancellationRequested)
                {
                    // No answer in time: ask the next server.
                }
                catch (SocketException)
                {
                    // Server unreachable: ask the next server.
                }
            }

            throw new IOException($"No DNS server answered for {string.Join(", ", request.Questions)} (asked: {string.Join(", ", servers)}).");
        }

        private static IEnumerable<IPAddress> ReadSystemServers()
        {
            if (!File.Exists(ResolvConf))
            {
                return Enumerable.Empty<IPAddress>();
            }

            return File.ReadLines(ResolvConf)
                .Select(line => line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries))
                .Where(words => words.Length > 1 && words[0] == "nameserver")
                .Select(words => IPAddress.TryParse(words[1], out var address) ? address : null)
                .OfType<IPAddress>()
                .ToList();
        }
    }
}

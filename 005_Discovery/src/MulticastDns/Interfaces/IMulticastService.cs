/*
 * Wraps a multicast DNS service so callers can start and stop it, send queries, and get answers
 * and discovered network interfaces through events.
 */
using Makaretu.Dns;
using System.Net.NetworkInformation;

namespace Discovery.MulticastDns.Interfaces
{
    public interface IMulticastService
    {
        event System.EventHandler<NetworkInterfaceEventArgs> NetworkInterfaceDiscovered;
        event System.EventHandler<MessageEventArgs> AnswerReceived;
        void Start();
        void Stop();
        void SendQuery(DomainName name, DnsClass @class = DnsClass.IN, DnsType type = DnsType.ANY);
    }
}

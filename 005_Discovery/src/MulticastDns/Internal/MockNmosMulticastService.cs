/*
 * Answers NMOS service queries from fixed configuration instead of the network. SendQuery
 * validates the name and record type, builds a reply with SendMdnsAnswer, and raises
 * AnswerReceived synchronously before returning; Start and Stop do nothing. The supported service
 * list, server address, port and priority given to the constructor fill the PTR, SRV, TXT and A
 * records.
 */
using Discovery.MulticastDns.Interfaces;
using Makaretu.Dns;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Discovery.MulticastDns.Internal
{
    using System;
    using System.Collections.Generic;
    using Discovery.MulticastDns.Interfaces;
    using Makaretu.Dns;
    using System.Net;
    using System.Net.NetworkInformation;

    internal class MockNmosMulticastService : IMulticastService
    {
        private readonly List<string> supportedServices;

        private readonly IPAddress? nmosServerTargetAddress;

        /// <summary>
        /// Cast to ushort for the SRV port, so only values from 0 to 65535 pass through unchanged.
        /// </summary>
        private readonly int nmostPort;

        private readonly int priority;

        internal MockNmosMulticastService(List<string> supportedServices, IPAddress? nmosServerTargetAddress, int port, int priority)
        {
            this.supportedServices = supportedServices;
            this.nmosServerTargetAddress = nmosServerTargetAddress;
            this.nmostPort = port;
            this.priority = priority;
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public event EventHandler<NetworkInterfaceEventArgs>? NetworkInterfaceDiscovered;
        public event EventHandler<MessageEventArgs>? AnswerReceived;

        /// <summary>
        /// Checks run in order: the name must contain ".local", then contain some supported service
        /// as a substring, then the type must be PTR or SRV; any failure throws a plain Exception.
        /// For example, "_x._tcp.local" with "_x._tcp" supported and type SRV passes all three.
        /// </summary>
        public void SendQuery(DomainName name, DnsClass @class = DnsClass.IN, DnsType type = DnsType.ANY)
        {
            if (!name.ToString().Contains(".local"))
            {
                throw new Exception($"Domain \"{name.ToString()}\" invalid. If the domain isn't local, it is not a valid mDNS domain.");
            }

            if (!this.supportedServices.Where(service => name.ToString().Contains(service)).Any())
            {
                throw new Exception($"Domain \"{name.ToString()}\" unsupported. Supported NMOS services: {string.Join(',', supportedServices)}");
            }

            if (type == DnsType.PTR || type == DnsType.SRV)
            {
                var response = SendMdnsAnswer(name.ToString(), type);
                TriggerAnswerReceivedEvent(response);
            }
            else
            {
                throw new Exception($"Request type \"{type}\" unsupported. Supported types:PTR, SRV");
            }
        }

        internal void TriggerNetworkInterfaceDiscoveredEvent(NetworkInterfaceEventArgs args)
        {
            NetworkInterfaceDiscovered?.Invoke(this, args);
        }

        internal void TriggerAnswerReceivedEvent(MessageEventArgs args)
        {
            AnswerReceived?.Invoke(this, args);
        }

        /// <summary>
        /// Only builds the reply; raising it is left to the caller. The first supported service, in
        /// list order, contained in the domain is used, and First throws if none is, which
        /// SendQuery's check prevents. Other record types yield an empty message.
        /// </summary>
        internal MessageEventArgs SendMdnsAnswer(string domain, DnsType dnsType)
        {
            var mockMdnsResponse = new MessageEventArgs
            {
                Message = new Message(),
            };

            if (dnsType == DnsType.PTR)
            {
                var service = this.supportedServices.Where(service => domain.ToString().Contains(service)).First();
                // The PTR record points to the matched service name plus ".local".
                var pTRRecord = new PTRRecord
                {
                    DomainName = $"{service}.local"
                };

                mockMdnsResponse.Message.Answers.Add(pTRRecord);
            }
            else if (dnsType == DnsType.SRV)
            {
                var service = this.supportedServices.Where(service => domain.ToString().Contains(service)).First();
                var sRVRecord = new SRVRecord
                {
                    Name = $"teststring.{service}",
                    Port = (ushort)nmostPort
                };

                // The A record goes to AdditionalRecords rather than Answers, and its address is
                // null when none was configured.
                var ARecord = new ARecord
                {
                    Address = nmosServerTargetAddress,
                };

               var TXTRecord = new TXTRecord
               {
                    Strings = new List<string>{$"api_ver=v1.0,v1.1,v1.2,v1.3", $"pri={priority}", $"api_proto=http", "api_auth=false"},
               };



                mockMdnsResponse.Message.Answers.Add(sRVRecord);
                mockMdnsResponse.Message.Answers.Add(TXTRecord);
                mockMdnsResponse.Message.AdditionalRecords.Add(ARecord);
            }

            return mockMdnsResponse;
        }
    }
}

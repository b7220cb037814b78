/*
 * Implements IMulticastService without touching the network: Start, Stop and SendQuery do nothing,
 * and both events fire only when the internal trigger methods are called. SendDeviceAnswer turns a
 * Device into an mDNS-style Message and passes it through TriggerAnswerReceivedEvent, so
 * subscribers see it as if it had arrived from the network.
 */
using Discovery.MulticastDns.Interfaces;
using Discovery.Types;
using Makaretu.Dns;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using Discovery.Extensions;
using System;

namespace Discovery.MulticastDns.Internal
{
    internal class MockMulticastService : IMulticastService
    {
        public void Start()
        {
        }

        public void Stop()
        {
        }

        public event EventHandler<NetworkInterfaceEventArgs>? NetworkInterfaceDiscovered;

        public event EventHandler<MessageEventArgs>? AnswerReceived;

        /// <summary>
        /// Queries produce no answer here; answers reach subscribers only through SendDeviceAnswer
        /// or TriggerAnswerReceivedEvent.
        /// </summary>
        public void SendQuery(DomainName name, DnsClass @class = DnsClass.IN, DnsType type = DnsType.ANY)
        {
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
        /// Builds SRV and TXT records named after the device hostname, then one A record per
        /// address. For example, a device with one present and one absent address yields four
        /// answers, the two A records having TTLs of 120 s and zero.
        /// </summary>
        internal void SendDeviceAnswer(Device device, DeviceUpdateType deviceUpdateType)
        {
            var messageEventToSend = new MessageEventArgs
            {
                Message = new Message
                {
                    Answers = new List<ResourceRecord>
                    {
                        new SRVRecord
                        {
                            Name = device.Hostname,
                            TTL = deviceUpdateType == DeviceUpdateType.AddedOrUpdated ? TimeSpan.FromSeconds(120) : TimeSpan.Zero // In the mDNS protocol, announcements about devices going away are designated by sending records with time-to-live of zero. See https://datatracker.ietf.org/doc/html/draft-cheshire-dnsext-multicastdns-04#section-8.4
                        },
                        new TXTRecord
                        {
                            Name = device.Hostname,
                            Strings = new List<string>
                            {
                                $"SN={device.Uuid}",
                                $"MODE={device.DeviceType.ToShortString()}",
                                $"LABEL={device.DeviceLabel}"
                            }
                        }
                    }
                }
            };

            // Each key must be a valid IP string, or IPAddress.Parse throws and no event is
            // raised; Item1 is the presence flag and Item2 the record's creation time.
            foreach (var ip in device.IPAddressesAndLastPresenceStatus)
            {
                var ARecord = AddressRecord.Create(device.Hostname, IPAddress.Parse(ip.Key));
                ARecord.TTL = ip.Value.Item1
                    ? TimeSpan.FromSeconds(120)
                    : TimeSpan.Zero; // In the mDNS protocol, announcements about devices going away are designated by sending records with time-to-live of zero. See https://datatracker.ietf.org/doc/html/draft-cheshire-dnsext-multicastdns-04#section-8.4

                ARecord.CreationTime = ip.Value.Item2.LocalDateTime;
                messageEventToSend.Message.Answers.Add(ARecord);
            }

            // Handlers run synchronously on the calling thread; with none attached the message is
            // discarded.
            TriggerAnswerReceivedEvent(messageEventToSend);
        }
    }
}

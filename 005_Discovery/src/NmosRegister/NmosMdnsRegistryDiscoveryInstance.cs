using Discovery.MulticastDns.Interfaces;
using InternalTypes.Nmos;
using Makaretu.Dns;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Discovery.NmosRegister
{
    internal class NmosMdnsRegistryDiscoveryInstance : INmosMdnsRegistryDiscoveryInstance
    {
        private const string ProviderTag = "[Provider/NmosRegistryServer/MDNS]";

        private readonly ILogger logger;
        private readonly string serviceName;
        private readonly IMulticastService multicastService;

        private readonly object discoveredServersLock = new object();
        private readonly Dictionary<string, NmosRegistryServiceInformation> discoveredServers = new();

        /// <summary>
        /// Creates a new instance of a <see cref="NmosMdnsRegistryDiscoveryInstance"/>
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance for service logging.</param>
        public NmosMdnsRegistryDiscoveryInstance(
            ILogger logger, 
            string serviceName, 
            IMulticastServiceFactory multicastServiceFactory, 
            IList<string> allowedNetworkInterfaces)
        {
            this.logger = logger;
            this.serviceName = serviceName;
            this.multicastService = multicastServiceFactory.CreateInstance(
                allAvailableNetworkInterfaces =>
                {
#if NET461 || NETSTANDARD
                    return allAvailableNetworkInterfaces.Where(x => (allowedNetworkInterfaces.Any(y => x.Name == y)));
#else
                    return allAvailableNetworkInterfaces.Where(x => allowedNetworkInterfaces.Contains(x.Name));
#endif
                });
        }

        /// <inheritdoc/>
        public event EventHandler<List<NmosRegistryServiceInformation>>? DiscoveredServersChanged;

        public List<NmosRegistryServiceInformation> DiscoveredServers
        {
            get
            {
                lock (discoveredServersLock)
                {
                    return discoveredServers.Values.ToList();
                }
            }
        }

        /// <inheritdoc/>
        public string ServiceName => serviceName;

        /// <inheritdoc/>
        public void StartDiscovery()
        {
            multicastService.AnswerReceived += HandleResponse;
            multicastService.Start();
            multicastService.SendQuery(serviceName + ".local", type: DnsType.PTR);
            logger.LogInformation("{ProviderTag} Started MDNS discovery for service {ServiceName}", ProviderTag, this.ServiceName);
        }

        /// <inheritdoc/>
        public void StopDiscovery()
        {
            multicastService.AnswerReceived -= HandleResponse;
            multicastService.Stop();
            logger.LogInformation("{ProviderTag} Stopped MDNS discovery for service {ServiceName}", ProviderTag, this.ServiceName);
        }

        private void HandleResponse(object s, MessageEventArgs e)
        {
            lock (discoveredServersLock)
            {
                try
                {
                    // Get records...
                    var records = e.Message.Answers.Union(e.Message.AdditionalRecords);

                    // This is the event handler for mDNS responses
                    // We first want to filter out entries that don't contain a .local based name
                    // This removes 'services' and 'ptr-arpa' answers from the loop
                    // Then we want to filter out answers that don't contain the specific service name
                    // This removes _any_ devices on the network hosting a registry service (that's what we're actively looking for)
                    if (!string.IsNullOrWhiteSpace(
                            serviceName) 
                        && records.Any(i => i.Name.ToString().Contains(serviceName)))
                    {
                        bool newChanges = false;

                        var serviceRecords = records.OfType<SRVRecord>();
                        var textRecords = records.OfType<TXTRecord>();
                        var pointerRecords = records.OfType<PTRRecord>();

                        if (serviceRecords.Any() && textRecords.Any())
                        {
                            var hostRecords = serviceRecords.Where(i => i.Name.ToString().Contains(serviceName));
                            foreach (var record in hostRecords)
                            {
                                bool lostServer = record.TTL <= TimeSpan.Zero;
                                var hostName = record.Name.ToString();

                                var target = record.Target.ToString();
                                var ip = records.OfType<AddressRecord>()
                                    .Where(i => i.Address.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault()?.Address.ToString();
                                // Handle cases where the target device does not specifically announce an address record.
                                // If a server is announcing their presence as 'raspberrypi2.local' then we can usually
                                // get that address from Dns.GetHostAddresses(<your target>) since, before announcing themselves
                                // they have to resolve the .local names over a different mdns query
                                if (string.IsNullOrWhiteSpace(ip))
                                {
                                    ip = Dns.GetHostAddresses(target).Where(i => i.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault()?.ToString();
                                }
                                var apiVersions = new List<NmosApiVersion>();

                                int? priority = default;
                                NmosHttpProtocol? protocol = default;
                                bool? secure = default;

                                var txtResults = textRecords;

                                foreach (var ii in txtResults)
                                {
                                    foreach (var kvs in ii.Strings)
                                    {
                                        string[] kv = kvs.Trim().Split("=", StringSplitOptions.None);

                                        if (kv.Length == 2)
                                        {
                                            switch (kv[0].ToLowerInvariant())
                                            {
                                                case "api_ver":
                                                    apiVersions = kv[1].Trim().Split(",", StringSplitOptions.None).Select(NmosApiVersionExtensions.ParseAsNmosVersion).ToList();
                                                    break;
                                                case "pri":
                                                    priority = int.Parse(kv[1]);
                                                    break;
                                                case "api_proto":
                                                    protocol = kv[1].ToLowerInvariant().ParseAsProtocol();
                                                    break;
                                                case "api_auth":
                                                    secure = bool.Parse(kv[1].ToLowerInvariant());
                                                    break;
                                            }
                                        }
                                    }
                                }

                                bool existingServer = discoveredServers.TryGetValue(hostName, out var oldRegistryServer);

                                if (lostServer)
                                {
                                    if (existingServer)
                                    {
                                        newChanges = true;
                                        logger.LogDebug("{ProviderTag} Lost MDNS server: [{HostName}] = {RegistryServer}", ProviderTag, hostName, oldRegistryServer);
                                        this.discoveredServers.Remove(hostName);
                                    }
                                }
                                else
                                {
                                    if (ip is not null)
                                    {
                                        var registryServer = new NmosRegistryServiceInformation(
                                        AnnouncementMethod: NmosAnnouncementMethod.Mdns,
                                        Address: ip,
                                        Port: record.Port,
                                        SupportedVersions: apiVersions,
                                        Priority: priority,
                                        HttpProtocol: protocol,
                                        AuthenticationRequired: secure);

                                        if (!existingServer || oldRegistryServer! != registryServer)
                                        {
                                            newChanges = true;
                                            logger.LogDebug("{ProviderTag} {UpdatedOrDiscovered} MDNS server: [{HostName}] = {RegistryServer}", ProviderTag, existingServer ? "Updated" : "Discovered", hostName, registryServer);
                                            this.discoveredServers[hostName] = registryServer;
                                        }
                                    }
                                    else if (existingServer)
                                    {
                                        newChanges = true;
                                        var registryServer = new NmosRegistryServiceInformation(
                                        AnnouncementMethod: NmosAnnouncementMethod.Mdns,
                                        Address: "UNKNOWN",
                                        Port: record.Port,
                                        SupportedVersions: apiVersions,
                                        Priority: priority,
                                        HttpProtocol: protocol,
                                        AuthenticationRequired: secure);

                                        logger.LogWarning("{ProviderTag} Address was null for discovered server. Removing MDNS server: [{HostName}] = {RegistryServer}", ProviderTag, hostName, registryServer);
                                        this.discoveredServers.Remove(hostName);
                                    }
                                }
                            }
                        }
                        else if (pointerRecords.Any())
                        {
                            var ptrRecords = pointerRecords.Where(i => i.Name.ToString().Contains(serviceName));
                            foreach (var entry in ptrRecords)
                            {
                                if (entry.TTL <= TimeSpan.Zero)
                                {
                                    var hostname = entry.DomainName.ToString();
                                    if (this.discoveredServers.TryGetValue(hostname, out var oldRegistryServer))
                                    {
                                        newChanges = true;
                                        logger.LogDebug("{ProviderTag} Lost MDNS server: [{HostName}] = {RegistryServer}", ProviderTag, hostname, oldRegistryServer);
                                        this.discoveredServers.Remove(hostname);
                                    }
                                }
                                else
                                {
                                    logger.LogDebug("{ProviderTag} Asking for SRV records [{PointerName}]", ProviderTag, entry.DomainName);
                                    multicastService?.SendQuery(entry.DomainName, type: DnsType.SRV);
                                }
                            }
                        }

                        if (newChanges)
                        {
                            DiscoveredServersChanged?.Invoke(this, DiscoveredServers);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "{ProviderTag} Exception occurred while trying to discover NMOS registry server through mDNS.", ProviderTag);
                }
            }
        }
    }
}

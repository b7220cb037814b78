/*
 * Tracks AMWA NMOS registry servers found through unicast DNS-SD polling, multicast DNS browsing,
 * or a manually configured address, and publishes one merged, ordered server list. The unicast
 * path runs a background loop that queries the registration, legacy registration and (optionally)
 * query service names every polling interval and rebuilds its own map. The multicast path creates
 * one discovery instance per service name, caches each instance's latest list and rebuilds a
 * second map on every change notification. ServerList joins both maps, and NmosServerStateChanged
 * is raised with that joined list whenever either map changes or discovery stops.
 * RestartAutomaticDiscoveryAsync always stops before starting, so the two paths never run twice
 * over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Discovery.Interfaces;
using Discovery.MulticastDns.Interfaces;
using Discovery.NmosRegister;
using FrameworkExt;
using InternalTypes.Nmos;
using Microsoft.Extensions.Logging;
using Makaretu.Dns;

namespace Discovery.Nmos
{
    /// <summary>
    /// This class handles the discovery and management of AMWA NMOS registry servers.
    /// </summary>
    public class NmosRegistryServerProvider : INmosRegistryServerProvider
    {
        /// <summary>
        /// Prefix passed as the first structured argument to every log message so entries from this
        /// provider can be filtered together.
        /// </summary>
        private const string ProviderTag = "[Provider/NmosRegistryServer]";

        // NMOS DNS-SD service names
        private const string NmosRegistryRegistrationServiceName = "_nmos-register._tcp";
        /// <summary>
        /// Legacy registration service name; it is searched alongside the current name in both
        /// discovery paths, and its results are merged with the current ones.
        /// </summary>
        private const string NmosRegistryRegistrationServiceNameOld = "_nmos-registration._tcp";
        /// <summary>
        /// Query service name; it is only searched when requiresNmosQueryService is true.
        /// </summary>
        private const string NmosRegistryQueryServiceName = "_nmos-query._tcp";

        /// <summary>
        /// Number of one-second waits between DNS-SD polling rounds, so a stop request is noticed
        /// within about one second instead of a full interval.
        /// </summary>
        private const int DiscoveryPollingInSeconds = 30;

        private readonly ILogger logger;

        private readonly IMulticastServiceFactory multicastServiceFactory;

        // Instance of HTTP provider
        private readonly IHttpClientProvider httpProvider;

        // A flag to control whether the periodic polling thread is active
        private bool isDiscoveryActive = false;
        /// <summary>
        /// Background task running the DNS-SD loop; StopAutomaticDiscoverAsync awaits it and then
        /// sets it back to null.
        /// </summary>
        private Task dnsSdTask;

        // A flag to control whether the MDNS discovery is active
        private bool isMdnsDiscoveryActive = false;
        /// <summary>
        /// Taken only by the ServerList getter, around the merge of both server maps.
        /// </summary>
        private readonly object serverlistLock = new object();
        /// <summary>
        /// Guards the mDNS instance list, the per-service cache and the mDNS server map;
        /// MdnsServerChanged and StopAutomaticDiscoverAsync both take it before touching them.
        /// </summary>
        private readonly object mdnsServersLock = new object();

        /// <summary>
        /// One entry per service name started through StartDiscoverMdns; cleared when discovery
        /// stops so the next start creates fresh instances.
        /// </summary>
        private readonly List<INmosMdnsRegistryDiscoveryInstance> mdnsDiscoveryServices = new List<INmosMdnsRegistryDiscoveryInstance>();
        /// <summary>
        /// Latest list reported by each mDNS instance, keyed by the instance's ServiceName, so a
        /// change from one service can be merged with the last known state of the others.
        /// </summary>
        private readonly Dictionary<string, List<NmosRegistryServiceInformation>> mDnsDiscoveredServersCaches = new Dictionary<string, List<NmosRegistryServiceInformation>>();

        /// <summary>
        /// Servers from the last DNS-SD round, keyed by address; the loop replaces the whole
        /// dictionary rather than editing it.
        /// </summary>
        private Dictionary<string, NmosRegistryServerInformation> dnsSdDiscoveredServers = new Dictionary<string, NmosRegistryServerInformation>();
        /// <summary>
        /// Servers merged from the mDNS caches, keyed by address; replaced as a whole by
        /// MdnsServerChanged when the merge result differs.
        /// </summary>
        private Dictionary<string, NmosRegistryServerInformation> mdnsDiscoveredServers = new Dictionary<string, NmosRegistryServerInformation>();

        /// <summary>
        /// When false, query services are neither discovered nor contacted, so server entries carry
        /// only Registration data.
        /// </summary>
        private bool requiresNmosQueryService = true;

        /// <summary>
        /// Only stores dependencies; no discovery starts until StartAutomaticDiscovery or
        /// RestartAutomaticDiscoveryAsync is called.
        /// </summary>
        public NmosRegistryServerProvider(ILogger<NmosRegistryServerProvider> logger, IMulticastServiceFactory mdnsFactory, IHttpClientProvider httpProvider, bool requiresNmosQueryService)
        {
            this.logger = logger;
            this.multicastServiceFactory = mdnsFactory;
            this.httpProvider = httpProvider;
            this.requiresNmosQueryService = requiresNmosQueryService;
        }

        // Events for when e.g. network or server state changed
        public event EventHandler<List<NmosRegistryServerInformation>> NmosServerStateChanged;

        /// <summary>
        /// Gets a discovered servers list.
        /// </summary>
        public List<NmosRegistryServerInformation> ServerList
        {
            // Builds a new list on each read, so callers get a snapshot that later discovery
            // updates do not change.
            get
            {
                lock (serverlistLock)
                {
                    Dictionary<string, NmosRegistryServerInformation> mergedDict;

                    lock (mdnsServersLock)
                    {
                        // Starts from the mDNS map, so when both paths report the same address the
                        // mDNS entry is kept and the DNS-SD one is skipped below.
                        mergedDict = new Dictionary<string, NmosRegistryServerInformation>(mdnsDiscoveredServers);

                        foreach (var nmosRegistryServer in dnsSdDiscoveredServers)
                        {
                            if (!mergedDict.ContainsKey(nmosRegistryServer.Key))
                            {
                                mergedDict[nmosRegistryServer.Key] = nmosRegistryServer.Value;
                            }
                        }
                    }

                    // Sorts by registration priority, falling back to query priority and then
                    // int.MaxValue, with address as the tie-breaker; for example, servers with
                    // priorities 10, none and 10 at addresses B, A and A come out as A(10), B(10),
                    // then the unprioritised one last.
                    return mergedDict.Values
                        .OrderBy(x => x.Registration?.Priority ?? x.Query?.Priority ?? int.MaxValue)
                        .ThenBy(x => x.Registration?.Address ?? x.Query?.Address ?? string.Empty)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Exposes the DNS-SD map to derived types, which may read it or swap it for another
        /// dictionary.
        /// </summary>
        protected Dictionary<string, NmosRegistryServerInformation> DnsSdDiscoveredServers { get => dnsSdDiscoveredServers; set => dnsSdDiscoveredServers = value; }
        protected Dictionary<string, NmosRegistryServerInformation> MdnsDiscoveredServers { get => mdnsDiscoveredServers; set => mdnsDiscoveredServers = value; }


        /// <summary>
        /// Queries if the client can connect to this server with provided hostname or manual
        /// settings.
        /// </summary>
        /// <param name="manualSettings">Manual settings to check for.</param>
        /// <returns>Manually configured server connection info. Null if can't reach.</returns>
        public Task<NmosRegistryServerInformation> TryGetManualServerAddress(NmosRegistryServerSettings manualSettings)
        {
            // Public entry point that passes no query provider, so TryContactManual builds a real
            // HTTP-based one for each API it contacts.
            return this.TryGetManualServerAddress(manualSettings, null);
        }

        /// <summary>
        /// Starts DNS-SD/MDNS discovery based on infrastructure configuration.
        /// </summary>
        /// <param name="useDnsSd">Use DNS-SD discovery.</param>
        /// <param name="useMdns">Use MDNS discovery.</param>
        /// <param name="allowedInterfacesNames">Network interface names to use for MDNS discovery.</param>
        /// <param name="searchDomains">DNS domains to enable.</param>
        public async Task RestartAutomaticDiscoveryAsync(bool useDnsSd, bool useMdns, IList<string> allowedInterfacesNames, IList<string> searchDomains)
        {
            // Stopping first waits for the old DNS-SD loop and detaches old mDNS instances, so
            // starting again cannot leave two loops or duplicate event handlers.
            await StopAutomaticDiscoverAsync();
            StartAutomaticDiscovery(useDnsSd, useMdns, allowedInterfacesNames, searchDomains);
        }

        /// <summary>
        /// Stops the active discovery objects and timers.
        /// </summary>
        public async Task StopAutomaticDiscoverAsync()
        {
            // Signal the thread and discovery object to stop and wait for it to finish
            this.isDiscoveryActive = false;

            if (this.dnsSdTask != null)
            {
                // The loop exits only after its current query round and at most one more
                // one-second wait, so this await can take as long as one full set of DNS lookups.
                await this.dnsSdTask;
                logger.LogDebug("{ProviderTag} Finished awaiting DNS-SD Task", ProviderTag);
                this.dnsSdTask = null;
                // Cleared after the task ends so the loop cannot write a new map back after the
                // clear.
                this.dnsSdDiscoveredServers.Clear();
            }

            if (this.isMdnsDiscoveryActive)
            {
                lock (this.mdnsServersLock)
                {
                    foreach (var mdnsService in mdnsDiscoveryServices)
                    {
                        // Each instance is stopped and its handler detached before the list is
                        // cleared, so a late change from a stopped instance does not reach
                        // MdnsServerChanged.
                        mdnsService.StopDiscovery();
                        mdnsService.DiscoveredServersChanged -= MdnsServerChanged;
                    }

                    logger.LogDebug("{ProviderTag} Finished awaiting MDNS Task", ProviderTag);
                    this.mdnsDiscoveryServices.Clear();
                    this.mdnsDiscoveredServers.Clear();
                    this.mDnsDiscoveredServersCaches.Clear();
                }

                this.isMdnsDiscoveryActive = false;
            }

            // Raised even when nothing was running, so subscribers always see the list after
            // stopping; with both maps cleared it is empty.
            this.NmosServerStateChanged?.Invoke(this, this.ServerList);
        }

        /// <summary>
        /// Starts DNS-SD/MDNS discovery based on infrastructure configuration
        /// </summary>
        /// <param name="useDnsSd">Use DNS-SD</param>
        /// <param name="useMdns">Use MDNS</param>
        /// <param name="allowedNetworkInterfaces">List of allowed network interfaces</param>
        public void StartAutomaticDiscovery(bool useDnsSd, bool useMdns, IList<string> allowedNetworkInterfaces, IList<string> searchDomains)
        {
            if (useDnsSd)
            {
                // Set before the task starts so the loop's first check of the flag lets it run.
                this.isDiscoveryActive = true;

                // One DnsClient is created inside the task and shared by all three concurrent
                // lookups of every round.
                this.dnsSdTask = Task.Run(async () =>
                {
                    DnsClient dnsClient = new DnsClient();
                    logger.LogDebug("{ProviderTag} Started DNS-SD loop", ProviderTag);

                    // Start discovery loop
                    while (this.isDiscoveryActive)
                    {
                        // A fresh map each round, so registries that stop answering drop out of
                        // the list on the next round.
                        var foundNmosRegistries = new Dictionary<string, NmosRegistryServerInformation>();

                        var discoverRegisterTask = this.TryDiscoverUnicastDnsSd(NmosRegistryRegistrationServiceName, searchDomains, dnsClient);
                        var discoverRegisterOldTask = this.TryDiscoverUnicastDnsSd(NmosRegistryRegistrationServiceNameOld, searchDomains, dnsClient);
                        // When query services are not required, an already-completed empty list
                        // stands in so the wait and the pairing below still work unchanged.
                        var discoverQueryTask = requiresNmosQueryService ?
                            this.TryDiscoverUnicastDnsSd(NmosRegistryQueryServiceName, searchDomains, dnsClient) :
                            Task.FromResult(new List<NmosRegistryServiceInformation>());
                        // Blocks this pool thread until all three lookups finish; each lookup
                        // catches its own IOException per domain and returns whatever it found.
                        Task.WaitAll(discoverRegisterTask, discoverRegisterOldTask, discoverQueryTask);

                        var foundRegistries = discoverRegisterTask.Result;
                        var foundRegistriesOld = discoverRegisterOldTask.Result;
                        // Legacy results come after current ones, so if both names report the same
                        // address the legacy record is the one written last into the map below.
                        foundRegistries = foundRegistries.Concat(foundRegistriesOld).ToList();

                        var foundQueries = discoverQueryTask.Result;
                        if (foundRegistries != null && foundQueries != null)
                        {
                            foreach (var registerService in foundRegistries)
                            {
                                // Pairs each registration with a query service at the same
                                // address, if any; a query service with no matching registration
                                // is not added to the DNS-SD map at all.
                                var queryService = foundQueries.FirstOrDefault(x => x.Address == registerService.Address);

                                foundNmosRegistries[registerService.Address] = new NmosRegistryServerInformation()
                                {
                                    Registration = registerService,
                                    Query = queryService
                                };
                            }
                        }

                        // Replaces the map and notifies only when the ContentEqual extension
                        // reports a difference, so unchanged polling rounds raise no event.
                        if (!this.dnsSdDiscoveredServers.ContentEqual(foundNmosRegistries))
                        {
                            this.dnsSdDiscoveredServers = foundNmosRegistries;
                            this.NmosServerStateChanged?.Invoke(this, this.ServerList);
                        }

                        // NOTE: Slow down the polling to once every 30 seconds
                        for (int i = 0; i < DiscoveryPollingInSeconds; i++)
                        {
                            // Once stopping is requested, the remaining iterations skip their
                            // delay and the outer while loop ends.
                            if (this.isDiscoveryActive)
                            {
                                await Task.Delay(TimeSpan.FromSeconds(1));
                            }
                        }
                    }

                    return;
                });

                logger.LogDebug("{ProviderTag} Started DNS-SD Task", ProviderTag);
            }

            if (useMdns)
            {
                // The mDNS path sets the same flag as the DNS-SD loop, so enabling mDNS alone also
                // marks discovery as active.
                this.isDiscoveryActive = true;


                logger.LogDebug("{ProviderTag} Started MDNS loop", ProviderTag);

                // Each call only creates and records an instance; handlers are attached and
                // discovery started in the loop below, once all instances exist.
                this.StartDiscoverMdns(NmosRegistryRegistrationServiceName, allowedNetworkInterfaces);
                this.StartDiscoverMdns(NmosRegistryRegistrationServiceNameOld, allowedNetworkInterfaces);
                if (requiresNmosQueryService)
                {
                    this.StartDiscoverMdns(NmosRegistryQueryServiceName, allowedNetworkInterfaces);
                }

                foreach (var mdnsService in mdnsDiscoveryServices)
                {
                    // The handler is attached before StartDiscovery so changes reported as soon as
                    // browsing begins reach MdnsServerChanged.
                    mdnsService.DiscoveredServersChanged += MdnsServerChanged;
                    mdnsService.StartDiscovery();
                }

                isMdnsDiscoveryActive = true;
                logger.LogDebug("{ProviderTag} Started MDNS discovery", ProviderTag);
            }
        }

        /// <summary>
        /// Queries if the provided manual settings are correct.
        /// </summary>
        /// <param name="manualSettings">Manual settings to check for</param>
        /// <param name="nmosQueryProvider">Optional query provider for testing</param>
        /// <returns>Manually configurable settings. Null if can't reach.</returns>
        internal Task<NmosRegistryServerInformation> TryGetManualServerAddress(NmosRegistryServerSettings manualSettings, NmosQueryClient.INmosQueryProvider nmosQueryProvider = null!)
        {
            // Returned unchanged when any manual setting is missing or neither API answered, so
            // callers receive an entry with no Registration and no Query rather than null.
            var manualServer = new NmosRegistryServerInformation();
            // Check if manual mode was enabled
            if (manualSettings.ManualAddress != null)
            {
                if (manualSettings.ManualRegistrationPort != null)
                {
                    if (manualSettings.ManualQueryPort != null)
                    {
                        // Registration is always contacted; the query API is contacted only when
                        // required, and both requests run concurrently.
                        var registrationStatus = this.TryContactManual(
                                            manualSettings.ManualAddress,
                                            manualSettings.ManualRegistrationPort.Value,
                                            "registration", GetApiVersionString(manualSettings.ApiVersion),
                                            nmosQueryProvider);
                        var queryStatus = requiresNmosQueryService ?
                            this.TryContactManual(
                                            manualSettings.ManualAddress,
                                            manualSettings.ManualQueryPort.Value,
                                            "query",
                                            GetApiVersionString(manualSettings.ApiVersion),
                                            nmosQueryProvider)
                            : Task.FromResult(default(NmosRegistryServiceInformation)!);

                        // Blocks the caller until both contacts finish; TryContactManual catches
                        // its own errors and yields null instead of throwing.
                        Task.WaitAll(registrationStatus, queryStatus);

                        var registration = registrationStatus.Result;
                        var query = queryStatus.Result;
                        // One reachable API is enough to produce an entry; the other side stays
                        // null.
                        if (query != null || registration != null)
                        {
                            manualServer = new NmosRegistryServerInformation()
                            {
                                Registration = registration,
                                Query = query
                            };
                        }
                    }
                    else
                    {
                        // Reached when the query port is missing; all three missing-setting
                        // branches log the same message with the whole settings object.
                        this.logger.LogError("{ProviderTag} Tried to reach server {ServerAddress} with manual settings, but IP or ports were missing.", ProviderTag, manualSettings);
                    }
                }
                else
                {
                    this.logger.LogError("{ProviderTag} Tried to reach server {ServerAddress} with manual settings, but IP or ports were missing.", ProviderTag, manualSettings);
                }
            }
            else
            {
                this.logger.LogError("{ProviderTag} Tried to reach server {ServerAddress} with manual settings, but IP or ports were missing.", ProviderTag, manualSettings);
            }

            return Task.FromResult(manualServer);
        }

        /// <summary>
        /// Tries to contact a server with the provided address and nmos API.
        /// </summary>
        /// <param name="address">IP to contact.</param>
        /// <param name="port">Port to contact.</param>
        /// <param name="nmosApi">Name of the NMOS API to contact, e.g. registration.</param>
        /// <param name="nmosVersion">Desired API version.</param>
        /// <param name="queryProvider">Optional query provider for testing.</param>
        /// <returns>Server information if succesfully contacted. Null otherwise.</returns>
        internal async Task<NmosRegistryServiceInformation> TryContactManual(string address, int port, string nmosApi, string nmosVersion, NmosQueryClient.INmosQueryProvider queryProvider = null!)
        {
            // Stays null unless the server lists the requested version, which is the result every
            // failure path returns.
            NmosRegistryServiceInformation status = null;
            var (statusCode, availableApiVersions) = (HttpStatusCode.NotFound, default(List<string>));

            if (queryProvider == null)
            {
                // An injected provider is used as given; otherwise one is built for this address,
                // port, API name and version using the shared HTTP client.
                queryProvider = new NmosQueryClient.NmosQueryProvider(address, port, this.httpProvider.Client, nmosApi, nmosVersion);
            }

            try
            {
                (statusCode, availableApiVersions) = await queryProvider.GetAvailableNmosVersions();

                // Registry versions are in the format: "v1.0/" so remove the extra "/"
                var parsedApiVersions = availableApiVersions?.Select(x => x.TrimEnd('/'));

                if (parsedApiVersions == null || !parsedApiVersions.Contains(nmosVersion))
                {
                    this.logger.LogError("{ProviderTag} Registry server at {Address}:{Port} does not support NMOS API {ApiName} version {ApiVersion}. Supported versions: {SupportedVersions}", ProviderTag, address, port, nmosApi, nmosVersion, availableApiVersions);
                    // Thrown only to reach the catch below, which logs it at information level and
                    // returns null, so an unsupported version is handled like an unreachable
                    // server.
                    throw new Exception($"Registry server at {address}:{port} does not support NMOS API {nmosApi} version {nmosVersion}.");
                }

                // Every version the server lists is recorded, not just the requested one.
                var status_apis = parsedApiVersions.Select(InternalTypes.Nmos.NmosApiVersionExtensions.ParseAsNmosVersion).ToList();
                status = new InternalTypes.Nmos.NmosRegistryServiceInformation(
                    InternalTypes.Nmos.NmosAnnouncementMethod.Manual,
                    address, port, status_apis);
            }
            catch (Exception e)
            {
                this.logger.LogInformation("{ProviderTag} Couldn't contact registry server at {Address}:{Port}. Error: {Exception}",
                    ProviderTag, address, port, e);
            }

            return status!;
        }

        /// <summary>
        /// Uses first UNICAST DNS-SD query to first to get hostname of a registry. Iterates all the provided search domains.
        /// </summary>
        /// <param name="serviceName">DNS name of the registry service to find.</param>
        /// <param name="searchDomains">DNS domains to look from.</param>
        /// <returns>List of found registries.</returns>
        internal async Task<List<NmosRegistryServiceInformation>> TryDiscoverUnicastDnsSd(string serviceName, IEnumerable<string> searchDomains, IDnsClient dnsClient)
        {
            // Accumulates results over all search domains, so one domain failing does not discard
            // entries found in others.
            var status = new List<NmosRegistryServiceInformation>();

            foreach (var domain in searchDomains)
            {
                try
                {
                    // PTR lookup of "<service>.<domain>" returns the instance names advertising
                    // that service in the domain.
                    var serviceQuery = await dnsClient.QueryAsync($"{serviceName}.{domain}", DnsType.PTR);

                    // Check if we got some answers from the DNS
                    if (serviceQuery.Answers.Any())
                    {
                        // Each PTR name is followed by SRV, address and TXT lookups in turn, so
                        // the round time grows with the number of instances and domains.
                        foreach (PTRRecord result in serviceQuery.Answers.Cast<PTRRecord>())
                        {
                            if (result != null)
                            {
                                var registryServerDomain = result.DomainName;

                                // Queue additional query for SRV records to get server IP and port
                                var srvQuery = await dnsClient.QueryAsync(registryServerDomain, DnsType.SRV);
                                // Only the first SRV answer is used, giving the port and the
                                // target host that is resolved next.
                                if (srvQuery.Answers.FirstOrDefault() is SRVRecord srvAnswer)
                                {
                                    var serverPort = srvAnswer.Port;

                                    var lookup = await dnsClient.ResolveAsync(srvAnswer.Target);

                                    // Get priority
                                    var txtQuery = await dnsClient.QueryAsync(registryServerDomain, DnsType.TXT);
                                    // Defaults to version 1.3 when no api_ver key is present in
                                    // the TXT data.
                                    var apiVersions = new List<NmosApiVersion>() { NmosApiVersion.V1_3 };
                                    int? priority = default;
                                    NmosHttpProtocol? protocol = default;
                                    bool? useAuthentication = default;

                                    foreach (var item in txtQuery.Answers)
                                    {
                                        if (item is TXTRecord txtRecord)
                                        {
                                            foreach (string txtAnswer in txtRecord.Strings)
                                            {
                                                // Entries are key=value pairs; a value containing
                                                // another '=' splits into more than two parts and
                                                // that entry is ignored.
                                                var answerParts = txtAnswer.Trim().Split("=");

                                                if (answerParts.Length == 2)
                                                {
                                                    // Keys are matched case-insensitively; unknown keys
                                                    // are ignored, and a later entry with the same key
                                                    // overwrites an earlier one.
                                                    switch (answerParts[0].ToLowerInvariant())
                                                    {
                                                        case "api_ver":
                                                            // Comma-separated versions, e.g. "v1.2,v1.3", become
                                                            // a list of two parsed versions replacing the
                                                            // default.
                                                            apiVersions = answerParts[1].Trim().Split(",")
                                                                .Select(InternalTypes.Nmos.NmosApiVersionExtensions.ParseAsNmosVersion).ToList();
                                                            break;
                                                        case "pri":
                                                            // A priority that does not parse as an integer
                                                            // leaves priority null, which ServerList then sorts
                                                            // after numeric priorities.
                                                            if (int.TryParse(answerParts[1], out var parsedPriority))
                                                            {
                                                                priority = parsedPriority;
                                                            }
                                                            break;
                                                        case "api_proto":
                                                            protocol = answerParts[1].ToLowerInvariant().ParseAsProtocol();
                                                            break;
                                                        case "api_auth":
                                                            // Lower-cased first, so values such as "True" or
                                                            // "FALSE" also parse; anything else leaves
                                                            // authentication unset.
                                                            if (bool.TryParse(answerParts[1].ToLowerInvariant(), out var isAuth))
                                                            {
                                                                useAuthentication = isAuth;
                                                            }
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // If this ends up to null, it means no AAAA and A record was given.
                                    var ip = lookup.FirstOrDefault();
                                    // Only the first resolved address is used; an instance whose
                                    // target resolves to no address is skipped.
                                    if (ip != null)
                                    {
                                        status.Add(new NmosRegistryServiceInformation(NmosAnnouncementMethod.DnsSd, ip.ToString(), serverPort, apiVersions, priority, protocol, useAuthentication));
                                        logger.LogDebug("{ProviderTag} Discovered DNS-SD server: {RegistryServer}", ProviderTag, new NmosRegistryServiceInformation(NmosAnnouncementMethod.DnsSd, ip.ToString(), serverPort, apiVersions, priority, protocol, useAuthentication));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Response without answers
                        this.logger.LogDebug("{ProviderTag} No answer from domain {DomainName} for service {ServiceName}.", ProviderTag, domain, serviceName + "." + domain);
                    }
                }
                catch (IOException)
                {
                    // This may occur when the service/domain does not exist
                    this.logger.LogDebug("{ProviderTag} Service {ServiceName} does not exist for domain {DomainName}.", ProviderTag, (serviceName + "." + domain), domain);
                    // An IOException for one domain skips only that domain; the loop continues
                    // with the next one.
                    continue;
                }
            }

            return status;
        }

        /// <summary>
        /// Only creates and records the instance; StartAutomaticDiscovery attaches the handler and
        /// starts it afterwards.
        /// </summary>
        internal void StartDiscoverMdns(string serviceName, IList<string> allowedNetworkInterfaces)
        {
            var mdnsService = new NmosMdnsRegistryDiscoveryInstance(logger, serviceName, multicastServiceFactory, allowedNetworkInterfaces);
            mdnsDiscoveryServices.Add(mdnsService);
        }

        /// <summary>
        /// Rebuilds the whole mDNS server map from the cached lists of every service each time any
        /// one instance reports a change.
        /// </summary>
        internal void MdnsServerChanged(object sender, List<NmosRegistryServiceInformation> updatedServerList)
        {
            var updated = false;
            // Notifications from senders that are not discovery instances are ignored because the
            // cache is keyed by the sender's ServiceName.
            if (sender is INmosMdnsRegistryDiscoveryInstance instance)
            {
                var foundNmosRegistries = new Dictionary<string, NmosRegistryServerInformation>();
                lock (mdnsServersLock)
                {
                    // A copy of the reported list is stored, so later changes to the sender's list
                    // do not alter the cache.
                    mDnsDiscoveredServersCaches[instance.ServiceName] = updatedServerList.ToList();


                    // Query services are merged first so the registration passes below can add
                    // Registration to an existing entry for the same address.
                    if (requiresNmosQueryService && mDnsDiscoveredServersCaches.TryGetValue(NmosRegistryQueryServiceName, out var discoveredQueryServices))
                    {
                        foreach (var discoveredQueryService in discoveredQueryServices)
                        {
                            if (!foundNmosRegistries.TryGetValue(discoveredQueryService.Address, out var existingServerInfo))
                            {
                                existingServerInfo = new NmosRegistryServerInformation();
                            }

                            // The with expression copies the record with Query set, keeping any
                            // fields the entry already had.
                            foundNmosRegistries[discoveredQueryService.Address] = existingServerInfo with
                            {
                                Query = discoveredQueryService
                            };
                        }
                    }

                    if (mDnsDiscoveredServersCaches.TryGetValue(NmosRegistryRegistrationServiceNameOld, out var discoveredRegistrationOldServices))
                    {
                        foreach (var discoveredRegistrationService in discoveredRegistrationOldServices)
                        {
                            if (!foundNmosRegistries.TryGetValue(discoveredRegistrationService.Address, out var existingServerInfo))
                            {
                                existingServerInfo = new NmosRegistryServerInformation();
                            }

                            foundNmosRegistries[discoveredRegistrationService.Address] = existingServerInfo with
                            {
                                Registration = discoveredRegistrationService
                            };
                        }
                    }

                    if (mDnsDiscoveredServersCaches.TryGetValue(NmosRegistryRegistrationServiceName, out var discoveredRegistrationServices))
                    {
                        foreach (var discoveredRegistrationService in discoveredRegistrationServices)
                        {
                            if (!foundNmosRegistries.TryGetValue(discoveredRegistrationService.Address, out var existingServerInfo))
                            {
                                existingServerInfo = new NmosRegistryServerInformation();
                            }

                            foundNmosRegistries[discoveredRegistrationService.Address] = existingServerInfo with
                            {
                                Registration = discoveredRegistrationService
                            };
                        }
                    }

                    // The map is replaced only when the CompareDictionaries extension reports a
                    // difference, so repeated identical notifications raise no event.
                    if (!this.mdnsDiscoveredServers.CompareDictionaries(foundNmosRegistries))
                    {
                        this.mdnsDiscoveredServers = foundNmosRegistries;
                        updated = true;
                    }
                }

                if (updated)
                {
                    // Raised after the lock is released, because ServerList takes mdnsServersLock
                    // again while building the list it passes to handlers.
                    this.NmosServerStateChanged?.Invoke(this, this.ServerList);
                }
            }
        }

        /// <summary>
        /// Maps the configured version to the path segment passed to TryContactManual; versions
        /// other than 1.2 and 1.3 yield an empty string.
        /// </summary>
        private static string GetApiVersionString(NmosApiVersion apiVersion)
        {
            switch (apiVersion)
            {
                case NmosApiVersion.V1_2:
                    return "v1.2";
                case NmosApiVersion.V1_3:
                    return "v1.3";
                default:
                    return string.Empty;
            }
        }
    }
}

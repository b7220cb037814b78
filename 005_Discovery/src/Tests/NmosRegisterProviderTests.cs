/*
 * Unit tests for the NMOS registry server provider, covering unicast DNS-SD lookups, mDNS change
 * notifications, manual address settings and the ordering of the combined server list. GetProvider
 * builds a provider whose multicast factory and HTTP provider are substitutes, so nothing goes to
 * the network. GetEditableProvider returns a subclass that writes the two discovered-server
 * dictionaries directly. This lets the ordering tests read ServerList without running any
 * discovery.
 */
using Xunit;
using Microsoft.Extensions.Logging;
using Discovery.Nmos;
using Discovery.Interfaces;
using Discovery.NmosRegister;
using Discovery.Tests.NmosRegister;
using Discovery.NmosQueryClient;
using System.Net;
using Makaretu.Dns;
using NSubstitute;

namespace Discovery.Tests
{
    public class NmosRegisterProviderTests
    {
        /// <summary>
        /// Each test builds its own logger factory, because xUnit creates a new instance of the
        /// test class for every test, and the provider's logs go to the console.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        public NmosRegisterProviderTests()
        {
            loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        }

        [Fact]
        public async Task Test_TryDiscoverUnicastDnsSd()
        {
            var serviceName = "_nmos-servicename._tcp";
            // The canned DNS client answers for domain1.com with two server addresses. The test
            // expects the second one, on port 1, to come back first.
            var dnsClient = new MockDnsClient("domain1.com","prefix",serviceName, NmosRegisterProviderTestsData.ServerAddress1, NmosRegisterProviderTestsData.ServerAddress2, 1, 100);
            var servers = new List<string> { "domain1.com" };
            var provider = GetProvider();
            // Only domain1.com is passed as a search domain, so every result has to come from that
            // client's answers.
            var resultList = await provider.TryDiscoverUnicastDnsSd(serviceName, servers, dnsClient);
            var firstResult = resultList.FirstOrDefault();
            // The null-conditional access makes an empty result fail the assertion against a null
            // value instead of throwing.
            Assert.Equal(NmosRegisterProviderTestsData.ServerAddress2.ToString(), firstResult?.Address);
            Assert.Equal(1, firstResult?.Port);
        }

        [Fact]
        public async Task Test_TryDiscoverUnicastDnsSd_InstanceWithoutSrvRecord()
        {
            var serviceName = "_nmos-servicename._tcp";
            // The PTR answer names an instance whose SRV query comes back without answers.
            var ptrAnswer = new Message();
            // The PTR record points to an instance name built from the service name under
            // domain1.com.
            ptrAnswer.Answers.Add(new PTRRecord { DomainName = $"stale.{serviceName}.domain1.com" });
            var dnsClient = Substitute.For<IDnsClient>();
            // NSubstitute picks the reply by record type. PTR queries for any name get the answer
            // above, and SRV queries get a message with no answers.
            dnsClient.QueryAsync(Arg.Any<DomainName>(), DnsType.PTR, Arg.Any<CancellationToken>()).Returns(ptrAnswer);
            dnsClient.QueryAsync(Arg.Any<DomainName>(), DnsType.SRV, Arg.Any<CancellationToken>()).Returns(new Message());
            var provider = GetProvider();
            var resultList = await provider.TryDiscoverUnicastDnsSd(serviceName, new List<string> { "domain1.com" }, dnsClient);
            // An instance that has no SRV data is expected to add nothing, rather than a partial
            // entry or an exception.
            Assert.Empty(resultList);
        }

        [Fact]
        public void Test_TryDiscoverMdns()
        {
            var method = InternalTypes.Nmos.NmosAnnouncementMethod.Mdns;
            var address = NmosRegisterProviderTestsData.ServerAddress1.ToString();
            var port = 1;
            var apis = new List<InternalTypes.Nmos.NmosApiVersion> { InternalTypes.Nmos.NmosApiVersion.V1_2 };
            var priority = 100;
            var secure = false;
            var protocol = InternalTypes.Nmos.NmosHttpProtocol.Https;
            var registryInfo = new InternalTypes.Nmos.NmosRegistryServiceInformation(method, address, port, apis, priority, protocol, secure);
            // The record `with` expression copies every field and changes only Port. The two
            // entries share an address and differ only in port, 1 against 2.
            var registryInfo2 = registryInfo with { Port = 2 };
            var provider = GetProvider();
            var service = Substitute.For<INmosMdnsRegistryDiscoveryInstance>();
            // The provider is expected to tell the registration and query services apart by
            // ServiceName, so each substitute gets its own value.
            service.ServiceName.Returns("_nmos-register._tcp");
            var service2 = Substitute.For<INmosMdnsRegistryDiscoveryInstance>();
            service2.ServiceName.Returns("_nmos-query._tcp");
            // The register service reports port 2 and the query service reports port 1 for the
            // same address.
            provider.MdnsServerChanged(service, new List<InternalTypes.Nmos.NmosRegistryServiceInformation> { registryInfo2 });
            provider.MdnsServerChanged(service2, new List<InternalTypes.Nmos.NmosRegistryServiceInformation> { registryInfo });

            // The test expects one server entry that merges both reports. Its Registration side
            // comes from the register service and its Query side from the query service.
            var server = provider.ServerList.FirstOrDefault();
            Assert.Equal(NmosRegisterProviderTestsData.ServerAddress1.ToString(), server?.Registration?.Address);
            Assert.Equal(1, server?.Query?.Port);
            Assert.Equal(2, server?.Registration?.Port);
        }

        [Fact]
        public async void Test_TryManualSettings()
        {
            var provider = GetProvider();
            var settings = new InternalTypes.Nmos.NmosRegistryServerSettings
            {
                DiscoveryMethod = InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Manual,
                ApiVersion = InternalTypes.Nmos.NmosApiVersion.V1_2,
                ManualAddress = NmosRegisterProviderTestsData.ServerAddress1.ToString(),
                ManualRegistrationPort = 1,
                ManualQueryPort = 2,
            };
            var mockQueryService = Substitute.For<INmosQueryProvider>();
            // ReturnsForAnyArgs makes the version probe succeed with OK whatever arguments are
            // passed. The list includes v1.2, which matches the ApiVersion requested in the
            // settings.
            mockQueryService.GetAvailableNmosVersions()
                .ReturnsForAnyArgs((HttpStatusCode.OK, new List<string>()
                {
                    "v1.0/",
                    "v1.1/",
                    "v1.2/",
                    "v1.3/"
                }));

            var serverStatus = await provider.TryGetManualServerAddress(settings, mockQueryService);
            // The manual address is expected on both endpoints, with ManualRegistrationPort 1
            // going to Registration and ManualQueryPort 2 going to Query.
            Assert.Equal(NmosRegisterProviderTestsData.ServerAddress1.ToString(), serverStatus.Registration?.Address);
            Assert.Equal(1, serverStatus.Registration?.Port);
            Assert.Equal(NmosRegisterProviderTestsData.ServerAddress1.ToString(), serverStatus.Query?.Address);
            Assert.Equal(2, serverStatus.Query?.Port);

        }

        [Fact]
        public void Test_OrderServersByDiscoveryMethod()
        {
            var provider = GetEditableProvider();
            // Both servers get priority 10, so only the discovery method can decide their order.
            var dnsServer1 = NmosRegisterProviderTestsData.CreateRegistryInfo(InternalTypes.Nmos.NmosAnnouncementMethod.DnsSd, NmosRegisterProviderTestsData.ServerAddress1.ToString(), 10);
            var mdnsServer1 = NmosRegisterProviderTestsData.CreateRegistryInfo(InternalTypes.Nmos.NmosAnnouncementMethod.Mdns, NmosRegisterProviderTestsData.ServerAddress2.ToString(), 10);

            var dnsServers = new Dictionary<string, InternalTypes.Nmos.NmosRegistryServerInformation>{
                { NmosRegisterProviderTestsData.ServerAddress1.ToString(), dnsServer1 }
            };
            var mdnsServers = new Dictionary<string, InternalTypes.Nmos.NmosRegistryServerInformation>{
                { NmosRegisterProviderTestsData.ServerAddress2.ToString(), mdnsServer1 }
            };
            provider.SetDiscoveredServers(dnsServers, mdnsServers);
            var resultList = new List<InternalTypes.Nmos.NmosRegistryServerInformation>
            {
                dnsServer1, mdnsServer1
            };
            // Assert.Equal compares the sequences element by element, so the DNS-SD entry has to
            // come before the mDNS entry.
            Assert.Equal(resultList, provider.ServerList);

        }

        [Fact]
        public void Test_OrderServersByPriority()
        {
            var provider = GetEditableProvider();
            var dnsServer1 = NmosRegisterProviderTestsData.CreateRegistryInfo(InternalTypes.Nmos.NmosAnnouncementMethod.DnsSd, NmosRegisterProviderTestsData.ServerAddress1.ToString(), 10);
            var dnsServer2 = NmosRegisterProviderTestsData.CreateRegistryInfo(InternalTypes.Nmos.NmosAnnouncementMethod.DnsSd, NmosRegisterProviderTestsData.ServerAddress2.ToString(), 20);
            var dnsServer3 = NmosRegisterProviderTestsData.CreateRegistryInfo(InternalTypes.Nmos.NmosAnnouncementMethod.DnsSd, NmosRegisterProviderTestsData.ServerAddress3.ToString(), 40);
            // The entries are inserted with priorities 20, 40 and 10. This keeps insertion order
            // from matching the expected order by chance.
            var dnsServers = new Dictionary<string, InternalTypes.Nmos.NmosRegistryServerInformation>{
                { NmosRegisterProviderTestsData.ServerAddress2.ToString(), dnsServer2 },
                { NmosRegisterProviderTestsData.ServerAddress3.ToString(), dnsServer3 },
                { NmosRegisterProviderTestsData.ServerAddress1.ToString(), dnsServer1 }
            };

            var mdnsServers = new Dictionary<string, InternalTypes.Nmos.NmosRegistryServerInformation>();
            provider.SetDiscoveredServers(dnsServers, mdnsServers);
            var resultList = new List<InternalTypes.Nmos.NmosRegistryServerInformation>
            {
                dnsServer1, dnsServer2, dnsServer3
            };
            // The expected order of 10, 20, 40 means lower priority values come first.
            Assert.Equal(resultList, provider.ServerList);

        }

        NmosRegistryServerProvider GetProvider()
        {
            var fauxMulticastService = Substitute.For<Discovery.MulticastDns.Interfaces.IMulticastService>();
            var fauxMdnsFactory = Substitute.For<Discovery.MulticastDns.Interfaces.IMulticastServiceFactory>();
            // The null argument only satisfies the call syntax. ReturnsForAnyArgs makes the
            // factory hand out the same fake multicast service whatever it is asked for.
            fauxMdnsFactory.CreateInstance(null)
                .ReturnsForAnyArgs(fauxMulticastService);

            var fauxHttpProvider = Substitute.For<IHttpClientProvider>();
            // This provider is the real type. Tests that use it fill its state only through its
            // public discovery and notification methods.
            return new NmosRegistryServerProvider(loggerFactory.CreateLogger<NmosRegistryServerProvider>(), fauxMdnsFactory, fauxHttpProvider, true);
        }

        NmosRegistryServerProviderTestable GetEditableProvider()
        {
            var fauxMulticastService = Substitute.For<Discovery.MulticastDns.Interfaces.IMulticastService>();
            var fauxMdnsFactory = Substitute.For<Discovery.MulticastDns.Interfaces.IMulticastServiceFactory>();
            fauxMdnsFactory.CreateInstance(null)
                .ReturnsForAnyArgs(fauxMulticastService);
            var fauxHttpProvider = Substitute.For<IHttpClientProvider>();
            // The editable variant is used only by the ordering tests, which need to set
            // discovered servers without any DNS or mDNS traffic.
            return new NmosRegistryServerProviderTestable(loggerFactory.CreateLogger<NmosRegistryServerProvider>(), fauxMdnsFactory, fauxHttpProvider);
        }

        /// <summary>
        /// Used to allow fake mdns server data to be injected into the provider
        /// </summary>
        private class NmosRegistryServerProviderTestable : NmosRegistryServerProvider
        {
            /// <summary>
            /// The constructor passes true as the final base argument, the same value GetProvider
            /// uses, so both kinds of provider are built alike.
            /// </summary>
            public NmosRegistryServerProviderTestable(ILogger<NmosRegistryServerProvider> logger, Discovery.MulticastDns.Interfaces.IMulticastServiceFactory mdnsFactory, IHttpClientProvider httpProvider) : base(logger, mdnsFactory, httpProvider, true)
            {
            }

            /// <summary>
            /// Both dictionaries are replaced as a whole, not merged, and are keyed by address
            /// string. ServerList is read right after this call, so the tests expect it to reflect
            /// these dictionaries.
            /// </summary>
            public void SetDiscoveredServers(Dictionary<string, InternalTypes.Nmos.NmosRegistryServerInformation> dnsSdServers, Dictionary<string, InternalTypes.Nmos.NmosRegistryServerInformation> mdnsServers)
            {
                DnsSdDiscoveredServers = dnsSdServers;
                MdnsDiscoveredServers = mdnsServers;
            }
        }
    }


}

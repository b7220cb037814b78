/*
 * Builds five substitute network interfaces with different address, gateway, MTU and link-state
 * setups, runs them through a test subclass of the network status manager, and checks each parsed
 * interface status against expected test data. The first test parses the interfaces and writes the
 * result straight into the manager's base state. The second initializes the manager, wraps the
 * same parsed result in a change entry and sends it through the manager's priority queue before
 * reading statuses back by name. Both tests compare with a field-by-field comparer, and the
 * interface order built in the helper decides which expected data set each position is checked
 * against.
 */
namespace AppService.Network.Tests
{
    using AppService.Managers;
    using ConvertIP;
    using FrameworkExt;
    using InternalTypes.Device;
    using InternalTypes.Network;
    using Microsoft.Extensions.Logging;
    using NSubstitute;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading.Tasks;
    using Xunit;

    public class NetworkStatusTests
    {
        #region Test Objects

        /// <summary>
        /// Shared by every manager this test instance builds; xUnit creates a new class instance
        /// per test, so each test gets its own factory.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// Status objects are compared with this comparer instead of default equality, so only the
        /// listed fields decide a match.
        /// </summary>
        private readonly EthernetInterfaceStatusComparer ethernetInterfaceStatusComparer = new EthernetInterfaceStatusComparer();

        public NetworkStatusTests()
        {
            // Console logging lets manager output show up in the test run's output.
            this.loggerFactory = LoggerFactory.Create(builder =>
            {
                builder.AddConsole();
            });
        }

        #endregion

        #region Tests

        [Fact]
        public void NetworkInterfaces_IsCorrectlyParsed()
        {
            // The manager is not initialized here because this test never goes through the entry
            // queue; it only calls the parsing method directly.
            var monitor = CreateManager();

            var networkInterfaceList = CreateTestInterfaces();
            // The host name is the only global property stubbed; any other member returns
            // NSubstitute's default value.
            IPGlobalProperties globalProperties = Substitute.For<IPGlobalProperties>();
            globalProperties.HostName.Returns("testhost");

            // Stores the parsed statuses in the manager's base object directly, skipping the
            // queued change path used by the other test.
            monitor.TestPopulateNetworkStatusWithMonitoringInterfaces(networkInterfaceList, globalProperties);

            // Indexing by position assumes the statuses come back in the order the interfaces were
            // supplied, eth1 through eth5.
            var collectedValues = monitor.GetStatus().Values.ToList();

            Assert.Equal(NetworkStatusTestData.DataSet1.ExpectedStatus, collectedValues[0], this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet2.ExpectedStatus, collectedValues[1], this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet3.ExpectedStatus, collectedValues[2], this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet4.ExpectedStatus, collectedValues[3], this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet5.ExpectedStatus, collectedValues[4], this.ethernetInterfaceStatusComparer);
        } // Method(s): End.

        [Fact]
        public async void NetworkUpdates_CorrectlyPopulatesDatastore()
        {
            var manager = CreateManager();
            // Initialization runs before the entry is enqueued, because this test exercises the
            // manager's queued processing instead of writing its state directly.
            await manager.InitializeManagerAsync();

            var networkInterfaceList = CreateTestInterfaces();
            IPGlobalProperties ipGlobalProperties = Substitute.For<IPGlobalProperties>();
            ipGlobalProperties.HostName.Returns("testhost");

            // The status dictionary comes from the same parsing step as the first test, is wrapped
            // in a change entry, and is enqueued at NetworkChange priority; awaiting the returned
            // task waits for that entry to be handled.
            var operationOutcome = await manager.TestProcessConsumption(
                NetworkStatusManagerTestable.GetNetworkChangedEventWithNetworkStatus(manager.BuildNetworkStatusWithMonitoringInterfaces(networkInterfaceList, ipGlobalProperties)));

            // Statuses are looked up by interface name, so this test does not depend on dictionary
            // order the way the first one does.
            manager.TryGetInterfaceStatus("eth1", out EthernetInterfaceStatus eth1);
            manager.TryGetInterfaceStatus("eth2", out EthernetInterfaceStatus eth2);
            manager.TryGetInterfaceStatus("eth3", out EthernetInterfaceStatus eth3);
            manager.TryGetInterfaceStatus("eth4", out EthernetInterfaceStatus eth4);
            manager.TryGetInterfaceStatus("eth5", out EthernetInterfaceStatus eth5);

            // A missing interface is replaced by a default-constructed status, so the assertion
            // compares against an empty status instead of null.
            Assert.Equal(NetworkStatusTestData.DataSet1.ExpectedStatus, eth1 ?? new EthernetInterfaceStatus(), this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet2.ExpectedStatus, eth2 ?? new EthernetInterfaceStatus(), this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet3.ExpectedStatus, eth3 ?? new EthernetInterfaceStatus(), this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet4.ExpectedStatus, eth4 ?? new EthernetInterfaceStatus(), this.ethernetInterfaceStatusComparer);
            Assert.Equal(NetworkStatusTestData.DataSet5.ExpectedStatus, eth5 ?? new EthernetInterfaceStatus(), this.ethernetInterfaceStatusComparer);
        } // Method(s): End.

        #endregion

        #region Test support methods

        /// <summary>
        /// Returns a set of NetworkInterface objects for consumption with <see cref="NetworkStatusManager.PopulateMonitoringInterfaces"/>.
        /// </summary>
        private static NetworkInterface[] CreateTestInterfaces()
        {
            // Test set of five interfaces with different configurations.
            var eth1 = Substitute.For<NetworkInterface>();
            // eth1 is the dual-stack case: four unicast addresses, one gateway and an MTU of 1380.
            eth1.Supports(NetworkInterfaceComponent.IPv4).Returns(true);
            eth1.Supports(NetworkInterfaceComponent.IPv6).Returns(true);
            eth1.Id.Returns("eth1");
            eth1.Name.Returns("eth1");
            eth1.GetPhysicalAddress().Returns(NetworkStatusTestData.DataSet1.InterfacePhysicalAddress);
            eth1.Speed.Returns(1000L); // Note: link speed only determined by LinkSpeedParser.TryGetLinkSpeedFromEthtool.
            eth1.OperationalStatus.Returns(OperationalStatus.Up);
            // NSubstitute's recursive substitutes hand back the same IP properties object on later
            // calls, so this MTU stub is what the manager reads.
            eth1.GetIPProperties().GetIPv4Properties().Mtu.Returns(1380);
            var eth1_addr_1 = Substitute.For<UnicastIPAddressInformation>();
            // The IPv4 address is described by its mask, while the other addresses on this
            // interface are described by prefix length.
            eth1_addr_1.Address.Returns(NetworkStatusTestData.DataSet1.Addr1Address);
            eth1_addr_1.IPv4Mask.Returns(NetworkStatusTestData.DataSet1.Addr1Netmask);
            var eth1_addr_2 = Substitute.For<UnicastIPAddressInformation>(); // Indicates IPv6 link-local on non-Mobiveil interface.
            eth1_addr_2.Address.Returns(NetworkStatusTestData.DataSet1.Addr2Address);
            eth1_addr_2.PrefixLength.Returns(64);
            var eth1_addr_3 = Substitute.For<UnicastIPAddressInformation>(); // Indicates IPv4 on Mobiveil interface.
            eth1_addr_3.Address.Returns(NetworkStatusTestData.DataSet1.Addr3Address);
            eth1_addr_3.PrefixLength.Returns(32);
            var eth1_addr_4 = Substitute.For<UnicastIPAddressInformation>(); // Indicates IPv6 link-local on Mobiveil interface.
            eth1_addr_4.Address.Returns(NetworkStatusTestData.DataSet1.Addr4Address);
            eth1_addr_4.PrefixLength.Returns(64);
            var eth1_gateway_1 = Substitute.For<GatewayIPAddressInformation>();
            eth1_gateway_1.Address.Returns(NetworkStatusTestData.DataSet1.Gateway1Address);
            // The enumerators are stubbed instead of the collections themselves, so a foreach over
            // UnicastAddresses or GatewayAddresses yields exactly these items.
            eth1.GetIPProperties().UnicastAddresses.GetEnumerator().Returns(new List<UnicastIPAddressInformation>() { eth1_addr_1, eth1_addr_2, eth1_addr_3, eth1_addr_4 }.GetEnumerator());
            eth1.GetIPProperties().GatewayAddresses.GetEnumerator().Returns(new List<GatewayIPAddressInformation>() { eth1_gateway_1 }.GetEnumerator());

            // eth2 is IPv4-only: one address with a netmask, one gateway and an MTU of 1440.
            var eth2 = Substitute.For<NetworkInterface>();
            eth2.Supports(NetworkInterfaceComponent.IPv4).Returns(true);
            eth2.Supports(NetworkInterfaceComponent.IPv6).Returns(false);
            eth2.Id.Returns("eth2");
            eth2.Name.Returns("eth2");
            eth2.GetPhysicalAddress().Returns(NetworkStatusTestData.DataSet2.InterfacePhysicalAddress);
            eth2.Speed.Returns(1000L); // Note: link speed only determined by LinkSpeedParser.TryGetLinkSpeedFromEthtool.
            eth2.OperationalStatus.Returns(OperationalStatus.Up);
            eth2.GetIPProperties().GetIPv4Properties().Mtu.Returns(1440);
            var eth2_addr_1 = Substitute.For<UnicastIPAddressInformation>();
            eth2_addr_1.Address.Returns(NetworkStatusTestData.DataSet2.Addr1Address);
            eth2_addr_1.IPv4Mask.Returns(NetworkStatusTestData.DataSet2.Addr1Netmask);
            var eth2_gateway_1 = Substitute.For<GatewayIPAddressInformation>();
            eth2_gateway_1.Address.Returns(NetworkStatusTestData.DataSet2.Gateway1Address);
            eth2.GetIPProperties().UnicastAddresses.GetEnumerator().Returns(new List<UnicastIPAddressInformation>() { eth2_addr_1 }.GetEnumerator());
            eth2.GetIPProperties().GatewayAddresses.GetEnumerator().Returns(new List<GatewayIPAddressInformation>() { eth2_gateway_1 }.GetEnumerator());

            // eth3 is IPv6-only: two addresses with 64-bit prefixes, no gateway and an MTU of
            // 1400.
            var eth3 = Substitute.For<NetworkInterface>();
            eth3.Supports(NetworkInterfaceComponent.IPv4).Returns(false);
            eth3.Supports(NetworkInterfaceComponent.IPv6).Returns(true);
            eth3.Id.Returns("eth3");
            eth3.Name.Returns("eth3");
            eth3.GetPhysicalAddress().Returns(NetworkStatusTestData.DataSet3.InterfacePhysicalAddress);
            eth3.Speed.Returns(1000L); // Note: link speed only determined by LinkSpeedParser.TryGetLinkSpeedFromEthtool.
            eth3.OperationalStatus.Returns(OperationalStatus.Up);
            eth3.GetIPProperties().GetIPv4Properties().Mtu.Returns(1400);
            var eth3_addr_1 = Substitute.For<UnicastIPAddressInformation>();
            // Both IPv6 addresses use prefix length 64, and the comparer checks prefix lengths
            // separately from addresses.
            eth3_addr_1.Address.Returns(NetworkStatusTestData.DataSet3.Addr1Address);
            eth3_addr_1.PrefixLength.Returns(64);
            var eth3_addr_2 = Substitute.For<UnicastIPAddressInformation>();
            eth3_addr_2.Address.Returns(NetworkStatusTestData.DataSet3.Addr2Address);
            eth3_addr_2.PrefixLength.Returns(64);
            eth3.GetIPProperties().UnicastAddresses.GetEnumerator().Returns(new List<UnicastIPAddressInformation>() { eth3_addr_1, eth3_addr_2 }.GetEnumerator());
            eth3.GetIPProperties().GatewayAddresses.GetEnumerator().Returns(new List<GatewayIPAddressInformation>().GetEnumerator()); // We intentionally omit the GatewayIpInformation because the interface supports IPv6 only (and therefore is not a "Gateway")

            // eth4 is reported Down and has no unicast or gateway enumerators stubbed, so it
            // exercises parsing of an interface with nothing configured apart from its MTU.
            var eth4 = Substitute.For<NetworkInterface>();
            eth4.Supports(NetworkInterfaceComponent.IPv4).Returns(true);
            eth4.Supports(NetworkInterfaceComponent.IPv6).Returns(true);
            eth4.Id.Returns("eth4");
            eth4.Name.Returns("eth4");
            eth4.GetPhysicalAddress().Returns(NetworkStatusTestData.DataSet4.InterfacePhysicalAddress);
            eth4.Speed.Returns(1000L); // Note: link speed only determined by LinkSpeedParser.TryGetLinkSpeedFromEthtool.
            // Down is the only non-Up operational status in the set, so DataSet4 is the case that
            // checks link-state handling.
            eth4.OperationalStatus.Returns(OperationalStatus.Down);
            eth4.GetIPProperties().GetIPv4Properties().Mtu.Returns(1400);

            // eth5 has a single IPv4 address, no gateway, an MTU of 1440 and the only 10000 speed
            // in the set.
            var eth5 = Substitute.For<NetworkInterface>();
            eth5.Supports(NetworkInterfaceComponent.IPv4).Returns(true);
            eth5.Supports(NetworkInterfaceComponent.IPv6).Returns(true);
            eth5.Id.Returns("eth5");
            eth5.Name.Returns("eth5");
            eth5.GetPhysicalAddress().Returns(NetworkStatusTestData.DataSet5.InterfacePhysicalAddress);
            eth5.Speed.Returns(10000L); // Note: link speed only determined by LinkSpeedParser.TryGetLinkSpeedFromEthtool.
            eth5.OperationalStatus.Returns(OperationalStatus.Up);
            eth5.GetIPProperties().GetIPv4Properties().Mtu.Returns(1440);
            var eth5_addr_1 = Substitute.For<UnicastIPAddressInformation>();
            eth5_addr_1.Address.Returns(NetworkStatusTestData.DataSet5.Addr1Address);
            eth5_addr_1.IPv4Mask.Returns(NetworkStatusTestData.DataSet5.Addr1Netmask);
            eth5.GetIPProperties().UnicastAddresses.GetEnumerator().Returns(new List<UnicastIPAddressInformation>() { eth5_addr_1 }.GetEnumerator());
            eth5.GetIPProperties().GatewayAddresses.GetEnumerator().Returns(new List<GatewayIPAddressInformation>().GetEnumerator()); // We intentionally omit the GatewayIpInformation because the interface has no gateways.

            // This order must match DataSet1 to DataSet5, because the first test compares statuses
            // by position.
            return new[] { eth1, eth2, eth3, eth4, eth5 };
        } // Method(s): End.

        /// <summary>
        /// Creates a manager whose four dependencies are all substitutes: link speed parser,
        /// ConvertIP client and status provider, plus the shared logger factory.
        /// </summary>
        private NetworkStatusManagerTestable CreateManager()
        {
            // ILinkSpeedParser.
            var linkSpeedParser = Substitute.For<ILinkSpeedParser>();

            // ethtool fall-back speed tests; standard ethernet devices are queried with ethtool.
            linkSpeedParser.TryGetLinkSpeedFromEthTool("eth1", out Arg.Any<int?>()).Returns(x =>
                {
                    // Index 1 is the out argument of TryGetLinkSpeedFromEthTool; the stub writes
                    // 1000 into it and reports success for eth1.
                    x[1] = 1000;
                    return true;
                });

            linkSpeedParser.TryGetLinkSpeedFromEthTool("eth2", out Arg.Any<int?>()).Returns(x =>
            {
                // eth2 gets the same 1000 speed and success result as eth1.
                x[1] = 1000;
                return true;
            });

            linkSpeedParser.TryGetLinkSpeedFromEthTool("eth3", out Arg.Any<int?>()).Returns(x =>
            {
                // eth3 gets a 1000 speed; its Speed stub is also 1000, so the two sources agree.
                x[1] = 1000;
                return true;
            });

            linkSpeedParser.TryGetLinkSpeedFromEthTool("eth4", out Arg.Any<int?>()).Returns(x =>
            {
                // eth4 still reports a 1000 speed even though the interface is Down.
                x[1] = 1000;
                return true;
            });

            linkSpeedParser.TryGetLinkSpeedFromEthTool("eth5", out Arg.Any<int?>()).Returns(x =>
            {
                // eth5 gets 10000, matching its Speed stub, so its expected status uses the higher
                // link speed.
                x[1] = 10000;
                return true;
            });

            // IConvertIP.
            var convertIPSubstitute = Substitute.For<IConvertIP>();
            // Only eth1 and eth2 have ConvertIP configurations here, converted from the settings
            // test data, together with an empty PtpStatus; the list is cast to IList so the tuple
            // matches the substitute's return type.
            convertIPSubstitute.GetNetworkAndPtpStatus().Returns(((IList<ConvertIP.Types.NetworkInterface>)new List<ConvertIP.Types.NetworkInterface>() { NetworkSettingsTestData.Eth1Config.ToCipDto("eth1"), NetworkSettingsTestData.Eth2Config.ToCipDto("eth2") }, new ConvertIP.Types.PtpStatus()));

            // IR5StatusProvider.
            var eventSourceSubstitute = Substitute.For<IR5StatusProvider>();
            // Hardware-detected speeds are keyed by integer index: 0 maps to 1000, and 1 and 2 map
            // to 10000.
            eventSourceSubstitute.SfpHardwareDetectedSpeeds.Returns(new Dictionary<int, int>() { { 0, 1000 }, { 1, 10000 }, { 2, 10000 } });

            // NetworkStatusManager.
            return new NetworkStatusManagerTestable(this.loggerFactory, convertIPSubstitute, eventSourceSubstitute, linkSpeedParser);
        }

        #endregion

        #region Test Support Classes

        /// <summary>
        /// Specialized <see cref="NetworkStatusManager"/> for testing purposes that allows for constructing LPC entries and calling
        /// methods in the right sequence necessary for the tests.
        /// </summary>
        private class NetworkStatusManagerTestable : NetworkStatusManager
        {
            /// <summary>
            /// Passes the substitutes straight to the base manager with no extra setup.
            /// </summary>
            public NetworkStatusManagerTestable(ILoggerFactory loggerFactory, IConvertIP convertIP, IR5StatusProvider eventSource, ILinkSpeedParser linkSpeedParser) :
                base(loggerFactory, convertIP, eventSource, linkSpeedParser)
            {
                // empty
            }

            public static object GetNewNetworkChangedEvent() => new NetworkStatusChangeEntry();

            /// <summary>
            /// Returns object, so the caller has to cast before enqueueing; the parsed status
            /// dictionary rides inside the change entry.
            /// </summary>
            public static object GetNetworkChangedEventWithNetworkStatus(Dictionary<string, EthernetInterfaceStatus> networkStatus) => new NetworkStatusChangeEntry() { NetworkStatus = networkStatus };

            /// <summary>
            /// Copies the current statuses into a new dictionary, so the test holds a snapshot that
            /// later changes to the base object won't affect.
            /// </summary>
            internal Dictionary<string, EthernetInterfaceStatus> GetStatus() => new Dictionary<string, EthernetInterfaceStatus>(this.BaseObject.NetworkInterfacesStatuses);

            /// <summary>
            /// The cast fails at run time for any entry that isn't a
            /// ManagerEntry&lt;OperationOutcome&gt;; the returned task completes with the outcome
            /// of processing the entry.
            /// </summary>
            internal Task<OperationOutcome> TestProcessConsumption(object entry) => this.EnqueueItem((ManagerEntry<OperationOutcome>)entry, NetworkStatusPriority.NetworkChange);

            /// <summary>
            /// The with-expression builds a copy of the base record with only the status dictionary
            /// replaced, and assigns that copy back to BaseObject.
            /// </summary>
            internal void TestPopulateNetworkStatusWithMonitoringInterfaces(
                NetworkInterface[] availableInterfaces,
                IPGlobalProperties globalProperties) =>
                this.BaseObject = this.BaseObject with
                {
                    NetworkInterfacesStatuses = new ReadOnlyDictionary<string, EthernetInterfaceStatus>(this.PopulateMonitoringInterfaces(availableInterfaces, globalProperties))
                };

            /// <summary>
            /// Runs the same parsing as the method above but returns the result without storing it,
            /// so the queued test can feed it through an entry.
            /// </summary>
            internal Dictionary<string, EthernetInterfaceStatus> BuildNetworkStatusWithMonitoringInterfaces(
                NetworkInterface[] availableInterfaces,
                IPGlobalProperties globalProperties)
            => this.PopulateMonitoringInterfaces(availableInterfaces, globalProperties);
        } // Class: End.

        /// <summary>
        /// Helper comparer to determine equality among test cases.
        /// </summary>
        private class EthernetInterfaceStatusComparer : IEqualityComparer<EthernetInterfaceStatus>
        {
            /// <summary>
            /// Two nulls are equal, a single null never matches, and otherwise the listed fields
            /// are compared one by one.
            /// </summary>
            public bool Equals(EthernetInterfaceStatus? x, EthernetInterfaceStatus? y)
            {
                // Covers both null.
                if (x == null && y == null)
                {
                    return true;
                }

                if (x is null || y is null)
                {
                    return false;
                }

                // IPv4 addresses are compared by address and netmask when both sides have one;
                // otherwise the plain == check passes when both are null. For example, an expected
                // status with no IPv4 address matches an actual status with none. IPv6 addresses
                // and prefix lengths are compared as two separate sequences.
                return
                    x.OperationalStatus == y.OperationalStatus &&
                    x.IpConfig == y.IpConfig &&
                    x.InterfaceID == y.InterfaceID &&
                    x.LinkSpeed == y.LinkSpeed &&
                    x.PhysicalAddress == y.PhysicalAddress &&

                    // IPv4Address is optional.
                     (x.IPv4Address != null && y.IPv4Address != null ? x.IPv4Address.Address == y.IPv4Address.Address && x.IPv4Address.NetMask == y.IPv4Address.NetMask : x.IPv4Address == y.IPv4Address) &&
                    x.IPv6Addresses.Select(a => a.Address).ContentEqual(y.IPv6Addresses.Select(a => a.Address)) &&
                    x.IPv6Addresses.Select(a => a.PrefixLength).ContentEqual(y.IPv6Addresses.Select(a => a.PrefixLength)) &&
                    x.Ipv4Gateway == y.Ipv4Gateway &&
                    x.Ipv6Gateway == y.Ipv6Gateway &&
                    x.MTU == y.MTU;
            } // Method: End.

            public int GetHashCode([DisallowNull] EthernetInterfaceStatus obj) => obj.GetHashCode();
        } // Class: End.

        #endregion
    } // Class: End.
} // Namespace: End.

using System.Net;
using System.Net.NetworkInformation;
using FrameworkExt;
using InternalTypes.Network;

namespace AppService.Network
{
    /// <summary>
    /// Contains test data for getting network interface status.
    /// </summary>
    public static class NetworkStatusTestData
    {
        /// <summary>
        /// The expected hostname.
        /// </summary>
        public const string Hostname = "testhost";

        /// <summary>
        /// The first dataset.
        /// </summary>
        public static class DataSet1
        {
            /// <summary>
            /// The name of the interface.
            /// </summary>
            public const string InterfaceName = "eth1";

            /// <summary>
            /// The identifier of the interface.
            /// </summary>
            public const string InterfaceId = "eth1";

            /// <summary>
            /// The first address.
            /// </summary>
            public static readonly IPAddress Addr1Address = new IPAddress(new byte[] { 192, 154, 168, 222 });

            /// <summary>
            /// The first netmask.
            /// </summary>
            public static readonly IPAddress Addr1Netmask = new IPAddress(new byte[] { 255, 255, 255, 1 });

            /// <summary>
            /// The first gateway address.
            /// </summary>
            public static readonly IPAddress Gateway1Address = new IPAddress(new byte[] { 192, 154, 1, 1 });

            /// <summary>
            /// Whether the interface supports IPv4.
            /// </summary>
            public const bool SupportsIPv4 = true;

            /// <summary>
            /// The physical address of the interface.
            /// </summary>
            public static readonly PhysicalAddress InterfacePhysicalAddress = new PhysicalAddress(new byte[] { 1, 1, 1, 1, 1, 1 });

            /// <summary>
            /// Whether the interface supports IPv6.
            /// </summary>
            public const bool SupportsIPv6 = true;

            /// <summary>
            /// The second address.
            /// </summary>
            public static readonly IPAddress Addr2Address = new IPAddress(new byte[] { 192, 154, 168, 222, 192, 154, 168, 222, 192, 154, 168, 222, 192, 154, 168, 222 });

            /// <summary>
            /// The prefix length for the second address.
            /// </summary>
            public const int Addr2PrefixLength = 64;

            /// <summary>
            /// The third address.
            /// </summary>
            public static readonly IPAddress Addr3Address = new IPAddress(new byte[] { 17, 16, 15, 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 });

            /// <summary>
            /// The prefix length for the third address.
            /// </summary>
            public const int Addr3PrefixLength = 32;

            /// <summary>
            /// The fourth address.
            /// </summary>
            public static readonly IPAddress Addr4Address = new IPAddress(new byte[] { 254, 128, 0, 0, 0, 0, 0, 0, 192, 154, 168, 222, 192, 154, 168, 222 });

            /// <summary>
            /// The prefix length for the fourth address.
            /// </summary>
            public const int Addr4PrefixLength = 64;

            /// <summary>
            /// The link speed.
            /// </summary>
            public const long LinkSpeed = 1000;

            /// <summary>
            /// The Maximum-Transmittable Unit.
            /// </summary>
            public const int Mtu = 1380;

            /// <summary>
            /// The operational state of the interface.
            /// </summary>
            public const OperationalStatus InterfaceOperationalStatus = OperationalStatus.Up;

            /// <summary>
            /// The expected status.
            /// </summary>
            public static readonly EthernetInterfaceStatus ExpectedStatus = new EthernetInterfaceStatus()
            {
                Name = InterfaceName,
                InterfaceID = InterfaceId,
                PhysicalAddress = InterfacePhysicalAddress.ToFormattedString(),
                LinkSpeed = LinkSpeed.ToString(),
                OperationalStatus = OperationalStatus.Up,
                MTU = Mtu,
                IpConfig = IpConfiguration.Both,
                IPv4Address = new IPv4Address()
                {
                    Address = Addr1Address.ToString(),
                    NetMask = Addr1Netmask.ToString()
                },
                IPv6Addresses = new System.Collections.Generic.List<IPv6Address>()
                {
                    new IPv6Address()
                    {
                        // The expected string comes from IPAddress.ToString rather than a
                        // hand-written literal, so it always uses the framework's IPv6 text form
                        // for these 16 bytes. Editing the byte array above updates the expectation
                        // too. Each expected entry pairs an address with the prefix length of the
                        // same number (Addr2 with 64, Addr3 with 32, Addr4 with 64), so keep those
                        // pairs together when adding or reordering entries. This list holds only
                        // the three 16-byte addresses. The 4-byte Addr1Address is reported
                        // separately under IPv4Address with its netmask.
                        Address = Addr2Address.ToString(),
                        PrefixLength = Addr2PrefixLength
                    },
                    new IPv6Address()
                    {
                        Address = Addr3Address.ToString(),
                        PrefixLength = Addr3PrefixLength
                    },
                    new IPv6Address()
                    {
                        Address = Addr4Address.ToString(),
                        PrefixLength = Addr4PrefixLength
                    },
                },
                Ipv4Gateway = Gateway1Address.ToString(),
                Hostname = Hostname,
            };
        }

        /// <summary>
        /// The second dataset.
        /// </summary>
        public static class DataSet2
        {
            /// <summary>
            /// The name of the interface.
            /// </summary>
            public const string InterfaceName = "eth2";

            /// <summary>
            /// The identifier of the interface.
            /// </summary>
            public const string InterfaceId = "eth2";

            /// <summary>
            /// The first address.
            /// </summary>
            public static readonly IPAddress Addr1Address = new IPAddress(new byte[] { 192, 154, 168, 199 });

            /// <summary>
            /// The first netmask.
            /// </summary>
            public static readonly IPAddress Addr1Netmask = new IPAddress(new byte[] { 255, 255, 255, 1 });

            /// <summary>
            /// The first gateway address.
            /// </summary>
            public static readonly IPAddress Gateway1Address = new IPAddress(new byte[] { 192, 154, 1, 1 });

            /// <summary>
            /// Whether the interface supports IPv4.
            /// </summary>
            public const bool SupportsIPv4 = true;

            /// <summary>
            /// The physical address of the interface.
            /// </summary>
            public static readonly PhysicalAddress InterfacePhysicalAddress = new PhysicalAddress(new byte[] { 2, 2, 2, 2, 2, 2 });

            /// <summary>
            /// Whether the interface supports IPv6.
            /// </summary>
            public const bool SupportsIPv6 = false;

            /// <summary>
            /// The link speed.
            /// </summary>
            public const long LinkSpeed = 1000;

            /// <summary>
            /// The Maximum-Transmittable Unit.
            /// </summary>
            public const int Mtu = 1440;

            /// <summary>
            /// The operational state of the interface.
            /// </summary>
            public const OperationalStatus InterfaceOperationalStatus = OperationalStatus.Up;

            /// <summary>
            /// The expected status.
            /// </summary>
            public static readonly EthernetInterfaceStatus ExpectedStatus = new EthernetInterfaceStatus()
            {
                Name = InterfaceName,
                InterfaceID = InterfaceId,
                PhysicalAddress = InterfacePhysicalAddress.ToFormattedString(),
                LinkSpeed = LinkSpeed.ToString(),
                OperationalStatus = OperationalStatus.Up,
                MTU = Mtu,
                IpConfig = IpConfiguration.IPv4,
                IPv4Address = new IPv4Address()
                {
                    Address = Addr1Address.ToString(),
                    NetMask = Addr1Netmask.ToString()
                },
                Ipv4Gateway = Gateway1Address.ToString(),
                Hostname = Hostname
            };
        }

        /// <summary>
        /// The third data set.
        /// </summary>
        public static class DataSet3
        {
            /// <summary>
            /// The name of the interface.
            /// </summary>
            public const string InterfaceName = "eth3";

            /// <summary>
            /// The identifier of the interface.
            /// </summary>
            public const string IntefaceId = "eth3";

            /// <summary>
            /// Whether the interface supports IPv4.
            /// </summary>
            public const bool SupportsIPv4 = false;

            /// <summary>
            /// The physical address of the interface.
            /// </summary>
            public static readonly PhysicalAddress InterfacePhysicalAddress = new PhysicalAddress(new byte[] { 3, 3, 3, 3, 3, 3 });

            /// <summary>
            /// Whether the interface supports IPv6.
            /// </summary>
            public const bool SupportsIPv6 = true;

            /// <summary>
            /// The first address.
            /// </summary>
            public static readonly IPAddress Addr1Address = new IPAddress(new byte[] { 254, 128, 0, 0, 0, 0, 0, 0, 100, 100, 100, 100, 100, 100, 100, 100 });

            /// <summary>
            /// The prefix length for the first address.
            /// </summary>
            public const int Addr1PrefixLength = 64;

            /// <summary>
            /// The second address.
            /// </summary>
            public static readonly IPAddress Addr2Address = new IPAddress(new byte[] { 100, 100, 100, 100, 100, 100, 100, 100, 200, 200, 200, 200, 200, 200, 200, 200 });

            /// <summary>
            /// The prefix length for the second address.
            /// </summary>
            public const int Addr2PrefixLength = 64;

            /// <summary>
            /// The link speed.
            /// </summary>
            public const long LinkSpeed = 1000;

            /// <summary>
            /// The Maximum-Transmittable Unit.
            /// </summary>
            public const int Mtu = 1400;

            /// <summary>
            /// The operational state of the interface.
            /// </summary>
            public const OperationalStatus InterfaceOperationalStatus = OperationalStatus.Up;

            /// <summary>
            /// The expected status.
            /// </summary>
            public static readonly EthernetInterfaceStatus ExpectedStatus = new EthernetInterfaceStatus()
            {
                Name = InterfaceName,
                InterfaceID = IntefaceId,
                PhysicalAddress = InterfacePhysicalAddress.ToFormattedString(),
                LinkSpeed = LinkSpeed.ToString(),
                OperationalStatus = OperationalStatus.Up,
                MTU = Mtu,
                IpConfig = IpConfiguration.IPv6,
                IPv6Addresses = new System.Collections.Generic.List<IPv6Address>()
                {
                    new IPv6Address()
                    {
                        // This interface is IPv6-only, so the expected status sets only
                        // IPv6Addresses. IPv4Address and Ipv4Gateway are left at their defaults,
                        // matching SupportsIPv4 being false and no IPv4 address or gateway being
                        // defined in this data set. Both entries use prefix length 64, and their
                        // text again comes from IPAddress.ToString, so it follows the framework's
                        // IPv6 formatting.
                        Address = Addr1Address.ToString(),
                        PrefixLength = Addr1PrefixLength
                    },
                    new IPv6Address()
                    {
                        Address = Addr2Address.ToString(),
                        PrefixLength = Addr2PrefixLength
                    },
                },
                Hostname = Hostname
            };
        }

        /// <summary>
        /// Tests with no addresses and a down state
        /// </summary>
        public static class DataSet4
        {
            /// <summary>
            /// The name of the interface.
            /// </summary>
            public const string InterfaceName = "eth4";

            /// <summary>
            /// The identifier of the interface.
            /// </summary>
            public const string InterfaceId = "eth4";

            /// <summary>
            /// Whether the interface supports IPv4.
            /// </summary>
            public const bool SupportsIPv4 = true;

            /// <summary>
            /// The physical address of the interface.
            /// </summary>
            public static readonly PhysicalAddress InterfacePhysicalAddress = new PhysicalAddress(new byte[] { 4, 4, 4, 4, 4, 4 });

            /// <summary>
            /// Whether the interface supports IPv6.
            /// </summary>
            public const bool SupportsIPv6 = true;
            /// <summary>
            /// The link speed.
            /// </summary>
            public const long LinkSpeed = 1000;

            /// <summary>
            /// The Maximum-Transmittable Unit.
            /// </summary>
            public const int Mtu = 1400;

            /// <summary>
            /// The operational state of the interface.
            /// </summary>
            public const OperationalStatus InterfaceOperationalStatus = OperationalStatus.Down;

            /// <summary>
            /// The expected status.
            /// </summary>
            public static readonly EthernetInterfaceStatus ExpectedStatus = new EthernetInterfaceStatus()
            {
                Name = InterfaceName,
                InterfaceID = InterfaceId,
                PhysicalAddress = InterfacePhysicalAddress.ToFormattedString(),
                LinkSpeed = LinkSpeed.ToString(),
                OperationalStatus = OperationalStatus.Down,
                MTU = Mtu,
                IpConfig = IpConfiguration.Both,
                Hostname = Hostname,
            };
        }

        /// <summary>
        /// Tests with a different link speed.
        /// </summary>
        public static class DataSet5
        {
            /// <summary>
            /// The name of the interface.
            /// </summary>
            public const string InterfaceName = "eth5";

            /// <summary>
            /// The identifier of the interface.
            /// </summary>
            public const string InterfaceId = "eth5";

            /// <summary>
            /// The first address.
            /// </summary>
            public static readonly IPAddress Addr1Address = new IPAddress(new byte[] { 10, 0, 0, 1 });

            /// <summary>
            /// The first netmask.
            /// </summary>
            public static readonly IPAddress Addr1Netmask = new IPAddress(new byte[] { 255, 255, 255, 255 });

            /// <summary>
            /// Whether the interface supports IPv4.
            /// </summary>
            public const bool SupportsIPv4 = true;

            /// <summary>
            /// The physical address of the interface.
            /// </summary>
            public static readonly PhysicalAddress InterfacePhysicalAddress = new PhysicalAddress(new byte[] { 5, 5, 5, 5, 5, 5, 5 });

            /// <summary>
            /// Whether the interface supports IPv6.
            /// </summary>
            public const bool SupportsIPv6 = true;

            /// <summary>
            /// The link speed.
            /// </summary>
            public const long LinkSpeed = 10000;

            /// <summary>
            /// The Maximum-Transmittable Unit.
            /// </summary>
            public const int Mtu = 1440;

            /// <summary>
            /// The operational state of the interface.
            /// </summary>
            public const OperationalStatus InterfaceOperationalStatus = OperationalStatus.Up;

            /// <summary>
            /// The expected status.
            /// </summary>
            public static readonly EthernetInterfaceStatus ExpectedStatus = new EthernetInterfaceStatus()
            {
                Name = InterfaceName,
                InterfaceID = InterfaceId,
                PhysicalAddress = InterfacePhysicalAddress.ToFormattedString(),
                LinkSpeed = LinkSpeed.ToString(),
                OperationalStatus = OperationalStatus.Up,
                MTU = Mtu,
                IpConfig = IpConfiguration.Both,
                IPv4Address = new IPv4Address()
                {
                    Address = Addr1Address.ToString(),
                    NetMask = Addr1Netmask.ToString()
                },
                Hostname = Hostname,
            };
        }
    }
}

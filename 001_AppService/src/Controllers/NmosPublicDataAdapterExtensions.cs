/*
 * Converts NMOS node, registry and status data between the public controller types and the
 * internal types, in both directions, through extension methods. Record and list converters copy
 * fields one by one and pass nested objects and enums to the matching overloads. The enum
 * converters use explicit switch arms, so each value needs an arm on both sides; any value without
 * one falls to the Unknown member. Nested objects reached with ?. stay null when absent rather
 * than being built empty.
 */
using LocalService.Controllers;

namespace AppService.Controllers
{
    public static class NmosPublicDataAdapterExtensions
    {
        /// <summary>
        /// A missing public port becomes 5050 internally; for example PortNumber null gives Port
        /// 5050, while 8080 stays 8080. A null connector override stays null rather than becoming
        /// Unknown.
        /// </summary>
        public static InternalTypes.Nmos.NmosNodeSettings ToInternal(this NmosNodeSettings settings)
        {
            return new InternalTypes.Nmos.NmosNodeSettings()
            {
                Port = settings.PortNumber ?? 5050,
                ConnectorOverride = settings.ConnectorOverride?.ToInternal()
            };
        }

        /// <summary>
        /// Port is always copied, so a public PortNumber of null comes back as 5050 after a round
        /// trip through ToInternal; a null port is not preserved.
        /// </summary>
        public static NmosNodeSettings ToPublic(this InternalTypes.Nmos.NmosNodeSettings settings)
        {
            return new NmosNodeSettings()
            {
                PortNumber = settings.Port,
                ConnectorOverride = settings.ConnectorOverride?.ToPublic()
            };
        }

        /// <summary>
        /// Query and registration are converted separately, so a registry with only one service
        /// present yields a public status with the other field null.
        /// </summary>
        public static NmosRegistryStatus ToPublic(this InternalTypes.Nmos.NmosRegistryServerStatus status)
        {
            return new NmosRegistryStatus()
            {
                QueryService = status.Query?.ToPublic(),
                RegistrationService = status.Registration?.ToPublic(),
            };
        }

        /// <summary>
        /// The API version goes through the private enum mapping, so an internal version without a
        /// switch arm is reported as NmosApiVersion.Unknown.
        /// </summary>
        public static NmosServiceStatus ToPublic(this InternalTypes.Nmos.NmosRegistryServiceStatus status)
        {
            return new NmosServiceStatus()
            {
                ServerAddress = status.Address,
                ServerPort = status.Port,
                NmosApiVersion = status.ApiVersion.ToPublic()
            };
        }

        /// <summary>
        /// Builds a new list with one converted entry per input, in the same order; an empty input
        /// gives an empty list, and a null list makes Select throw ArgumentNullException.
        /// </summary>
        public static List<NmosServerInformation> ToPublic(this List<InternalTypes.Nmos.NmosRegistryServerInformation> statuses)
        {
            return statuses.Select(x => x.ToPublic()).ToList();
        }

        public static NmosServerInformation ToPublic(this InternalTypes.Nmos.NmosRegistryServerInformation status)
        {
            return new NmosServerInformation()
            {
                QueryService = status.Query?.ToPublic(),
                RegistrationService = status.Registration?.ToPublic(),
            };
        }

        /// <summary>
        /// Every supported version is mapped through the enum converter, so unlisted versions
        /// appear as Unknown entries instead of being dropped. A null HttpProtocol gives a null
        /// Protocol. A null SupportedVersions makes Select throw.
        /// </summary>
        public static NmosServiceInformation ToPublic(this InternalTypes.Nmos.NmosRegistryServiceInformation status)
        {
            return new NmosServiceInformation()
            {
                ServerAddress = status.Address,
                ServerPort = status.Port,
                SupportedApiVersions = status.SupportedVersions.Select(ToPublic).ToList(),
                AuthRequired = status.AuthenticationRequired,
                Priority = status.Priority,
                Protocol = status.HttpProtocol?.ToPublic()
            };
        }

        /// <summary>
        /// The registration flag yields only Registered or Unregistered; this converter never
        /// produces any other public registration state. The connector id falls back to Unknown for
        /// unlisted values.
        /// </summary>
        public static NmosNodeStatus ToPublic(this InternalTypes.Nmos.NmosNodeStatus status)
        {
            return new NmosNodeStatus()
            {
                RegistrationStatus = status.IsRegistered ? NmosRegistryCommunicationStatus.Registered : NmosRegistryCommunicationStatus.Unregistered,
                DeviceDescription = status.DeviceDescription,
                DeviceName = status.DeviceName,
                NetworkConnectorId = status.NetworkConnectorId.ToPublic(),
                NodeDescription = status.NodeDescription,
                NodeName = status.NodeName,
                PortNumber = status.PortNumber,
            };
        }

        /// <summary>
        /// The manual address and both manual ports are copied unchanged whatever the discovery
        /// method, so they survive even when discovery is not Manual.
        /// </summary>
        public static InternalTypes.Nmos.NmosRegistryServerSettings ToInternal(this NmosRegistrySettings settings)
        {
            return new InternalTypes.Nmos.NmosRegistryServerSettings()
            {
                ApiVersion = settings.NmosApiVersion.ToInternal(),
                DiscoveryMethod = settings.DiscoveryMethod.ToInternal(),
                ManualAddress = settings.ManualAddress,
                ManualRegistrationPort = settings.ManualRegistrationPort,
                ManualQueryPort = settings.ManualQueryPort
            };
        }

        /// <summary>
        /// Inverse of ToInternal for registry settings. Enum values that hit a fallback arm become
        /// Unknown, so they are not restored after a round trip.
        /// </summary>
        public static NmosRegistrySettings ToPublic(this InternalTypes.Nmos.NmosRegistryServerSettings settings)
        {
            return new NmosRegistrySettings()
            {
                NmosApiVersion = settings.ApiVersion.ToPublic(),
                DiscoveryMethod = settings.DiscoveryMethod.ToPublic(),
                ManualAddress = settings.ManualAddress,
                ManualRegistrationPort = settings.ManualRegistrationPort,
                ManualQueryPort = settings.ManualQueryPort
            };
        }



        private static NetworkConnectorId ToPublic(this InternalTypes.Network.NetworkConnector connector)
        {
            // Control maps to the public Control connector; any other internal value, including
            // new ones, is reported as Unknown.
            return connector switch
            {
                InternalTypes.Network.NetworkConnector.Control => NetworkConnectorId.Control,
                InternalTypes.Network.NetworkConnector.SFP1 => NetworkConnectorId.SFP1,
                InternalTypes.Network.NetworkConnector.SFP2 => NetworkConnectorId.SFP2,
                _ => NetworkConnectorId.Unknown
            };
        }

        private static InternalTypes.Network.NetworkConnector ToInternal(this NetworkConnectorId connector)
        {
            // Control maps back to Control; Unknown or any unlisted public value becomes internal
            // Unknown.
            return connector switch
            {
                NetworkConnectorId.Control => InternalTypes.Network.NetworkConnector.Control,
                NetworkConnectorId.SFP1 => InternalTypes.Network.NetworkConnector.SFP1,
                NetworkConnectorId.SFP2 => InternalTypes.Network.NetworkConnector.SFP2,
                _ => InternalTypes.Network.NetworkConnector.Unknown
            };
        }

        /// <summary>
        /// The internal Both value corresponds to public BothMdnsAndDnsSd; the other names match
        /// one to one.
        /// </summary>
        private static NmosRegistryDiscoveryMethod ToPublic(this InternalTypes.Nmos.NmosRegistryDiscoveryMethod connector)
        {
            return connector switch
            {
                InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Both => NmosRegistryDiscoveryMethod.BothMdnsAndDnsSd,
                InternalTypes.Nmos.NmosRegistryDiscoveryMethod.DnsSd => NmosRegistryDiscoveryMethod.DnsSd,
                InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Mdns => NmosRegistryDiscoveryMethod.Mdns,
                InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Manual => NmosRegistryDiscoveryMethod.Manual,
                _ => NmosRegistryDiscoveryMethod.Unknown
            };
        }

        /// <summary>
        /// Mirror of the mapping above; public Unknown and any unlisted value become internal
        /// Unknown.
        /// </summary>
        private static InternalTypes.Nmos.NmosRegistryDiscoveryMethod ToInternal(this NmosRegistryDiscoveryMethod connector)
        {
            return connector switch
            {
                NmosRegistryDiscoveryMethod.BothMdnsAndDnsSd => InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Both,
                NmosRegistryDiscoveryMethod.DnsSd => InternalTypes.Nmos.NmosRegistryDiscoveryMethod.DnsSd,
                NmosRegistryDiscoveryMethod.Mdns => InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Mdns,
                NmosRegistryDiscoveryMethod.Manual => InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Manual,
                _ => InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Unknown
            };
        }

        /// <summary>
        /// Adding a new API version needs an arm here and in ToInternal below, or that version
        /// reads back as Unknown.
        /// </summary>
        private static NmosApiVersion ToPublic(this InternalTypes.Nmos.NmosApiVersion connector)
        {
            return connector switch
            {
                InternalTypes.Nmos.NmosApiVersion.V1_3 => NmosApiVersion.V1_3,
                InternalTypes.Nmos.NmosApiVersion.V1_2 => NmosApiVersion.V1_2,
                InternalTypes.Nmos.NmosApiVersion.V1_1 => NmosApiVersion.V1_1,
                InternalTypes.Nmos.NmosApiVersion.V1_0 => NmosApiVersion.V1_0,
                _ => NmosApiVersion.Unknown
            };
        }

        /// <summary>
        /// Maps only toward the public side; no converter in this class turns a public protocol
        /// back into an internal one.
        /// </summary>
        private static NmosHttpProtocol ToPublic(this InternalTypes.Nmos.NmosHttpProtocol httpProtocol)
        {
            return httpProtocol switch
            {
                InternalTypes.Nmos.NmosHttpProtocol.Http => NmosHttpProtocol.HTTP,
                InternalTypes.Nmos.NmosHttpProtocol.Https => NmosHttpProtocol.HTTPS,
                _ => NmosHttpProtocol.Unknown
            };
        }

        /// <summary>
        /// The fallback here is the internal member spelled UNKNOWN, unlike the public Unknown used
        /// in the other direction.
        /// </summary>
        private static InternalTypes.Nmos.NmosApiVersion ToInternal(this NmosApiVersion connector)
        {
            return connector switch
            {
                NmosApiVersion.V1_3 => InternalTypes.Nmos.NmosApiVersion.V1_3,
                NmosApiVersion.V1_2 => InternalTypes.Nmos.NmosApiVersion.V1_2,
                NmosApiVersion.V1_1 => InternalTypes.Nmos.NmosApiVersion.V1_1,
                NmosApiVersion.V1_0 => InternalTypes.Nmos.NmosApiVersion.V1_0,
                _ => InternalTypes.Nmos.NmosApiVersion.UNKNOWN
            };
        }

    }
}

/*
 * Shared fixture values for NMOS node and registry settings: constants plus ready-built settings
 * objects made from them, so tests compare against the same port, discovery method, API version
 * and address.
 */
using InternalTypes.Network;
using InternalTypes.Nmos;

namespace AppService.Nmos
{
    public class NmosSettingsTestData
    {
        /// <summary>
        /// These initializers can read constants declared further down because const values are
        /// fixed at compile time.
        /// </summary>
        public static readonly NmosNodeSettings NodeSettings1 = new()
        {
            Port = Port1,
        };
        public static readonly NmosRegistryServerSettings RegistryServerSettings1 = new()
        {
            DiscoveryMethod = Method1,
            ApiVersion = Version,
            ManualAddress = ManualAddress1,
            ManualRegistrationPort = Port1
        };
        /// <summary>
        /// Combines two discovery flags, leaves the manual address empty and uses a negative port,
        /// for tests that need out-of-range input.
        /// </summary>
        public static readonly NmosRegistryServerSettings RegistryServerInvalidSettings1 = new()
        {
            DiscoveryMethod = NmosRegistryDiscoveryMethod.Both | NmosRegistryDiscoveryMethod.Manual,
            ApiVersion = Version,
            ManualAddress = string.Empty,
            ManualRegistrationPort = -10
        };

        public const int Port1 = 5050;
        public const NetworkConnector Connector1 = NetworkConnector.Control;
        public const string Eth1Name = "eth1";
        public const bool Enabled1 = true;

        public const NmosRegistryDiscoveryMethod Method1 = NmosRegistryDiscoveryMethod.Both;
        public const NmosApiVersion Version = NmosApiVersion.v1_3;
        public const string ManualAddress1 = "10.0.0.1";
    }
}

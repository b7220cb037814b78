using SignalR.Attributes;

namespace InternalTypes.Nmos
{
    [SignalRPublicName("internal.settings.nmos.registry")]
    public record NmosRegistryServerSettings()
    {
        public NmosRegistryDiscoveryMethod DiscoveryMethod { get; init; }
        public NmosApiVersion ApiVersion { get; init; }
        public string? ManualAddress { get; init; }
        public int? ManualRegistrationPort { get; init; }
        public int? ManualQueryPort { get; init; }

        /// <summary>
        /// Only DiscoveryMethod decides this; an Unknown method means uninitialized, and manual address
        /// and ports are never checked.
        /// </summary>
        public bool IsInitialized()
        {
            return DiscoveryMethod != NmosRegistryDiscoveryMethod.Unknown;
        }
    }
}

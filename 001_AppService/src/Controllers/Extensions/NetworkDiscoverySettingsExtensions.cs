/*
 * Converts network discovery settings between the public NetworkDiscoverySettings shape and the
 * internal DeviceDiscoverySettings by mapping the method and mode enums member by member. Going
 * inward, the method comes from a separate argument, and the internal Active flag is derived from
 * that method together with the mode. Any enum value without an explicit case falls back to
 * Unknown or None instead of throwing.
 */
using InternalTypes.Discovery;

namespace AppService.Controllers.Extensions
{
    public static class NetworkDiscoverySettingsExtensions
    {
        /// <summary>
        /// Only Method and Mode reach the DTO; the internal Active flag is not carried outward,
        /// because ToInternal recomputes it.
        /// </summary>
        public static NetworkDiscoverySettings ToDTO(this DeviceDiscoverySettings deviceSettings) =>
            new()
            {
                Method = deviceSettings.Method.ToPublicDeviceClientType(),
                Mode = deviceSettings.Mode.ToPublicDiscoverMode()
            };

        /// <summary>
        /// The method is taken from discoveryMethod, not from deviceSettings.Method, so the caller
        /// decides which protocol these settings apply to. For example, MDNS with Both gives Active
        /// true only if Both includes the Resolver bits.
        /// </summary>
        public static DeviceDiscoverySettings ToInternal(this NetworkDiscoverySettings deviceSettings, NetworkDiscoveryMethod discoveryMethod) =>
            new()
            {
                Active = GetClientActiveFromMode(discoveryMethod.ToInternalDeviceDiscoveryMethod(), deviceSettings.Mode.ToInternalDiscoveryMode()),
                Mode = deviceSettings.Mode.ToInternalDiscoveryMode(),
                Method = discoveryMethod.ToInternalDeviceDiscoveryMethod()
            };

        /// <summary>
        /// An unmatched value becomes Unknown, which GetClientActiveFromMode treats as inactive.
        /// </summary>
        public static DeviceDiscoveryMethod ToInternalDeviceDiscoveryMethod(this NetworkDiscoveryMethod discoveryMethod) =>
            discoveryMethod switch
            {
                NetworkDiscoveryMethod.MDNS => DeviceDiscoveryMethod.MDNS,
                NetworkDiscoveryMethod.LLMNR => DeviceDiscoveryMethod.LLMNR,
                _ => DeviceDiscoveryMethod.Unknown,
            };

        public static NetworkDiscoveryMethod ToPublicDeviceClientType(this DeviceDiscoveryMethod method) =>
            method switch
            {
                DeviceDiscoveryMethod.MDNS => NetworkDiscoveryMethod.MDNS,
                DeviceDiscoveryMethod.LLMNR => NetworkDiscoveryMethod.LLMNR,
                _ => NetworkDiscoveryMethod.None,
            };

        /// <summary>
        /// Any value outside the four named modes collapses to None.
        /// </summary>
        public static DiscoveryMode ToInternalDiscoveryMode(this NetworkDiscoveryMode discoveryMode) =>
            discoveryMode switch
            {
                NetworkDiscoveryMode.None => DiscoveryMode.None,
                NetworkDiscoveryMode.Announcer => DiscoveryMode.Announcer,
                NetworkDiscoveryMode.Resolver => DiscoveryMode.Resolver,
                NetworkDiscoveryMode.Both => DiscoveryMode.Both,
                _ => DiscoveryMode.None,
            };

        public static NetworkDiscoveryMode ToPublicDiscoverMode(this DiscoveryMode clientOperation) =>
            clientOperation switch
            {
                DiscoveryMode.None => NetworkDiscoveryMode.None,
                DiscoveryMode.Announcer => NetworkDiscoveryMode.Announcer,
                DiscoveryMode.Resolver => NetworkDiscoveryMode.Resolver,
                DiscoveryMode.Both => NetworkDiscoveryMode.Both,
                _ => NetworkDiscoveryMode.None,
            };

        /// <summary>
        /// A client counts as active only when the mode has the bits that matter for its method:
        /// the Resolver bits for MDNS and the Announcer bits for LLMNR. HasFlag is true only when
        /// every bit of the tested flag is set in mode.
        /// </summary>
        private static bool GetClientActiveFromMode(DeviceDiscoveryMethod method, DiscoveryMode mode) =>
            method switch
            {
                DeviceDiscoveryMethod.MDNS => mode.HasFlag(DiscoveryMode.Resolver),
                DeviceDiscoveryMethod.LLMNR => mode.HasFlag(DiscoveryMode.Announcer),
                _ => false,
            };
    }
}

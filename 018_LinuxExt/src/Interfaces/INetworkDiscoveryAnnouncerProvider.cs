using LinuxExt.Types;

namespace LinuxExt.Interfaces;

/// <summary>
/// The host configuration of the discovery announcers (mDNS, LLMNR).
/// </summary>
public interface INetworkDiscoveryAnnouncerProvider
{
    bool SetDiscoveryMethod(DeviceDiscoveryMethod clientType, bool active, List<string> affectedInterfaces);

    bool SetMode(DeviceDiscoveryMethod clientType, DiscoveryMode mode, List<string> affectedInterfaces);

    (bool success, List<string> interfaces) GetInternalLinkLocalData(List<string> affectedInterfaces);
}

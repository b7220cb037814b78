namespace LinuxExt.Types;

/// <summary>
/// Same values as InternalTypes.Discovery.DeviceDiscoveryMethod, which the services map to and
/// from. Unknown is 0, so a value that was never set reads as Unknown.
/// </summary>
public enum DeviceDiscoveryMethod
{
    Unknown = 0,
    MDNS = 1,
    LLMNR = 2,
}

using System;

namespace LinuxExt.Types;

/// <summary>
/// Same values as InternalTypes.Discovery.DiscoveryMode, which the services map to and from.
/// Both is Announcer | Resolver; test for one role with HasFlag.
/// </summary>
[Flags]
public enum DiscoveryMode
{
    None = 0,
    Announcer = 1,
    Resolver = 2,
    Both = Announcer | Resolver,
}

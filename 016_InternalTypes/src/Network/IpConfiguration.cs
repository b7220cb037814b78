/*
 * Flags for the enabled IP versions; None is 0 and Both is 3.
 */
using System;

namespace InternalTypes.Network
{
   [Flags]
   public enum IpConfiguration
   {
      None = 0,
      IPv4 = 1,
      IPv6 = 2,
      Both = IPv4 | IPv6
   }
}

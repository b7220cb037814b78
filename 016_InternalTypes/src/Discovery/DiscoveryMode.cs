/*
 * Role bits (1, 2) and scope bits (4, 8, 16) combine as flags; Both equals 3.
 */
using System;

namespace InternalTypes.Discovery
{
   [Flags]
   public enum DiscoveryMode
   {
      None = 0,
      Announcer = 1,
      Resolver = 2,
      Both = Announcer | Resolver,
      Public = 4,
      Private = 8,
      LinkLocal = 16
   }
}

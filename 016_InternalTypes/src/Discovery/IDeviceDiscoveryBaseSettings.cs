/*
 * Read-only discovery settings: an active flag and the permitted network interface names.
 */
using System;
using System.Collections.Generic;

namespace InternalTypes.Discovery
{
   public interface IDeviceDiscoveryBaseSettings
   {
      List<String> AllowedNetworkInterfaceNames { get; }
      Boolean Active { get; }
   }
}

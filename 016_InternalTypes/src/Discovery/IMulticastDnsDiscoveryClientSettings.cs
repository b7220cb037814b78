/*
 * mDNS client settings with ServiceName, a plain EventHandler Updated event, and an Update method
 * whose arguments all default to null.
 */
using System;
using System.Collections.Generic;

namespace InternalTypes.Discovery
{
   public interface IMulticastDnsDiscoveryClientSettings : IDeviceDiscoveryClientSettings
   {
      event EventHandler Updated;
      String ServiceName { get; }
      void Update(string serviceName = null, IEnumerable<string> allowedNetworkInterfaceNames = null, bool? active = null);
   }
}

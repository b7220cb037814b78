/*
 * Announcer settings that add an Updated event and an Update method whose arguments all default to
 * null.
 */
using System;
using System.Collections.Generic;

namespace InternalTypes.Discovery
{
   public interface ILinkLocalMulticastAnnouncerSettings : IDeviceDiscoveryServerSettings
   {
      event EventHandler<EventArgs> Updated;
      void Update(string serviceName = null, IEnumerable<string> allowedNetworkInterfaceNames = null, bool? active = null);
   }
}

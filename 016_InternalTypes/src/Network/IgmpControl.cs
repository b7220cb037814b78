/*
 * IGMP version choice, with None as 0; the attribute supplies its public name.
 */
using SignalR.Attributes;

namespace InternalTypes.Network
{
   [SignalRPublicName("internal.settings.igmp")]
   public enum IgmpControl
   {
      None = 0,
      IGMPv2 = 1,
      IGMPv3 = 2
   }
}

/*
 * How an IPv4 address is obtained; Unknown is the zero default.
 */
namespace InternalTypes.Network
{
   public enum IPv4AssignmentMode
   {
      Unknown = 0,
      DHCP = 1,
      Manual = 2
   }
}

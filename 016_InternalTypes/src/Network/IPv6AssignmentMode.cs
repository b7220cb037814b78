/*
 * Unknown is the zero default. Manual is 1 here but 2 in IPv4AssignmentMode, so don't cast between
 * them.
 */
namespace InternalTypes.Network
{
   public enum IPv6AssignmentMode
   {
      Unknown = 0,
      Manual = 1,
      Auto = 2
   }
}

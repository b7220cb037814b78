/*
 * Discovery methods, with Unknown as 0 so that the default value is explicit.
 */
namespace InternalTypes.Discovery
{
   public enum DeviceDiscoveryMethod
   {
      Unknown = 0,
      MDNS = 1,
      LLMNR = 2
   }
}

/*
 * Stream routing choices numbered 1 to 3, so the zero default names none.
 */
namespace InternalTypes.Streaming
{
   public enum RoutingScheme
   {
      UnicastAuto = 1,
      Multicast = 2,
      RCast = 3
   }
}

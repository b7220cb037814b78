namespace InternalTypes.Discovery
{
   /// <summary>
   /// Settings of a discovery server (announcer).
   /// </summary>
   public interface IDeviceDiscoveryServerSettings : IDeviceDiscoveryBaseSettings
   {
   }
}

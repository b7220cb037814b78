namespace InternalTypes.Discovery
{
   /// <summary>
   /// Settings of a discovery client; the clients pick their own kind from a list of these.
   /// </summary>
   public interface IDeviceDiscoveryClientSettings : IDeviceDiscoveryBaseSettings
   {
   }
}

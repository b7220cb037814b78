using System;

namespace Discovery.Interfaces
{
    /// <summary>
    /// Interface for discovery servers that announce this machine to others
    /// </summary>
    public interface IDeviceDiscoveryServer : IDeviceDiscoveryItem, IDisposable
    {
    }
}

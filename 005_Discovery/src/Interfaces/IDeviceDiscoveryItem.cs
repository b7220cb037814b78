namespace Discovery.Interfaces
{
    /// <summary>
    /// Common members of every discovery item, client or server
    /// </summary>
    public interface IDeviceDiscoveryItem
    {
        /// <summary>
        /// The name of the item
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns true when the item is active
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Start the item
        /// </summary>
        bool Start();

        /// <summary>
        /// Stop and start the item again
        /// </summary>
        void Restart();

        /// <summary>
        /// Stop the item
        /// </summary>
        void Stop();
    }
}

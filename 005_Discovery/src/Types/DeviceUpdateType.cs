namespace Discovery.Types
{
    /// <summary>
    /// Tells if a device has been updated, or have been removed
    /// </summary>
    public enum DeviceUpdateType
    {
        /// <summary>
        /// A single value covers both new and changed devices, so handlers must treat both cases
        /// alike.
        /// </summary>
        AddedOrUpdated,
        Removed
    }
}

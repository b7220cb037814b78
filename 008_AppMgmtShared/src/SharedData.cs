namespace AppMgmtShared
{
    /// <summary>
    /// The shared data for the AppCache.
    /// </summary>
    /// <remarks>Use of init-only properties and record structure simplify creation of a
    /// clone of the original <see cref="SharedData"/>.
    /// </remarks>
    public record SharedData
    {
        /// <summary>
        /// Is this instance populated with data.
        /// </summary>
        public bool IsDataSet { get; init; }
        /// <summary>
        /// The device label to use for this host.
        /// </summary>
        public string? DeviceLabel { get; init; } = string.Empty;
        /// <summary>
        /// The control interface name.
        /// </summary>
        public string? ControlInterfaceName { get; init; } = string.Empty;
    }
}

namespace AppService.USB
{
    /// <summary>
    /// USB family identifier.
    /// </summary>
    public enum UsbFamilyId
    {
        /// <summary>
        /// Mouse and keyboard devices.
        /// </summary>
        MouseAndKeyboard = 1,
        /// <summary>
        /// Storage devices.
        /// </summary>
        Storage = 2,
        /// <summary>
        /// Audio devices.
        /// </summary>
        Audio = 3,
        /// <summary>
        /// Tablet and touchscreen devices.
        /// </summary>
        TabletAndTouchscreen = 4,
        /// <summary>
        /// Other devices.
        /// </summary>
        Others = 5,
    }
}

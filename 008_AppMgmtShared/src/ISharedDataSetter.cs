namespace AppMgmtShared
{
    /// <summary>
    /// Exposes updates to the shared data, one setter per field, separate from ISharedDataGetter.
    /// </summary>
    public interface ISharedDataSetter
    {
        /// <summary>
        /// Set the device label.
        /// </summary>
        /// <param name="deviceLabel">The device label.</param>
        void SetDeviceLabel(string deviceLabel);
        /// <summary>
        /// Set the control interface name.
        /// </summary>
        /// <param name="controlInterfaceName">The control interface name.</param>
        void SetControlInterfaceName(string controlInterfaceName);
    }
}

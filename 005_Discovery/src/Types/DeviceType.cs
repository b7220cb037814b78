namespace Discovery.Types
{
    /// <summary>
    /// The device type
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// FromString yields Unknown for any text it does not recognise; Other and Unknown both
        /// show as "?" in short form.
        /// </summary>
        Unknown,
        Receiver,
        Transmitter,
        Other
    }
}

using ConvertIP.Types;

namespace ConvertIP.Types
{
    /// <summary>
    /// Video stream index differs by role: 0 on a transmitter, 1 on a receiver.
    /// </summary>
    public enum UniqueVideoStreamIndex
    {
        OnTx = 0,
        OnRx = 1
    }

    /// <summary>
    /// Audio indexes are offset by one from the video ones: 1 on a transmitter, 2 on a receiver.
    /// </summary>
    public enum UniqueAudioStreamIndex
    {
        OnTx = 1,
        OnRx = 2
    }
}

namespace ConvertIP
{
    // In ConvertIP-R5, audio channel 0 is analog, channel 1 is digital
    /// <summary>
    ///     Constant streamindexes of the ConvertIP-R5
    /// </summary>
    public static class R5StreamIndexes
    {
        // used when interfacing audio source from sdi, hdmi or analog input
        public const uint DigitalAudioStreamIndex = (uint)UniqueAudioStreamIndex.OnTx;
        /// <summary>
        /// Analog audio stays at index 0 whatever the role.
        /// </summary>
        public const uint AnalogAudioStreamIndex = 0;

        /// <summary>
        /// Always the transmitter index, 0, even when the box runs as a receiver.
        /// </summary>
        public const uint VideoStreamIndex = (uint)UniqueVideoStreamIndex.OnTx;
        /// <summary>
        /// USB has a single stream at index 0.
        /// </summary>
        public const uint UsbStreamIndex = 0;
    }

}

namespace InternalTypes.Device
{

    /// <summary>
    /// default(ConnectionSharing) is Invalid.
    /// </summary>
    public enum ConnectionSharing
    {
        ShareAudioVideoUsb = 1,
        ShareAudioVideo = 2,
        ShareNone = 3,
        Invalid = 0
    }
}

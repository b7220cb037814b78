namespace InternalTypes.Device
{

    /// <summary>
    /// Has no zero member, so default(ConnectionSharing) is not a named value.
    /// </summary>
    public enum ConnectionSharing
    {
        ShareAudioVideoUsb = 1,
        ShareAudioVideo = 2,
        ShareNone = 3
    }
}

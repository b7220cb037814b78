namespace ConvertIP.Types
{
    /// <summary>
    /// Unknown is 0, so a default value reads as Unknown.
    /// </summary>
    public enum AudioSource
    {
        Unknown = 0,
        Analog,
        Digital // hdmi or sdi input
    }
}

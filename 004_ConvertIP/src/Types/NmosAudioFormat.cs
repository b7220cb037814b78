/*
 * NMOS audio formats, where L16 is 0, so a default value means L16 rather than unset.
 */
namespace ConvertIP.Types
{
    public enum NmosAudioFormat
    {
        NMOS_AUDIO_FMT_L16 = 0,
        NMOS_AUDIO_FMT_L20,
        NMOS_AUDIO_FMT_L24,
        NMOS_AUDIO_FMT_AES3_RAW
    }
}

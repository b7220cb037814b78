/*
 * Kinds of audio data, where PCM is 0 and NPCM is 1 by implicit numbering.
 */
namespace ConvertIP.Types
{
    public enum AudioDataType
    {
        PCM,
        NPCM
    }
}

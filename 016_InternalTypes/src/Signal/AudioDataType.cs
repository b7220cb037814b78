/*
 * Audio data kinds numbered implicitly, so PCM is 0 and is the default.
 */
namespace InternalTypes.Signal
{
   public enum AudioDataType
   {
      PCM,
      NPCM
   }
}

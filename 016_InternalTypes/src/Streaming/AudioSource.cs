/*
 * Audio source kinds with Unknown as 0, so the default is Unknown.
 */
namespace InternalTypes.Streaming
{
   public enum AudioSource
   {
      Unknown = 0,
      Analog = 1,
      Digital = 2
   }
}

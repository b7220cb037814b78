/*
 * Two stream outputs numbered from 1, so the zero default names neither.
 */
namespace InternalTypes.Device
{
   public enum StreamOutput
   {
      AnalogAudio = 1,
      DigitalVideo1 = 2
   }
}

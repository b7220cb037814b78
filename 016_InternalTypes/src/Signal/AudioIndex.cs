/*
 * Audio ports numbered implicitly from 0, so default(AudioIndex) is ANALOG_IN.
 */
namespace InternalTypes.Signal
{
   public enum AudioIndex
   {
      ANALOG_IN,
      HDMI_IN,
      ANALOG_OUT,
      HDMI_OUT
   }
}

/*
 * Audio ports numbered 0 to 3: the analog and HDMI inputs, then the outputs.
 */
namespace ConvertIP.Types
{
    public enum AudioIndex
    {
        ANALOG_IN = 0,
        HDMI_IN,
        ANALOG_OUT,
        HDMI_OUT
    }
}

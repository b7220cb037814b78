/*
 * Enumerates device time methods, with Unknown as zero and therefore the default.
 */
namespace InternalTypes.Device
{

    public enum DeviceTimeMethod
    {
        Unknown = 0,
        FreeRunning = 1,
        NTP = 2,
    }
}
